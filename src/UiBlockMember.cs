/*
 * Shows the current player's bloc membership. Outside a bloc only the notMemberOfBlock text is
 * shown, and the role text, name label, member icons and rename button are hidden. Inside a bloc
 * it shows a localized leader or member role, the bloc name and one flag icon per player, reusing
 * icon instances across updates. The rename button appears only for a human player who leads the
 * bloc, and ShowBlocChangeNameWindow opens the rename window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiBlockMember : UiBasicView
{
    public Text notMemberOfBlock;
    public Text memberOfBlock;

    [SerializeField]
    private GameObject editBlocNameButton;
    private string memberText;
    private string leaderText;

    [SerializeField]
    private GameObject memberRoot;

    [SerializeField]
    private UiBlockMemeberIcon memberPrefab;


    public string memberBlockKey = "MEMBER";
    public string leaderBlockKey = "LEADER";
    /// <summary>
    /// Icons created so far; the list only grows, and surplus icons are hidden rather than
    /// destroyed.
    /// </summary>
    private List<UiBlockMemeberIcon> membersIconSlots = new List<UiBlockMemeberIcon>();

    protected override void Awake()
    {
        base.Awake();
        // Both role texts are resolved once here, not on each update.
        memberText = LanguageManager.Instance.GetValue(memberBlockKey);
        leaderText = LanguageManager.Instance.GetValue(leaderBlockKey);
    }

    public override void UpdateMe()
    {
        // Returns before touching any object, so whatever was shown before stays as it is.
        if (CurrentPlayer == null)
        {
            return;
        }
        
        if (CurrentPlayer.MemberOfBlock == null)
        {
            // memberRoot and editBlocNameButton are optional and null-checked, while the two Text
            // fields and Label must be assigned.
            notMemberOfBlock.gameObject.SetActive(true);
            memberOfBlock.gameObject.SetActive(false);
            Label.gameObject.SetActive(false);
            if (memberRoot != null)
            {
                memberRoot.SetActive(false);
            }
            if (editBlocNameButton != null)
            {
                editBlocNameButton.SetActive(false);
            }
        }
        else
        {
            notMemberOfBlock.gameObject.SetActive(false);
            if (CurrentPlayer.MemberOfBlock.IsPlayerLeader(CurrentPlayer))
            {
                memberOfBlock.text = leaderText;
                if (editBlocNameButton != null)
                {
                    // Only a human leader gets the rename button; any other leader has it hidden.
                    if (CurrentPlayer.IsHumanPlayer)
                    {
                        editBlocNameButton.SetActive(true);
                    }
                    else
                    {
                        editBlocNameButton.SetActive(false);
                    }
                }
            }   
            else
            {
                if (editBlocNameButton != null)
                {
                    editBlocNameButton.SetActive(false);
                }
                memberOfBlock.text = memberText;
            }
            memberOfBlock.gameObject.SetActive(true);
            Label.gameObject.SetActive(true);
            Label.text = CurrentPlayer.MemberOfBlock.BlockName;

            if (memberRoot != null)
            {
                memberRoot.SetActive(true);

                List<GlobalPlayer> players = CurrentPlayer.MemberOfBlock.PlayersInBlock;

                // Example: with 3 icons and 5 players, 2 are created; with 5 icons and 3 players
                // none are created and the loop below hides the last 2.
                if (membersIconSlots.Count < players.Count)
                {
                    int missingSlots = players.Count - membersIconSlots.Count;
                    for (int newItemIdx = 0; newItemIdx < missingSlots; newItemIdx++)
                    {
                        UiBlockMemeberIcon current = Instantiate<UiBlockMemeberIcon>(memberPrefab);
                        // SetParent keeps world transforms by default, so the local scale is reset
                        // to one afterwards.
                        current.transform.SetParent(memberRoot.transform);
                        current.transform.localScale = Vector3.one;
                        membersIconSlots.Add(current);
                    }
                }

                for (int i = 0; i < membersIconSlots.Count; i++)
                {
                    UiBlockMemeberIcon currentSlot = membersIconSlots[i];
                    if (i < players.Count)
                    {
                        // Icon i shows player i, in the order of PlayersInBlock.
                        currentSlot.Refresh(players[i]);
                        currentSlot.gameObject.SetActive(true);
                    }
                    else
                    {
                        currentSlot.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    public void ShowBlocChangeNameWindow()
    {
        UnityUiRoot.Instance.BlockChangeNameWindow.ShowWindow();
    }
}
