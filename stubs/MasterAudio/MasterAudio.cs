// Stand-in for DarkTonic Master Audio: MasterAudio (buses, playlists, volumes), PlaylistController, GroupBus
// and MusicSetting. Nothing is heard; volumes, buses and the current playlist are kept.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio : MonoBehaviour
    {
        public enum AudioLocation { Clip, ResourceFile, FileOnInternet }

        [Serializable]
        public class Playlist
        {
            public string playlistName = "new playlist";
            public List<MusicSetting> MusicSettings = new List<MusicSetting>();
        }

        public List<GroupBus> groupBuses = new List<GroupBus>();
        public List<Playlist> musicPlaylists = new List<Playlist>();
        public float _masterAudioVolume = 1f;
        public float _masterPlaylistVolume = 1f;

        public static MasterAudio Instance { get; private set; }

        void Awake() { Instance = this; }

        void OnDestroy() { if (Instance == this) Instance = null; }

        public List<string> PlaylistNames { get { return musicPlaylists.ConvertAll(p => p.playlistName); } }

        public static float MasterVolumeLevel
        {
            get { return Instance == null ? 0f : Instance._masterAudioVolume; }
            set { if (Instance != null) Instance._masterAudioVolume = value; }
        }

        public static float PlaylistMasterVolume
        {
            get { return Instance == null ? 0f : Instance._masterPlaylistVolume; }
            set { if (Instance != null) Instance._masterPlaylistVolume = value; }
        }

        public static PlaylistController OnlyPlaylistController
        {
            get
            {
                PlaylistController[] pcs = FindObjectsOfType<PlaylistController>();
                if (pcs.Length == 0)
                {
                    Debug.LogError("There are no Playlist Controller in this Scene.");
                    return null;
                }
                return pcs[0];
            }
        }

        public static void StartPlaylist(string playlistName)
        {
            PlaylistController pc = OnlyPlaylistController;
            if (pc != null) pc.ChangePlaylist(playlistName);
        }

        /// <summary>
        /// Does nothing in this stub, unlike Master Audio, which plays a sound from the named sound
        /// group.
        /// </summary>
        public static void PlaySound(string sType) { }

        /// <summary>
        /// Does nothing in this stub, unlike Master Audio, which stops the sounds playing on the
        /// named bus.
        /// </summary>
        public static void StopBus(string busName) { }

        /// <summary>The bus takes the new volume at once.</summary>
        public static void FadeBusToVolume(string busName, float newVolume, float fadeTime, Action completionCallback = null)
        {
            GroupBus bus = Instance == null ? null : Instance.groupBuses.Find(b => b.busName == busName);
            if (bus == null) return;
            bus.volume = newVolume;
            // The callback runs at once in this stub and fadeTime is ignored, unlike Master Audio,
            // which fades the bus over fadeTime and calls the callback when the fade ends.
            if (completionCallback != null) completionCallback();
        }

        internal static Playlist GrabPlaylist(string playlistName)
        {
            return Instance == null ? null : Instance.musicPlaylists.Find(p => p.playlistName == playlistName);
        }
    }

    public class PlaylistController : MonoBehaviour
    {
        public const string NoPlaylistName = "[No Playlist]";

        MasterAudio.Playlist _currentPlaylist;

        public string PlaylistName { get { return _currentPlaylist == null ? NoPlaylistName : _currentPlaylist.playlistName; } }

        public void ChangePlaylist(string playlistName)
        {
            MasterAudio.Playlist playlist = MasterAudio.GrabPlaylist(playlistName);
            if (playlist == null)
            {
                Debug.LogError("Playlist '" + playlistName + "' not found in Master Audio.");
                return;
            }
            _currentPlaylist = playlist;
        }
    }

    [Serializable]
    public class GroupBus
    {
        public string busName;
        public float volume = 1.0f;
    }

    [Serializable]
    public class MusicSetting
    {
        public MasterAudio.AudioLocation audLocation = MasterAudio.AudioLocation.Clip;
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
    }
}
