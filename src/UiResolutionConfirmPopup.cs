/*
 * Shows a confirmation popup before a resolution is proposed. When spawned, it registers itself
 * with the UI root, and each ShowConfirmPopup fills in the name, text and cost rows from a
 * ResolutionDefinition before showing. The confirm and cancel callbacks passed in are stored, so
 * each show replaces the previous pair. The matching click handler calls its callback and then
 * hides the window.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiResolutionConfirmPopup : UiBaseWindow
{
    [Serializable]
    public class CostObject
    {
        [SerializeField]
        private GameObject mainObject;
        [SerializeField]
        private Text costLabel;

        public GameObject MainObject
        {
            get { return mainObject; }
        }

        public Text CostLabel
        {
            get { return costLabel; }
        }

        /// <summary>
        /// A cost of zero hides the whole row. Any other value, negative included, shows the row
        /// with the number, so 250 shows "250".
        /// </summary>
        public void SetCost(int cost)
        {
            var isEqual = cost == 0;
            mainObject.SetActive(isEqual == false);

            if (isEqual == false)
            {
                costLabel.text = cost.ToString();
            }
        }
    }

    [SerializeField]
    private Text resolutionNameLabel;
    [SerializeField]
    private Text resolutionTextLabel;

    [SerializeField]
    private GameObject costsGrid;
    [SerializeField]
    private CostObject moneyObject;
    [SerializeField]
    private CostObject actionPointsObject;

    private System.Action confirmAction;
    private System.Action cancelAction;

    public override void OnSpawn()
    {
        // Other views reach this popup through the UI root, so ShowConfirmPopup callers need this
        // spawn to have happened first.
        UnityUiRoot.Instance.ResolutionConfirmPopup = this;
    }

    public void ShowConfirmPopup(ResolutionDefinition resolution, System.Action confirmAction = null, System.Action cancelAction = null)
    {
        if (resolution == null)
        {
            return;
        }

        this.confirmAction = confirmAction;
        this.cancelAction = cancelAction;

        var lan = LanguageManager.Instance;

        resolutionNameLabel.text = resolution.ResolutionName;
        resolutionTextLabel.text = resolution.ResolutionText;

        LoadCosts(resolution);

        Show();
    }

    public void OnConfirmClick()
    {
        if (confirmAction != null)
        {
            confirmAction();
        }

        HideWindow();
    }

    public void OnCancelClick()
    {
        if (cancelAction != null)
        {
            cancelAction();
        }

        HideWindow();
    }

    private void LoadCosts(ResolutionDefinition resolution)
    {
        // When both costs are zero the whole grid is hidden. Otherwise each row decides for
        // itself, so money 100 with 0 action points shows only the money row.
        if (resolution == null || (resolution.ActionPointsPropositionCost == 0 && resolution.PropositionCost == 0))
        {
            costsGrid.SetActive(false);
            return;
        }

        costsGrid.SetActive(true);
        moneyObject.SetCost(resolution.PropositionCost);
        actionPointsObject.SetCost(resolution.ActionPointsPropositionCost);
    }
}
