/*
 * Fills one organization's relation row with its icon, localized name, a bar filled from the
 * normalized relation and a text label from the raw relation value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DLC.NGO
{
	public class UiEventWindowOrganizationRelations : MonoBehaviour
	{
		public Image iconImage;
		public Image relationLevelImage;
		public Text nameText;
		public Text relationLevel;

		public void LoadRelations(Organization organization)
		{
			iconImage.sprite = organization.organizationRepresentativeSprite;
			relationLevelImage.fillAmount = organization.RelationWithPlayerNormalized;
			nameText.text = LanguageManager.Instance.GetValue(organization.organizationNameKey);
			// The "F0" format rounds to a whole number, so a relation of 42.6 is shown as "43".
			relationLevel.text = $"{organization.RelationWithPlayer.ToString("F0")}";
		}
	}
}
