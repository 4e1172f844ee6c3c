using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Window of a running theatre of war: score, operations and units.
/// </summary>
public class UiRunningTheatreView : UiBaseWindow
{
    public Text enemyName;
    public Text score;
    public Slider scoreBar;
    public Text provinceName;
    public Text currentOperation;
    public Slider operationState;
    public Transform unitsRoot;
    public UiTheatreUnitRow unitRowPrefab;
    public Transform operationsRoot;
    public UiTheatreOperationRow operationRowPrefab;
    public Button retreatButton;
    public Button supportRiotButton;

    List<UiTheatreUnitRow> unitRows = new List<UiTheatreUnitRow>();
    List<UiTheatreOperationRow> operationRows = new List<UiTheatreOperationRow>();
    TheatreParticipator participator;

    /// <summary>The theatre shown.</summary>
    public TheatreOfWar CurTheatre { get; private set; }

    /// <summary>While true, the player cannot start operations.</summary>
    public bool IsLocked { get; set; }

    public override void OnSpawn()
    {
        UnityUiRoot.Instance.RunningTheatreWindow = this;
    }

    /// <summary>
    /// Shows the theatre from the player's side, or from the side of the rebels the player
    /// supports.
    /// </summary>
    public void Show(TheatreOfWar theatre)
    {
        CurTheatre = theatre;
        participator = theatre.GetParticipator(HumanPlayer);
        if (participator == null)
        {
            participator = theatre.LeftSidePlayer.IsRiotControlledByHuman ? theatre.LeftSidePlayer : theatre.RightSidePlayer;
        }

        List<MilitaryUnit> units = GlobalManager.Instance.Data.units;
        for (int i = 0; i < units.Count; i++)
        {
            if (unitRows.Count <= i)
            {
                UiTheatreUnitRow row = Instantiate(unitRowPrefab);
                row.transform.SetParent(unitsRoot);
                unitRows.Add(row);
            }
            unitRows[i].Setup(participator, units[i]);
        }

        List<Operation> operations = GlobalManager.Instance.war.operations;
        for (int i = 0; i < operations.Count; i++)
        {
            if (operationRows.Count <= i)
            {
                UiTheatreOperationRow row = Instantiate(operationRowPrefab);
                row.transform.SetParent(operationsRoot);
                operationRows.Add(row);
            }
            operationRows[i].Setup(this, operations[i]);
        }
        UpdateView();
        Show();
    }

    /// <summary>
    /// A theatre that has ended closes its window.
    /// </summary>
    protected override void OnGuiUpdate()
    {
        if (CurTheatre.TheatreState == TheatreOfWar.State.WasEnded)
        {
            HideWindow();
            return;
        }
        UpdateView();
    }

    /// <summary>
    /// An operation button: starts the operation when the player has none running and may start
    /// this one.
    /// </summary>
    public void StartOperation(Operation operation)
    {
        if (IsLocked || participator.CurrentOperation != null || !participator.GetAvailableOperations().Contains(operation))
        {
            return;
        }
        CurTheatre.StartOperation(operation, participator);
    }

    /// <summary>
    /// The retreat button: the running operation is given up and the enemy wins it.
    /// </summary>
    public void RetreatOperation()
    {
        if (IsLocked || participator.CurrentOperation == null)
        {
            return;
        }
        participator.CurrentOperation.OperationRetreat(participator, true);
    }

    /// <summary>
    /// The peace button: the peace negotiation of this war.
    /// </summary>
    public void ProposePeace()
    {
        GlobalManager.Instance.war.TryEndWar(CurTheatre.War, HumanPlayer);
    }

    /// <summary>
    /// The support button of rebels the player controls.
    /// </summary>
    public void SupportRiot()
    {
        participator.SupportRiotArmy();
    }

    void UpdateView()
    {
        enemyName.text = participator.Opponent.Player.Country.interialName;
        int progress = CurTheatre.GetProgressForParticipator(participator);
        CheckAndSetLabel(score, progress);
        scoreBar.value = (float)(TheatreOfWar.ScoreToWinTheatre + progress) / (2 * TheatreOfWar.ScoreToWinTheatre);
        provinceName.text = CurTheatre.OperatingProvince != null ? CurTheatre.OperatingProvince.Prov.interialName : string.Empty;

        OperationOfWar running = participator.CurrentOperation;
        currentOperation.text = running != null ? running.OperationDefinition.interialName : string.Empty;
        operationState.value = running != null ? (running.WasStarted ? (running.State + 100f) / 200f : running.GetInplementationState()) : 0f;
        retreatButton.interactable = running != null && !IsLocked;
        supportRiotButton.gameObject.SetActive(participator.IsRiotControlledByHuman);

        for (int i = 0; i < unitRows.Count; i++)
        {
            unitRows[i].Refresh();
        }

        Dictionary<Operation, float> ratios = CurTheatre.GetForcesPowerRatio(participator);
        List<Operation> available = participator.GetAvailableOperations();
        for (int i = 0; i < operationRows.Count; i++)
        {
            Operation operation = operationRows[i].CurrentOperation;
            bool show = running == null && available.Contains(operation);
            operationRows[i].gameObject.SetActive(show);
            if (show)
            {
                operationRows[i].Refresh(ratios.ContainsKey(operation) ? ratios[operation] : 0f);
            }
        }
    }
}
