/*
 * Drives the window that lists a bloc's integration programs and its member countries. OnStart
 * builds one UiBlockIntegratorView row per integrator from the BlockManager. Each row sends clicks
 * back through SelectIntegrator, which fills the detail panel. On every GUI update the window
 * re-reads the bloc and refreshes the member rows. It then finds the integrator currently being
 * implemented, refreshes every row against it, and updates the detail panel and the activate
 * button. Setting CurrBlock rebuilds the member rows at once, and the window closes itself when
 * fewer than two players remain in the bloc.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DLC.NGO;
using DLC;

public class UiBlockIntegrationWindow : UiBaseWindow
{
    [SerializeField]
    private Text neededRelation;

    [Space]
    [SerializeField]
    private GameObject integratorListRoot;

    [SerializeField]
    private UiBlockIntegratorView integratorPrefab;

    [Space]
    [SerializeField]
    private GameObject contriesListRoot;

    [SerializeField]
    private UiBlockMemberView countryPrefab;

    [Header("Integrator Program")]
    [Space]
    [SerializeField]
    private Text currentIntegratorTitle;

    [SerializeField]
    private Text currentIntegratorDesctiption;

    [SerializeField]
    private Image currentIntegratorIcon;

    [SerializeField]
    private Text currentIntegratorNeededReation;

    [SerializeField]
    private Image currentIntegratorProgress;

    [SerializeField]
    private Text currentIntegratorTime;

    [SerializeField]
    private GameObject effectsListRoot;

    [SerializeField]
    private UiEffectIcon effectPrefab;
    
    [SerializeField]
    private GameObject annexationIntegrationStatusPanel;

    [SerializeField]
    private Text blocIntegrationPercentageText;
    
    [SerializeField]
    private Image blocIntegrationBar;

    [Space]
    [SerializeField]
    private Button activateButton;

    [SerializeField]
    private Text activateButtonText;

    [Space]
    public string activateProgramKey;
    public string refuseProgramKey;
    public string deactivateProgramKey;

    /// <summary>
    /// Stays null until CurrBlock is assigned, and OnGuiUpdate does nothing while it is null.
    /// </summary>
    private Block currBlock;
    /// <summary>
    /// Pools of spawned UI instances. They only grow, and surplus entries are hidden and reused
    /// instead of being destroyed.
    /// </summary>
    private List<UiEffectIcon> effects = new List<UiEffectIcon>();
    private List<UiBlockIntegratorView> integrators = new List<UiBlockIntegratorView>();
    private List<UiBlockMemberView> members = new List<UiBlockMemberView>();
    
    // other
    private string activateProgramString;
    /// <summary>
    /// These hold the localized button labels resolved in OnSpawn. RefreshCurrentIntegrator only
    /// switches between these cached strings.
    /// </summary>
    private string refuseProgramString;
    private string deactivateProgramString;

    // properties
    public Block CurrBlock
    {
        get { return this.currBlock; }
        // Precondition: value must be non-null, because RefreshCountries reads PlayersInBlock at
        // once.
        set
        {
            this.currBlock = value;
            this.RefreshCountries();
        }
    }

    /// <summary>
    /// Holds the row the user picked. CurrentIntegrator keeps that row's integrator so the detail
    /// panel can follow it.
    /// </summary>
    public UiBlockIntegratorView SelectedBlockIntegrator { get; private set; }

    private BlockIntergrator CurrentIntegrator { get; set; }

    public override void OnSpawn()
    {
        UnityUiRoot.Instance.BlockWindow = this;

        LanguageManager langMgr = LanguageManager.Instance;
        this.activateProgramString = langMgr.GetValue(this.activateProgramKey);
        this.refuseProgramString = langMgr.GetValue(this.refuseProgramKey);
        this.deactivateProgramString = langMgr.GetValue(this.deactivateProgramKey);
    }

    /// <summary>
    /// Ignores a null view, and a row whose Load has not run yet and so has no integrator.
    /// </summary>
    public void SelectIntegrator(UiBlockIntegratorView guiIntegrator)
    {
        if (guiIntegrator != null && guiIntegrator.CurrIntegrator != null)
        {
            this.SelectedBlockIntegrator = guiIntegrator;
            this.CurrentIntegrator = this.SelectedBlockIntegrator.CurrIntegrator;
            this.SetCurrentIntegrator();
        }
    }

    /// <summary>
    /// LoadIntegrators runs only here, so the row list reflects the integrators the manager holds
    /// at start.
    /// </summary>
    protected override void OnStart()
    {
        this.LoadIntegrators();
        this.annexationIntegrationStatusPanel.SetActive(DlcManager.IsDlcAvailable(DlcManager.EDlcType.NGO) && !NgoManager.IsNgoDisabled);
    }

    protected override void OnBeforeShowWindow()
    {
        base.OnBeforeShowWindow();

        // On first opening, the first row is selected by default so the detail panel is not empty.
        if (this.SelectedBlockIntegrator == null && this.integrators.Count > 0)
        {
            this.SelectIntegrator(this.integrators[0]);
        }

        if (GlobalManager.Instance != null && GlobalManager.Instance.blocks != null)
        {
            // Asks the bloc manager to recalculate integrator bonuses before the window is shown.
            GlobalManager.Instance.blocks.CalculateBonusIntegrator(null);
        }
    }

    protected override void OnGuiUpdate()
    {
        if (this.currBlock == null)
        {
            return;
        }

        this.neededRelation.text = this.currBlock.MinimumNeededRelation.ToString("F0");
        this.RefreshCountries();

        // If several integrators were implementing, the loop keeps the last one found. Rows and
        // the detail panel treat only that one as the active implementation.
        UiBlockIntegratorView currentImplemtiingIntegrator = null;

        for (int i = 0; i < this.integrators.Count; i++)
        {
            if (this.integrators[i].CurrIntegrator != null && this.integrators[i].CurrIntegrator.CurrState == BlockIntergrator.State.inplementing)
            {
                currentImplemtiingIntegrator = this.integrators[i];
            }
        }

        // Every row gets the same reference, so each can tell whether a different row is the one
        // being implemented and gray itself.
        for (int i = 0; i < this.integrators.Count; i++)
        {
            this.integrators[i].Refresh(this.currBlock, currentImplemtiingIntegrator);
        }

        this.RefreshCurrentIntegrator(currentImplemtiingIntegrator);

        // Closing here does not stop this update, so the integration status below is still
        // refreshed this frame.
        if (this.currBlock.PlayersInBlock.Count < 2)
        {
            this.HideWindow();
        }

        if (DlcManager.IsDlcAvailable(DlcManager.EDlcType.NGO) && !NgoManager.IsNgoDisabled)
        {
            this.RefreshIntegrationStatus();
        }
    }

    /// <summary>
    /// Points are clamped to 0..1 for both the bar and the text. For example, 0.456 fills the bar
    /// to 0.456 and reads "46%", and 1.3 shows a full bar and "100%".
    /// </summary>
    private void RefreshIntegrationStatus()
    {
        this.blocIntegrationBar.fillAmount = Mathf.Clamp01(currBlock.BlocIntegrationPoints);
        this.blocIntegrationPercentageText.text = (Mathf.Clamp01(currBlock.BlocIntegrationPoints) * 100).ToString("F0") + "%";
    }

    private void SetCurrentIntegrator()
    {
        // Fills the static details. The time label is set here only for the ready state, and the
        // other states get their time on the next RefreshCurrentIntegrator.
        if (this.CurrentIntegrator != null)
        {
            this.currentIntegratorTitle.text = this.CurrentIntegrator.interialName;
            this.currentIntegratorDesctiption.text = this.CurrentIntegrator.description;
            this.currentIntegratorIcon.sprite = this.CurrentIntegrator.spriteIcon;
            this.currentIntegratorNeededReation.text = this.CurrentIntegrator.addedMinimalBlockRelation.ToString("F0");

            if (this.CurrentIntegrator.CurrState == BlockIntergrator.State.ready)
            {
                this.currentIntegratorTime.text = GlobalManager.Instance.blocks.itegratorInplementationDuration.ToString();
            }

            // The effects shown are the leader's, not reverted and without tooltips. They go into
            // this window's own effect pool through the selected row, so the values use that row's
            // bloc.
            SelectedBlockIntegrator.RefreshEffects(false, this.effects, this.CurrentIntegrator.effectsForLeader, this.effectsListRoot, this.effectPrefab, false);
        }
    }

    private void SetButtonActive(bool isActive)
    {
        // Writes only when the state changes, so the tint is not reset every frame. An enabled
        // button is white and a disabled one is gray.
        if (this.activateButton.interactable != isActive)
        {
            this.activateButton.interactable = isActive;

            if (isActive)
            {
                this.activateButton.targetGraphic.color = Color.white;
            }
            else
            {
                this.activateButton.targetGraphic.color = Color.gray;
            }
        }
    }

    /// <summary>
    /// Maps the selected integrator's state to the time text, the progress bar, the button label
    /// and whether the button is enabled. It compares the selected row with the row currently
    /// implementing.
    /// </summary>
    private void RefreshCurrentIntegrator(UiBlockIntegratorView currentImplementing)
    {
        if (this.CurrentIntegrator != null)
        {
            BlockManager blocksMgr = GlobalManager.Instance.blocks;
            int timeLeft = this.CurrentIntegrator.GetTimeToBeReady();

            if(this.CurrentIntegrator.CurrState == BlockIntergrator.State.ready)
            {
                // Shows the full implementation length and hides the bar. The button is enabled
                // unless a different row is already implementing, because only one program can be
                // started at a time.
                this.currentIntegratorTime.text = blocksMgr.itegratorInplementationDuration.ToString();
                this.currentIntegratorProgress.fillAmount = 0;
                this.currentIntegratorProgress.gameObject.SetActive(false);

                this.activateButtonText.text = this.activateProgramString;
                // Other implemeting 
                if(currentImplementing != null && currentImplementing != this.SelectedBlockIntegrator)
                {
                    SetButtonActive(false);
                }
                else
                {
                    SetButtonActive(true);
                }
            }
            else if(this.CurrentIntegrator.CurrState == BlockIntergrator.State.inplementing)
            {
                this.currentIntegratorTime.text = timeLeft.ToString();
                // The bar fills as time runs out. With a duration of 10 and timeLeft of 4, the
                // fill is 1 - 0.4 = 0.6. The refuse button is enabled only on the row being
                // implemented.
                this.currentIntegratorProgress.fillAmount = 1 - (float)timeLeft / blocksMgr.itegratorInplementationDuration;
                this.currentIntegratorProgress.gameObject.SetActive(true);

                this.activateButtonText.text = this.refuseProgramString;

                if (currentImplementing != this.SelectedBlockIntegrator)
                {
                    SetButtonActive(false);
                }
                else
                {
                    SetButtonActive(true);
                }
            }
            else if(this.CurrentIntegrator.CurrState == BlockIntergrator.State.cooldown)
            {
                this.currentIntegratorTime.text = timeLeft.ToString();
                // The bar drains during cooldown. With a cooldown of 20 and timeLeft of 5, the
                // fill is 0.25. The button stays disabled until the integrator is ready again.
                this.currentIntegratorProgress.fillAmount = (float) timeLeft / blocksMgr.cooldownAfterIntegratorEnd;
                this.currentIntegratorProgress.gameObject.SetActive(true);
                this.activateButtonText.text = this.deactivateProgramString;
                this.SetButtonActive(false);
            }
            else if (this.CurrentIntegrator.CurrState == BlockIntergrator.State.active)
            {
                // An active program shows the length of the cooldown that follows it, and the
                // button lets the user deactivate it.
                this.currentIntegratorTime.text = blocksMgr.cooldownAfterIntegratorEnd.ToString();
                this.currentIntegratorProgress.fillAmount = 1;
                this.currentIntegratorProgress.gameObject.SetActive(false);
                this.activateButtonText.text = this.deactivateProgramString;
                this.SetButtonActive(true);
            }

            SelectedBlockIntegrator.RefreshEffects(false, this.effects, this.CurrentIntegrator.effectsForLeader, this.effectsListRoot, this.effectPrefab, false);
        }
    }

    /// <summary>
    /// The state change happens in BlockManager, and the window only reflects it on the next
    /// OnGuiUpdate.
    /// </summary>
    public void ActiveCurrentIntergrator()
    {
        if(this.CurrentIntegrator != null)
        {
            BlockManager blocksMgr = GlobalManager.Instance.blocks;
            blocksMgr.SwitchBlockIntegrator(this.CurrentIntegrator);
        }
    }

    #region UI Lists
    private void LoadIntegrators()
    {
        for(int i = 0; i < GlobalManager.Instance.blocks.Integrators.Count; i++)
        {
            var intgratorUi = this.AddIntegrator();
            intgratorUi.Load(GlobalManager.Instance.blocks.Integrators[i]);
        }
    }

    /// <summary>
    /// Member rows are matched to players by index, and the pool is grown first so every player has
    /// a row. The leader's row is loaded but hidden. Rows beyond the player count are hidden, e.g.
    /// 3 players and 5 rows hides rows 3 and 4. Annexation status is updated only when the NGO DLC
    /// is available and not disabled.
    /// </summary>
    private void RefreshCountries()
    {
        bool integratorUpdate = DlcManager.IsDlcAvailable(DlcManager.EDlcType.NGO) && !NgoManager.IsNgoDisabled;
        if (this.currBlock.PlayersInBlock.Count > this.members.Count)
        {
            this.AddCountries(this.currBlock.PlayersInBlock.Count - this.members.Count);
        }

        var leader = this.currBlock.Leader;

        for(int i = 0; i < this.currBlock.PlayersInBlock.Count; i++)
        {
            if(i < this.members.Count)
            {
                var memberUi = this.members[i];
                var player = this.currBlock.PlayersInBlock[i];

                memberUi.gameObject.SetActive(player != leader);
                memberUi.LoadGlobalPlayer(player, leader, integratorUpdate);

                if (integratorUpdate)
                {
                    memberUi.UpdateAnnexationStatus();
                }
            }
        }

        for(int i = this.currBlock.PlayersInBlock.Count; i < this.members.Count; i++)
        {
            this.members[i].gameObject.SetActive(false);
        }
    }

    private void AddCountries(int nr)
    {
        for(int i = 0; i < nr; i++)
        {
            this.AddCountryUi();
        }
    }

    private void AddCountryUi()
    {
        var countryGui = GameObject.Instantiate(this.countryPrefab);
        countryGui.transform.SetParent(this.contriesListRoot.transform);
        // SetParent keeps the world scale by default, which can change the local scale under a
        // scaled canvas. Resetting it makes the row keep the prefab's size.
        countryGui.transform.localScale = Vector3.one;

        this.members.Add(countryGui);
    }

    private UiBlockIntegratorView AddIntegrator()
    {
        var integratory = GameObject.Instantiate(this.integratorPrefab);
        integratory.transform.SetParent(this.integratorListRoot.transform);
        integratory.transform.localScale = Vector3.one;
        // This back reference is what lets the row's click reach SelectIntegrator.
        integratory.ParentWindow = this;

        this.integrators.Add(integratory);

        return integratory;
    }

    private void AddEffect()
    {
        var eff = GameObject.Instantiate(this.effectPrefab);
        eff.transform.SetParent(this.effectsListRoot.transform);
        eff.transform.localScale = Vector3.one;
        this.effects.Add(eff);
    }
    #endregion
}
