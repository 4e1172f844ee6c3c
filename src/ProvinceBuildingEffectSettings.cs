/*
 * Holds display settings for one effect type: a language key and icons for two UI systems.
 * LoadEffect builds TextToShow by localizing the key and inserting the effect's signed amount into
 * its first placeholder.
 */
using System;

using UnityEngine;

/// <summary>
/// Класс с описанием эффектов построек (для обеих игр)
/// </summary>
[Serializable]
public class ProvinceBuildingEffectSettings {
    [SerializeField] ProvinceBuildingEffectType effectType;
    [SerializeField]
    string effectTextKey;
    [SerializeField]
    Sprite effectIcon; // для UUI
    [SerializeField]
    Texture effectIconNGUI; // для NGUI

    public ProvinceBuildingEffectSettings() {
    }

    public string EffectTextKey {
        get {
            return effectTextKey;
        }
        set {
            effectTextKey = value;
        }
    }

    public Sprite EffectIcon {
        get {
            return effectIcon;
        }
        set {
            effectIcon = value;
        }
    }

    public Texture EffectIconNGUI {
        get {
            return effectIconNGUI;
        }
        set {
            effectIconNGUI = value;
        }
    }

    public ProvinceBuildingEffectType EffectType {
        get {
            return effectType;
        }
        set {
            effectType = value;
        }
    }

    public string TextToShow { get; set; }

    public void LoadEffect(ProvinceBuildingEffect effect) {
        // TextToShow is overwritten on every call, so a settings object holds the text for the
        // last effect loaded; the localized string is used as a format string with the value as
        // its {0} argument.
        TextToShow = LanguageManager.Instance.GetValue(EffectTextKey);
        int value = effect.EffectValue;
        // The sign is written explicitly and any minus is trimmed from the digits, so 5 gives
        // "+5", -5 gives "-5" and 0 gives "+0".
        string sign = value >= 0 ? "+" : "-";
        string preparedValue = string.Format("{0}{1}", sign, value.ToString().TrimStart('-'));
        TextToShow = string.Format(TextToShow, preparedValue);
    }
}
