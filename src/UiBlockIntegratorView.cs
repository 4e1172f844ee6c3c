/*
 * Renders one row of the integration window for a single bloc integrator. Load binds the row to
 * its integrator once. After that, the parent window calls Refresh on every GUI update with the
 * bloc and the row currently implementing. Refresh sets the time label, the active toggle, the
 * background tint and the effect icons. Clicking the row forwards to
 * ParentWindow.SelectIntegrator. RefreshEffects is public because the parent window also uses it
 * to fill its own detail effect list, passing in its own pool.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class UiBlockIntegratorView : MonoBehaviour
{
    #region UI REferences
    public Image background;
    public Text title;
    public Image icon;
    public Text timeLabel;
    public GameObject timeRoot;

    public GameObject activateToggleObject;
    public GameObject effectsListRoot;
    public UiEffectIcon effectPrefab;
    #endregion

    public string valueFormat = "F0";

    // Local Variables
    private BlockIntergrator currIntegrator;
    private Block currBlock;
    private List<UiEffectIcon> effects = new List<UiEffectIcon>();

    // Properties
    public BlockIntergrator CurrIntegrator { get { return this.currIntegrator; } }

    /// <summary>
    /// Set by the parent window when it creates the row. While it is null, clicks and the selected
    /// highlight are ignored.
    /// </summary>
    public UiBlockIntegrationWindow ParentWindow { get; set; }

    // Functions
    public void ClickOnMe()
    {
        if(this.ParentWindow != null)
        {
            this.ParentWindow.SelectIntegrator(this);
        }
    }

    /// <summary>
    /// At load time no bloc is set yet, so the effect icons are created and shown, but their values
    /// are only filled once Refresh has stored a bloc.
    /// </summary>
    public void Load(BlockIntergrator integrator)
    {
        this.currIntegrator = integrator;
        this.title.text = this.currIntegrator.interialName;
        this.icon.sprite = this.currIntegrator.spriteIcon;
        RefreshEffects(false, this.effects, this.currIntegrator.effectsForLeader, this.effectsListRoot, this.effectPrefab, true);
    }

    public void Refresh(Block block, UiBlockIntegratorView currentImplementing)
    {
        if (this.currIntegrator != null)
        {
            this.currBlock = block;
            RefreshState(currentImplementing != null && currentImplementing != this);

            // Priority order: the selected row is green. Otherwise the row is white when nothing
            // else is implementing, when this row is the one implementing, or when it is active.
            // Every other row is gray.
            if(this.ParentWindow != null && this.ParentWindow.SelectedBlockIntegrator == this)
            {
                this.background.color = Color.green;
            }
            else if(currentImplementing == null || currentImplementing == this || this.currIntegrator.CurrState == BlockIntergrator.State.active)
            {
                this.background.color = Color.white;
            }
            else
            {
                this.background.color = Color.gray;
            }

            this.RefreshEffects(false, this.effects, this.currIntegrator.effectsForLeader, this.effectsListRoot, this.effectPrefab, true);
        }
    }

    private void RefreshState(bool otherActivating)
    {
        // Precondition: currIntegrator is non-null, which Refresh checks before calling this.
        BlockManager blocksMgr = GlobalManager.Instance.blocks;
        int timeLeft = this.currIntegrator.GetTimeToBeReady();
        
        // The toggle is hidden first and turned back on only for the active state. The time root
        // is visible only while time is counting down, during implementing and cooldown.
        this.activateToggleObject.SetActive(false);
        if (this.currIntegrator.CurrState == BlockIntergrator.State.ready)
        {
            this.timeLabel.text = blocksMgr.itegratorInplementationDuration.ToString();
            this.timeRoot.SetActive(false);
        }
        else if (this.currIntegrator.CurrState == BlockIntergrator.State.inplementing)
        {
            this.timeLabel.text = timeLeft.ToString();
            this.timeRoot.SetActive(true);
        }
        else if(this.currIntegrator.CurrState == BlockIntergrator.State.cooldown)
        {
            this.timeLabel.text = timeLeft.ToString();
            this.timeRoot.SetActive(true);
        }
        else if (this.currIntegrator.CurrState == BlockIntergrator.State.active)
        {
            this.timeLabel.text = blocksMgr.cooldownAfterIntegratorEnd.ToString();
            this.timeRoot.SetActive(false);
            this.activateToggleObject.SetActive(true);
        }
    }

    /// <summary>
    /// Grows the given pool to match the number of effects, e.g. 1 icon and 3 effects adds 2. Icons
    /// beyond the effect count are hidden. Values are read from the leader of this row's bloc, so
    /// they stay unset while currBlock is null.
    /// </summary>
    public void RefreshEffects(bool revert, List<UiEffectIcon> effectsList, List<EffectValue> currEffects, GameObject listRoot, UiEffectIcon prefab, bool showTooltip)
    {
        var paramProvider = GlobalManager.Instance.ParametersProvider;

        if(effectsList.Count < currEffects.Count)
        {
            this.AddEffects(currEffects.Count - effectsList.Count, effectsList, listRoot, prefab, showTooltip);
        }
        
        for(int i = 0; i < effectsList.Count; i++)
        {
            var effectUi = effectsList[i];
            if(i < currEffects.Count)
            {
                EffectValue currEffect = currEffects[i];

                // Effects that change BlocIntegrationPoints are hidden unless the NGO DLC is
                // available and enabled.
                if (currEffect.ParameterToModify == "BlocIntegrationPoints")
                {
                    if (!DLC.DlcManager.IsDlcAvailable(DLC.DlcManager.EDlcType.NGO) || DLC.NGO.NgoManager.IsNgoDisabled)
                    {
                        effectUi.gameObject.SetActive(false);
                        continue;
                    }
                }

                effectUi.gameObject.SetActive(true);

                if (effectUi.HavenBeenLoadYet)
                {
                    effectUi.LoadEffect(currEffect, revert, null, null, null, null);
                }

                if (this.currBlock != null)
                {
                    // The definition supplies how the value is displayed, and the leader's own
                    // parameter supplies the extra value added by the integrator. When no
                    // visualisation exists, the icon keeps whatever it showed before.
                    BaseParameter parameterDefinition = GlobalManager.Instance.ParametersProvider.GetParameterDefinition(currEffect.ParameterMapping);
                    BaseParameter parameter = this.currBlock.Leader.GetParameter(currEffect.ParameterMapping);

                    BaseParameter.ElementsVisualisation elementVisualistaion = parameterDefinition.GetElementVisualisation(currEffect.ParameterToModify);
                    if (elementVisualistaion != null)
                    {
                        float additionalValue = parameter.GetBlockIntegratorValue(currEffect.Value, currEffect.ParameterToModify);
                        string formatedValue = elementVisualistaion.GetFormatedValue(currEffect, additionalValue, revert);

                        if (effectUi.effectValue != null)
                        {
                            effectUi.effectValue.text = formatedValue;
                        }

                        effectUi.effectIcon.sprite = elementVisualistaion.IconSprite;

                        if (effectUi.effectName != null)
                        {
                            effectUi.effectName.text = elementVisualistaion.InternalName;
                        }

                        // Tooltip stuff
                        effectUi.NameText = elementVisualistaion.InternalName;
                        effectUi.IconSprite = elementVisualistaion.IconSprite;
                        effectUi.ValueText = formatedValue;
                    }
                }
            }
            else
            {
                effectUi.gameObject.SetActive(false);
            }
        }
    }

    private void AddEffects(int nr, List<UiEffectIcon> effectsList, GameObject listRoot, UiEffectIcon prefab, bool showTooltip)
    {
        for(int i = 0; i < nr; i++)
        {
            var eff = GameObject.Instantiate(prefab);
            eff.transform.SetParent(listRoot.transform);
            eff.transform.localScale = Vector3.one;
            // showTooltip is fixed at creation, so a pool's tooltip behaviour depends on the first
            // call that grew it.
            eff.showTooltip = showTooltip;
            effectsList.Add(eff);
        }
    }

    /// <summary>
    /// Uses the same manager call as the window's activate button.
    /// </summary>
    public void ActiveIntergrator()
    {
        BlockManager blocksMgr = GlobalManager.Instance.blocks;
        blocksMgr.SwitchBlockIntegrator(this.currIntegrator);
    }
}
