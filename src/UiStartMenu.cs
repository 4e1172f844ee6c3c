using UnityEngine;

/// <summary>
/// The start menu panel of the main menu scene; its buttons call the handlers below.
/// </summary>
public class UiStartMenu : MonoBehaviour
{
    [SerializeField]
    private GameObject menuPanel;

    [SerializeField]
    private UiFirstRunLanguageSelect firstRunLanguageSelect;

    /// <summary>
    /// On the game's first run the language is chosen before the menu shows.
    /// </summary>
    private void Start()
    {
        if (GlobalManager.Instance.IsFirstTimeGame(GlobalManager.FIRST_RUN))
        {
            menuPanel.SetActive(false);
            firstRunLanguageSelect.StartMenu = this;
            firstRunLanguageSelect.Show();
        }
    }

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
