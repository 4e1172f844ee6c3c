/*
 * Controls the city particle object and shadow settings, a singleton set in Awake. Stored
 * PlayerPrefs levels decide at Start whether the object stays active and whether the scene light
 * casts shadows. Update then enables the particle renderers only while the camera value is below
 * turnOffDistance. The static getters and setters let settings code read and change these levels,
 * and the setters apply a change through the live instance if there is one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CityParticles : UnityEngine.MonoBehaviour
{
    private const string CITIES_DETAILS_LEVEL = "CITIES_DETAILS_LEVEL";
    private const string SHADOWS_DETAILS_LEVEL = "SHADOWS_DETAILS_LEVEL";
    private ParticleSystem[] particlesSystems;
    [Range(0, 1f)]
    [SerializeField]
    private float turnOffDistance = 1f;

    private List<ParticleSystemRenderer> particlesRenderer = new List<ParticleSystemRenderer>();

    private static CityParticles instance;
    private Light globalLight;
    private CameraController cameraController;
    private bool particleVisible;
    private bool particleVisibleState;

    public static CityParticles Instance
    {
        get
        {
            return instance;
        }        
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Passing true also collects particle systems on inactive children, so they can be
        // switched later.
        particlesSystems = GetComponentsInChildren<ParticleSystem>(true);

        for(int i = 0; i < particlesSystems.Length; i++)
        {
            var renderer = particlesSystems[i].GetComponent<ParticleSystemRenderer>();
            if(renderer != null)
            {
                particlesRenderer.Add(renderer);
            }
        }

        // This re-saves the level just read and may deactivate this object, which is why the
        // coroutine below is guarded.
        SetCitiesDetailLevel(GetCitiesDetailLevel(), true);
        globalLight = Object.FindObjectOfType<Light>();
        SetShadowsDetail(GetShadowsDetailLevel());
        

        // StartCoroutine fails on an inactive GameObject, and SetCitiesDetailLevel above may just
        // have turned this one off.
        if (gameObject.activeSelf == true)
        {
            StartCoroutine(SetupAO());
        }

        cameraController = GlobalManager.Instance.camSelector;

        if (GlobalManager.Instance.IsRunningOnMobile() == true)
        {
            cameraController.Cam.depthTextureMode = DepthTextureMode.None;
        }
    }

    /// <summary>
    /// Applies the shadow setting a second time one second after Start.
    /// </summary>
    private IEnumerator SetupAO()
    {
        yield return new WaitForSeconds(1f);

        SetShadowsDetail(GetShadowsDetailLevel());
    }

    void Update()
    {
        // The distance check runs only once SetParticleDetailLevelState has turned particles on
        // with a positive level. While off, the renderers keep their last state.
        if(particleVisibleState == true && cameraController != null)
        {
            bool visible = cameraController.ScrollGuiOnModFixNormal < turnOffDistance;

            // The renderers are switched only when visibility changes, not every frame.
            if(visible != particleVisible)
            {
                SetParticleDetailLevel(visible == true ? 1 : 0);
            }
        }
    }
    
    void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Any positive value enables distance-based visibility. Zero or less turns it off and hides
    /// the renderers.
    /// </summary>
    public void SetParticleDetailLevelState(int newValue)
    {
        particleVisibleState = newValue > 0;
        SetParticleDetailLevel(newValue);
    }

	private void SetParticleDetailLevel (float newValue) {
        var visible = newValue > 0;
        // The requested visibility is recorded before the mobile override. On mobile, Update
        // therefore sees no change and does not keep re-applying, while the renderers stay
        // disabled.
        particleVisible = visible;

        if (GlobalManager.Instance.IsRunningOnMobile() == true)
        {
            visible = false;
        }

        for (int i = 0; i < particlesRenderer.Count; i++)
        {
            particlesRenderer[i].enabled = visible;
        }
    }
    
    public void SetShadowsDetail(int newValue)
    {
        // Any positive level gives the light soft shadows, and zero or less turns shadows off.
        bool visible = newValue > 0;
        if (globalLight != null)
        {
            if (visible == true)
            {
                
                globalLight.shadows = LightShadows.Soft;
                
            }
            else
            {

                globalLight.shadows = LightShadows.None;

            }
        }

        var cameraController = GlobalManager.Instance.camSelector;

        if(cameraController != null)
        {
            cameraController.AmbitentOcclusion.enabled = visible;
            cameraController.AmbitentOcclusion.enabled = false;
        }
    }

    public static int GetCitiesDetailLevel()
    {
        if (GlobalManager.Instance.IsRunningOnMobile() == true)
        {
            // On mobile the level is not read from or written to PlayerPrefs. It is 1 only for the
            // iPhone player, the editor or the Windows player, and 0 otherwise.
            int detailLevel = (Application.platform == RuntimePlatform.IPhonePlayer || Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer) ? 1 : 0;
			
            return detailLevel;
        }
        else
        {
            if (PlayerPrefs.HasKey(CITIES_DETAILS_LEVEL) == true)
            {
                return PlayerPrefs.GetInt(CITIES_DETAILS_LEVEL);
            }
            else
            {
                // The first call on a non-mobile device stores the default 1, so later calls read
                // the same value.
                PlayerPrefs.SetInt(CITIES_DETAILS_LEVEL, 1);
                return 1;
            }
        }
    }


    public static void SetCitiesDetailLevel(int newValue, bool save = true)
    {
        if (save == true)
        {
            PlayerPrefs.SetInt(CITIES_DETAILS_LEVEL, newValue);
        }

		// A schematic layout forces the object off, but only after the requested value was saved.
		// The preference therefore survives leaving that layout.
		if(GameLayout.Instance!= null && GameLayout.Instance.SchematicLayoutSet)
        {
			newValue = 0;
        }
		var visible = newValue > 0;

        if (Instance != null)
        {
            Instance.gameObject.SetActive(visible);            
        }
    }

    public static int GetShadowsDetailLevel()
    {
        if (UnityEngine.PlayerPrefs.HasKey(SHADOWS_DETAILS_LEVEL) == true)
        {
            return UnityEngine.PlayerPrefs.GetInt(SHADOWS_DETAILS_LEVEL);
        }
        else
        {
            // The stored default is 0 on mobile and 1 elsewhere, so later calls return the same
            // value as this first call.
            UnityEngine.PlayerPrefs.SetInt(SHADOWS_DETAILS_LEVEL, GlobalManager.Instance.IsRunningOnMobile() == true ? 0 : 1);

            if (GlobalManager.Instance.IsRunningOnMobile() == true)
            {
                return 0;
            }

            return 1;
        }
    }

    public static void SetShadowsDetailLevel(int newValue, bool save = true)
    {
        if (save == true)
        {
            UnityEngine.PlayerPrefs.SetInt(SHADOWS_DETAILS_LEVEL, newValue);
        }

        // In a schematic layout the new value is still saved but not applied to the light.
        if (GameLayout.Instance != null && GameLayout.Instance.SchematicLayoutSet == true)
            return;

        if (Instance != null)
        {
            Instance.SetShadowsDetail(newValue);
        }
    }
}
