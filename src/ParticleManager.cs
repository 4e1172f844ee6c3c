using System;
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

    public GameObject SpawnEffect(EffectType effectType, Vector3 position)
    {
        throw new NotImplementedException();
    }

    public void RemoveEffect(GameObject effect)
    {
        throw new NotImplementedException();
    }
}
