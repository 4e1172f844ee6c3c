/*
 * Drives separatism, culture conversion, province liberation and country renaming through their
 * windows, map markers and popups, mostly on a paused game of Alpha where time moves only through
 * RunDays. SouthernHills switches Alpha's Hills province to the Southern culture so that
 * separatism grows there, while P_NORTH stays at the first level. ShowRow opens the separatism
 * window and returns that province's row. NameField and GetText use reflection to reach private UI
 * fields that have no public access. The player loop is reset before and after each test, and each
 * test ends by asserting that it recorded no exceptions.
 */
using System;
using System.Linq;
using Realpolitiks.Separatism;
using UnityEngine;
using Xunit;

// Separatism in provinces of another culture, calming it down and converting the culture; releasing own
// provinces as new countries; renaming a country and changing its flag.
public class SeparatismTests : IDisposable
{
    public SeparatismTests()
    {
        PlayerLoopRunner.Reset();
    }

    public void Dispose()
    {
        PlayerLoopRunner.Reset();
    }

    static GlobalPlayer StartAlpha()
    {
        return GamePlayer.StartPaused("ALPHA").Player;
    }

    static void RunDays(int days)
    {
        Timer timer = GlobalManager.Instance.timer;
        UiTimeControlView.Instance.FastTime();
        // The end is counted from the current time, so the days are added to whatever has already
        // passed. RunUntil stops on the first frame at or past that point, and time is paused
        // again so the checks see a still state.
        int end = timer.GetCurentTime() + days;
        GamePlayer.RunUntil(() => timer.GetCurentTime() >= end, days + " days");
        UiTimeControlView.Instance.PauseTime();
    }

    /// <summary>The Hills province of Alpha, its people turned Southern (as an event's effect does).</summary>
    static PlayerProvince SouthernHills(GlobalPlayer alpha)
    {
        PlayerProvince hills = alpha.GetProvince("P_HILLS");
        // Changing the culture is what makes separatism grow in these tests; the world data
        // supplies the Southern culture by its id.
        hills.ChangeCulture(GlobalManager.Instance.WorldData.GetCulture("SOUTHERN"));
        return hills;
    }

    /// <summary>Opens the separatism window and returns the row of the province.</summary>
    static UiSeparatismProvinceView ShowRow(PlayerProvince province)
    {
        UiSeparatismWindow window = UnityUiRoot.Instance.SeparatismWindow;
        window.Show();
        // Three frames let the window build its province rows before they are searched.
        PlayerLoopRunner.RunFrames(3);
        // Single requires exactly one row for the province and fails if there are none or several.
        return window.ProvinceViews.Single(v => v.CurrSeparatism.CurrentProvince == province);
    }

