using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Window of election results, where the human accepts or revokes them. Before the elections it
/// shows what they would change (the simulation), without choices.
/// </summary>
public class UiVotingWindow : UiBaseWindow
{
    public Text title;
    public Transform optionsRoot;
    public Button optionPrefab;

    [SerializeField] private UiEventWindowSystemParameter economicParameter = null;
    [SerializeField] private UiEventWindowSystemParameter personalParameter = null;
    [SerializeField] private UiEventWindowSystemParameter militarismParameter = null;

    [SerializeField] private string acceptKey = "VOTING_ACCEPT";
    [SerializeField] private string revokeAllKey = "VOTING_REVOKE_ALL";
    [SerializeField] private string revokeParameterKey = "VOTING_REVOKE";
    [SerializeField] private string economyControlKey = "ECONOMY_CONTROL";
    [SerializeField] private string personalControlKey = "PERSONAL_CONTROL";
    [SerializeField] private string militarismKey = "MILITARISM";

    private GlobalPlayer currentPlayer;
    private List<Button> optionButtons = new List<Button>();
    private List<VotingRevokeOption> options = new List<VotingRevokeOption>();

    /// <summary>The choices offered for the current elections.</summary>
    public List<VotingRevokeOption> Options { get { return options; } }

    public override void OnSpawn()
    {
        UnityUiRoot.Instance.VotingWindow = this;
    }

    /// <summary>
    /// Each system parameter as it is and as it will be after the elections. While the player has
    /// to react to the elections: accepting, and the revokes its political system allows (all, or
    /// each parameter alone).
    /// </summary>
    public void Show(GlobalPlayer player)
    {
        currentPlayer = player;
        VotingRules voting = GlobalManager.Instance.voting;
        bool reacting = player.ShouldReactElections;
        title.text = LanguageManager.Instance.GetValue(reacting ? voting.votingResultKey : voting.votingSimulationKey);

        economicParameter.LoadValue(player.EconomyControl.ParameterValueClamped, player.EconomyControl.ParameterValueClamped + player.EconomyControl.GetParameterChangeInNextElection());
        personalParameter.LoadValue(player.Control.ParameterValueClamped, player.Control.ParameterValueClamped + player.Control.GetParameterChangeInNextElection());
        militarismParameter.LoadValue(player.Militarism.ParameterValueClamped, player.Militarism.ParameterValueClamped + player.Militarism.GetParameterChangeInNextElection());

        options.Clear();
        if (reacting)
        {
            options.Add(new VotingRevokeOption(VotingRules.ParametersTypeForRevoke.None, acceptKey));
            if (player.CanRevokeAllVotingResult)
            {
                options.Add(new VotingRevokeOption(VotingRules.ParametersTypeForRevoke.All, revokeAllKey));
            }
            if (player.CanRevokeOneParameterVotingResult)
            {
                options.Add(new VotingRevokeOption(VotingRules.ParametersTypeForRevoke.EconomyControl, revokeParameterKey, economyControlKey));
                options.Add(new VotingRevokeOption(VotingRules.ParametersTypeForRevoke.PersonalControl, revokeParameterKey, personalControlKey));
                options.Add(new VotingRevokeOption(VotingRules.ParametersTypeForRevoke.Militarism, revokeParameterKey, militarismKey));
            }
        }
        LoadOptions();
        Show();
    }

    /// <summary>
    /// An option button: the window closes and the elections are settled as chosen.
    /// </summary>
    public void SelectOption(VotingRevokeOption option)
    {
        HideWindow();
        currentPlayer.ApplyVotingResults(option.revokeType);
    }

    /// <summary>
    /// One button per option, pooled; the option's effects are those of the event its revoke
    /// fires.
    /// </summary>
    private void LoadOptions()
    {
        while (optionButtons.Count < options.Count)
        {
            Button button = Instantiate(optionPrefab);
            button.transform.SetParent(optionsRoot);
            button.transform.localScale = Vector3.one;
            optionButtons.Add(button);
        }
        for (int i = 0; i < optionButtons.Count; i++)
        {
            Button button = optionButtons[i];
            button.onClick.RemoveAllListeners();
            if (i < options.Count)
            {
                VotingRevokeOption option = options[i];
                option.SetupEffects(currentPlayer);
                button.GetComponentInChildren<Text>().text = option.interialText;
                button.onClick.AddListener(() => SelectOption(option));
                button.gameObject.SetActive(true);
            }
            else
            {
                button.gameObject.SetActive(false);
            }
        }
    }
}
