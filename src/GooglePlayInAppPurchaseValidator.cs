/*
 * Implements the purchase validator for Google Play billing on top of the base class's m_data
 * table, authentication stage and result delegates. Awake subscribes handlers to the
 * GoogleIABManager events, and Close removes them and unbinds the service. A product query made
 * before billing is reported supported is recorded by a flag and replayed in
 * BillingSupportedEvent. A successful inventory query matches store SKUs to m_data entries, marks
 * them validated, counts the purchases already owned, and only then sets AS_SUCCESS. After that,
 * PurchaseThing buys through the store, PurchaseSucceededEvent records the result, and the price
 * and title getters read the stored SKU info.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Security.Cryptography;
using System.Globalization;

public class GooglePlayInAppPurchaseValidator : BaseInAppPurchaseValidator
{
    /// <summary>
    /// Set only by the billing supported and not supported events; while false, product queries are
    /// deferred and purchases fail with IAR_NO_CONNECT_TO_SERVERS.
    /// </summary>
    private bool IABSupported = false;
    private bool m_platformSpecificRequestProductDataRequested = false;

    protected override void Awake()
    {
        GoogleIABManager.billingSupportedEvent += BillingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += BillingNotSupportedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += productPurchaseAwaitingConfirmationEvent;
        GoogleIABManager.purchaseSucceededEvent += PurchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailed;
        GoogleIABManager.queryInventorySucceededEvent += productListRequestSucceeded;
        GoogleIABManager.queryInventoryFailedEvent += productListRequestFailed;
    }

    protected override void PlatformSpecificSetup()
    {
        GoogleIAB.init( "YOUR_GOOGLE_PLAY_PUBLIC_KEY" );
    }

    public void BillingSupportedEvent()
    {
        Log( "BillingSupportedEvent" );
        IABSupported = true;

        // Rebuilds the list from every external id in m_data rather than from the identifiers
        // first requested.
        if( m_platformSpecificRequestProductDataRequested )
        {
            string[] productList = new string[ m_data.Count ];
            int i = 0;
            foreach( KeyValuePair< int, InAppPurchaseData_c > kvp in m_data )
            {
                productList[ i++ ] = kvp.Value.m_inAppPurchaseExternalId;
            }
            PlatformSpecificRequestProductData( productList );
            GoogleIAB.queryInventory( productList );
        }
    }

    public void BillingNotSupportedEvent( string error )
    {
        Log( error );
        IABSupported = false;
    }

    /// <summary>
    /// Makes no store call: it invokes the completion delegate once, clears it, and marks success.
    /// Owned purchases are counted instead from the inventory query in RefreshTransactionsList.
    /// </summary>
    protected override void PlatformSpecificRestoreTransactions()
    {
        if( m_restoreTransactionCompleteDelegate != null )
        {
            m_restoreTransactionCompleteDelegate();
            m_restoreTransactionCompleteDelegate = null;
        }
        m_authenticationStage = AuthenticationStage_e.AS_SUCCESS;
    }

    /// <summary>
    /// Removes each handler Awake added, so no store event reaches this object after it closes.
    /// </summary>
    protected override void Close()
    {
        GoogleIABManager.billingSupportedEvent -= BillingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= BillingNotSupportedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= productPurchaseAwaitingConfirmationEvent;
        GoogleIABManager.purchaseSucceededEvent -= PurchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailed;
        GoogleIABManager.queryInventorySucceededEvent -= productListRequestSucceeded;
        GoogleIABManager.queryInventoryFailedEvent -= productListRequestFailed;
        GoogleIAB.unbindService();
    }

    protected override void PlatformSpecificRequestProductData( string[] productIdentifiers )
    {
        if( IABSupported )
        {
            GoogleIAB.queryInventory( productIdentifiers );
        }
        else
        {
            m_platformSpecificRequestProductDataRequested = true;
        }
    }

    /// <summary>
    /// Counts only purchases in the Purchased state, and each one goes to the first entry with the
    /// same product id. An m_numPurchased of -1 means none, so the first owned purchase makes it 1,
    /// and a second makes it 2.
    /// </summary>
    private void RefreshTransactionsList( System.Collections.Generic.List< GooglePurchase > purchases )
    {
        Log( "Found " + purchases.Count + " existing transations");
        foreach( GooglePurchase purchase in purchases )
        {
            foreach( KeyValuePair< int, InAppPurchaseData_c > kvp in m_data )
            {
                if( kvp.Value.m_inAppPurchaseExternalId == purchase.productId )
                {   
                    if( !kvp.Value.m_validated )
                    {
                        // Runs after validation in productListRequestSucceeded, so an owned
                        // product whose SKU the store did not return raises here.
                        throw new Exception( "Have bought a product that no longer exists? " + kvp.Value.m_inAppPurchaseExternalId );
                    }

                    if( purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased )
                    {
                        if( kvp.Value.m_numPurchased == -1 )
                        {
                            kvp.Value.m_numPurchased = 1;
                        }
                        else
                        {
                            kvp.Value.m_numPurchased++;
                        }
                    }
                    break;
                }
            }
        }
    }

    private void productListRequestSucceeded( System.Collections.Generic.List< GooglePurchase > purchases, System.Collections.Generic.List< GoogleSkuInfo > skus )
    {
        Log("productListReceivedEvent productList.Count: " + skus.Count );

        // Throws before validating anything when the counts differ, which leaves the
        // authentication stage unchanged.
        if( skus.Count != m_data.Count )
        {
            throw new Exception( "The number of products returned from the store(" + skus.Count + ")does not match the number we read from our setup file(" + m_data.Count + ")" );
        }

        int numValidated = 0;
        foreach( GoogleSkuInfo sku in skus )
        {
            foreach( KeyValuePair< int, InAppPurchaseData_c > kvp in m_data )
            {
                if( kvp.Value.m_inAppPurchaseExternalId == sku.productId )
                {
                    Log( string.Format( "{0} progress authenticated.", kvp.Value.m_inAppPurchaseExternalId ) );
                    kvp.Value.m_validated = true;
                    // The SKU is kept for GetPriceAsString, GetPrice and GetTitle.
                    kvp.Value.m_googleProduct = sku;
                    numValidated++;
                    break;
                }
            }
        }

        // Called after validation so the validated check in RefreshTransactionsList passes for
        // returned products.
        RefreshTransactionsList( purchases );

        string[] productList = new string[ m_data.Count ];
        int i = 0;
        foreach( KeyValuePair< int, InAppPurchaseData_c > kvp in m_data )
        {
            productList[ i++ ] = kvp.Value.m_inAppPurchaseExternalId;
        }
    
        // A SKU with no matching entry leaves the count short. For example, 3 entries and 3 SKUs
        // with one unknown id give 2 and throw. Counts and validation flags are already updated by
        // then, but AS_SUCCESS is never reached.
        if( numValidated != m_data.Count )
        {
            throw new Exception( "The number of products validated(" + numValidated + ")does not match the number we read from our setup file(" + m_data.Count + ")" );
        }
    
        m_authenticationStage = AuthenticationStage_e.AS_SUCCESS;
    }

    public override void PurchaseThing( int thingToPurchase, int numberToPurchase, InAppPurchaseResultDelegate purchaseResultDelegate )
    {
        m_purchaseResultDelegate = purchaseResultDelegate;
        // In AS_FAIL_RESTORATION, the request is stored as a pending purchase while the store
        // history is read again, and the stage becomes AS_RESTORING. PurchaseSucceededEvent then
        // answers it.
        if( m_authenticationStage == AuthenticationStage_e.AS_FAIL_RESTORATION )
        {
            Log( "Tried to buy something wehn we don't have purchase history, attempting to grab it now" );
            m_pendingInAppPurchase = new InAppPurchaseData_c();
            m_pendingInAppPurchase.m_inAppPurchaseInternalId = thingToPurchase;
            m_pendingInAppPurchase.m_inAppPurchaseExternalId = m_data[ thingToPurchase ].m_inAppPurchaseExternalId;
            m_pendingInAppPurchase.m_numPurchased = numberToPurchase;
            ReadInAppPurchasesFromStore();
            m_authenticationStage = AuthenticationStage_e.AS_RESTORING;
        }
        else if( m_authenticationStage != AuthenticationStage_e.AS_SUCCESS || IABSupported == false )
        {
            if( m_purchaseResultDelegate != null )
            {
                m_purchaseResultDelegate( InAppPurchaseResult_e.IAR_NO_CONNECT_TO_SERVERS );
            }
        }
        else
        {
            Log( "Trying to purchase product: " + m_data[ thingToPurchase ].m_inAppPurchaseExternalId);
            if( numberToPurchase > 1 )
            {
                // Only logs; the store call below still buys a single unit.
                DebugOut.LogError( "Can only purchase one thing at a time on android!!!!" );
            }
            GoogleIAB.purchaseProduct( m_data[ thingToPurchase ].m_inAppPurchaseExternalId );
        }
    }
    
    private void PurchaseSucceededEvent( GooglePurchase purchase )
    {
        Log( "purchased product: " + purchase );

        string title = string.Empty;
        foreach( KeyValuePair< int, InAppPurchaseData_c > kvp in m_data )
        {
            if( kvp.Value.m_googleProduct.productId == purchase.productId )
            {
                title = kvp.Value.m_googleProduct.title;
                break;
            }
        }

        // Increments the first entry whose external id matches the purchased product.
        foreach( KeyValuePair< int, InAppPurchaseData_c > kvp in m_data )
        {
            if( kvp.Value.m_inAppPurchaseExternalId == purchase.productId )
            {
                kvp.Value.m_numPurchased++;
                break;
            }
        }

        // A result goes out only in AS_SUCCESS, or while restoring when the product matches the
        // pending one. That pending case reports IAR_ALREADY_PURCHASED once and clears the pending
        // purchase. In other stages the count changes without a report.
        if( m_purchaseResultDelegate != null )
        {
            if( m_authenticationStage == AuthenticationStage_e.AS_SUCCESS )
            {
                m_purchaseResultDelegate( InAppPurchaseResult_e.IAR_SUCCESS );
            }
            else if( m_authenticationStage == AuthenticationStage_e.AS_RESTORING && m_pendingInAppPurchase != null && m_pendingInAppPurchase.m_inAppPurchaseExternalId == purchase.productId )
            {
                Log( "purchaseSuccessful while AS_RESTORING so telling the game it's already purchased" );
                m_purchaseResultDelegate( InAppPurchaseResult_e.IAR_ALREADY_PURCHASED );
                m_pendingInAppPurchase = null;
            }
        }
    }

    private void productPurchaseAwaitingConfirmationEvent( string purchaseData, string signature )
    {
        // Only logs the purchase data and signature; nothing here checks the signature.
        Log( "purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature );
    }

    public override string GetPriceAsString( int thingToPurchase )
    {
        string priceAsString = string.Empty;
        // The store's price string is returned only for validated entries; otherwise the result is
        // empty, with a warning that tells an unvalidated entry apart from an unknown id.
        if( m_data.ContainsKey( thingToPurchase ) && m_data[ thingToPurchase ].m_validated )
        {
            priceAsString = m_data[ thingToPurchase ].m_googleProduct.price;
        }
        else if( m_data.ContainsKey( thingToPurchase ) )
        {
            DebugOut.LogWarning( string.Format( "Couldn't get privce for item #{0}, not validated", thingToPurchase ) );
        }
        else
        {
            DebugOut.LogWarning( string.Format( "Couldn't get price for item #{0}, not in m_data", thingToPurchase ) );
        }
        return priceAsString;
    }

    protected override float GetPrice( int thingToPurchase )
    {
        float priceAsAmount = 0.0f;
        if( m_data.ContainsKey( thingToPurchase ) && m_data[ thingToPurchase ].m_validated )
        {
            // Parses with currency style under the invariant culture, so "1,234.50" gives 1234.5.
            // A failed parse logs and returns 0, as unvalidated and unknown items also do.
            if( float.TryParse( m_data[ thingToPurchase ].m_googleProduct.price, NumberStyles.Currency, CultureInfo.InvariantCulture, out priceAsAmount ) )
            {
                return priceAsAmount;
            }
            else
            {
                DebugOut.LogWarning( "Unable to parse " + m_data[ thingToPurchase ].m_googleProduct.price );
            }
        }
        else if( m_data.ContainsKey( thingToPurchase ) )
        {
            DebugOut.LogWarning( string.Format( "Couldn't get privce for item #{0}, not validated", thingToPurchase ) );
        }
        else
        {
            DebugOut.LogWarning( string.Format( "Couldn't get price for item #{0}, not in m_data", thingToPurchase ) );
        }
        return priceAsAmount;
    }

    public override string GetTitle( int thingToPurchase )
    {
        string titleAsString = string.Empty;
        // Same lookup rules as GetPriceAsString, reading the SKU title.
        if( m_data.ContainsKey( thingToPurchase ) && m_data[ thingToPurchase ].m_validated )
        {
            titleAsString = m_data[ thingToPurchase ].m_googleProduct.title;
        }
        else if( m_data.ContainsKey( thingToPurchase ) )
        {
            DebugOut.LogWarning( string.Format( "Couldn't get title for item #{0}, not validated", thingToPurchase ) ); 
        }
        else
        {
            DebugOut.LogWarning( string.Format( "Couldn't get title for item #{0}, not in m_data", thingToPurchase ) );
        }
        return titleAsString;
    }

    public System.Collections.Generic.List<int> GetActivePurchases()
    {
        System.Collections.Generic.List<int> retVal = new System.Collections.Generic.List<int>();
        foreach( KeyValuePair< int, InAppPurchaseData_c > kvp in m_data )
        {
            // Reads m_active, which nothing in this class sets.
            if( kvp.Value.m_active )
            {
                retVal.Add( kvp.Value.m_inAppPurchaseInternalId );
            }
        }
        return retVal;
    }
}
