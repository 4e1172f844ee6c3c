/*
 * Shows one icon per parameter modifier, keeping a pool of views under this transform that grows
 * on demand and is never shrunk.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DLC.NGO
{
	/// <summary>
	/// NGO modifiers ui controler.
	/// </summary>
	[System.Serializable]
	public class UiOrganizationModifiersView : MonoBehaviour
	{
		List<UiIconBarModificator> uiIconBarModifiers = new List<UiIconBarModificator>();

		[SerializeField]
		UiIconBarModificator uiIconBarModifierPrefab;



		/// <summary>
		/// Views are reused by index: with 5 pooled views and 3 modifiers, views 0 to 2 are
		/// reactivated and updated and views 3 and 4 are hidden; an empty array hides all of them.
		/// </summary>
		public void LoadModifiers(ParameterModifier[] modifiers)
		{
			for (int i = 0; i < modifiers.Length; i++)
			{
				UiIconBarModificator modifierView;

				// The index can only reach the pool size one step at a time, so each missing view
				// is created exactly when it is first needed.
				if (i == uiIconBarModifiers.Count)
				{
					// New views are instantiated under this view's transform.
					modifierView = GameObject.Instantiate<UiIconBarModificator>(uiIconBarModifierPrefab, transform, false);
					uiIconBarModifiers.Add(modifierView);
				}
				else
				{
					if (!uiIconBarModifiers[i].gameObject.activeInHierarchy)
						uiIconBarModifiers[i].gameObject.SetActive(true);

					modifierView = uiIconBarModifiers[i];
				}

				modifierView.icon.sprite = modifiers[i].IconSprite;
			}

			for (int i = modifiers.Length; i < uiIconBarModifiers.Count; i++)
			{
				if (uiIconBarModifiers[i].gameObject.activeInHierarchy)
					uiIconBarModifiers[i].gameObject.SetActive(false);
			}
		}
	}
}
