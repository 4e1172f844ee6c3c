/*
 * Map marker for a deal. Assigning CurrentDeal shows or hides the marker and sets its sprite from
 * the deal's event, and clicking activates the deal.
 */
using UnityEngine;

public class UiProvinceDeal : BaseHoveClickObject
{
  [SerializeField] private GameObject objectToHide;
  [SerializeField] private SimpleSprite mapDealSpriteMesh;

  private MapDeal currentDeal;

  public GameObject ObjectToHide
  {
    get { return objectToHide; }
    set { objectToHide = value; }
  }

  public MapDeal CurrentDeal
  {
    get { return currentDeal; }
    // Every assignment runs UpdateDeal, so setting null hides the marker.
    set { currentDeal = value; UpdateDeal(); }
  }

  public bool IsActive
  {
    get { return objectToHide.activeSelf; }
    // The setter can show the marker only while a deal is set; it does not recheck the deal's
    // player as UpdateDeal does.
    set { SetObjectActive(objectToHide, CurrentDeal != null && value); }
  }

  public override void OnClick()
  {
    if (CurrentDeal != null)
    {
      CurrentDeal.Activate();
    }
  }
  
  private void UpdateDeal()
  {
    // A deal counts as valid only when it has a player and that player's NoneExist is false.
    var isValid = CurrentDeal != null && CurrentDeal.Player != null && !CurrentDeal.Player.NoneExist;
    SetObjectActive(objectToHide, isValid);

    if (isValid && CurrentDeal != null)
    {
      mapDealSpriteMesh.SetSprite(CurrentDeal.CurrentEvent.eventSprite, false);
    }
  }

  private void SetObjectActive(GameObject currentObject, bool setActive)
  {
    if (currentObject.activeSelf != setActive)
      currentObject.SetActive(setActive);
  }
}
