using UnityEngine.UI;

/// <summary>
/// Window shown when a country joins the human's block during a war that is going badly.
/// </summary>
public class UiJoinToBockDuringWar : UiBaseWindow
{
    public Text countryName;
    public Text blockName;

    public override void OnSpawn()
    {
        UnityUiRoot.Instance.JoinToBockDuringWar = this;
    }

    /// <summary>
    /// Tells the player which country joined which block while at war with the player.
    /// </summary>
    public void ShowWindow(GlobalPlayer newMember, Block block)
    {
        countryName.text = newMember.Country.interialName;
        blockName.text = block.BlockName;
        Show();
    }

    /// <summary>
    /// The OK button.
    /// </summary>
    public void ClickOk()
    {
        HideWindow();
    }
}
