/*
 * Connects the options controls to the sound manager, the city detail levels, the cloud particles
 * and the autosave setting. Before the window shows, current values are loaded into the controls;
 * each handler writes one setting back.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Options window: sound, music and graphics settings.
/// </summary>
public class UiOptionsWindow : UiBaseWindow
{
    [SerializeField]
    private Slider soundVolumeSlider;

    [SerializeField]
    private Slider musicVolumeSlider;

    [SerializeField]
    private Toggle citiesDetailsToggle;

    [SerializeField]
    private Toggle shadowsDetailsToggle;

    [SerializeField]
    private Toggle cloudsDetailsToggle;

    public override void OnSpawn()
    {
        UnityUiRoot.Instance.OptionsWindow = this;
    }

    /// <summary>
    /// The controls show the stored settings each time the window opens.
    /// </summary>
    protected override void OnBeforeShowWindow()
    {
        SoundsManager sounds = GlobalManager.Instance.SoundManager;
        // Without a sound manager the sliders keep their previous values, and the volume handlers
        // do nothing.
        if (sounds != null)
        {
            soundVolumeSlider.value = sounds.GetSoundsVolume();
            musicVolumeSlider.value = sounds.GetMusicVolume();
        }

        // A detail level counts as on when above zero; the toggle handlers write back 1 or 0.
        citiesDetailsToggle.isOn = CityParticles.GetCitiesDetailLevel() > 0;
        shadowsDetailsToggle.isOn = CityParticles.GetShadowsDetailLevel() > 0;
    }

    public void SetSoundVolume(float volume)
    {
        SoundsManager sounds = GlobalManager.Instance.SoundManager;
        if (sounds != null)
        {
            sounds.SetSoundsVolume(volume);
        }
    }

    public void SetMusicVolume(float volume)
    {
        SoundsManager sounds = GlobalManager.Instance.SoundManager;
        if (sounds != null)
        {
            sounds.SetMusicVolume(volume);
        }
    }

    public void SetCitiesDetails(bool isOn)
    {
        CityParticles.SetCitiesDetailLevel(isOn ? 1 : 0);
    }

    public void SetShadowsDetails(bool isOn)
    {
        CityParticles.SetShadowsDetailLevel(isOn ? 1 : 0);
    }

    public void SetCloudsDetails(bool isOn)
    {
        // With no cloud particles instance the toggle changes nothing.
        if (CloudParticles.Instance != null)
        {
            CloudParticles.Instance.SetParticleDetailLevelState(isOn ? 1 : 0);
        }
    }

    public void NextAutosaveSettings()
    {
        // Stepping through the autosave choices is left entirely to GlobalManager.
        GlobalManager.Instance.NextAutosaveSettings();
    }

    public void PreviousAutosaveSettings()
    {
        GlobalManager.Instance.PreviousAutosaveSettings();
    }
}
