/*
 * Shows one relation row in the event window: the other country's flag, its name and the relation
 * value between two players rounded to a whole number, for example 42.6 shown as "43". Clicking
 * moves the camera to the capital of the stored first player.
 */
using UnityEngine;
using UnityEngine.UI;


public class UiEventWindowCountryRelations : MonoBehaviour
{
    [SerializeField] Image countryFlag = null;

    [SerializeField] Text countryLabel = null;

    [SerializeField] Text relationsLabel = null;

    GlobalPlayer currPlayer;

    public void LoadRelations(GlobalPlayer player, GlobalPlayer otherPlayer)
    {
        RelationManager relationManager = GlobalManager.Instance.relations;
        float targetValue = relationManager.GetPlayerRelation(player, otherPlayer);


        this.currPlayer = player;
        this.countryFlag.sprite = otherPlayer.Country.flagSprite;
        this.countryLabel.text = otherPlayer.Country.interialName;
        // "F0" formats with no decimals.
        this.relationsLabel.text = targetValue.ToString("F0");
    }

    /// <summary>
    /// Does nothing unless a player was loaded, it has a capital and a camera selector exists.
    /// </summary>
    public void ClickOnIt()
    {
        if (currPlayer != null && currPlayer.CapialProvince != null)
        {
            if (GlobalManager.Instance.camSelector != null)
            {
                GlobalManager.Instance.camSelector.SetTarget(currPlayer.CapialProvince.Pos);
            }
        }
    }

 }
