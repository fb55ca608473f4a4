/// <summary>
/// One product of the store: our id for it, the store's id for it, and what the store told us about it.
/// </summary>
public class InAppPurchaseData_c
{
    public int m_inAppPurchaseInternalId;
    /// <summary>
    /// Starts as an empty string rather than null.
    /// </summary>
    public string m_inAppPurchaseExternalId = string.Empty;
    public int m_numPurchased = 0;
    public bool m_validated = false;
    public bool m_active = false;
    public GoogleSkuInfo m_googleProduct;
}
