/// <summary>
/// Diplomatic side notification for an ongoing peace negotiation. When it is built, it works out
/// which side of the peace pair is not the human player and exposes that country's flag, sprite and
/// name. It has no time limit and expires only when the peace is gone or reports that it has
/// expired.
/// </summary>
public class PeaceNotification : GameNotification
{
    public PeaceHandler.Peace CurrentPeace { get; private set; }
    protected GlobalManager CurrentGlobalManager { get; private set; }
    protected GlobalPlayer HumanPlayer { get; private set; }
    protected CountriesProvider Countries { get; private set; }
    public Country TargetCountry { get; protected set; }
    /// <summary>
    /// The flag, sprite and name getters all return null until SetNotificationContent has set
    /// TargetCountry.
    /// </summary>
    public UnityEngine.Texture2D PlayerFlag
    {
        get
        {
            if (TargetCountry != null)
            {
                return TargetCountry.flagTex;
            }
            else
            {
                return null;
            }
        }
    }

    public UnityEngine.Sprite PlayerSprite
    {
        get
        {
            if (TargetCountry != null)
            {
                return TargetCountry.flagSprite;
            }
            else
            {
                return null;
            }
        }
    }

    public string PlayerName
    {
        get
        {
            if (TargetCountry != null)
            {
                return TargetCountry.interialName;
            }
            else
            {
                return null;
            }
        }
    }

    public PeaceNotification(PeaceHandler.Peace peace) : base(GameNotificationType.SIDE_NOTIFICATION, GameNotificationCategory.DIPLOMATIC, IconNotificationType.PEACE_IN_PROGRESS)
    {
        CurrentGlobalManager = GlobalManager.Instance;
        HumanPlayer = CurrentGlobalManager.Player;
        Countries = CurrentGlobalManager.Countries;
        CurrentPeace = peace;
        // Turned off so the notice is not removed by a timer; its life depends only on
        // UpdateState.
        HasTimeDuration = false;
        SetNotificationContent();
    }

    public override void UpdateState()
    {
        bool peaceHasExpired = true;
        // Expires when the peace is null or its PeaceExpired flag is true.
        HasExpired = CurrentPeace == null || CurrentPeace.PeaceExpired == peaceHasExpired;
    }

    /// <summary>
    /// Countries are compared by interialName. If the Key side's country has the human's name, the
    /// Value side becomes the target; in every other case, including when the human is on neither
    /// side, the Key side is the target.
    /// </summary>
    public void SetNotificationContent()
    {
        string humanPlayerCountryName = HumanPlayer.Country.interialName;
        TargetCountry = null;
        if (CurrentPeace.Key.Country.interialName == humanPlayerCountryName)
        {
            TargetCountry = CurrentPeace.Value.Country;
        }
        else
        {
            TargetCountry = CurrentPeace.Key.Country;
        }
    }
}
