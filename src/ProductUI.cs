using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// One product entry of the purchase popup.
/// </summary>
public class ProductUI : MonoBehaviour
{
    public string ProductID { get; private set; }

    public void SetProduct(Product product, Action<string> onBuyClick)
    {
        throw new NotImplementedException();
    }
}
