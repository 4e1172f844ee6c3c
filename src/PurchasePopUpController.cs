/*
 * Shows a purchase popup with one ProductUI clone for each product known to the Purchaser
 * singleton. Each clone buys its product ID when clicked. While the popup is enabled it listens
 * for completed purchase processing and refreshes the matching entries, and it stops listening on
 * disable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class PurchasePopUpController : MonoBehaviour {

	[SerializeField]
	private RectTransform content;

	[SerializeField]
	private GameObject product;
	
	public RectTransform Content
	{
		get { return content; }
	}

	public GameObject ProductIAP 
	{
		get
		{
			return product;
		}
	}

	List<Product> Products { get; set; }

	public void ClosePopUp()
	{
		DestroyImmediate(gameObject);
	}

	protected virtual void OnEnable()
	{
		if (Purchaser.Instance != null)
		{
			// If Purchaser.Instance is null, Products keeps its previous value and no handler is
			// attached.
			Products = Purchaser.Instance.Products;
            Purchaser.Instance.OnPurchaseProcessingComplete += PurchaseProcessingCompleteHandler;
            
        }
		// Entries are instantiated on every enable, under Content.
		InitializeProducts();
	}

	protected virtual void OnDisable()
	{
        if (Purchaser.Instance != null)
		{
            Purchaser.Instance.OnPurchaseProcessingComplete -= PurchaseProcessingCompleteHandler;
        }
	}

    private void PurchaseProcessingCompleteHandler(Product p)
    {
        var productUIArray = Content.GetComponentsInChildren<ProductUI>();
        for (int i = 0; i < productUIArray.Length; i++)
        {
            // Every child whose ProductID matches the processed product is refreshed, not just the
            // first one.
            if (productUIArray[i].ProductID == p.definition.id)
                productUIArray[i].SetProduct(p, PurchaseButtonClick);
        }
    }


	void InitializeProducts()
	{
		if (Products == null)
		{
			return;
		}
		for (int i = 0; i < Products.Count; i++)
		{
            GameObject o = Instantiate(ProductIAP.gameObject);
            // The scale is reset after reparenting because SetParent keeps the world scale by
            // default.
            o.transform.SetParent(Content);
			o.transform.localScale = Vector3.one;
			o.SetActive(true);
			ProductUI productUi = o.GetComponent<ProductUI>();
			productUi.SetProduct(Products[i], PurchaseButtonClick);
		}
	}

	private void PurchaseButtonClick(string obj)
	{
		Purchaser.Instance.BuyProductID(obj);
	}

}
