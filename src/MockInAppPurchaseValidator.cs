/*
 * Implements the purchase validator with no store behind it. Setup and close do nothing, every
 * purchase succeeds at once, and price and title are fixed.
 */
using UnityEngine;

public class MockInAppPurchaseValidator : BaseInAppPurchaseValidator 
{
    protected override void Awake()
    {

    }

    protected override void PlatformSpecificSetup()
    {

    }

    protected override void PlatformSpecificRestoreTransactions()
    {
        // Called without a null check, so the base class must set the delegate before restoring.
        m_restoreTransactionCompleteDelegate();
    }

    protected override void Close()
    {

    }

    protected override void PlatformSpecificRequestProductData( string[] productIdentifiers )
    {
        // Unity's Invoke calls the method by name after a quarter second, so renaming
        // PushAuthStageToSuccess stops the stage from ever reaching success.
        Invoke( "PushAuthStageToSuccess", 0.25f );
    }

    private void PushAuthStageToSuccess()
    {
        m_authenticationStage = AuthenticationStage_e.AS_SUCCESS;
    }

    public override void PurchaseThing( int thingToPurchase, int numberToPurchase, InAppPurchaseResultDelegate purchaseResultDelegate )
    {
        // numberToPurchase is ignored, and the delegate is called synchronously.
        purchaseResultDelegate( InAppPurchaseResult_e.IAR_SUCCESS );
    }

    public override string GetPriceAsString( int thingToPurchase )
    {
        return "Â£0.01";
    }

    protected override float GetPrice( int thingToPurchase )
    {
        return 0.01f;
    }

    public override string GetTitle( int thingToPurchase )
    {
        return "Mock In App Purchase";
    }
}
