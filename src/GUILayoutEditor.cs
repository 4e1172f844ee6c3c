/*
 * Turns the inspector-set descriptions into an array indexed by Property.Type value during Awake,
 * then looks up descriptions and icon bars by type.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUILayoutEditor : MonoBehaviour
{
    public ContexIconBars[] bars;

    public List<PropertyDescription> effectsDescription = new List<PropertyDescription>();

    private PropertyDescription[] effectsDescriptionArray;

    private void Awake()
    {
        // The array has one slot per enum name, indexed by the enum's integer value; if two
        // descriptions share a type, the later one wins.
        effectsDescriptionArray = new PropertyDescription[System.Enum.GetNames(typeof(Property.Type)).Length];
        for(int i =0; i < effectsDescription.Count; i++)
        {
            effectsDescriptionArray[(int)effectsDescription[i].effectType] = effectsDescription[i];
        }
    }

    /// <summary>
    /// Returns null for a type outside the array or with no description; it needs Awake to have
    /// run.
    /// </summary>
    public PropertyDescription GetPropertyDesctiption(Property.Type type)
    {
        int i = (int)type;
        if (i >= 0 && i < effectsDescriptionArray.Length)
            return effectsDescriptionArray[i];
        return null;
    }

    public void LoadBar(IconsBar bar)
    { 
    }

    public List<ContexIconDesc> GetModifierTypes(Property.Type parameterType)
    {
        // Takes the first bar whose type matches; the result is a new list, so callers may change
        // it.
        ContexIconBars foundBar = System.Array.Find(bars, currentBar => currentBar.paremeterType == parameterType);
        List<ContexIconDesc> result = new List<ContexIconDesc>();

        if (foundBar != null)
        {
            result.AddRange(foundBar.icons);
        }

        return result;
    }

    [System.Serializable]
    public class ContexIconDesc
    {
        public Texture icon;
        public Sprite spriteIcon;
        public string text;
        public string textLocalizationKey;
        public Modifiers.Type type;
    }

    [System.Serializable]
    public class ContexIconBars
    {
        public string id;
        public Property.Type paremeterType;
        public ContexIconDesc[] icons;
    }
}
