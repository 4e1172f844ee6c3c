/*
 * Runs the game's audio as a single scene-persistent object built on the MasterAudio library.
 * Awake creates the MasterAudio and playlist objects from prefabs, sorts buses by name, checks
 * that the named playlists exist and restores saved volumes. Other code then plays
 * inspector-configured sound names through static MasterAudio calls, adds DLC music to playlists,
 * and attaches sound components to buttons, toggles and sliders. Sound and music volume are stored
 * in PlayerPrefs under two keys and applied to MasterAudio's master levels.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

public class SoundsManager : MonoBehaviour
{
	public bool debugLog = false;

	#region MasterAudio properites

	[Header("Master Audio Settings")]
	[SerializeField]
	private MasterAudio masterAudioPrefab;

	[SerializeField]
	private PlaylistController playlistPrefab;

	/// <summary>
	/// When true, VolumeUpdate lowers the ambient bus as the camera zoom value rises; when false,
	/// the ambient bus follows the master volume alone. Awake sets it to true.
	/// </summary>
	public bool ScaleAmbitenByZoom { get; set; }

	/// <summary>
	/// The bus whose name equals uiAmbientBusName. It stays null if no bus matches, and
	/// VolumeUpdate then skips fading.
	/// </summary>
	private GroupBus ambientBus;

	/// <summary>
	/// PlayerPrefs keys for the saved master sound volume and music volume.
	/// </summary>
	private const string SOUND_VOLUME = "SOUND_VOLUME";

	private const string MUSIC_VOLUME = "MUSIC_VOLUME";

	#endregion

	#region BUTTON SETTINGS

	[Header("Button settings")]

	[SerializeField]
	private string genericButtonClickSound = string.Empty;
	[SerializeField]
	private string startMenuButtonSound = string.Empty;
	[SerializeField]
	private string startWarButtonSound = string.Empty;
	[SerializeField]
	private string lobbyButtonSound = string.Empty;
	[SerializeField]
	private string openStockButtonSound = string.Empty;
	[SerializeField]
	private string closeStockButtonSound = string.Empty;
	[SerializeField]
	private string inviteToStockButtonSound = string.Empty;
	[SerializeField]
	private string releaseProvinceButtonSound = string.Empty;
	[SerializeField]
	private string nuclearAttackButtonSound = string.Empty;
	[SerializeField]
	private string stopButtonSound = string.Empty;
	[SerializeField]
	private string playButtonSound = string.Empty;
	[SerializeField]
	private string fastForwardButtonSound = string.Empty;
	[SerializeField]
	private string genericTabButtonSound = string.Empty;
	[SerializeField]
	private string genericDiscardSound = string.Empty;
	[SerializeField]
	private string topNotifySound = string.Empty;
	[SerializeField]
	private string genericSliderSound = string.Empty;
	/// <summary>
	/// Seconds between slider sounds; this class only exposes the value through a property.
	/// </summary>
	[SerializeField]
	private float delayBetweenSliderSounds = 0.2f;

	#endregion

	#region WINDOW SETTINGS

	[Header("Window settings")]
	[SerializeField]
	private string defaultOpenWindow = string.Empty;
	[SerializeField]
	private string defaultCloseWindow = string.Empty;

	#endregion

	#region CIRCULAR MENU SETTINGS

	[Header("Circular menu settings")]
	[SerializeField]
	private string openCircularMenuSound = string.Empty;
	[SerializeField]
	private string clickCircularMenuSound = string.Empty;
	[SerializeField]
	private string clickCircularHoverSound = string.Empty;

	#endregion

	#region WAR SETTINGS

	[Header("War settings")]
	[SerializeField]
	private string warOperationWin = string.Empty;

	[SerializeField]
	private string warOperationFail = string.Empty;

	[SerializeField]
	private string warTheatreAmbientSound = string.Empty;
	[SerializeField]
	private string operationTheatreAmbientSound = string.Empty;

	#endregion

	#region MISC

	[Header("Misc")]
	[SerializeField]
	private string cameraSnapSound = string.Empty;


	[SerializeField]
	private string normalAmbientSound = string.Empty;
	[SerializeField]
	private string provinceClickSound = string.Empty;
	[SerializeField]
	private string moneyTakeSound = string.Empty;
	[SerializeField]
	private string rebelBeginSound = string.Empty;
	[SerializeField]
	private string genericAwardSound = string.Empty;

	#endregion

	#region POPUPS SUCCESS / FAIL
	[Header("Popups success / fail")]
	[SerializeField]
	private string genericSuccessSound = string.Empty;
	[SerializeField]
	private string genericFailSound = string.Empty;
	[SerializeField]
	private string newTaskSound = string.Empty;
	[SerializeField]
	private string successTaskSound = string.Empty;
	[SerializeField]
	private string projectImplementSound = string.Empty;
	[SerializeField]
	private string offerSuccessSound = string.Empty;
	[SerializeField]
	private string offerFailSound = string.Empty;
	[SerializeField]
	private string votingSuccessSound = string.Empty;
	[SerializeField]
	private string votingFailSound = string.Empty;
	[SerializeField]
	private string spySuccessSound = string.Empty;
	[SerializeField]
	private string spyFailSound = string.Empty;
	#endregion


	#region BUS SETTINGS

	[Header("Bus settings")]
	[SerializeField]
	private List<string> soundsBusNames = new List<string>();
	[SerializeField]
	private string uiAmbientBusName = string.Empty;

	private List<GroupBus> soundsBus = new List<GroupBus>();
	/// <summary>
	/// Zoom-based factor, from 0 to 1, that scales the ambient bus volume.
	/// </summary>
	private float ambientBusVolumeMod = 1.0f;

	#endregion

	#region PLAYLIST NAME

	[Header("Playlist names")]
	[SerializeField]
	private string menuPlaylistName = string.Empty;
	[SerializeField]
	private string peacePlaylistName = string.Empty;
	[SerializeField]
	private string warPlaylistName = string.Empty;

	#endregion

	#region public properties

	public List<GroupBus> SoundsBus { get { return soundsBus; } }
	public List<string> SoundsBusNames { get { return soundsBusNames; } }
	public string GenericButtonClickSound { get { return genericButtonClickSound; } }

	/// <summary>
	/// Button scripts poll this before they register, so they wait until Awake has created both
	/// audio objects.
	/// </summary>
	public bool IsReady
	{
		get
		{
			return MasterAudioInstance != null && Playlist != null && SoundsBus != null;
		}
	}

	public MasterAudio MasterAudioInstance { get; private set; }
	public PlaylistController Playlist { get; private set; }

	public string StartMenuButtonSound { get { return startMenuButtonSound; } }
	public string StartWarButtonSound { get { return startWarButtonSound; } }
	public string LobbyButtonSound { get { return lobbyButtonSound; } }
	public string OpenStockButtonSound { get { return openStockButtonSound; } }
	public string CloseStockButtonSound { get { return closeStockButtonSound; } }
	public string InviteToStockButtonSound { get { return inviteToStockButtonSound; } }
	public string ReleaseProvinceButtonSound { get { return releaseProvinceButtonSound; } }
	public string OpenCircularMenuSound { get { return openCircularMenuSound; } }
	public string ClickCircularMenuSound { get { return clickCircularMenuSound; } }
	public string NuclearAttackButtonSound { get { return nuclearAttackButtonSound; } }
	public string WarOperationWin { get { return warOperationWin; } }
	public string WarOperationFail { get { return warOperationFail; } }
	public string CameraSnapSound { get { return cameraSnapSound; } }
	public string NormalAmbientSound { get { return normalAmbientSound; } }
	public string WarTheatreAmbientSound { get { return warTheatreAmbientSound; } }
	public string StopButtonSound { get { return stopButtonSound; } }
	public string PlayButtonSound { get { return playButtonSound; } }
	public string FastForwardButtonSound { get { return fastForwardButtonSound; } }
	public string DefaultOpenWindow { get { return defaultOpenWindow; } }
	public string DefaultCloseWindow { get { return defaultCloseWindow; } }
	public string ProvinceClickSound { get { return provinceClickSound; } }
	public string GenericTabButtonSound { get { return genericTabButtonSound; } }
	public string MoneyTakeSound { get { return moneyTakeSound; } }
	public string NewTaskSound { get { return newTaskSound; } }
	public string SuccessTaskSound { get { return successTaskSound; } }
	public string ProjectImplementSound { get { return projectImplementSound; } }
	public string OfferSuccessSound { get { return offerSuccessSound; } }
	public string OfferFailSound { get { return offerFailSound; } }
	public string VotingSuccessSound { get { return votingSuccessSound; } }
	public string VotingFailSound { get { return votingFailSound; } }
	public string GenericSuccessSound { get { return genericSuccessSound; } }
	public string GenericFailSound { get { return genericFailSound; } }
	public string SpySuccessSound { get { return spySuccessSound; } }
	public string SpyFailSound { get { return spyFailSound; } }
	public string RebelBeginSound { get { return rebelBeginSound; } }
	public float DelayBetweenSliderSounds { get { return delayBetweenSliderSounds; } }
	public string GenericDiscardSound { get { return genericDiscardSound; } }
	public string GenericAwardSound { get { return genericAwardSound; } }
	public string OperationTheatreAmbientSound { get { return operationTheatreAmbientSound; } }
	public string TopNotifySound { get { return topNotifySound; } }
	#endregion

	#region  mono function

	/// <summary>
	/// The order matters: the audio objects and buses must exist before the volume loads, because
	/// LoadSoundsVolume returns early on an empty SoundsBus and LoadMusicVolume returns early on a
	/// null Playlist.
	/// </summary>
	private void Awake()
	{
		////Check if instance already exists
		if (instance != null)
		{
			//If instance already exists, destroy whatever this object is to enforce the singleton
			Destroy(instance.gameObject);
		}
		// The newest manager becomes the instance; the previous one's object is destroyed, and its
		// OnDestroy takes its audio objects with it.
		instance = this;

		//Instantiate the master audio prefab
		MasterAudioInstance = Instantiate(masterAudioPrefab);

		//Instantiate the playlist controller
		Playlist = Instantiate(playlistPrefab);

		// A bus may land in both SoundsBus and ambientBus; if several buses share
		// uiAmbientBusName, the last one wins.
		for (int i = 0; i < MasterAudioInstance.groupBuses.Count; i++)
		{
			if (SoundsBusNames.Contains(MasterAudioInstance.groupBuses[i].busName))
			{
				SoundsBus.Add(MasterAudioInstance.groupBuses[i]);
			}
			if (MasterAudioInstance.groupBuses[i].busName == uiAmbientBusName)
			{
				ambientBus = MasterAudioInstance.groupBuses[i];
			}
		}

		ScaleAmbitenByZoom = true;

		//If this object is moved to a scene lacking the sound manager, the singleton will be carried over
		DontDestroyOnLoad(this.gameObject);

		//If these are not getting destroyed, they should also be carried over
		DontDestroyOnLoad(MasterAudioInstance.gameObject);
		// Both objects are kept across scene loads on their own, so OnDestroy must remove them
		// explicitly.
		DontDestroyOnLoad(Playlist.gameObject);

		// These checks only log an error; a missing playlist does not stop startup.
		CheckError(menuPlaylistName);
		CheckError(peacePlaylistName);
		CheckError(warPlaylistName);
		LoadSoundsVolume();
		LoadMusicVolume();
	}

	/// <summary>
	/// Expects a playlist named menuPlaylistName in MasterAudio; each DLC clip is added to it with
	/// its own volume.
	/// </summary>
	public void AddMenuPlaylistMusicClips(List<DLC.DlcElements.DlcMusic> dlcMusic)
	{
		MasterAudio.Playlist playlist = MasterAudioInstance.musicPlaylists.Find(match => match.playlistName == menuPlaylistName);

		for (int i = 0; i < dlcMusic.Count; i++)
		{
			AddMusicToPlaylist(playlist, dlcMusic[i].musicClip, dlcMusic[i].volume);
		}

		// Volumes are applied again after the playlist changes so the saved levels stay in effect.
		CheckError(menuPlaylistName);
		LoadSoundsVolume();
		LoadMusicVolume();
	}

	public void AddPeacePlaylistMusicClips(List<DLC.DlcElements.DlcMusic> dlcMusic)
	{
		MasterAudio.Playlist playlist = MasterAudioInstance.musicPlaylists.Find(match => match.playlistName == peacePlaylistName);

		for (int i = 0; i < dlcMusic.Count; i++)
		{
			AddMusicToPlaylist(playlist, dlcMusic[i].musicClip, dlcMusic[i].volume);
		}

		CheckError(peacePlaylistName);
		LoadSoundsVolume();
		LoadMusicVolume();
	}

	public void AddWarPlaylistMusicClips(List<DLC.DlcElements.DlcMusic> dlcMusic)
	{
		MasterAudio.Playlist playlist = MasterAudioInstance.musicPlaylists.Find(match => match.playlistName == warPlaylistName);

		for (int i = 0; i < dlcMusic.Count; i++)
		{
			AddMusicToPlaylist(playlist, dlcMusic[i].musicClip, dlcMusic[i].volume);
		}

		CheckError(warPlaylistName);
		LoadSoundsVolume();
		LoadMusicVolume();

	}

	/// <summary>
	/// The clip is played directly from the AudioClip reference at normal pitch, with the volume
	/// given by the DLC entry.
	/// </summary>
	private void AddMusicToPlaylist(MasterAudio.Playlist playlist, AudioClip musicClip, float volume)
	{
		MusicSetting mSet = new MusicSetting();
		mSet.audLocation = MasterAudio.AudioLocation.Clip;
		mSet.volume = volume;
		mSet.pitch = 1f;
		mSet.clip = musicClip;

		playlist.MusicSettings.Add(mSet);
	}

	/// <summary>
	/// Every second, fades the ambient bus over one second to the master volume times the zoom
	/// factor, e.g. a zoom value of 0.25 and master 0.8 give 0.75 × 0.8 = 0.6. It skips a pass if
	/// the camera selector, the bus or MasterAudio is missing.
	/// </summary>
	private IEnumerator VolumeUpdate()
	{
		while (this.gameObject != null)
		{
			if (GlobalManager.Instance.camSelector != null && ambientBus != null && MasterAudioInstance != null)
			{
				if (ScaleAmbitenByZoom)
				{
					ambientBusVolumeMod = 1.0f - GlobalManager.Instance.camSelector.ScrollGuiOnModFixNormal;
				}
				else
				{
					ambientBusVolumeMod = 1.0f;
				}

				MasterAudio.FadeBusToVolume(uiAmbientBusName, ambientBusVolumeMod * GetSoundsVolume(), 1f, null);
			}
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Uses immediate destruction so the persistent audio objects go away together with this
	/// manager instead of outliving it.
	/// </summary>
	private void OnDestroy()
	{
		if (MasterAudioInstance != null)
		{
			DestroyImmediate(MasterAudioInstance.gameObject);
		}
		if (Playlist != null)
		{
			DestroyImmediate(Playlist.gameObject);
		}
	}

	#endregion

	#region public function

	public void SwitchToMenuMusic()
	{
		MasterAudio.StartPlaylist(menuPlaylistName);
	}

	/// <summary>
	/// Switches to gameplay music.
	/// </summary>
	public void SwitchToPeaceGamplayMusic()
	{
		MasterAudio.StartPlaylist(peacePlaylistName);
	}

	/// <summary>
	/// Switches to gameplay music.
	/// </summary>
	public void SwitchToWarGamplayMusic()
	{
		PlaylistController pc = MasterAudio.OnlyPlaylistController;

		// Starts the war playlist only if no controller exists or a different playlist is active,
		// so repeated calls do not restart the music.
		if (pc == null || pc.PlaylistName != warPlaylistName)
		{
			MasterAudio.StartPlaylist(warPlaylistName);
		}
	}

	/// <summary>
	/// Plays the sound.
	/// </summary>
	/// <param name="soundName">Sound name.</param>
	public void PlaySound(string soundName)
	{
		// Without a MasterAudio instance the sound is skipped, but the call is still logged.
		if (MasterAudioInstance != null)
		{
			MasterAudio.PlaySound(soundName);
		}
		LogInfo(soundName);
	}

	public void PlayAmbitentSound(string soundName, bool stopCurrentAmbitent = true)
	{
		// By default the current ambient bus is stopped first, so a new ambient sound replaces the
		// old one instead of layering over it.
		if (stopCurrentAmbitent && MasterAudioInstance != null)
		{
			MasterAudio.StopBus(uiAmbientBusName);
		}
		PlaySound(soundName);
	}

	/// <summary>
	/// Plays the open circural menu sound.
	/// </summary>
	public void PlayOpenCircularMenuSound()
	{
		MasterAudio.PlaySound(openCircularMenuSound);
		LogInfo(openCircularMenuSound);
	}

	public void PlayCirculatMenuClick()
	{
		MasterAudio.PlaySound(clickCircularMenuSound);
		LogInfo(clickCircularMenuSound);
	}

	/// <summary>
	/// Inactive circular menu entries reuse the generic button click.
	/// </summary>
	public void PlayCirculatInactiveMenuClick()
	{
		MasterAudio.PlaySound(genericButtonClickSound);
		LogInfo(genericButtonClickSound);
	}

	public void PlayCircularHoverMenuClick()
	{
		MasterAudio.PlaySound(clickCircularHoverSound);
		LogInfo(clickCircularHoverSound);
	}

	public void PlayButtonClickSound()
	{
		MasterAudio.PlaySound(genericButtonClickSound);
		LogInfo(genericButtonClickSound);
	}

	/// <summary>
	/// Plays the generic slider sound.
	/// </summary>
	public void PlayGenericSliderSound()
	{
		MasterAudio.PlaySound(genericSliderSound);
		LogInfo(genericSliderSound);
	}

	public void PlayGenericTabSound()
	{
		MasterAudio.PlaySound(genericTabButtonSound);
		LogInfo(genericTabButtonSound);
	}

	private void LogInfo(string txt)
	{
	}

	public void AddSoundToAllButtons(GameObject currentObject)
	{
		if (currentObject == null)
		{
			return;
		}
		// Passing true includes inactive children, so buttons in hidden panels also get sounds.
		Button[] btns = currentObject.GetComponentsInChildren<Button>(true);

		for (int i = 0; i < btns.Length; i++)
		{
			AddSoundToGuiElement(btns[i].gameObject);
		}
	}

	public void AddSoundToAllSliders(GameObject currentObject)
	{
		if (currentObject == null)
		{
			return;
		}
		Slider[] sliders = currentObject.GetComponentsInChildren<Slider>(true);

		for (int i = 0; i < sliders.Length; i++)
		{
			AddSoundToSlider(sliders[i].gameObject);
		}
	}

	public void AddSoundToAllToggles(GameObject currentObject)
	{
		if (currentObject == null)
		{
			return;
		}

		Toggle[] tougles = currentObject.GetComponentsInChildren<Toggle>(true);

		for (int i = 0; i < tougles.Length; i++)
		{
			AddSoundToGuiElement(tougles[i].gameObject);
		}
	}

	public void AddSoundToSlider(GameObject element)
	{
		if (element == null)
		{
			return;
		}

		// Adds the component only once, so calling this again on the same element has no effect.
		if (element.GetComponent<SoundOnSliderElement>() == null)
		{
			element.AddComponent<SoundOnSliderElement>();
		}
	}

	public void AddSoundToGuiElement(GameObject element)
	{
		if (element == null)
		{
			return;
		}

		if (element.GetComponent<SoundOnClickableElemment>() == null)
		{
			element.AddComponent<SoundOnClickableElemment>();
		}
	}

	/// <summary>
	/// Get sound volume
	/// </summary>
	public float GetSoundsVolume()
	{
		return MasterAudio.MasterVolumeLevel;
	}

	public void SetSoundsVolume(float newVolume, bool dontSave = false)
	{
		// Values outside 0..1 are clamped, e.g. 1.3 becomes 1 and -0.2 becomes 0.
		float normaliseNewVolume = Mathf.Clamp01(newVolume);

		MasterAudio.MasterVolumeLevel = normaliseNewVolume;

		// LoadSoundsVolume passes true so that restoring a saved value does not write it back.
		if (!dontSave)
		{
			PlayerPrefs.SetFloat(SOUND_VOLUME, normaliseNewVolume);
		}
	}

	/// <summary>
	/// Get the music volume.
	/// </summary>
	public float GetMusicVolume()
	{
		return MasterAudio.PlaylistMasterVolume;
	}

	public void SetMusicVolume(float newVolume)
	{
		// The assignment expression clamps the value, applies it to MasterAudio and saves that
		// same clamped value.
		PlayerPrefs.SetFloat(MUSIC_VOLUME, MasterAudio.PlaylistMasterVolume = Mathf.Clamp01(newVolume));
	}

	private void LoadSoundsVolume()
	{
		if (SoundsBus.Count == 0)
		{
			return;
		}

		// On the first run no key exists, so the current MasterAudio level is saved as the
		// default.
		if (PlayerPrefs.HasKey(SOUND_VOLUME))
		{
			SetSoundsVolume(PlayerPrefs.GetFloat(SOUND_VOLUME), true);
		}
		else
		{
			PlayerPrefs.SetFloat(SOUND_VOLUME, GetSoundsVolume());
		}
	}

	private void LoadMusicVolume()
	{
		if (Playlist == null)
		{
			return;
		}

		if (PlayerPrefs.HasKey(MUSIC_VOLUME))
		{
			// Applied as stored; values saved through SetMusicVolume are already clamped.
			MasterAudio.PlaylistMasterVolume = PlayerPrefs.GetFloat(MUSIC_VOLUME);
		}
		else
		{
			PlayerPrefs.SetFloat(MUSIC_VOLUME, MasterAudio.PlaylistMasterVolume);
		}
	}

	/// <summary>
	/// Only logs an error; it has no other effect.
	/// </summary>
	private void CheckError(string playlist)
	{
		if (!MasterAudioInstance.PlaylistNames.Contains(playlist))
		{
			Debug.LogError("Playlist with neame " + playlist + " dont exist in Master audio");
		}
	}

	#endregion
	/// <summary>
	/// Set in Awake; when several managers awake, it holds the last one.
	/// </summary>
	public static SoundsManager instance = null;
}
