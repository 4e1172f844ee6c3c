/// <summary>
/// Effect that passes its value to each target player's SetDifferentCivilizationUnhappyValue and
/// then recomputes static unhappiness. Activation passes the value and deactivation passes its
/// negation. Null entries are skipped, but the list itself must not be null.
/// </summary>
public class UnhappyFromCivilizationEffect : ResolutionEffect
{
    [UnityEngine.SerializeField]
    private float unhappyFromCivilization = 0.1f;

    public UnhappyFromCivilizationEffect()
    {
        this.effectType = ResolutionEffect.EffectType.UNHAPPY_CIVILIZATION;
    }

    public float UnhappyFromCivilization
    {
        get
        {
            return this.unhappyFromCivilization;
        }
        set
        {
            this.unhappyFromCivilization = value;
        }
    }

    public override void ActivateEffect(System.Collections.Generic.List<GlobalPlayer> targetPlayers)
    {
        this.HandlePlayers(targetPlayers, this.UnhappyFromCivilization);
    }

    public override void DeactivateEffect(System.Collections.Generic.List<GlobalPlayer> targetPlayers)
    {
        this.HandlePlayers(targetPlayers, -this.UnhappyFromCivilization);
    }

    private void HandlePlayers(System.Collections.Generic.List<GlobalPlayer> targetPlayers, float value)
    {
        // The list is walked from the end; each non-null player is updated and then recalculated
        // immediately.
        for (int i = targetPlayers.Count - 1; i >= 0; i--)
        {
            GlobalPlayer globalPlayer = targetPlayers[i];
            if (globalPlayer != null)
            {
                globalPlayer.TotalUnhappy.SetDifferentCivilizationUnhappyValue(value);
                globalPlayer.CalculateStaticUnhappy();
            }
        }
    }
}
