using System;
using UnityEngine;

/// <summary>
/// Persistent scene loader: switches between the menu, the empty and the game scene and tells
/// GlobalManager which stage a loaded scene starts (SceneWasLoadTo); also runs saves.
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

	private void Awake()
	{
		Instance = this;
	}

	public void GoToMenuScene()
	{
		throw new NotImplementedException();
	}

	public void ReloadMainMenu()
	{
		throw new NotImplementedException();
	}

	public void GoToGameScene()
	{
		throw new NotImplementedException();
	}

	public void GoToGameSceneAndLoad(GameSaver.SaveEntry saveToLoad)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Writes the game into the save entry's file, then calls onEnd with it.
	/// </summary>
	public void StarAutoSave(GameSaver.SaveEntry save, Action<GameSaver.SaveEntry> onEnd = null)
	{
		throw new NotImplementedException();
	}
}
