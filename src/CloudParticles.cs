/*
 * Enables or disables cloud particle renderers depending on camera distance, using the same gating
 * as CityParticles: a state flag set by SetParticleDetailLevelState, and a comparison of the
 * camera value against turnOffDistance.
 */
using UnityEngine;
using System.Collections.Generic;

public class CloudParticles : UnityEngine.MonoBehaviour
{
    private ParticleSystem[] particlesSystems;
    private List<ParticleSystemRenderer> particlesRenderer = new List<ParticleSystemRenderer>();
    [Range(0, 1f)]
    [SerializeField]
    private float turnOffDistance = 1f;

    private static CloudParticles instance;

    public static CloudParticles Instance
    {
        get
        {
            return instance;
        }
    }

    private CameraController cameraController;
    private bool particleVisible;
    private bool particleVisibleState;

    void Awake()
    {
        instance = this;

        // Renderers are gathered in Awake, inactive children included, so they are ready before
        // any detail level is set.
        particlesSystems = GetComponentsInChildren<ParticleSystem>(true);

        for (int i = 0; i < particlesSystems.Length; i++)
        {
            var renderer = particlesSystems[i].GetComponent<ParticleSystemRenderer>();
            if (renderer != null)
            {
                particlesRenderer.Add(renderer);
            }
        }
    }

    void Update()
    {
        // The camera controller is fetched lazily, since it may not exist when this object wakes.
        // Until it does, Update does nothing.
        if (cameraController == null)
        {
            cameraController = GlobalManager.Instance.camSelector;
        }

        if (particleVisibleState == true && cameraController != null)
        {
            bool visible = cameraController.ScrollGuiOnModFixNormal < turnOffDistance;

            // Renderers are updated only when the computed visibility differs from the last
            // applied one.
            if (visible != particleVisible)
            {
                this.SetParticleDetailLevel(visible == true ? 1 : 0);
            }
        }
    }
    
    public void SetParticleDetailLevelState(int newValue)
    {
        particleVisibleState = newValue > 0;
        SetParticleDetailLevel(newValue);
    }

	private void SetParticleDetailLevel (float newValue) {
        var visible = newValue > 0;
        particleVisible = visible;

        for (int i = 0; i < particlesRenderer.Count; i++)
        {
            // Each entry is null-checked because a renderer may have been destroyed since Awake.
            if(particlesRenderer[i] != null)
            {
                particlesRenderer[i].enabled = visible;
            }
        }
    }
}
