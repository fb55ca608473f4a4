// Stand-in for Prime31's GooglePurchase (Google Play In-App Billing plug-in for Android): a purchase record.
public class GooglePurchase
{
    public enum GooglePurchaseState
    {
        Purchased,
        Canceled,
        Refunded
    }

    public string productId;
    public GooglePurchaseState purchaseState;

    public override string ToString()
    {
        return string.Format("<GooglePurchase> productId: {0}, purchaseState: {1}", productId, purchaseState);
    }
}
