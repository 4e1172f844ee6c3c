/*
 * Holds one building effect, made of a type and a signed integer amount. ActivateEffect adds the
 * amount to the matching province figure (GDP, population, resources or score points), so a
 * negative amount lowers that figure. An effect type with no case leaves the province unchanged.
 * The copy constructor duplicates both values.
 */
using System;

using UnityEngine;
/// <summary>
/// Класс с условиями и эффектами для построек
/// </summary>
[Serializable]
public class ProvinceBuildingEffect {
    [SerializeField]
    ProvinceBuildingEffectType effect;
    [SerializeField]
    int effectValue;
    public ProvinceBuildingEffect() {
    }

    public ProvinceBuildingEffect(ProvinceBuildingEffect source) {
        Effect = source.Effect;
        EffectValue = source.EffectValue;
    }

    public ProvinceBuildingEffectType Effect {
        get {
            return effect;
        }
        set {
            effect = value;
        }
    }

    public int EffectValue {
        get {
            return effectValue;
        }
        set {
            effectValue = value;
        }
    }

    public void ActivateEffect(PlayerProvince playerProvince) {
        if (playerProvince == null) return;

        // Each call adds the amount again, so activating one effect twice doubles it: BASE_GDP
        // with EffectValue 50 on a GDP of 100 gives 150, then 200.
        switch (Effect) {
            case ProvinceBuildingEffectType.BASE_GDP:
                playerProvince.GDP += EffectValue;
                break;
            case ProvinceBuildingEffectType.POPULATION:
                playerProvince.Population += EffectValue;
                break;
            case ProvinceBuildingEffectType.RESOURCES:
                playerProvince.Resources += EffectValue;
                break;
            case ProvinceBuildingEffectType.SCORE_POINTS:
                playerProvince.Prov.scorePoints += EffectValue;
                break;
        }
    }
}
