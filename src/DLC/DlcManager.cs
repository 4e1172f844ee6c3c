using System;
using UnityEngine;

namespace DLC
{
	/// <summary>
	/// Knows which add-ons are owned and loaded, and brings their elements into the game.
	/// </summary>
	public class DlcManager : MonoBehaviour
	{
		public enum EDlcType
		{
			NGO
		}

		public static DlcManager instance { get; private set; }

		/// <summary>
		/// Raised when an add-on has finished loading.
		/// </summary>
		public static event Action<EDlcType> OnDlcLoadFinished;

		private void Awake()
		{
			instance = this;
		}

		/// <summary>
		/// Without a manager in the scene no add-on is loaded.
		/// </summary>
		public static bool IsDlcAvailable(EDlcType dlcType)
		{
			if (instance == null)
			{
				return false;
			}
			// Ownership and loading of an add-on are not worked out yet.
			throw new NotImplementedException();
		}

		public DlcElements[] GetAvailableDlcElements()
		{
			throw new NotImplementedException();
		}

		public void SetScenario(int scenarioIndex)
		{
			throw new NotImplementedException();
		}

		public void SetDlcElements()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Spawns the add-ons' GUI for the actual game.
		/// </summary>
		public void SpawnAdditionalGUI()
		{
			throw new NotImplementedException();
		}
	}
}