    [Fact]
    public void SeparatismOfAnotherCultureRisesAndCalmingItDownCostsMoney()
    {
        GlobalPlayer alpha = StartAlpha();
        PlayerProvince hills = SouthernHills(alpha);
        // Thirty-five days raise the Hills to a value of at least 0.3 and the Rebellious level,
        // and anxiety above zero.
        RunDays(35);

        Assert.True(hills.Separatism.Value >= 0.3f, "separatism " + hills.Separatism.Value);
        Assert.Equal("Rebellious", hills.Separatism.CurrentSeparatismLevel.InternalName);
        Assert.True(hills.SeparatismLevelAnxiety > 0);
        // P_NORTH, left unchanged, stays at the first level, so the rise in the Hills comes from
        // the changed culture.
        Assert.True(alpha.GetProvince("P_NORTH").Separatism.CurrentSeparatismLevel.IsFirst);
        // The side icon's click shows the province on the society map.
        UiSideNotificationIcon icon = null;
        // The condition assigns icon as it polls each frame, so icon holds the first side icon
        // with a separatism level notification once the wait ends.
        GamePlayer.RunUntil(() => (icon = UnityEngine.Object.FindObjectsOfType<UiSideNotificationIcon>()
            .FirstOrDefault(i => i.CurrentNotification is SeparatismLevelNotification)) != null, "separatism icon");
        // Clicking the icon selects the Hills and switches the map to the society view.
        icon.NotificationAction();
        Assert.Same(hills, GlobalManager.Instance.camSelector.SelectedPlayerProvince);
        Assert.Equal(MapContextView.ContexView.SOCIETY, GlobalManager.Instance.WorldData.MapContextView.CurrentContex);

        UiSeparatismProvinceView row = ShowRow(hills);
        int money = alpha.Economy.Money.ParameterValue;
        // The row's private cashForCalmDown text shows the price at the Rebellious level, 50, and
        // the click then charges exactly that amount.
        Assert.Equal("50", GetText(row, "cashForCalmDown"));
        row.CalmDownClick();

        // A paid calm-down sets the value to zero, drops the level to the first one and takes the
        // province off the high-level list.
        Assert.Equal(money - 50, alpha.Economy.Money.ParameterValue);
        Assert.True(hills.Separatism.CurrentSeparatismLevel.IsFirst);
        Assert.Equal(0f, hills.Separatism.Value);
        Assert.Empty(GlobalManager.Instance.Separatism.ListManager.ProvincesWithHighSeparatismLevel);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void MapMarkerShowsRisenSeparatismAndItsClickCalmsItAfterAsking()
    {
        GlobalPlayer alpha = StartAlpha();
        PlayerProvince hills = SouthernHills(alpha);
        UiMapSeparatismLevel marker = UnityEngine.Object.FindObjectsOfType<UiMapSeparatismLevel>(true)
            .Single(m => m.CurrentSeparatism.CurrentProvince == hills);
        GameObject icon = marker.transform.Find("Icon").gameObject;
        // The marker's Icon child stays hidden while the province is still at the first level.
        Assert.False(icon.activeSelf);

        // After twelve days the icon shows. The price at this level is 20, lower than the 50
        // charged at the Rebellious level after 35 days.
        RunDays(12);
        Assert.True(icon.activeSelf);
        int money = alpha.Economy.Money.ParameterValue;
        marker.OnClick();
        // The click first asks, with the price in the text, and only yes charges it and hides the
        // icon.
        Assert.Equal("Calm the province down for 20?", UnityUiRoot.Instance.PopupWindow.CurrentPopup.Description);
        UnityUiRoot.Instance.PopupWindow.ClickYes();

        Assert.Equal(money - 20, alpha.Economy.Money.ParameterValue);
        Assert.False(icon.activeSelf);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void CalmingDownWithoutMoneyOrAtTheLowestLevelDoesNothing()
    {
        GlobalPlayer alpha = StartAlpha();
        PlayerProvince hills = SouthernHills(alpha);
        int money = alpha.Economy.Money.ParameterValue;
        // At the lowest level a calm-down charges nothing.
        hills.Separatism.CalmDownSeparatismTotal();
        Assert.Equal(money, alpha.Economy.Money.ParameterValue);

        // After fifteen days the level is Restless. With money set to 10, below the price, a
        // calm-down leaves both the money and the level unchanged.
        RunDays(15);
        Assert.Equal("Restless", hills.Separatism.CurrentSeparatismLevel.InternalName);
        alpha.Economy.Money.ParameterValue = 10;
        hills.Separatism.CalmDownSeparatismTotal();
        Assert.Equal(10, alpha.Economy.Money.ParameterValue);
        Assert.Equal("Restless", hills.Separatism.CurrentSeparatismLevel.InternalName);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void ConvertingTheCultureCostsMoneyAndPointsAndEndsSeparatism()
    {
        GlobalPlayer alpha = StartAlpha();
        PlayerProvince hills = SouthernHills(alpha);
        RunDays(12);
        UiSeparatismProvinceView row = ShowRow(hills);
        int money = alpha.Economy.Money.ParameterValue;
        int points = alpha.ActionPoints.ParameterValue;

        // The button asks first; yes starts the conversion.
        row.ConvertCultureClick();
        UiWindowsManager.PopupDescription asked = UnityUiRoot.Instance.PopupWindow.CurrentPopup;
        Assert.Equal("Convert the province to our culture?", asked.Title);
        // The description lists both costs, 60 money and 5 action points, and yes takes exactly
        // those amounts.
        Assert.Equal("Money : 60 \nAction points : 5", asked.Description);
        UnityUiRoot.Instance.PopupWindow.ClickYes();
        Assert.False(hills.Separatism.ConversionProcess.IsReady);
        Assert.Equal(money - 60, alpha.Economy.Money.ParameterValue);
        Assert.Equal(points - 5, alpha.ActionPoints.ParameterValue);
        // Once started, CultureConversionProcess is above zero and IsReady stays false while the
        // conversion runs.
        Assert.True(hills.CultureConversionProcess > 0);

        // Thirty-one days finish the conversion to Northern, which sets IsReady again and returns
        // separatism to the first level.
        RunDays(31);
        Assert.Equal("NORTHERN", hills.Prov.CurrentCulture.id);
        Assert.True(hills.Separatism.ConversionProcess.IsReady);
        Assert.True(hills.Separatism.CurrentSeparatismLevel.IsFirst);
        // An own-culture province cannot be converted again.
        Assert.False(hills.Separatism.CanChangeCultureConversionProcess());
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void RefusingAConversionKeepsTheCultureAndTheCostsPaid()
    {
        GlobalPlayer alpha = StartAlpha();
        PlayerProvince hills = SouthernHills(alpha);
        UiSeparatismProvinceView row = ShowRow(hills);
        row.ConvertCultureClick();
        UnityUiRoot.Instance.PopupWindow.ClickYes();
        PlayerLoopRunner.RunFrames(3);

        // While it runs, the same button offers to refuse it.
        row.ConvertCultureClick();
        UnityUiRoot.Instance.PopupWindow.ClickYes();
        Assert.True(hills.Separatism.ConversionProcess.IsReady);
        Assert.Equal(0f, hills.CultureConversionProcess);
        RunDays(31);

        Assert.Equal("SOUTHERN", hills.Prov.CurrentCulture.id);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void SeparatismAndARunningConversionAreSavedAndLoaded()
    {
        GlobalPlayer alpha = StartAlpha();
        GlobalManager gm = GlobalManager.Instance;
        PlayerProvince hills = SouthernHills(alpha);
        RunDays(12);
        // The conversion starts directly, without the popup, and two more days run so that part of
        // its time is used up before the save.
        hills.Separatism.StartConversionProcess();
        RunDays(2);
        float value = hills.Separatism.Value;

        UnityUiRoot.Instance.PauseMenu.Show();
        UnityUiRoot.Instance.PauseMenu.ShowSaveWindow();
        UiSaveWindow saveWindow = UnityUiRoot.Instance.SaveWindow;
        string name = saveWindow.GetComponentInChildren<UnityEngine.UI.InputField>(true).text;
        saveWindow.CreateNewSave();
        GamePlayer.RunUntil(() => !saveWindow.IsWindowVisible, "save written");
        UnityUiRoot.Instance.PauseMenu.Show();
        UnityUiRoot.Instance.PauseMenu.ShowLoadWindow();
        UnityUiRoot before = UnityUiRoot.Instance;
        UnityUiRoot.Instance.SaveWindow.GetComponentsInChildren<UiSaveEntry>(false).Single(r => r.CurrentSave.FileName == name).LoadSaveEntry();
        GamePlayer.RunUntil(() => UnityUiRoot.Instance != null && UnityUiRoot.Instance != before
            && gm.gameStage == GlobalManager.GameStage.actualyGame, "loaded game");
        // This class does not empty the Saves folder, so the save is deleted right after loading.
        gm.saver.DeleteSaveFile(name);

        ProvinceSeparatism loaded = gm.Player.GetProvince("P_HILLS").Separatism;
        Assert.Equal(value, loaded.Value);
        Assert.Equal("Restless", loaded.CurrentSeparatismLevel.InternalName);
        // The loaded conversion must report 28 days, the time left in the saved state.
        Assert.Equal(28, loaded.GetConversionTime());
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void LiberatingAProvinceCreatesANewCountryThatIsNamed()
    {
        GlobalPlayer alpha = StartAlpha();
        GlobalManager gm = GlobalManager.Instance;
        PlayerProvince hills = alpha.GetProvince("P_HILLS");
        int players = gm.Countries.Gplayers.Count;

        UnityUiRoot.Instance.SeparatismWindow.Show();
        UnityUiRoot.Instance.SeparatismWindow.ShowLiberationWindow();
        UiProvinceLiberationWindow window = UnityUiRoot.Instance.ProvinceLiberation;
        Assert.True(window.IsWindowVisible);
        // Opening the liberation window switches the map to the LIBERATE view.
        Assert.Equal(MapContextView.ContexView.LIBERATE, gm.WorldData.MapContextView.CurrentContex);
        // The capital cannot be released; the Hills are selected on the map.
        gm.camSelector.SelectProvince(alpha.CapialProvince);
        gm.camSelector.SelectProvince(hills.InstanceOnMap);
        PlayerLoopRunner.RunFrames(3);
        window.ConfirmSelection();
        PlayerLoopRunner.RunFrames(3);

        // Confirming adds one player that owns the Hills, records Alpha as its liberator and gives
        // it an army with some power.
        Assert.Equal(players + 1, gm.Countries.Gplayers.Count);
        GlobalPlayer freed = hills.Owner;
        Assert.NotSame(alpha, freed);
        Assert.Same(alpha, freed.PlayerLiberator);
        Assert.DoesNotContain(hills, alpha.Provinces);
        Assert.Single(alpha.Provinces);
        Assert.True(freed.Army.ArmyPower.ParameterValue > 0);

        // The new country is named in the window that follows.
        UiCreateLiberatedCountryWindow naming = UnityUiRoot.Instance.CreateLiberatedCountryWindow;
        Assert.True(naming.IsWindowVisible);
        // Confirming the name sets the country's interialName, closes the window and returns the
        // map to the POLITIC view.
        SetName(naming, "Hill Republic");
        naming.ConfirmCountryNameFlag();
        Assert.Equal("Hill Republic", freed.Country.interialName);
        Assert.False(naming.IsWindowVisible);
        Assert.Equal(MapContextView.ContexView.POLITIC, gm.WorldData.MapContextView.CurrentContex);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void AMonthEndAfterALiberationThrowsNothing()
    {
        GlobalPlayer alpha = StartAlpha();
        GlobalManager gm = GlobalManager.Instance;
        PlayerProvince hills = alpha.GetProvince("P_HILLS");
        UnityUiRoot.Instance.SeparatismWindow.Show();
        UnityUiRoot.Instance.SeparatismWindow.ShowLiberationWindow();
        gm.camSelector.SelectProvince(hills.InstanceOnMap);
        UnityUiRoot.Instance.ProvinceLiberation.ConfirmSelection();
        // The naming window is confirmed with the name it already holds.
        UnityUiRoot.Instance.CreateLiberatedCountryWindow.ConfirmCountryNameFlag();

        // Its AI declares war on day 30: the popup is answered; the new country is selected on the map
        // while the month ends.
        UiPopup popup = UnityUiRoot.Instance.PopupWindow;
        // RunDaysUntil, from WarTests, runs days until the war popup appears.
        WarTests.RunDaysUntil(() => popup.IsWindowVisible, "war popup");
        popup.ClickOk();
        gm.camSelector.SelectProvince(hills.InstanceOnMap);
        // GetCurentTimeInMonths reaching 1 marks the month end, with the new country still
        // selected. Errors() is the failure message.
        WarTests.RunDaysUntil(() => gm.timer.GetCurentTimeInMonths() == 1, "month end");
        Assert.True(PlayerLoopRunner.Exceptions.Count == 0, GamePlayer.Errors());
    }

    [Fact]
    public void RenamingTheCountryInGameChangesItsNameAndFlag()
    {
        GlobalPlayer alpha = StartAlpha();
        UnityEngine.Object.FindObjectsOfType<UiChangeCountryNameFlagButton>().Single().ShowChangeCountryNameFlagWindow();
        UiChangeCountryNameFlagWindow window = UnityUiRoot.Instance.ChangePlayerCountryNameFlagWindow;
        Assert.True(window.IsWindowVisible);
        Texture original = alpha.Country.flagTex;

        SetName(window, "New Alpha");
        // One NextFlagTemplate step gives a custom flag with template index 0 and a flag texture
        // different from the original.
        window.NextFlagTemplate();
        window.ConfirmCountryNameFlag();

        Assert.Equal("New Alpha", alpha.Country.interialName);
        Assert.True(alpha.Country.haveCustomFlag);
        Assert.NotSame(original, alpha.Country.flagTex);
        Assert.Equal(0, alpha.Country.customFlagTemplateIndex);
        Assert.False(window.IsWindowVisible);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void RenamingOnTheChooseScreenRestoresTheDefaultName()
    {
        GamePlayer.Launch();
        GamePlayer.WaitForMainMenu();
        GamePlayer.OpenChooseCountry();
        UnityEngine.Object.FindObjectsOfType<UiChangeCountryNameFlagButton>().Single().ShowChangeCountryNameFlagWindow();
        UiChangeCountryNameFlagWindow window = UnityUiRoot.Instance.ChangePlayerCountryNameFlagWindow;
        Country country = window.CurrentPlayer.Country;

        // The name field drops the leading digit, so 1Other reads Other.
        SetName(window, "1Other");
        Assert.Equal("Other", NameField(window).text);
        // RestoreDefaultValues undoes the typed name before confirming, so the country gets back
        // its localized name and no custom flag.
        window.RestoreDefaultValues();
        window.ConfirmCountryNameFlag();

        Assert.Equal(LanguageManager.Instance.GetValue(country.localzationKey), country.interialName);
        Assert.False(country.haveCustomFlag);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    /// <summary>
    /// Reads the window's private newCountryName field by reflection. If that field is renamed,
    /// GetField returns null and the GetValue call throws.
    /// </summary>
    static UnityEngine.UI.InputField NameField(UiChangeCountryNameFlagWindow window)
    {
        return (UnityEngine.UI.InputField)typeof(UiChangeCountryNameFlagWindow)
            .GetField("newCountryName", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(window);
    }

    /// <summary>Types the name into the window's name field.</summary>
    static void SetName(UiChangeCountryNameFlagWindow window, string name)
    {
        NameField(window).text = name;
    }

    /// <summary>
    /// Reads the Text held in a private field of the row, found by the name passed in, such as
    /// cashForCalmDown for the calm-down price.
    /// </summary>
    static string GetText(UiSeparatismProvinceView row, string field)
    {
        return ((UnityEngine.UI.Text)typeof(UiSeparatismProvinceView)
            .GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(row)).text;
    }
}
