using System;
using UnityEngine;

/// <summary>
/// The bar of side notification icons.
/// </summary>
public class UiSideNotificationBar : MonoBehaviour
{
    [SerializeField]
    private GameObject mobileAlternativePrefab;

    public GameObject MobileAlternativePrefab { get { return mobileAlternativePrefab; } }

    public void MoveFirstVisibleIconsIndex(UiBarScrollingArrowButton.ArrowSide side)
    {
        throw new NotImplementedException();
    }
}
