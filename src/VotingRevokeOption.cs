/*
 * Builds a voting revoke choice whose text comes from language keys and whose effects come from
 * the player's political system events.
 */
using UnityEngine;

public class VotingRevokeOption : WorldEventOption {
    public VotingRules.ParametersTypeForRevoke revokeType;


    public VotingRevokeOption(VotingRules.ParametersTypeForRevoke type, string key , string secondKey= null)
    {
        revokeType = type;
        interialText = LanguageManager.Instance.GetValue(key);
        if(secondKey != null)
        {
            // A second key's text is appended after a space.
            interialText = interialText + " " + LanguageManager.Instance.GetValue(secondKey);
        }
    }

    public void SetupEffects(GlobalPlayer player)
    {        
        var ps = player.PoliticSystem;
        var vo = GlobalManager.Instance.voting;
        // All takes effects from the first option of the ignore-voting event, and other non-None
        // types take them from the ignore-parameter event. In each case effects become null if
        // that event is off or has no options, and None leaves effects unchanged.
        if (revokeType == VotingRules.ParametersTypeForRevoke.All)
        {
            //we can redo everything
            if (ps.useIgnoreVotingEvent && ps.afterIgnoreVoting.options.Count > 0)
            {
                var opt = ps.afterIgnoreVoting.options[0];
                this.effects = opt.effects;
            }
            else
            {
                this.effects = null;
            }
        }
        else if (revokeType != VotingRules.ParametersTypeForRevoke.None)
        {
            //we can update parameters
            if (ps.useIgnoreParameterEvent && ps.afterIgnoreParameter.options.Count > 0)
            {
                var opt = ps.afterIgnoreParameter.options[0];
                this.effects = opt.effects;
            }
            else
            {
                this.effects = null;
            }
        }
    }
}
