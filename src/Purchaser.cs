/*
 * Buys non-consumable products through Unity IAP and exposes a single global instance. Awake
 * registers each configured id as NonConsumable and starts initialization. Unity IAP then calls
 * OnInitialized, which stores the controller and a snapshot of the products. Until that happens,
 * Products is null and BuyProductID only logs. Both a processed purchase and a failure raise
 * OnPurchaseProcessingComplete.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// In-app purchases through Unity IAP: the store's products and buying one.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
    public static Purchaser Instance { get; private set; }

    [SerializeField]
    private List<string> nonConsumableProductIds = new List<string>();

    private IStoreController storeController;

    public List<Product> Products { get; private set; }

    /// <summary>
    /// Raised when a purchase ends, bought or not; the product's receipt tells which.
    /// </summary>
    public event Action<Product> OnPurchaseProcessingComplete;

    private void Awake()
    {
        // A later Purchaser's Awake overwrites this. OnDestroy clears Instance only while it still
        // points to this object.
        Instance = this;
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        for (int i = 0; i < nonConsumableProductIds.Count; i++)
        {
            builder.AddProduct(nonConsumableProductIds[i], ProductType.NonConsumable);
        }
        // Initialization is asynchronous: the result arrives later through OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void BuyProductID(string productId)
    {
        // The controller stays null after a failed initialization as well, so buying then logs and
        // raises no event.
        if (storeController == null)
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
            return;
        }

        Product product = storeController.products.WithID(productId);
        if (product != null && product.availableToPurchase)
        {
            storeController.InitiatePurchase(product);
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Product not found or not available: " + productId);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        // The products are copied into a new list, so Products does not follow later changes to
        // the controller's collection.
        Products = new List<Product>(controller.products.all);
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        if (OnPurchaseProcessingComplete != null)
        {
            OnPurchaseProcessingComplete(e.purchasedProduct);
        }
        // Complete tells Unity IAP that the purchase is finished and should not be delivered
        // again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("OnPurchaseFailed: " + (product != null ? product.definition.id : "unknown") + ", " + failureReason);
        // If the product is null, nobody is notified, so listeners never learn of that failure.
        if (product != null && OnPurchaseProcessingComplete != null)
        {
            OnPurchaseProcessingComplete(product);
        }
    }
}
