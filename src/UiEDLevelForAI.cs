/*
 * Shows only the name of the checked player's economic development level; Start also looks up the
 * per-capita text by perCapitaKey.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiEDLevelForAI : UiBasicView {

    private string perCapita;

    [SerializeField]
    private string perCapitaKey = "PER_CAPITA";

    [SerializeField]
    private int floatingPoint = 2;

    private string FloatFormat
    {
        get
        {
            return "F" + floatingPoint;
        }
    }

    private void Start()
    {
        perCapita = LanguageManager.Instance.GetValue(perCapitaKey);
    }

    public override void UpdateMe()
    {
        Label.text = CurrentPlayer.Economy.EconomicDevelopment.EDLevel.interialName;
    }
}
