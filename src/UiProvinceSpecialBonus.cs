/*
 * Tooltip for a province's special bonus, placed at the icon's screen position and shown only when
 * the province passed to Setup has a bonus.
 */
using UnityEngine;

public class UiProvinceSpecialBonus : UiBasicView
{
  private Province currProvince;

  protected override void Awake()
  {
  }

  public void Setup(Province province)
  {
    currProvince = province;
  }

  protected override Vector3 GetTooltipPos()
  {
    return GlobalManager.Instance.camSelector.Cam.WorldToScreenPoint(transform.position);
  }

  protected override bool SetupTooltip()
  {
    if (currProvince != null && currProvince.haveBonus)
    {
      CurrTooltip.Clear();
      CurrTooltip.SetLine();
      CurrTooltip.AddLine(currProvince.bonusText);

      return true;
    }

    return false;
  }
}
