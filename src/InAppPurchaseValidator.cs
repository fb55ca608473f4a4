using UnityEngine;

/// <summary>
/// The game's door to the store: names the products and hands the calls to the platform's validator.
/// </summary>
public class InAppPurchaseValidator : MonoBehaviour
{
    /// XP boosters are 1 to 10, in XPBooster's order (XPBooster indexes its boosters by id - 1);
    /// IAP_2MTCH_01 to IAP_5MTCH_01 are the multiplayer boosters. DLC are above the boosters:
    /// their names are the DLC ids the faction and skill data use.
    public enum InAppPurchaseID_e
    {
        /// <summary>
        /// Sits at -1, below IAP_MIN, so enumeration starts at IAP_2MIN_01 = 1. IAP_5MTCH_01_S is
        /// 10 and IAP_DA_DRED is 11. Inserting a value shifts every id after it.
        /// </summary>
        IAP_2MTCH_01 = -1,
        IAP_MIN = 0,

        IAP_2MIN_01,
        IAP_5MIN_01,
        IAP_1DAY_01,
        IAP_3MTCH_01,
        IAP_5MTCH_01,

        IAP_2MIN_01_S,
        IAP_5MIN_01_S,
        IAP_1DAY_01_S,
        IAP_3MTCH_01_S,
        IAP_5MTCH_01_S,

        IAP_DA_DRED,
        IAP_DA_TERMINATOR,
        IAP_ORKS_STORMBOYANDWARPATH,
        IAP_ORKS_BADORKS,
        IAP_ORKS_DEATHORKS,
        IAP_IMPG,
    }

    private static InAppPurchaseValidator m_instance;

    private BaseInAppPurchaseValidator m_validator;

    /// <summary>
    /// AddComponent runs Awake at once and Awake sets m_instance, so the first read returns the
    /// object just created.
    /// </summary>
    public static InAppPurchaseValidator Instance
    {
        get
        {
            if (m_instance == null)
            {
                new GameObject("InAppPurchaseValidator").AddComponent<InAppPurchaseValidator>();
            }
            return m_instance;
        }
    }

    private void Awake()
    {
        // A second copy destroys itself, so only one validator is ever initialised.
        if (m_instance != null && m_instance != this)
        {
            Destroy(gameObject);
            return;
        }

        m_instance = this;
        DontDestroyOnLoad(gameObject);
        // Google Play is the only backend wired in. Every wrapper below passes the enum as its int
        // value.
        m_validator = gameObject.AddComponent<GooglePlayInAppPurchaseValidator>();
        m_validator.Init();
    }

    public string GetPriceAsString(InAppPurchaseID_e thingToPurchase)
    {
        return m_validator.GetPriceAsString((int)thingToPurchase);
    }

    public void PurchaseThing(InAppPurchaseID_e thingToPurchase, int numberToPurchase, BaseInAppPurchaseValidator.InAppPurchaseResultDelegate purchaseResultDelegate)
    {
        m_validator.PurchaseThing((int)thingToPurchase, numberToPurchase, purchaseResultDelegate);
    }

    public void RestorePurchases(BaseInAppPurchaseValidator.RestoreTransactionCompleteDelegate restoreTransactionCompleteDelegate)
    {
        m_validator.RestorePurchases(restoreTransactionCompleteDelegate);
    }

    public int GetNumberPurchased(InAppPurchaseID_e thingPurchased)
    {
        return m_validator.GetNumberPurchased((int)thingPurchased);
    }
}
