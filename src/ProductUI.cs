using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// One product entry of the purchase popup.
/// </summary>
public class ProductUI : MonoBehaviour
{
    [SerializeField]
    private Text titleLabel;

    [SerializeField]
    private Text priceLabel;

    [SerializeField]
    private Button buyButton;

    [SerializeField]
    private GameObject purchasedMark;

    private Action<string> buyClick;

    public string ProductID { get; private set; }

    /// <summary>
    /// A product with a receipt is owned: it shows as purchased and cannot be bought again.
    /// </summary>
    public void SetProduct(Product product, Action<string> onBuyClick)
    {
        ProductID = product.definition.id;
        buyClick = onBuyClick;
        titleLabel.text = product.metadata.localizedTitle;
        priceLabel.text = product.metadata.localizedPriceString;
        buyButton.interactable = !product.hasReceipt;
        purchasedMark.SetActive(product.hasReceipt);
    }

    public void BuyClick()
    {
        if (buyClick != null)
        {
            buyClick(ProductID);
        }
    }
}
