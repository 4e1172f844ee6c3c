/*
 * Shows a row of modifier icons under a grid layout, creating one prefab instance per effect value
 * and filling its sprite and label from the parameter definition. Icons only accumulate, so
 * callers clear the bar first; ClearIcons destroys every created icon and empties the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiModifierIconBar : MonoBehaviour
{
	#region Mono

	[SerializeField]
	private GridLayoutGroup iconListRoot;

	[SerializeField]
	private UiIconBarModificator iconModifierPrefab;

	#endregion


	#region Local Variables

	private List<UiIconBarModificator> modifierIconList = new List<UiIconBarModificator>();

	#endregion


	#region Icon Managment

	public void AddModifierIcons(EffectValue[] modifiers)
	{
		for (int i = 0; i < modifiers.Length; i++)
			AddModifierIcon(modifiers[i]);
	}

	public void AddModifierIcon(EffectValue modifier)
	{
		// Modifiers with a NONE mapping are logged and get no icon.
		if (modifier.ParameterMapping == ParameterProvider.ParameterMappingType.NONE)
		{
			Debug.LogError($"Modifier is set to NONE!");
			return;
		}
			
		var icon = Instantiate(iconModifierPrefab, iconListRoot.transform);
		var parameterDef = GlobalManager.Instance.ParametersProvider.GetParameterDefinition(modifier.ParameterMapping);

		// The new instance is cleared before its sprite and label are filled in.
		icon.Clear();

		var elementVisualisation = parameterDef.GetElementVisualisation(modifier.ParameterToModify);

		// A missing visualisation is logged, but the icon is still kept and given its modifier, so
		// it appears without a sprite or label.
		try
		{
		icon.icon.sprite = elementVisualisation.IconSprite;
		icon.AddLine(elementVisualisation.InternalName);
		}
		catch (Exception)
		{
			Debug.LogErrorFormat("Null while setting icon for: {0} parameterType {1}", modifier.ParameterToModify, modifier.ParameterMapping);
		}

		icon.SetModifier(modifier);
		modifierIconList.Add(icon);
	}

	public void ClearIcons()
	{
		if (modifierIconList == null)
			return;

		// Destroying the game objects and then clearing the list keeps the list in step with the
		// icons actually under the grid.
		for (int i = 0; i < modifierIconList.Count; i++)
			Destroy(modifierIconList[i].gameObject);

		modifierIconList.Clear();
	}

	#endregion
}
