using UnityEngine;

/// <summary>
/// Placeholder for an unfilled member slot; clicking it opens the selection of countries to invite.
/// </summary>
public class StockExchangeEmptySlotView : MonoBehaviour
{
  public StockExchangeMembersView CurrentView { get; set; }

  public void OnSlotClick()
  {
    CurrentView.ShowCountrySelection();
  }
}
