using UnityEngine;

/// <summary>
/// The start menu panel of the main menu scene; its buttons call the handlers below.
/// </summary>
public class UiStartMenu : MonoBehaviour
{
    [SerializeField]
    private GameObject menuPanel;

    public void ShowMenu()
    {
        menuPanel.SetActive(true);
    }

    /// <summary>
    /// New game: the game scene, where the country is chosen.
    /// </summary>
    public void NewGame()
    {
        LoadingManager.Instance.GoToGameScene();
    }

    public void QuitGame()
    {
        Application.Quit();
    }
}
