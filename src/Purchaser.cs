using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// In-app purchases through Unity IAP: the store's products and buying one.
/// </summary>
public class Purchaser : MonoBehaviour
{
    public static Purchaser Instance { get; private set; }

    public List<Product> Products { get; private set; }

    public event Action<Product> OnPurchaseProcessingComplete;

    public void BuyProductID(string productId)
    {
        throw new NotImplementedException();
    }
}
