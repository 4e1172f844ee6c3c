using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene singleton that spawns and removes map particle effects (e.g. fire over a capital at war).
/// </summary>
public class ParticleManager : MonoBehaviour
{
    public enum EffectType
    {
        Fire
    }

    private static ParticleManager instance;

    public static ParticleManager Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The effect prefab of each type, in the order of EffectType.
    /// </summary>
    [SerializeField]
    private List<GameObject> effectPrefabs = new List<GameObject>();

    /// <summary>
    /// A new instance of the type's effect at the position, under this manager.
    /// </summary>
    public GameObject SpawnEffect(EffectType effectType, Vector3 position)
    {
        GameObject effect = Instantiate(effectPrefabs[(int)effectType]);
        effect.transform.SetParent(transform);
        effect.transform.position = position;
        return effect;
    }

    public void RemoveEffect(GameObject effect)
    {
        Destroy(effect);
    }
}
