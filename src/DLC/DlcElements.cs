/*
 * A Unity asset that only holds data set in the inspector. Each private serialized field has a
 * read-only property and there is no logic. The arrays and lists start empty, so an asset left
 * without entries gives empty collections instead of null. The properties return the stored
 * collections themselves, so a caller that changes one changes the asset's data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DLC
{
	/// <summary>
	/// What an add-on brings: its manager prefab, GUI to spawn, terrorism managers, credits,
	/// loading screens and music.
	/// </summary>
	public class DlcElements : ScriptableObject
	{
		[Serializable]
		public class DlcMusic
		{
			public AudioClip musicClip;

			/// <summary>
			/// No default is given, so the volume is 0 unless it is set in the inspector.
			/// </summary>
			public float volume;
		}

		[Serializable]
		public class LoadingScreen
		{
			public Texture graphic;
		}

		[SerializeField]
		private GameObject manager;

		[SerializeField]
		private Transform[] uiFirstStageElements = new Transform[0];

		[SerializeField]
		private Transform[] uiSecondStageElements = new Transform[0];

		[SerializeField]
		private List<GameObject> terrorismManagers = new List<GameObject>();

		/// <summary>
		/// The entries use the Credits.CreditsMemeber type and are kept in the order they are
		/// listed.
		/// </summary>
		[SerializeField]
		private List<Credits.CreditsMemeber> creditsMembers = new List<Credits.CreditsMemeber>();

		[SerializeField]
		private List<LoadingScreen> loadingScreens = new List<LoadingScreen>();

		[SerializeField]
		private List<DlcMusic> menuMusic = new List<DlcMusic>();

		[SerializeField]
		private List<DlcMusic> peaceMusic = new List<DlcMusic>();

		[SerializeField]
		private List<DlcMusic> warMusic = new List<DlcMusic>();

		public GameObject Manager { get { return manager; } }

		public Transform[] UiFirstStageElements { get { return uiFirstStageElements; } }

		public Transform[] UiSecondStageElements { get { return uiSecondStageElements; } }

		public List<GameObject> TerrorismManagers { get { return terrorismManagers; } }

		public List<Credits.CreditsMemeber> CreditsMembers { get { return creditsMembers; } }

		public List<LoadingScreen> LoadingScreens { get { return loadingScreens; } }

		public List<DlcMusic> MenuMusic { get { return menuMusic; } }

		public List<DlcMusic> PeaceMusic { get { return peaceMusic; } }

		public List<DlcMusic> WarMusic { get { return warMusic; } }
	}
}
