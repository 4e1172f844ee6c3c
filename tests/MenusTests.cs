/*
 * UI tests start either from the main menu or from a game started as ALPHA, and they call window
 * methods directly in place of clicks. Field<T> reads non-public fields by reflection, so the
 * tests can check the serialized labels, sliders and buttons that the windows do not expose. Two
 * tests change process-wide test hooks, the platform and the set of paid product ids, and Dispose
 * puts both back so later tests start unchanged. Most waits are fixed frame counts because the
 * checked UI updates within a few frames.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// Menus and the rest of the UI: options, tutorial, purchase popup, statistics.
public class MenusTests : IDisposable
{
    /// <summary>
    /// A fresh runner for each test, since xUnit builds one instance per test.
    /// </summary>
    public MenusTests()
    {
        PlayerLoopRunner.Reset();
    }

    /// <summary>
    /// Restores the platform that the mobile test sets and empties the paid ids that the
    /// owned-product test adds, both before the runner reset.
    /// </summary>
    public void Dispose()
    {
        Application.platform = RuntimePlatform.WindowsPlayer;
        UnityPurchasing.TestPaidProductIds.Clear();
        PlayerLoopRunner.Reset();
    }

    /// <summary>
    /// GetField with Instance and NonPublic finds only fields visible on the runtime type; a
    /// private field declared on a base class is not found. A wrong name makes GetField return
    /// null, so GetValue then throws and does not return a default.
    /// </summary>
    static T Field<T>(object owner, string name)
    {
        return (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(owner);
    }

    [Fact]
    public void VolumesSetInTheOptionsAreKeptAcrossARestart()
    {
        GamePlayer.OpenMainMenu();
        GamePlayer.NewGame("ALPHA");
        UiPauseMenu pause = UnityUiRoot.Instance.PauseMenu;
        pause.Show();
        pause.ShowOptions();
        UiOptionsWindow options = UnityUiRoot.Instance.OptionsWindow;
        Assert.True(options.IsWindowVisible);
        // Launch deleted PlayerPrefs, so the slider starts at full volume.
        Assert.Equal(1f, Field<Slider>(options, "soundVolumeSlider").value);
        options.SetSoundVolume(0.25f);
        options.SetMusicVolume(0.5f);
        // Turning city details off deactivates the city particles at once.
        options.SetCitiesDetails(false);
        Assert.False(CityParticles.Instance.gameObject.activeSelf);

        // Back to the menu, quit, start again.
        pause.QuitToMenu();
        GamePlayer.WaitForMainMenu();
        // The restart rebuilds the first scene directly, not through GamePlayer.Launch, because
        // Launch would delete the PlayerPrefs that hold the volumes being checked.
        UnityEngine.Object.FindObjectOfType<UiStartMenu>().QuitGame();
        PlayerLoopRunner.RunFrames(2);
        PlayerLoopRunner.Reset();
        Scenes.BuildFirstScene(false);
        GamePlayer.WaitForMainMenu();

        SoundsManager sounds = GlobalManager.Instance.SoundManager;
        // Both the sound manager and the reopened window's widgets must show the saved values.
        Assert.Equal(0.25f, sounds.GetSoundsVolume());
        Assert.Equal(0.5f, sounds.GetMusicVolume());
        options = UnityUiRoot.Instance.OptionsWindow;
        options.Show();
        Assert.Equal(0.25f, Field<Slider>(options, "soundVolumeSlider").value);
        Assert.Equal(0.5f, Field<Slider>(options, "musicVolumeSlider").value);
        // The cities toggle must also come back off.
        Assert.False(Field<Toggle>(options, "citiesDetailsToggle").isOn);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void TutorialIsPagedAndWraps()
    {
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        // A task asks for its tutorial.
        gm.tutorials.SetCurrentTutorial("TUTORIAL_MAP");
        UiTutorialWindow window = UnityUiRoot.Instance.TutorialWindow;
        Assert.True(window.IsWindowVisible);
        Assert.Equal("The map", Field<Text>(window, "titleLabel").text);
        Assert.Equal("The map shows every country.", Field<Text>(window, "pageTextLabel").text);
        // The page number reads current/total, so the window starts on page 1 of 3.
        Assert.Equal("1/3", Field<Text>(window, "pageNumberLabel").text);
        // The side menu opens the tab holding the tutorial's element.
        Assert.True(ImSideMenu.Instance.transform.Find("MapTab").gameObject.activeSelf);
        // The side menu's tutorial arrow points at the element that this tutorial is about.
        GameObject arrow = ImSideMenu.Instance.transform.Find("TutorialArrow/Arrow").gameObject;
        Assert.True(arrow.activeSelf);

        // Paging wraps: from page 2, Previous goes to 1 and then to 3, the last page.
        window.NextPage();
        Assert.Equal("Click a country to select it.", Field<Text>(window, "pageTextLabel").text);
        Assert.Equal("2/3", Field<Text>(window, "pageNumberLabel").text);
        window.PreviousPage();
        window.PreviousPage();
        Assert.Equal("The side menu opens its windows.", Field<Text>(window, "pageTextLabel").text);
        Assert.Equal("3/3", Field<Text>(window, "pageNumberLabel").text);

        // The task done, its tutorial closes.
        gm.tutorials.ClearTutorialHint("TUTORIAL_MAP");
        // Clearing the hint closes the window and also hides the arrow.
        Assert.False(window.IsWindowVisible);
        Assert.False(arrow.activeSelf);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void YesToTheFirstRunQuestionStartsTheTutorial()
    {
        GamePlayer.OpenMainMenu();
        // NewGame is called directly rather than through OpenChooseCountry, which would answer the
        // tutorial question with no.
        UnityEngine.Object.FindObjectOfType<UiStartMenu>().NewGame();
        GamePlayer.RunUntil(() => GlobalManager.Instance.gameStage == GlobalManager.GameStage.chooseCountry
            && UnityUiRoot.Instance.PopupWindow != null && UnityUiRoot.Instance.PopupWindow.IsWindowVisible, "tutorial question");
        Assert.Equal("Do you want to start the tutorial?", UnityUiRoot.Instance.PopupWindow.CurrentPopup.Title);
        // Yes starts the tutorial scenario straight away as ALPHA, skipping the country choice.
        UnityUiRoot.Instance.PopupWindow.ClickYes();
        GamePlayer.RunUntil(() => GlobalManager.Instance.gameStage == GlobalManager.GameStage.actualyGame, "tutorial started");
        GamePlayer.RunUntil(() => UnityUiRoot.Instance.TutorialWindow.IsWindowVisible, "tutorial page");
        Assert.True(GlobalManager.Instance.Scenario.isTutorial);
        Assert.Equal("ALPHA", GlobalManager.Instance.Player.Country.id);
        UiTutorialWindow window = UnityUiRoot.Instance.TutorialWindow;
        Assert.Equal("The map", Field<Text>(window, "titleLabel").text);
        Assert.Equal("The map shows every country.", Field<Text>(window, "pageTextLabel").text);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void SavedTutorialLoadsBackAndLaterGamesKeepTheirHints()
    {
        GamePlayer.OpenMainMenu();
        UnityEngine.Object.FindObjectOfType<UiStartMenu>().NewGame();
        // The first-run question appears because Launch cleared the preferences.
        GamePlayer.RunUntil(() => UnityUiRoot.Instance.PopupWindow != null && UnityUiRoot.Instance.PopupWindow.IsWindowVisible, "tutorial question");
        UnityUiRoot.Instance.PopupWindow.ClickYes();
        GlobalManager gm = GlobalManager.Instance;
        GamePlayer.RunUntil(() => gm.gameStage == GlobalManager.GameStage.actualyGame, "tutorial started");
        // The calendar is paused so the save holds a stable state.
        UiTimeControlView.Instance.PauseTime();

        // Saved and loaded back from the pause menu.
        string name = SaveTests.SaveFromPauseMenu();
        UnityUiRoot.Instance.PauseMenu.Show();
        UnityUiRoot.Instance.PauseMenu.ShowLoadWindow();
        // The load row is matched by the file name that the save returned.
        SaveTests.Rows().Single(r => r.CurrentSave.FileName == name).LoadSaveEntry();
        SaveTests.WaitForLoadedGame(gm);
        Assert.True(gm.Scenario.isTutorial);

        // A normal game afterwards still shows its hints.
        UnityUiRoot.Instance.PauseMenu.QuitToMenu();
        GamePlayer.WaitForMainMenu();
        gm = GamePlayer.NewGame("ALPHA");
        // Having played the tutorial does not turn hints off for a later normal game.
        Assert.True(gm.tutorials.EnableTutorials);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void PurchaseIsRefusedByTheStore()
    {
        GamePlayer.OpenMainMenu();
        // The purchase popup is an inactive child of the start menu, activated here as its own
        // button would.
        GameObject popup = UnityEngine.Object.FindObjectOfType<UiStartMenu>().transform.Find("PurchasePopUp").gameObject;
        popup.SetActive(true);
        ProductUI product = popup.GetComponentsInChildren<ProductUI>().Single();
        Assert.Equal("ngo_addon", product.ProductID);
        Assert.True(Field<Button>(product, "buyButton").interactable);

        // The click leaves the button usable, no owned mark shown and no receipt on the product.
        product.BuyClick();
        Assert.True(Field<Button>(product, "buyButton").interactable);
        Assert.False(Field<GameObject>(product, "purchasedMark").activeSelf);
        Assert.False(Purchaser.Instance.Products.Single().hasReceipt);

        popup.GetComponent<PurchasePopUpController>().ClosePopUp();
        // Unity's == treats a destroyed object as null, which Assert.Null would not, so closing
        // the popup has destroyed it.
        Assert.True(popup == null);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }
    [Fact]
    public void ProductAlreadyPaidShowsAsOwned()
    {
        // The id is registered before the launch, so the product is already paid when the store
        // starts.
        UnityPurchasing.TestPaidProductIds.Add("ngo_addon");
        GamePlayer.OpenMainMenu();
        GameObject popup = UnityEngine.Object.FindObjectOfType<UiStartMenu>().transform.Find("PurchasePopUp").gameObject;
        popup.SetActive(true);
        ProductUI product = popup.GetComponentsInChildren<ProductUI>().Single();
        Assert.False(Field<Button>(product, "buyButton").interactable);
        Assert.True(Field<GameObject>(product, "purchasedMark").activeSelf);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    /// <summary>
    /// Rows are ordered by their Index, not by hierarchy order, and each name label carries its
    /// rank, as in "1. Coast".
    /// </summary>
    static string[] ShownRows(Component list)
    {
        return list.GetComponentsInChildren<UiProvinceStatisticsRow>().OrderBy(r => r.Index)
            .Select(r => Field<Text>(r, "nameLabel").text).ToArray();
    }

    [Fact]
    public void StatisticsColumnSortsTheProvinces()
    {
        GamePlayer.OpenMainMenu();
        GamePlayer.NewGame("ALPHA");
        UiStatisticsWindow window = UnityUiRoot.Instance.WindowStatistics;
        window.Show();
        PlayerLoopRunner.RunFrames(3);
        Component provinces = window.transform.Find("Panel/Provinces");
        // Before any column is clicked, the provinces are listed in name order.
        Assert.Equal(new[] { "1. Coast", "2. Hills", "3. Island", "4. North", "5. South" }, ShownRows(provinces));

        // The score column: first click puts the highest first, the second the lowest.
        UiStatisticsColumnButton score = provinces.transform.Find("Columns/Column4").GetComponent<UiStatisticsColumnButton>();
        // The first click sorts highest score first; the second reverses, putting Island, the
        // lowest, on top.
        score.ButtonClick();
        PlayerLoopRunner.RunFrames(3);
        Assert.Equal(new[] { "1. North", "2. South", "3. Hills", "4. Coast", "5. Island" }, ShownRows(provinces));
        score.ButtonClick();
        PlayerLoopRunner.RunFrames(3);
        Assert.Equal("1. Island", ShownRows(provinces)[0]);

        // The human player's own provinces and every country are listed too.
        Assert.Equal(GlobalManager.Instance.Player.Provinces.Count, window.transform.Find("Panel/PlayerProvinces").GetComponent<UiProvincePlayerStatisticsList>().ValuesList.Count);
        Assert.Equal(GlobalManager.Instance.Countries.Gplayers.Count, window.transform.Find("Panel/Countries").GetComponent<UiCountryStatisticsList>().ValuesList.Count);
        window.HideWindow();
        // Hiding the statistics window also hides the background blend behind it.
        Assert.False(UnityUiRoot.Instance.BackgroundBlend.IsWindowVisible);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }
    [Fact]
    public void CreditsListTheTeamAndScroll()
    {
        GamePlayer.OpenMainMenu();
        UiCreditsWindow credits = UnityEngine.Object.FindObjectOfType<UiCreditsWindow>();
        credits.Show();
        // The credits hold a single member block, with its header and its text lines.
        UiCreditsMember member = credits.GetComponentsInChildren<UiCreditsMember>().Single();
        Assert.Equal("Team", Field<Text>(member, "header").text);
        Assert.Contains(member.GetComponentsInChildren<Text>(), t => t.text == "The game's team");
        // After 200 frames the scrollbar has moved off 1, so the credits scroll by themselves.
        PlayerLoopRunner.RunFrames(200);
        Assert.True(Field<Scrollbar>(credits, "scroll").value < 1f);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }
    [Fact]
    public void OnMobileTheSidePanelOpensTheTutorialsCategoryAndTheInterfaceScales()
    {
        // The platform is set before the launch, so the scene is built as on a phone; Dispose
        // restores it.
        Application.platform = RuntimePlatform.Android;
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        // On mobile the first canvas scales from a 1280×720 reference resolution.
        Assert.Equal(new Vector2(1280f, 720f), UnityUiRoot.Instance.FirstCanvas.referenceResolution);

        gm.tutorials.SetCurrentTutorial("TUTORIAL_MAP");
        Transform menu = ImSideMenu.Instance.transform;
        // Unity appends "(Clone)" to instantiated objects, so the name shows that the mobile side
        // menu was created.
        Assert.Equal("ImSideMenuMobile(Clone)", menu.name);
        Assert.True(menu.Find("Window").gameObject.activeSelf);
        // Setting the tutorial opens the side window on its map category and map content.
        Assert.True(menu.Find("Window/MapCategories").gameObject.activeSelf);
        Assert.True(menu.Find("Window/Contents/Map").gameObject.activeSelf);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }
}
