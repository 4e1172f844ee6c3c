/*
 * Shows the outcome of a nuclear attack. OnSpawn registers the window with the UI root, so
 * ShowWindow can later be reached through it. ShowWindow fills the labels from the attacker, the
 * defender, the attack and the success flag, then builds the effect rows and shows the window.
 * Effect row objects are kept in a list between calls and reused.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Window with the result of a nuclear attack.
/// </summary>
public class UiNuclearAttackResultWindow : UiBaseWindow
{
    public Text titleLabel;
    public Text countriesLabel;
    public Text resultLabel;
    public Text warmongerLabel;
    public Text environmentLabel;
    public Image explosionImage;
    public RectTransform effectsRoot;
    public UiEffectIcon effectIconPrefab;

    public string successKey = "NUCLEAR_ATTACK_SUCCESS";
    public string failKey = "NUCLEAR_ATTACK_FAIL";

    /// <summary>
    /// The row pool lives as long as the window, so it only grows, up to the largest effect list
    /// shown so far.
    /// </summary>
    private List<UiEffectIcon> effectIcons = new List<UiEffectIcon>();

    public override void OnSpawn()
    {
        UnityUiRoot.Instance.NuclearAttackResultWindow = this;
    }

    public void ShowWindow(GlobalPlayer attacker, GlobalPlayer defender, float warmonger, float enviroment,
                           NuclearAttackBase nuclearAttack, bool attackWasSuccessful, List<EffectValue> effectsValues)
    {
        LanguageManager language = LanguageManager.Instance;
        titleLabel.text = language.GetValue(nuclearAttack.AttackName);
        countriesLabel.text = string.Format("{0} - {1}", attacker.Country.interialName, defender.Country.interialName);
        resultLabel.text = language.GetValue(attackWasSuccessful ? successKey : failKey);
        // Both values are printed with the default float formatting, unrounded.
        warmongerLabel.text = warmonger.ToString();
        environmentLabel.text = enviroment.ToString();
        explosionImage.sprite = nuclearAttack.AtomicExplosionSprite;
        ShowEffects(effectsValues, defender);
        Show();
    }

    /// <summary>One effect row per effect on the target; rows left from an earlier attack are reused or hidden.</summary>
    private void ShowEffects(List<EffectValue> effects, GlobalPlayer target)
    {
        // New rows are made only for effects past the current pool size; with 2 rows and 3
        // effects, one row is instantiated.
        for (int i = effectIcons.Count; i < effects.Count; i++)
        {
            UiEffectIcon icon = Instantiate(effectIconPrefab);
            icon.transform.SetParent(effectsRoot);
            // The scale is reset after reparenting because SetParent keeps the world transform,
            // which can leave a scale other than one under the canvas.
            icon.transform.localScale = Vector3.one;
            effectIcons.Add(icon);
        }
        for (int i = 0; i < effectIcons.Count; i++)
        {
            // Rows past the effect count are hidden rather than destroyed; with 3 rows and 1
            // effect, rows 1 and 2 are hidden.
            effectIcons[i].gameObject.SetActive(i < effects.Count);
            if (i < effects.Count)
            {
                effectIcons[i].LoadEffect(effects[i], false, target, null, null);
            }
        }
    }
}
