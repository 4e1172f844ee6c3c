/// <summary>
/// Works like the civilization variant but calls SetDifferentCultureUnhappyValue. Activation passes
/// UnhappyFromCulture and deactivation passes its negation, each followed by
/// CalculateStaticUnhappy. Null players in the list are skipped.
/// </summary>
public class UnhappyFromCultureEffect : ResolutionEffect
{
    [UnityEngine.SerializeField]
    private float unhappyFromCulture = 0.1f;

    public UnhappyFromCultureEffect()
    {
        this.effectType = ResolutionEffect.EffectType.UNHAPPY_CULTURE;
    }

    public float UnhappyFromCulture
    {
        get
        {
            return this.unhappyFromCulture;
        }
        set
        {
            this.unhappyFromCulture = value;
        }
    }

    public override void ActivateEffect(System.Collections.Generic.List<GlobalPlayer> targetPlayers)
    {
        this.HandlePlayers(targetPlayers, this.UnhappyFromCulture);
    }

    public override void DeactivateEffect(System.Collections.Generic.List<GlobalPlayer> targetPlayers)
    {
        this.HandlePlayers(targetPlayers, -this.UnhappyFromCulture);
    }

    private void HandlePlayers(System.Collections.Generic.List<GlobalPlayer> targetPlayers, float value)
    {
        // The loop runs in reverse, and a null target list is not handled.
        for (int i = targetPlayers.Count - 1; i >= 0; i--)
        {
            GlobalPlayer globalPlayer = targetPlayers[i];
            if (globalPlayer != null)
            {
                globalPlayer.TotalUnhappy.SetDifferentCultureUnhappyValue(value);
                globalPlayer.CalculateStaticUnhappy();
            }
        }
    }
}
