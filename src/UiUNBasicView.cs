/*
 * Base class for resolution rows. It holds the owning list and the definition or proposition the
 * row shows. Its background is green when selected and white otherwise, and it keeps a pooled set
 * of effect icons matched to a resolution's effect list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiUNBasicView : UiBasicView {

    [SerializeField]
    protected Image background;

    public UiUnBasicList ParentList { get; set; }
    public ResolutionDefinition CurrentResolution { get; protected set; }
    public ResolutionProposition CurrentActiveResolution { get; protected set; }

    /// <summary>
    /// Selection goes through the parent list; a row with no parent ignores the call.
    /// </summary>
    public void SelectMe() {
        if(ParentList != null) {
            ParentList.SelectResolutionView(this);
        }
    }

    public void ActiveColor() {
        background.color = Color.green;
    }

    public virtual void DeactiveColor()
    {
        background.color = Color.white;
    }

    /// <summary>
    /// The icon pool grows to the effect count but never shrinks; extra icons are hidden instead.
    /// With 3 effects and 5 icons, icons 0-2 are filled and 3-4 hidden.
    /// </summary>
    protected void UpdateEffectsIcons(List<ResolutionEffectToDisplay> resEffects, List<UiEffectIcon> effects, UiEffectIcon effectPrafab, Transform effectListRoot) {
        int count = resEffects.Count - effects.Count;

        if (count > 0) {
            for (int i = 0; i < count; ++i) {
                var ef = GameObject.Instantiate(effectPrafab);
                ef.transform.SetParent(effectListRoot);
                ef.transform.localScale = Vector3.one;

                effects.Add(ef);
            }
        }

        for (int i = 0; i < effects.Count; ++i) {
            var currEffect = effects[i];

            if (i < resEffects.Count) {
                var res = resEffects[i];

                currEffect.effectIcon.sprite = res.Icon;
                currEffect.NameText = res.EffectNameText;

                currEffect.gameObject.SetActive(true);
            }
            else {
                currEffect.gameObject.SetActive(false);
            }
        }
    }
}
