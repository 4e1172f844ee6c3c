/*
 * Shows one United Nations member as its country's flag and name. UpdateMember copies both from
 * the player's Country, so the player, its country and both inspector widgets must be set.
 */
using UnityEngine;

public class UnitedNationsMemberView : MonoBehaviour
{

    #region Inspector variables

    [SerializeField]
    private UITexture nationTexture;

    [SerializeField]
    private UILabel nationLabel;
    #endregion Inspector variables

    #region Public members

    public void UpdateMember(GlobalPlayer player)
    {
        Country country = player.Country;
        nationTexture.mainTexture = country.flagTex;
        nationLabel.text = country.interialName;
    } 
    #endregion Public members
}
