using UnityEngine;

/// <summary>
/// Placeholder for an unfilled member slot; clicking it currently does nothing.
/// </summary>
public class StockExchangeEmptySlotView : MonoBehaviour
{
  public StockExchangeMembersView CurrentView { get; set; }

  public void OnSlotClick()
  {
  }
}
