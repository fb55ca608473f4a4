// Stand-in for Prime31's GoogleSkuInfo (Google Play In-App Billing plug-in for Android): a product's store details.
public class GoogleSkuInfo
{
    public string productId;
    public string title;
    public string price;
}
