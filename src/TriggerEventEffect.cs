/// <summary>
/// Effect that, when activated and not AlreadyActive, asks the global event system to trigger the
/// event stored in eventId. Deactivation does nothing, so a triggered event is never undone by this
/// effect.
/// </summary>
public class TriggerEventEffect : ResolutionEffect
{
    [UnityEngine.SerializeField]
    private string eventId;

    public TriggerEventEffect()
    {
        this.effectType = ResolutionEffect.EffectType.TRIGGER_EVENT;
    }

    public string EventId
    {
        get
        {
            return this.eventId;
        }
        set
        {
            this.eventId = value;
        }
    }

    public override void ActivateEffect(System.Collections.Generic.List<GlobalPlayer> targetPlayers)
    {
        if (!this.AlreadyActive)
        {
            GlobalManager.Instance.events.TriggerEvent(this.EventId, null, -1, false);
        }
    }

    public override void DeactivateEffect(System.Collections.Generic.List<GlobalPlayer> targetPlayers)
    {
    }
}
