/*
 * Drives whole games of the NGO add-on through the same UI calls a player makes. Ownership depends
 * only on whether a test adds the add-on's product id to the store's paid list before opening the
 * main menu. Dispose clears those ids, resets the loop and deletes the Saves folder, so a later
 * test starts with neither ownership nor old saves. StartWithActiveOrganization is the shared
 * route to an active organization. The helpers find the NGO button beside the money view, read
 * private Text fields by reflection and open the organization's view. Every test ends by checking
 * that no frame threw.
 */
using System;
using System.Linq;
using DLC;
using DLC.NGO;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// The NGO add-on: off while the store answers not owned; owned (a test's own call), its country list,
// an organization appearing through its event, its task completing and its relation changing.
public class NgoTests : IDisposable
{
    public NgoTests()
    {
        // Each test starts from a reset loop, since every test ends by asserting that
        // PlayerLoopRunner.Exceptions is empty.
        PlayerLoopRunner.Reset();
    }

    public void Dispose()
    {
        // Clearing the paid ids keeps ownership from carrying into the next test, and
        // NotOwnedTheAddOnStaysHidden relies on the add-on being absent.
        UnityPurchasing.TestPaidProductIds.Clear();
        PlayerLoopRunner.Reset();
        // The save tests write here; deleting the folder recursively stops a later test's list
        // from holding two rows of the same name, which the Single lookups by file name would
        // throw on.
        string saves = System.IO.Path.Combine(Scenes.DataPath, "Saves");
        if (System.IO.Directory.Exists(saves)) System.IO.Directory.Delete(saves, true);
    }

