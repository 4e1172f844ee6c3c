/*
 * Shows how the current HDI level changes project implementation time and unit recruitment time.
 * Each modifier is read from a curve evaluated at the HDI level, and GetValue formats it as a
 * signed percentage.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiBonusFromHDI : UiBasicView
{
    [SerializeField]
    private Text projectsTimeText;

    [SerializeField]
    private Text unitsTimeText;

    /// <summary>
    /// The default of -100 converts the fraction to percent and flips its sign.
    /// </summary>
    [SerializeField]
    private float percentageMultiplier = -1 * 100f;

    [SerializeField]
    private string floatFormat = "F2";

    [SerializeField]
    private string textFormat = "{0}{1}%";

    private string plusSymbol = "+";


    public override void UpdateMe()
    {
        ProgramManager programManager = GlobalManager.Instance.programs;
        int currHDI = CurrentPlayer.Economy.HDI.HdiLevel;

        float programTimeModifier = programManager.ProjectImplementationTimeModifierToHDI.Evaluate(currHDI);

        string percentageValue = GetValue(programTimeModifier);

        projectsTimeText.text = percentageValue;

        WarManager warManager = GlobalManager.Instance.war;
        programTimeModifier = warManager.UnitRecruitmentTimeModifierToHDI.Evaluate(currHDI);

        percentageValue = GetValue(programTimeModifier);

        unitsTimeText.text = percentageValue;
    }

    private string GetValue(float percentage)
    {
        // Example: 0.05 times -100 gives -5, shown as "-5.00%"; -0.1 gives 10, shown as "+10.00%".
        // The plus sign is added only above zero, negatives get their minus from ToString, and
        // zero has no sign.
        float currProgramValueTime = percentage * percentageMultiplier;
        string percentageValue = currProgramValueTime.ToString(floatFormat);
        string plusOrMinusSymbol = currProgramValueTime > 0f ? plusSymbol : string.Empty;
        percentageValue = string.Format(textFormat, plusOrMinusSymbol, percentageValue);

        return percentageValue;
    }
}
