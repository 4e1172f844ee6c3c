/*
 * A serializable plain class, not a component, that holds the title text and image references of
 * an organization view and swaps the icon background and frame sprites between their active and
 * inactive versions.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DLC.NGO
{
	[System.Serializable]
	public class UiOrganizationViewTitle
	{
		[SerializeField]
		private Text titleText;
		[SerializeField]
		private Image iconBgImage;
		[SerializeField]
		private Image titleFrameImage;

		[SerializeField]
		private Sprite activeOrganizationIconBgSprite;
		[SerializeField]
		private Sprite unactiveOrganizationIconBgSprite;

		[SerializeField]
		private Sprite activeOrganizationFrameSprite;
		[SerializeField]
		private Sprite unactiveOrganizationFrameSprite;

		public void SetOrganizationTitle(string title)
		{
			titleText.text = title;
		}

		public void SetOrganizationActive(bool active)
		{
			// Both sprites switch together, so an ignored and a hidden organization look alike
			// here; only active differs.
			iconBgImage.sprite = active ? activeOrganizationIconBgSprite : unactiveOrganizationIconBgSprite;
			titleFrameImage.sprite = active ? activeOrganizationFrameSprite : unactiveOrganizationFrameSprite;
		}
	}
}