    /// <summary>
    /// Reads a private instance field by name. A wrong name makes GetField return null, so GetValue
    /// throws; a wrong T makes the cast throw.
    /// </summary>
    static T Field<T>(object owner, string name)
    {
        return (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(owner);
    }

    /// <summary>
    /// The button is a sibling named NgoButton under the parent of the one UpperMenuMoney; Single
    /// throws if there is not exactly one such view.
    /// </summary>
    static GameObject NgoButton()
    {
        return UnityEngine.Object.FindObjectsOfType<UpperMenuMoney>().Single().transform.parent.Find("NgoButton").gameObject;
    }

    /// <summary>
    /// Returns one id per UiCountryToChoose found; callers sort the ids because FindObjectsOfType
    /// gives them in no fixed order.
    /// </summary>
    static string[] ShownCountries()
    {
        return UnityEngine.Object.FindObjectsOfType<UiCountryToChoose>().Select(c => c.CurrentCountry.id).ToArray();
    }

    /// <summary>A game of ALPHA with the add-on owned, the first-day event answered and the
    /// organization's appear event accepted: the organization is active.</summary>
    static Organization StartWithActiveOrganization()
    {
        // The id is added before OpenMainMenu, so the store answers owned from the first menu on.
        UnityPurchasing.TestPaidProductIds.Add("ngo_addon");
        GamePlayer.OpenMainMenu();
        GamePlayer.NewGame("ALPHA");
        // Option 1 answers the first-day government event before the test waits for the add-on's
        // own event.
        GamePlayer.ChooseOption(GamePlayer.WaitForEvent("EV_NEW_GOVERNMENT"), 1);
        Organization organization = NgoManager.Instance.GetOrganization("ORG_WATER");
        // The organization exists before its appear event is answered, but is HIDDEN.
        Assert.Equal(Organization.EOrganizationState.HIDDEN, organization.OrganizationState);
        UiEventWindow window = GamePlayer.WaitForEvent("NGO_EV_WATER_APPEARS");
        Assert.Equal("Water for all", window.eventTitle.text);
        // Option 0 accepts the organization, but the state change does not happen at once; time
        // runs fast until RunUntil sees ACTIVE, and it is left running fast for the caller.
        GamePlayer.ChooseOption(window, 0);
        UiTimeControlView.Instance.FastTime();
        GamePlayer.RunUntil(() => organization.OrganizationState == Organization.EOrganizationState.ACTIVE, "organization active");
        return organization;
    }

    [Fact]
    public void NotOwnedTheAddOnStaysHidden()
    {
        // No product id is added here, so the store answers not owned.
        GamePlayer.OpenMainMenu();
        UiChooseCountryMenu menu = GamePlayer.OpenChooseCountry();
        Assert.False(DlcManager.IsDlcAvailable(DlcManager.EDlcType.NGO));
        Assert.False(menu.ngoCountriesButton.activeSelf);
        GamePlayer.SelectScenario();
        GamePlayer.SelectCountry("ALPHA");
        // StartGame only begins the game. RunUntil waits for the game stage, then ten more frames
        // give any add-on setup time to appear before the test checks that it did not.
        menu.StartGame();
        GamePlayer.RunUntil(() => GlobalManager.Instance.gameStage == GlobalManager.GameStage.actualyGame, "game started");
        PlayerLoopRunner.RunFrames(10);
        // The test uses Assert.True with == null rather than Assert.Null, because a destroyed
        // Unity object equals null only through Unity's overloaded operator.
        Assert.True(NgoManager.Instance == null);
        Assert.True(UnityUiRoot.Instance.NgoMainWindow == null);
        Assert.False(NgoButton().activeSelf);
        // With the add-on not owned, the game offers no add-on elements.
        Assert.Empty(DlcManager.instance.GetAvailableDlcElements());
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void OwnedAddOnShowsItsCreditsAndItsCountryList()
    {
        UnityPurchasing.TestPaidProductIds.Add("ngo_addon");
        GamePlayer.OpenMainMenu();
        UiCreditsWindow credits = UnityEngine.Object.FindObjectOfType<UiCreditsWindow>();
        credits.Show();
        // The expected order is the order of GetComponentsInChildren, which follows the hierarchy,
        // so the add-on's team header comes after the main one.
        Assert.Equal(new[] { "Team", "The NGO add-on team" },
            credits.GetComponentsInChildren<UiCreditsMember>().Select(m => Field<Text>(m, "header").text));
        credits.HideWindow();
        UiChooseCountryMenu menu = GamePlayer.OpenChooseCountry();
        Assert.True(DlcManager.IsDlcAvailable(DlcManager.EDlcType.NGO));
        Assert.True(menu.ngoCountriesButton.activeSelf);
        Assert.Equal("Korean crisis", menu.ngoCountriesButtonText.text);
        // This switches the list to the add-on's countries; five frames let the list rebuild
        // before ShownCountries reads it.
        menu.RightButtonChangeCountriesList();
        PlayerLoopRunner.RunFrames(5);
        Assert.Equal(new[] { "BETA", "GAMMA" }, ShownCountries().OrderBy(c => c));
        Assert.Equal("The crisis countries", menu.additionalCountriesButtonText.text);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void OrganizationAppearsItsTaskCompletesAndItsRelationGrows()
    {
        Organization organization = StartWithActiveOrganization();
        GlobalPlayer player = GlobalManager.Instance.Player;
        // Time is still fast from StartWithActiveOrganization. A task is picked some while after
        // activation, so the test waits on the dictionary keyed by organization.
        GamePlayer.RunUntil(() => NgoTaskManager.Instance.ActiveNgoTasksDictionary.ContainsKey(organization), "task picked");
        Assert.Contains(GlobalManager.Instance.notificationCenter.HintNotifications, n => n is HintNotification);

        // The button blinks on the change; opening the window shows the organization and its task.
        GameObject button = NgoButton();
        Assert.True(button.activeSelf);
        // The changed flag is static on NgoManager; opening the window clears it, as the check
        // after the frames shows.
        Assert.True(NgoManager.isAnyOrganizationChanged);
        button.GetComponent<UiNgoMainWindowButton>().ShowNgoMainWindow();
        PlayerLoopRunner.RunFrames(5);
        Assert.True(UnityUiRoot.Instance.NgoMainWindow.IsWindowVisible);
        Assert.False(NgoManager.isAnyOrganizationChanged);
        // Single picks the view bound to this organization and throws if the window shows none or
        // two.
        UiOrganizationView view = UnityUiRoot.Instance.NgoMainWindow.GetComponentsInChildren<UiOrganizationView>().Single(v => v.CurrElement == organization);
        Assert.Equal("Clean Water League", view.transform.Find("Title").GetComponent<Text>().text);
        Assert.Equal("A fund for clean water", view.transform.Find("Task/Active/Title").GetComponent<Text>().text);
        // A new organization's relation shows 50, the value the later numbers here and in the
        // resign test count from.
        Assert.Equal("50", view.transform.Find("Main/Relation").GetComponent<Text>().text);
        UnityUiRoot.Instance.NgoMainWindow.HideWindow();

        // The organization's modifier: economy control, scaled by the relation.
        Assert.Contains(player.EconomyControl.DynamicModificator, m => m.EffectName == "Clean Water League");
        // Setting money to 2000 is the step that lets the fund task complete; RunUntil then waits
        // for its popup.
        player.Economy.Money.ParameterValue = 2000;
        UiPopupOrganizationTaskComplete popup = UnityUiRoot.Instance.NgoTaskCompletePopup;
        GamePlayer.RunUntil(() => popup.IsWindowVisible, "task complete popup");
        Assert.Equal("A fund for clean water", Field<Text>(popup, "title").text);
        // The relation rises 20 points, from 50 to 70, shown as +20%, and the finished task leaves
        // the active dictionary.
        Assert.Equal("+20%", Field<Text>(popup, "relationText").text);
        Assert.Equal(70f, organization.RelationWithPlayer);
        Assert.False(NgoTaskManager.Instance.ActiveNgoTasksDictionary.ContainsKey(organization));
        popup.ClickOK();
        Assert.False(popup.IsWindowVisible);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    /// <summary>
    /// This does the same button lookup as NgoButton, then opens the window and returns the view
    /// bound to the organization.
    /// </summary>
    static UiOrganizationView OpenOrganizationView(Organization organization)
    {
        GameObject.FindObjectsOfType<UpperMenuMoney>().Single().transform.parent.Find("NgoButton").GetComponent<UiNgoMainWindowButton>().ShowNgoMainWindow();
        PlayerLoopRunner.RunFrames(5);
        return UnityUiRoot.Instance.NgoMainWindow.GetComponentsInChildren<UiOrganizationView>().Single(v => v.CurrElement == organization);
    }

    [Fact]
    public void ResignCostsRelationIgnoreLosesMonthlyAndUnignoreCostsActionPoints()
    {
        Organization organization = StartWithActiveOrganization();
        GlobalManager gm = GlobalManager.Instance;
        GlobalPlayer player = gm.Player;
        GamePlayer.RunUntil(() => NgoTaskManager.Instance.ActiveNgoTasksDictionary.ContainsKey(organization), "task picked");
        // Time is paused so that days and relation cannot move between each click and its
        // assertions.
        UiTimeControlView.Instance.PauseTime();
        UiPopup popup = UnityUiRoot.Instance.PopupWindow;

        // Resigning asks, then costs the task's relation loss; the next task waits for the cooldown.
        UiOrganizationView view = OpenOrganizationView(organization);
        // Resigning opens the shared confirmation popup; nothing changes until ClickYes.
        view.TaskResign();
        popup.ClickYes();
        // The relation of 50 minus a loss of 10 gives 40, and the next pick day is the current day
        // plus 10.
        Assert.Equal(40f, organization.RelationWithPlayer);
        Assert.False(NgoTaskManager.Instance.ActiveNgoTasksDictionary.ContainsKey(organization));
        Assert.Equal(gm.timer.CurrTime + 10, organization.DayWhenNextTaskPickIsAvailable);
        Assert.Equal("Waiting for a new task", view.transform.Find("Task/Cooldown/Label").GetComponent<Text>().text);

        // Ignoring asks too; the organization's modifier ends and its relation can no longer grow.
        UiOrganizationStateButton stateButton = Field<UiOrganizationStateButton>(view, "organizationStateButton");
        // The state button toggles between ACTIVE and IGNORED, each time after a confirmation.
        stateButton.ButtonAction();
        popup.ClickYes();
        Assert.Equal(Organization.EOrganizationState.IGNORED, organization.OrganizationState);
        Assert.DoesNotContain(player.EconomyControl.DynamicModificator, m => m.EffectName == "Clean Water League");
        // Adding 10 leaves the value at 40, because the property refuses increases while the
        // organization is ignored.
        organization.RelationWithPlayer += 10;
        Assert.Equal(40f, organization.RelationWithPlayer);
        Assert.Equal("30 days until ready", stateButton.transform.Find("Date").GetComponent<Text>().text);
        UnityUiRoot.Instance.NgoMainWindow.HideWindow();

        // An ignored organization loses relation on each month's last day; unignoring waits for the cooldown.
        int unignoreDay = organization.DayWhenUnignoreIsPossible;
        UiTimeControlView.Instance.FastTime();
        // Every month end passed while ignored cuts the relation, so the relation is below 40 by a
        // multiple of 5.
        GamePlayer.RunUntil(() => gm.timer.CurrTime >= unignoreDay, "unignore cooldown");
        UiTimeControlView.Instance.PauseTime();
        Assert.True(organization.RelationWithPlayer < 40f && (40f - organization.RelationWithPlayer) % 5 == 0);
        // Unignoring costs 2 action points, so 5 leaves 3.
        player.ActionPoints.ParameterValue = 5;
        view = OpenOrganizationView(organization);
        stateButton.ButtonAction();
        popup.ClickYes();
        Assert.Equal(Organization.EOrganizationState.ACTIVE, organization.OrganizationState);
        Assert.Equal(3, player.ActionPoints.ParameterValue);
        Assert.Contains(player.EconomyControl.DynamicModificator, m => m.EffectName == "Clean Water League");
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void SavedGameKeepsTheOrganizationItsTaskAndItsRelation()
    {
        Organization organization = StartWithActiveOrganization();
        GlobalManager gm = GlobalManager.Instance;
        GamePlayer.RunUntil(() => NgoTaskManager.Instance.ActiveNgoTasksDictionary.ContainsKey(organization), "task picked");
        UiTimeControlView.Instance.PauseTime();
        // A distinct value of 65 shows whether loading restores the saved relation.
        organization.RelationWithPlayer = 65;
        UnityUiRoot.Instance.PauseMenu.Show();
        UnityUiRoot.Instance.PauseMenu.ShowSaveWindow();
        UiSaveWindow saveWindow = UnityUiRoot.Instance.SaveWindow;
        // The save keeps the default name the input field holds; it is read here to find the row
        // on load.
        string name = saveWindow.GetComponentInChildren<InputField>(true).text;
        saveWindow.CreateNewSave();
        GamePlayer.RunUntil(() => !saveWindow.IsWindowVisible, "save written");

        // Ignoring after the save changes the live state, so loading must bring back ACTIVE.
        NgoManager.Instance.IgnoreOrganization("ORG_WATER");
        UnityUiRoot.Instance.PauseMenu.Show();
        UnityUiRoot.Instance.PauseMenu.ShowLoadWindow();
        UiSaveEntry row = UnityUiRoot.Instance.SaveWindow.GetComponentsInChildren<UiSaveEntry>(false).Single(r => r.CurrentSave.FileName == name);
        Assert.True(row.CurrentSave.IsNgoEnabled);
        UiDlcIcon icon = Field<UiDlcIcon>(row, "ngoIcon");
        Assert.True(icon.gameObject.activeSelf);
        // The icon marks the save as using the add-on, and because the add-on is owned its
        // unavailable overlay stays off.
        Assert.False(icon.dlcUnavailableImage.activeSelf);
        // Loading replaces the UI root, so a new instance together with the game stage marks the
        // load as done.
        UnityUiRoot before = UnityUiRoot.Instance;
        row.LoadSaveEntry();
        GamePlayer.RunUntil(() => UnityUiRoot.Instance != null && UnityUiRoot.Instance != before
            && gm.gameStage == GlobalManager.GameStage.actualyGame, "loaded game");

        // The organization reference taken before loading reflects the loaded state.
        Assert.Equal(Organization.EOrganizationState.ACTIVE, organization.OrganizationState);
        Assert.Equal(65f, organization.RelationWithPlayer);
        Assert.Equal("NGO_TASK_WATER_FUND", NgoTaskManager.Instance.ActiveNgoTasksDictionary[organization].uniqueId);

        // Saved and loaded while active: the organization's modifier is applied once.
        SaveAs("Active");
        LoadSave("Active");
        Assert.Single(gm.Player.EconomyControl.DynamicModificator, m => m.EffectName == "Clean Water League");

        // Saved while ignored: the saved relation comes back, though it is above the current one.
        NgoManager.Instance.IgnoreOrganization("ORG_WATER");
        // Lowering the relation by 15 after saving means a loaded value equal to this one can only
        // come from the save.
        float ignoredRelation = organization.RelationWithPlayer;
        SaveAs("Ignored");
        organization.RelationWithPlayer -= 15;
        LoadSave("Ignored");
        Assert.Equal(Organization.EOrganizationState.IGNORED, organization.OrganizationState);
        Assert.Equal(ignoredRelation, organization.RelationWithPlayer);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    /// <summary>Pauses the calendar and saves the running game under the name typed in the save window.</summary>
    static void SaveAs(string name)
    {
        // The calendar is paused first so it stays still while the save is written.
        UiTimeControlView.Instance.PauseTime();
        UnityUiRoot.Instance.PauseMenu.Show();
        UnityUiRoot.Instance.PauseMenu.ShowSaveWindow();
        UiSaveWindow saveWindow = UnityUiRoot.Instance.SaveWindow;
        // The typed name replaces the default, so LoadSave can find the row by this name.
        saveWindow.GetComponentInChildren<InputField>(true).text = name;
        saveWindow.CreateNewSave();
        // The save window closes once the write is done.
        GamePlayer.RunUntil(() => !saveWindow.IsWindowVisible, "save written " + name);
    }

    /// <summary>Loads the save from the load window and waits for the game to run again.</summary>
    static void LoadSave(string name)
    {
        UnityUiRoot.Instance.PauseMenu.Show();
        UnityUiRoot.Instance.PauseMenu.ShowLoadWindow();
        // The row is matched by file name, and the SaveTests helpers do the waiting.
        SaveTests.Rows().Single(r => r.CurrentSave.FileName == name).LoadSaveEntry();
        SaveTests.WaitForLoadedGame(GlobalManager.Instance);
    }
}
