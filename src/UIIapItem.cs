using UnityEngine;

/// <summary>
/// UIIapItem.
/// UI for item in iap shop.
/// </summary>
public class UIIapItem : MonoBehaviour 
{
    public UILabel m_freeText;      // "FREE"
    public UILabel m_amountText;    // RiceBall amount.
    public UILabel m_priceText;     // Price of item.

    /// <summary>
    /// Set price of item.
    /// </summary>
    /// <param name="price">Price.</param>
    public void setPrice(string price)
    {
        // Drops whole-unit cents, so "$1.00" becomes "$1" while "1.99" is unchanged.
        price = price.Replace(".00", string.Empty);
        m_priceText.text = price;
    }
}
