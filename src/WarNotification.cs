/// <summary>
/// War-category side notification that builds an "attacker VS defender" line from the war's leaders
/// and opens the war window through its action. It stays active for wars involving the player or a
/// riot defender until a terror war's theatre finishes or an internal war's theatre ends. It
/// expires at once for any other war, or when the war or its theatre is missing.
/// </summary>
public class WarNotification : GameNotification
{

    private War currentWar;

    public WarNotification(War war, IconNotificationType iconType)
        : base(GameNotificationType.SIDE_NOTIFICATION, GameNotificationCategory.WAR, iconType)
    {
        // The war is assigned before the content is built, because UpdateNotificationContent reads
        // it.
        CurrentWar = war;
        UpdateNotificationContent();
        NotificationAction = new ShowWarWindow(CurrentWar);
    }

    #region Properties

    public War CurrentWar
    {
        get { return this.currentWar; }
        set { this.currentWar = value; }
    }

    #endregion

    public void UpdateNotificationContent()
    {
        if (CurrentWar == null)
        {
            return;
        }

        GlobalPlayer attackers = CurrentWar.AttackersLider;
        GlobalPlayer defenders = CurrentWar.DefendersLider;

        // If either leader is missing, the previous content is kept.
        if (attackers != null && defenders != null)
        {
            string defendersName = string.Empty;

            if (!CurrentWar.IsTerrorWar)
            {
                defendersName = defenders.Country.interialName;
            }
            else if(CurrentWar.CurrentTerrorism != null)
            {
                TerrorismManager manager = CurrentWar.CurrentTerrorism.CurrentTerrorismManager;
                string templateName = manager.TerroristNameKey;
                defendersName = string.Format(LanguageManager.Instance.GetValue(templateName), defenders.Provinces.Count > 0 ? defenders.Provinces[0].Prov.interialName : string.Empty);
            }

            // The result is the attacker name, the translated VS text and the defender name,
            // joined by single spaces.
            NotificationContent = string.Format("{0} {1} {2}", attackers.Country.interialName, LanguageManager.Instance.GetValue("VS"), defendersName);
        }
    }

    public override void UpdateState()
    {
        if (CurrentWar != null && CurrentWar.Theatre != null)
        {
            if (CurrentWar.IsPlayerWar ||
                ((CurrentWar.DefendersLider != null) && (CurrentWar.DefendersLider.IsRiotPlayer)))
            {
                TheatreOfWar theatre = CurrentWar.Theatre;

                // A finished terror war is expired here, but control still falls through to the
                // next check and then returns.
                if (CurrentWar.IsTerrorWar && CurrentWar.TheatreFinish)
                {
                    HasExpired = true;
                }

                // && binds tighter than ||, so this reads as: theatre is null, or the war is
                // internal and its theatre was ended or finished.
                if (theatre == null || CurrentWar.IsInternalWar && (theatre.TheatreState == TheatreOfWar.State.WasEnded || theatre.TheatreState == TheatreOfWar.State.WasFinished))
                {
                    HasExpired = true;
                }

                // Returning here skips the final line, so a player or riot war whose theatre is
                // still active keeps its current HasExpired.
                return;
            }
        }

        // Reached when the war or its theatre is null, or when the war is neither a player war nor
        // defended by a riot player.
        HasExpired = true;
    }
}
