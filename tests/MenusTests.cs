using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// Menus and the rest of the UI: options, tutorial, purchase popup, statistics.
public class MenusTests : IDisposable
{
    public MenusTests()
    {
        PlayerLoopRunner.Reset();
    }

    public void Dispose()
    {
        UnityPurchasing.TestPaidProductIds.Clear();
        PlayerLoopRunner.Reset();
    }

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
        Assert.Equal(1f, Field<Slider>(options, "soundVolumeSlider").value);
        options.SetSoundVolume(0.25f);
        options.SetMusicVolume(0.5f);
        options.SetCitiesDetails(false);

        // Back to the menu, quit, start again.
        pause.QuitToMenu();
        GamePlayer.WaitForMainMenu();
        UnityEngine.Object.FindObjectOfType<UiStartMenu>().QuitGame();
        PlayerLoopRunner.RunFrames(2);
        PlayerLoopRunner.Reset();
        Scenes.BuildFirstScene(false);
        GamePlayer.WaitForMainMenu();

        SoundsManager sounds = GlobalManager.Instance.SoundManager;
        Assert.Equal(0.25f, sounds.GetSoundsVolume());
        Assert.Equal(0.5f, sounds.GetMusicVolume());
        options = UnityUiRoot.Instance.OptionsWindow;
        options.Show();
        Assert.Equal(0.25f, Field<Slider>(options, "soundVolumeSlider").value);
        Assert.Equal(0.5f, Field<Slider>(options, "musicVolumeSlider").value);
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
        Assert.Equal("1/3", Field<Text>(window, "pageNumberLabel").text);

        window.NextPage();
        Assert.Equal("Click a country to select it.", Field<Text>(window, "pageTextLabel").text);
        Assert.Equal("2/3", Field<Text>(window, "pageNumberLabel").text);
        window.PreviousPage();
        window.PreviousPage();
        Assert.Equal("The side menu opens its windows.", Field<Text>(window, "pageTextLabel").text);
        Assert.Equal("3/3", Field<Text>(window, "pageNumberLabel").text);

        // The task done, its tutorial closes.
        gm.tutorials.ClearTutorialHint("TUTORIAL_MAP");
        Assert.False(window.IsWindowVisible);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void PurchaseIsRefusedByTheStore()
    {
        GamePlayer.OpenMainMenu();
        GameObject popup = UnityEngine.Object.FindObjectOfType<UiStartMenu>().transform.Find("PurchasePopUp").gameObject;
        popup.SetActive(true);
        ProductUI product = popup.GetComponentsInChildren<ProductUI>().Single();
        Assert.Equal("ngo_addon", product.ProductID);
        Assert.True(Field<Button>(product, "buyButton").interactable);

        product.BuyClick();
        Assert.True(Field<Button>(product, "buyButton").interactable);
        Assert.False(Field<GameObject>(product, "purchasedMark").activeSelf);
        Assert.False(Purchaser.Instance.Products.Single().hasReceipt);

        popup.GetComponent<PurchasePopUpController>().ClosePopUp();
        Assert.True(popup == null);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }
}
