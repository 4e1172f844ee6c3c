using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Persistent scene loader: switches between the menu, the empty and the game scene and tells
/// GlobalManager which stage a loaded scene starts (SceneWasLoadTo); also runs saves.
/// The first one (in the first scene) starts the menu once GlobalManager has set itself up.
/// </summary>
public class LoadingManager : MonoBehaviour
{
	public enum ScenesLoadState
	{
		MainMenu,
		NewGameChooseCountry,
		LoadGame,
		EmptyLoadScene
	}

	public static LoadingManager Instance { get; private set; }

	private bool loadRequested;

	private ScenesLoadState stageToLoad;

	private GameSaver.SaveEntry saveToLoad;

	private bool sceneChangeRequested;

	private void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	private void Start()
	{
		// A later copy (destroyed in Awake) does not start the menu again.
		if (Instance == this)
		{
			StartCoroutine(GoToMenuWhenGlobalManagerReady());
		}
	}

	private void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	/// <summary>
	/// GlobalManager sets itself up in a coroutine; its providers exist once that has finished.
	/// When the first scene is the menu itself, the menu stage starts there without a load.
	/// Nothing is done when a scene change was asked for meanwhile.
	/// </summary>
	private IEnumerator GoToMenuWhenGlobalManagerReady()
	{
		while (GlobalManager.Instance == null || GlobalManager.Instance.Countries == null)
		{
			yield return null;
		}
		if (sceneChangeRequested)
		{
			yield break;
		}
		if (SceneManager.GetActiveScene().name == GlobalManager.Instance.mainMenuScene.sceneName)
		{
			GlobalManager.Instance.SceneWasLoadTo(ScenesLoadState.MainMenu, null);
		}
		else
		{
			GoToMenuScene();
		}
	}

	public void GoToMenuScene()
	{
		LoadScene(GlobalManager.Instance.mainMenuScene, ScenesLoadState.MainMenu, null);
	}

	/// <summary>
	/// Loads the menu scene again, so its texts are built in the language just chosen.
	/// </summary>
	public void ReloadMainMenu()
	{
		GoToMenuScene();
	}

	/// <summary>
	/// A new game: the game scene, where the country is chosen. From the game scene itself the
	/// way goes through the empty scene, which hands on to the game scene.
	/// </summary>
	public void GoToGameScene()
	{
		if (IsGameSceneActive())
		{
			LoadScene(GlobalManager.Instance.emptyScene, ScenesLoadState.EmptyLoadScene, null);
		}
		else
		{
			LoadScene(GlobalManager.Instance.gameScene, ScenesLoadState.NewGameChooseCountry, null);
		}
	}

	public void GoToGameSceneAndLoad(GameSaver.SaveEntry saveToLoad)
	{
		if (IsGameSceneActive())
		{
			LoadScene(GlobalManager.Instance.emptyScene, ScenesLoadState.EmptyLoadScene, saveToLoad);
		}
		else
		{
			LoadScene(GlobalManager.Instance.gameScene, ScenesLoadState.LoadGame, saveToLoad);
		}
	}

	/// <summary>
	/// Writes the game into the save entry's file, then calls onEnd with it.
	/// </summary>
	public void StarAutoSave(GameSaver.SaveEntry save, Action<GameSaver.SaveEntry> onEnd = null)
	{
		StartCoroutine(AutoSave(save, onEnd));
	}

	/// <summary>
	/// The saving frame is drawn for a frame before the game stops to write the file.
	/// </summary>
	private IEnumerator AutoSave(GameSaver.SaveEntry save, Action<GameSaver.SaveEntry> onEnd)
	{
		UiAutosSavingFrame frame = UnityUiRoot.Instance != null ? UnityUiRoot.Instance.AutosSavingFrame : null;
		if (frame != null)
		{
			frame.Show();
		}
		yield return new WaitForEndOfFrame();
		GlobalManager.Instance.saver.SaveGame(save);
		if (frame != null)
		{
			frame.Hide();
		}
		if (onEnd != null)
		{
			onEnd(save);
		}
	}

	private bool IsGameSceneActive()
	{
		return SceneManager.GetActiveScene().name == GlobalManager.Instance.gameScene.sceneName;
	}

	private void LoadScene(GameScene scene, ScenesLoadState stage, GameSaver.SaveEntry save)
	{
		loadRequested = true;
		sceneChangeRequested = true;
		stageToLoad = stage;
		saveToLoad = save;
		SceneManager.LoadScene(scene.sceneName);
	}

	/// <summary>
	/// Runs when the scene's objects have woken, before their Start.
	/// </summary>
	private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (!loadRequested)
		{
			return;
		}
		loadRequested = false;
		GameSaver.SaveEntry save = saveToLoad;
		saveToLoad = null;
		GlobalManager.Instance.SceneWasLoadTo(stageToLoad, save);
	}
}
