/*
 * Shows the current player's monthly BadBoy decrease, negated, followed by the month word looked
 * up once in Awake; a total of 3 reads "-3/" plus that word.
 */
using UnityEngine;

public class UiBadBoyDecrease : UiBasicView 
{
    [SerializeField]
    private string monthKey = "MONTH";

    private string monthText;

    protected override void Awake()
    {
        base.Awake();
        monthText = LanguageManager.Instance.GetValue(monthKey);
    }

    public override void UpdateMe()
    {
        Label.text = string.Format("{0}/{1}", -CurrentPlayer.BadBoy.BadBoyDecreaseTotal, monthText);
    }
}
