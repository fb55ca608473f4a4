// Stand-in for Prime31's GoogleIAB (Google Play In-App Billing plug-in for Android): a store that answers
// unpaid. init works, queryInventory answers the skus asked for with prices from a small table and the
// purchases made so far (none, unpaid); purchaseProduct fails. Only a test's own call to TestSetPaid(true)
// makes purchases succeed.
using System.Collections.Generic;

public class GoogleIAB
{
    // sku fragment (lower case) -> price; the first fragment the sku contains wins
    private static readonly string[,] s_prices =
    {
        { "2min", "£0.69" },
        { "5min", "£0.99" },
        { "1day", "£1.49" },
        { "3mtch", "£0.69" },
        { "5mtch", "£0.99" },
        { "impg", "£4.99" },
    };
    private const string DEFAULT_PRICE = "£1.99";

    private static bool s_paid = false;
    private static List<GooglePurchase> s_purchases = new List<GooglePurchase>();

    // Test hook: nothing in the game or the Player calls this.
    public static void TestSetPaid(bool paid)
    {
        s_paid = paid;
    }

    public static void init(string publicKey)
    {
        GoogleIABManager.BillingSupported();
    }

    public static void unbindService()
    {
    }

    public static void queryInventory(string[] skus)
    {
        List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
        foreach (string sku in skus)
        {
            GoogleSkuInfo info = new GoogleSkuInfo();
            info.productId = sku;
            info.title = sku;
            info.price = PriceOf(sku);
            infos.Add(info);
        }
        GoogleIABManager.QueryInventorySucceeded(new List<GooglePurchase>(s_purchases), infos);
    }

    public static void purchaseProduct(string sku)
    {
        if (!s_paid)
        {
            GoogleIABManager.PurchaseFailed("User canceled. (response: -1005:Payment not made)");
            return;
        }
        GooglePurchase purchase = new GooglePurchase();
        purchase.productId = sku;
        purchase.purchaseState = GooglePurchase.GooglePurchaseState.Purchased;
        s_purchases.Add(purchase);
        GoogleIABManager.PurchaseSucceeded(purchase);
    }

    private static string PriceOf(string sku)
    {
        string lower = sku.ToLowerInvariant();
        for (int i = 0; i < s_prices.GetLength(0); i++)
        {
            if (lower.Contains(s_prices[i, 0]))
            {
                return s_prices[i, 1];
            }
        }
        return DEFAULT_PRICE;
    }
}
