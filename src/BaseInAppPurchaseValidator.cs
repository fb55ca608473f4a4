/*
 * Keeps one product record for each InAppPurchaseValidator.InAppPurchaseID_e value above zero,
 * keyed by its int value, with the lower-cased enum name as the store's id. Init builds these
 * records, runs the platform setup, and then passes every external id to the platform's product
 * request. Subclasses supply the abstract store calls and report failures through purchaseFailed
 * and productListRequestFailed. Those two methods clear the pending purchase and report to the
 * purchase delegate. RestorePurchases stores its completion delegate before handing over to the
 * platform, and OnDestroy calls Close.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Base of the platform store validators: holds the product list, reads it from the store on start,
/// and reports purchases and restores to the game through delegates.
/// </summary>
public abstract class BaseInAppPurchaseValidator : MonoBehaviour
{
    /// <summary>
    /// Values passed to InAppPurchaseResultDelegate; IAR_NO_CONNECT_TO_SERVERS comes from
    /// productListRequestFailed.
    /// </summary>
    public enum InAppPurchaseResult_e
    {
        IAR_SUCCESS,
        IAR_FAILED,
        IAR_ALREADY_PURCHASED,
        IAR_NO_CONNECT_TO_SERVERS,
    }

    protected enum AuthenticationStage_e
    {
        AS_NONE,
        AS_SUCCESS,
        AS_FAIL_RESTORATION,
        AS_RESTORING,
    }

    public delegate void InAppPurchaseResultDelegate(InAppPurchaseResult_e result);
    public delegate void RestoreTransactionCompleteDelegate();

    /// <summary>
    /// Keyed by the int value of the product id. Only ids above zero get an entry, so IAP_2MTCH_01
    /// (-1) and IAP_MIN (0) have none, and GetNumberPurchased returns 0 for them.
    /// </summary>
    protected Dictionary<int, InAppPurchaseData_c> m_data = new Dictionary<int, InAppPurchaseData_c>();
    protected AuthenticationStage_e m_authenticationStage = AuthenticationStage_e.AS_NONE;
    protected InAppPurchaseData_c m_pendingInAppPurchase;
    protected InAppPurchaseResultDelegate m_purchaseResultDelegate;
    protected RestoreTransactionCompleteDelegate m_restoreTransactionCompleteDelegate;

    #region Platform specific

    protected abstract void PlatformSpecificSetup();
    protected abstract void PlatformSpecificRestoreTransactions();
    protected abstract void PlatformSpecificRequestProductData(string[] productIdentifiers);
    protected abstract void Close();
    public abstract void PurchaseThing(int thingToPurchase, int numberToPurchase, InAppPurchaseResultDelegate purchaseResultDelegate);
    public abstract string GetPriceAsString(int thingToPurchase);
    protected abstract float GetPrice(int thingToPurchase);
    public abstract string GetTitle(int thingToPurchase);

    #endregion

    #region Unity

    protected virtual void Awake()
    {
    }

    protected void OnDestroy()
    {
        Close();
    }

    #endregion

    public void Init()
    {
        // Example: IAP_DA_DRED (value 11) becomes the record 11 with external id "iap_da_dred".
        // The indexer overwrites, so calling Init again replaces every record with a fresh one
        // whose m_numPurchased is 0.
        foreach (InAppPurchaseValidator.InAppPurchaseID_e id in Enum.GetValues(typeof(InAppPurchaseValidator.InAppPurchaseID_e)))
        {
            if ((int)id > 0)
            {
                InAppPurchaseData_c data = new InAppPurchaseData_c();
                data.m_inAppPurchaseInternalId = (int)id;
                data.m_inAppPurchaseExternalId = id.ToString().ToLowerInvariant();
                m_data[(int)id] = data;
            }
        }

        PlatformSpecificSetup();
        ReadInAppPurchasesFromStore();
    }

    public void RestorePurchases(RestoreTransactionCompleteDelegate restoreTransactionCompleteDelegate)
    {
        // Stored before the platform call, so the platform code can find it when the restore
        // finishes.
        m_restoreTransactionCompleteDelegate = restoreTransactionCompleteDelegate;
        PlatformSpecificRestoreTransactions();
    }

    public int GetNumberPurchased(int thingPurchased)
    {
        InAppPurchaseData_c data;
        if (m_data.TryGetValue(thingPurchased, out data))
        {
            return data.m_numPurchased;
        }
        return 0;
    }

    protected void ReadInAppPurchasesFromStore()
    {
        // The array holds one entry per record, in the dictionary's enumeration order.
        string[] productList = new string[m_data.Count];
        int i = 0;
        foreach (KeyValuePair<int, InAppPurchaseData_c> kvp in m_data)
        {
            productList[i++] = kvp.Value.m_inAppPurchaseExternalId;
        }
        PlatformSpecificRequestProductData(productList);
    }

    protected void purchaseFailed(string error)
    {
        Log("purchaseFailed: " + error);
        // Only the pending purchase is cleared; the delegate stays set, so a later failure reports
        // to the same one.
        m_pendingInAppPurchase = null;
        if (m_purchaseResultDelegate != null)
        {
            m_purchaseResultDelegate(InAppPurchaseResult_e.IAR_FAILED);
        }
    }

    protected void productListRequestFailed(string error)
    {
        Log("productListRequestFailed: " + error);
        // The stage is marked failed even with no purchase waiting; the delegate is told only when
        // a purchase was pending.
        m_authenticationStage = AuthenticationStage_e.AS_FAIL_RESTORATION;
        if (m_pendingInAppPurchase != null)
        {
            m_pendingInAppPurchase = null;
            if (m_purchaseResultDelegate != null)
            {
                m_purchaseResultDelegate(InAppPurchaseResult_e.IAR_NO_CONNECT_TO_SERVERS);
            }
        }
    }

    protected void Log(string message)
    {
        // GetType gives the runtime subclass, so each line carries the concrete validator's name.
        DebugOut.Log(GetType().Name + ": " + message);
    }
}
