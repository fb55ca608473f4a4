// Stand-in for Prime31's GoogleIABManager (Google Play In-App Billing plug-in for Android): the billing
// events. As the device's billing service answers later, each event is raised on the next frame by a
// manager object that the first call creates.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleIABManager : MonoBehaviour
{
    public static event Action billingSupportedEvent;
    /// <summary>
    /// Nothing in this stub raises billingNotSupportedEvent or queryInventoryFailedEvent, which the
    /// plug-in raises on those billing failures.
    /// </summary>
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string> purchaseFailedEvent;

    private static GoogleIABManager s_instance;
    private static List<Action> s_pending = new List<Action>();

    internal static void BillingSupported()
    {
        Post(() => { if (billingSupportedEvent != null) billingSupportedEvent(); });
    }

    internal static void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        Post(() => { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus); });
    }

    internal static void PurchaseSucceeded(GooglePurchase purchase)
    {
        Post(() =>
        {
            // Here it gets the product id and an empty signature; the plug-in sends the purchase's
            // JSON and its signature.
            if (purchaseCompleteAwaitingVerificationEvent != null) purchaseCompleteAwaitingVerificationEvent(purchase.productId, string.Empty);
            if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase);
        });
    }

    internal static void PurchaseFailed(string error)
    {
        Post(() => { if (purchaseFailedEvent != null) purchaseFailedEvent(error); });
    }

    private static void Post(Action raise)
    {
        if (s_instance == null)
        {
            GameObject go = new GameObject("GoogleIABManager");
            DontDestroyOnLoad(go);
            s_instance = go.AddComponent<GoogleIABManager>();
        }
        s_pending.Add(raise);
    }

    private void Update()
    {
        Action[] due = s_pending.ToArray();
        s_pending.Clear();
        foreach (Action raise in due)
        {
            raise();
        }
    }
}
