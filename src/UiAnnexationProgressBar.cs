/*
 * Tooltip-bearing bar showing an annexation program's progress. SetAnnexationProgramProcess must
 * run before the tooltip appears, since SetupTooltip reads that process.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiAnnexationProgressBar : UiBasicTooltip
{
    [SerializeField]
    private Image progressBarImage;

    private ProgramInProcess annexationProgramProcess;

    public UiAnnexationProgressBar()
    {

    }

    public void SetAnnexationProgramProcess(ProgramInProcess programProcess)
    {
        this.annexationProgramProcess = programProcess;
        // The fill is the inverse of the stage value: a stage of 0.25 fills 0.75 of the bar.
        progressBarImage.fillAmount =  1f - this.annexationProgramProcess.GetProceessStage();
    }

    protected override bool SetupTooltip()
    {
        if(!ShowBasicTooltip())
        {
            // When the basic tooltip is off, the first line is blanked and false is returned.
            CurrTooltip.SetLine(string.Empty, null);
            return false;
        }

        CurrTooltip.Clear();
        CurrTooltip.SetLine(string.Empty, null);
        CurrTooltip.AddLine(annexationProgramProcess.GetStringWhenDone(), null, false);
        return true;
    }
}
