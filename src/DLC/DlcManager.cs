using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace DLC
{
	/// <summary>
	/// Knows which add-ons are owned and loaded, and brings their elements into the game.
	/// Ownership is asked of the store: an add-on is owned when its product has a receipt.
	/// </summary>
	public class DlcManager : MonoBehaviour, IStoreListener
	{
		public enum EDlcType
		{
			NGO
		}

		/// <summary>
		/// One add-on: its store product and what it brings.
		/// </summary>
		[Serializable]
		public class Dlc
		{
			public EDlcType dlcType;

			public string productId = string.Empty;

			public DlcElements elements;
		}

		public static DlcManager instance { get; private set; }

		/// <summary>
		/// Raised when an add-on has finished loading.
		/// </summary>
		public static event Action<EDlcType> OnDlcLoadFinished;

		[SerializeField]
		private List<Dlc> dlcs = new List<Dlc>();

		private List<Dlc> loadedDlcs = new List<Dlc>();

		/// <summary>
		/// The managers the loaded add-ons brought, made once and kept over the scenes.
		/// </summary>
		private List<GameObject> spawnedManagers = new List<GameObject>();

		/// <summary>
		/// A newer manager (the main menu loaded again) replaces the older one, as GlobalManager does.
		/// </summary>
		private void Awake()
		{
			if (instance != null && instance != this)
			{
				Destroy(instance.gameObject);
			}
			instance = this;
			DontDestroyOnLoad(this);
			ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			for (int i = 0; i < dlcs.Count; i++)
			{
				builder.AddProduct(dlcs[i].productId, ProductType.NonConsumable);
			}
			UnityPurchasing.Initialize(this, builder);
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
			return instance.loadedDlcs.Exists(dlc => dlc.dlcType == dlcType);
		}

		public DlcElements[] GetAvailableDlcElements()
		{
			List<DlcElements> elements = new List<DlcElements>();
			for (int i = 0; i < loadedDlcs.Count; i++)
			{
				if (loadedDlcs[i].elements != null)
				{
					elements.Add(loadedDlcs[i].elements);
				}
			}
			return elements.ToArray();
		}

		/// <summary>
		/// Called after GlobalManager made the scenario's managers: the add-ons' terrorism managers
		/// join the new list and the add-ons' managers refresh for the scenario.
		/// </summary>
		public void SetScenario(int scenarioIndex)
		{
			GlobalManager.Instance.GetTerrorismManagersFromDlcs();
			RefreshManagers();
		}

		/// <summary>
		/// Makes the loaded add-ons' managers and initializes them, then adds the add-ons' music. It
		/// runs on the next frame: GlobalManager calls it from its Awake, before its timer has made
		/// the loops the managers join.
		/// </summary>
		public void SetDlcElements()
		{
			StartCoroutine(SetDlcElementsNextFrame());
		}

		private System.Collections.IEnumerator SetDlcElementsNextFrame()
		{
			yield return null;
			DlcElements[] elements = GetAvailableDlcElements();
			for (int i = 0; i < elements.Length; i++)
			{
				if (elements[i].Manager != null)
				{
					GameObject manager = Instantiate(elements[i].Manager);
					spawnedManagers.Add(manager);
					IInitializable[] initializables = manager.GetComponentsInChildren<IInitializable>();
					for (int j = 0; j < initializables.Length; j++)
					{
						initializables[j].Initialize();
					}
				}
				SoundsManager soundManager = GlobalManager.Instance.SoundManager;
				if (soundManager != null)
				{
					soundManager.AddMenuPlaylistMusicClips(elements[i].MenuMusic);
					soundManager.AddPeacePlaylistMusicClips(elements[i].PeaceMusic);
					soundManager.AddWarPlaylistMusicClips(elements[i].WarMusic);
				}
			}
			RefreshManagers();
		}

		/// <summary>
		/// Spawns the add-ons' GUI for the actual game. Their windows are already on the game
		/// canvas's second-stage list (UnityUiRoot adds them in Awake), which StartActualGame has
		/// just spawned, so nothing is left to spawn here; the managers are not refreshed, as that
		/// would drop the state a loaded game has just restored.
		/// </summary>
		public void SpawnAdditionalGUI()
		{
		}

		private void RefreshManagers()
		{
			for (int i = 0; i < spawnedManagers.Count; i++)
			{
				if (spawnedManagers[i] == null)
				{
					continue;
				}
				IInitializable[] initializables = spawnedManagers[i].GetComponentsInChildren<IInitializable>();
				for (int j = 0; j < initializables.Length; j++)
				{
					initializables[j].Refresh();
				}
			}
		}

		private void OnDestroy()
		{
			for (int i = 0; i < spawnedManagers.Count; i++)
			{
				if (spawnedManagers[i] != null)
				{
					Destroy(spawnedManagers[i]);
				}
			}
		}

		private void LoadDlc(Product product)
		{
			Dlc dlc = dlcs.Find(d => d.productId == product.definition.id);
			if (dlc == null || !product.hasReceipt || loadedDlcs.Contains(dlc))
			{
				return;
			}
			loadedDlcs.Add(dlc);
			if (OnDlcLoadFinished != null)
			{
				OnDlcLoadFinished(dlc.dlcType);
			}
		}

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			for (int i = 0; i < controller.products.all.Length; i++)
			{
				LoadDlc(controller.products.all[i]);
			}
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			Debug.Log("DlcManager: the store failed to initialize: " + error);
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
			LoadDlc(e.purchasedProduct);
			return PurchaseProcessingResult.Complete;
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
		{
		}
	}
}
