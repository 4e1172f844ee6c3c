/*
 * Shows or hides the linked object to match the toggle, calling SetActive only when the state
 * actually differs.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiStatisticsCategoryButton : MonoBehaviour
{
  [SerializeField]
  private GameObject objectToShow;

  [SerializeField]
  private Toggle toggleToUse;

  public void OnToggle()
  {
    bool newState = toggleToUse.isOn;
    if(objectToShow.activeSelf != newState)
    {
      objectToShow.SetActive(newState);
    }
  }
}
