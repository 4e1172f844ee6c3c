/*
 * Plays whole games through the GamePlayer and PlayerLoopRunner helpers and checks tasks, score
 * rankings, country mini-campaigns, the game-over popup, saving and loading, and the social
 * platform hooks. The constructor resets the player loop. Dispose puts back the Social.Active
 * platform captured when the instance was built, deletes the Saves folder and resets the loop
 * again. This keeps a swapped platform or a written save from carrying into later tests. Each test
 * starts a game and runs frames with RunUntil until a game condition holds. It then asserts on the
 * game state and on the Text components of the shown windows, and ends by checking that
 * PlayerLoopRunner.Exceptions is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Xunit;

// Tasks, country mini-campaigns, the score ranking and achievements, played from a started game on the shipped data.
public class TasksRankingTests : IDisposable
{
    /// <summary>A signed-in platform that records what is reported (the test's own back end).</summary>
    class RecordingPlatform : ISocialPlatform, ILocalUser
    {
        /// <summary>
        /// Collects the achievement ids passed to ReportProgress, in order. Progress values are not
        /// kept, so a test can only check which ids were reported.
        /// </summary>
        public readonly List<string> Reported = new List<string>();
        /// <summary>
        /// Gets "achievements" or "leaderboards" each time that platform UI is opened, so a test
        /// can check both whether and in what order they were shown.
        /// </summary>
        public readonly List<string> Shown = new List<string>();
        /// <summary>
        /// Decides both the authenticated flag and the result passed to the Authenticate callback;
        /// set it to false to model a refused sign-in.
        /// </summary>
        public bool SignsIn = true;
        /// <summary>
        /// Starts false and becomes true only after Authenticate runs while SignsIn is true.
        /// </summary>
        public bool authenticated { get; private set; }
        public string userName { get { return "tester"; } }
        public string id { get { return "1"; } }
        public ILocalUser localUser { get { return this; } }
        public void Authenticate(Action<bool> callback) { authenticated = SignsIn; callback(SignsIn); }
        /// <summary>
        /// Every report succeeds at once, because the callback is invoked synchronously with true.
        /// </summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { Reported.Add(achievementID); callback(true); }
        /// <summary>
        /// Scores are accepted but not recorded.
        /// </summary>
        public void ReportScore(long score, string board, Action<bool> callback) { callback(true); }
        public void ShowAchievementsUI() { Shown.Add("achievements"); }
        public void ShowLeaderboardUI() { Shown.Add("leaderboards"); }
    }

    /// <summary>
    /// Captured when xUnit builds the instance for a test, so Dispose can restore whichever
    /// platform was active before the test replaced Social.Active.
    /// </summary>
    readonly ISocialPlatform platform = Social.Active;

    public TasksRankingTests()
    {
        PlayerLoopRunner.Reset();
    }

    public void Dispose()
    {
        Social.Active = platform;
        // The Saves folder under Scenes.DataPath is removed recursively. Without this, a later
        // test that expects a single save row would also find this test's save.
        string saves = System.IO.Path.Combine(Scenes.DataPath, "Saves");
        if (System.IO.Directory.Exists(saves)) System.IO.Directory.Delete(saves, true);
        PlayerLoopRunner.Reset();
    }

    static void RunUntil(Func<bool> cond, string what)
    {
        // Runs at most 100000 frames. On failure, the message is the label of the awaited
        // condition followed by GamePlayer.Errors().
        Assert.True(PlayerLoopRunner.RunUntil(cond, 100000), what + "\n" + GamePlayer.Errors());
    }

    static void BuildRoads(GlobalManager gm)
    {
        // Opens the project window for the human player's ROADS project by its Pid and confirms
        // it. This is the action that completes the roads task, both in ALPHA's task list and in
        // the BETA_ROADS campaign.
        gm.programs.ShowProjektWindow(gm.Player, gm.Player.Programs.GetProject("ROADS").Pid);
        UnityUiRoot.Instance.ProgramWindow.Confirm();
    }

    static string[] Texts(Component root)
    {
        // Passing true includes inactive children, so text in hidden parts of a window counts as
        // well.
        return root.GetComponentsInChildren<Text>(true).Select(t => t.text).ToArray();
    }

    /// <summary>New game as BETA with the mini-campaign picked on the choose-country screen.</summary>
    static GlobalManager StartBetaCampaign(string managerId)
    {
        GamePlayer.OpenMainMenu();
        UiChooseCountryMenu menu = GamePlayer.OpenChooseCountry();
        GamePlayer.SelectScenario();
        GamePlayer.SelectCountry("BETA");
        // Single throws unless exactly one toggle on the choose-country screen belongs to the
        // named tasks manager.
        UiScenarioOptionToggle toggle = UnityEngine.Object.FindObjectsOfType<UiScenarioOptionToggle>()
            .Single(t => t.CurrentTasksManager != null && t.CurrentTasksManager.ManagerId == managerId);
        toggle.CurrentToggle.isOn = true;
        // OnValueChange is called by hand after isOn is set, so the toggle's handler runs with the
        // new value.
        toggle.OnValueChange();
        menu.StartGame();
        // A confirmation popup may appear when the game starts; it is answered yes only when it is
        // visible.
        if (UnityUiRoot.Instance.PopupWindow.IsWindowVisible) UnityUiRoot.Instance.PopupWindow.ClickYes();
        GlobalManager gm = GlobalManager.Instance;
        RunUntil(() => gm.gameStage == GlobalManager.GameStage.actualyGame, "game started");
        // Confirms that the campaign picked on the menu became the game's additional tasks
        // manager.
        Assert.Equal(managerId, gm.tasks.AdditionalTasksManager.ManagerId);
        return gm;
    }

    [Fact]
    public void TaskIsCompletedAndItsRewardStands()
    {
        RecordingPlatform recorder = new RecordingPlatform();
        Social.Active = recorder;
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        Task task = gm.tasks.GetTaskById("TASK_ROADS");
        RunUntil(() => gm.tasks.ActiveTasks.Contains(task), "task offered");

        UiTaskWindow window = UnityUiRoot.Instance.TaskWindow;
        window.Show();
        PlayerLoopRunner.RunFrames(2);
        Assert.Contains("Roads for the nation", Texts(window));

        BuildRoads(gm);
        // Action points are read after BuildRoads, so the +2 checked below is the task reward
        // alone, separate from anything the build cost.
        int actionPoints = gm.Player.ActionPoints.ParameterValue;
        UiPopupTaskComplete popup = UnityUiRoot.Instance.TaskCompletPopup;
        RunUntil(() => popup.IsWindowVisible, "task complete popup");
        Assert.Equal(actionPoints + 2, gm.Player.ActionPoints.ParameterValue);
        // Completing a task pauses the timer while its popup is shown. ClickOK below resumes it,
        // and the reward is checked again to show it stays.
        Assert.True(gm.timer.IsPaused);
        Assert.Contains("Roads for the nation", Texts(popup));
        Assert.True(gm.tasks.WasTaskCompleted("TASK_ROADS"));
        Assert.DoesNotContain(task, gm.tasks.ActiveTasks);

        popup.ClickOK();
        Assert.False(gm.timer.IsPaused);
        Assert.Equal(actionPoints + 2, gm.Player.ActionPoints.ParameterValue);
        PlayerLoopRunner.RunFrames(2);
        // Two frames let the task window refresh; with the task gone, it shows its empty-state
        // text.
        Assert.Contains("No tasks for now.", Texts(window));
        // The active project was reported to the platform.
        Assert.Contains("ACH_FIRST_PROJECT", recorder.Reported);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void ResigningATaskFromItsWindowCostsItsScore()
    {
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        Task task = gm.tasks.GetTaskById("TASK_ROADS");
        // Waits until the score is at least 20, so the full 20-point loss can be observed.
        RunUntil(() => gm.tasks.ActiveTasks.Contains(task) && gm.Player.ScorePoints.ParameterValue >= 20, "task offered, score to lose");
        UiTaskWindow window = UnityUiRoot.Instance.TaskWindow;
        window.Show();
        PlayerLoopRunner.RunFrames(1);

        // The Resign button is found by its object name, and Single requires exactly one. The
        // click only opens the confirm popup.
        window.GetComponentsInChildren<Button>().Single(b => b.name == "Resign").onClick.Invoke();
        // The score is read after the click but before ClickYes, because the loss applies only
        // when the popup is confirmed.
        int score = gm.Player.ScorePoints.ParameterValue;
        Assert.Equal("You will lose 20 score points", UnityUiRoot.Instance.PopupWindow.CurrentPopup.Description);
        UnityUiRoot.Instance.PopupWindow.ClickYes();
        Assert.Equal(score - 20, gm.Player.ScorePoints.ParameterValue);
        Assert.DoesNotContain(task, gm.tasks.ActiveTasks);
        Assert.False(gm.tasks.WasTaskCompleted("TASK_ROADS"));
        // Offered again only after its cooldown.
        Assert.Equal(gm.timer.GetCurentTime() + gm.tasks.taskCooldownAfterComplet, task.DayWhenBeAviable);
        PlayerLoopRunner.RunFrames(2);
        // After the refresh there is no active task, so no Resign button remains.
        Assert.DoesNotContain(window.GetComponentsInChildren<Button>(), b => b.name == "Resign");
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void RankingEndsRewardsTheTopPlayerAndTheNextEndsTheReward()
    {
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        // Fast time lets the current ranking period run out within the RunUntil frame limit.
        UiTimeControlView.Instance.FastTime();
        ScoreRankingManager rankings = gm.RankingManager;
        ScoreRanking ranking = rankings.CurrentRanking;
        // Snapshot of each player's monthly money income before any ranking reward is given.
        Dictionary<GlobalPlayer, int> before = gm.Countries.Gplayers.ToDictionary(p => p, p => p.Economy.Money.IterativeAddedMoneyPerMonth);

        // PreviousRanking becomes non-null once the ranking captured above has ended.
        RunUntil(() => rankings.PreviousRanking != null, "ranking ended");
        GlobalPlayer top = gm.Countries.PlayersByScore[0];
        // The ranking has exactly one winner, and it is the first player in PlayersByScore. Rank 0
        // is the top place.
        Assert.Equal(top, ranking.WinnersDictionary.Keys.Single());
        Assert.Equal(0, ranking.GetReward(top).Rank);
        // The top score rank gets the projects' score-rank slot.
        Assert.Equal(1, top.Programs.ProjectImplementationScoreSlots);
        Assert.Equal(before[top] + 20, top.Economy.Money.IterativeAddedMoneyPerMonth);
        UiScoreRankingWindow window = UnityUiRoot.Instance.RankingWindow;
        Assert.True(window.IsWindowVisible);
        Assert.Contains(top.Country.interialName, Texts(window));

        // The next ranking takes the reward back before it gives its own: one reward stands.
        int day = gm.timer.GetCurentTime();
        RunUntil(() => gm.timer.GetCurentTime() > day + rankings.RankingInterval, "next ranking");
        // Compares the income summed over all players. For example, if the first winner kept its
        // +20 and the next winner added another +20, the sum would be before + 40. Getting before
        // + 20 shows only one reward is in force.
        Assert.Equal(before.Values.Sum() + 20, gm.Countries.Gplayers.Sum(p => p.Economy.Money.IterativeAddedMoneyPerMonth));
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void ScoreRankInTheProjectsWindowOpensTheRanking()
    {
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        UiProjectsWindow projects = UnityUiRoot.Instance.ProjectsWindow;
        projects.Show();
        // Five frames let the projects window fill its views before they are queried.
        PlayerLoopRunner.RunFrames(5);
        UiScoreRankView rank = projects.GetComponentInChildren<UiScoreRankView>();
        Assert.Equal(gm.Player.CurrentScoreRank.ToString(), rank.GetComponentInChildren<Text>().text);
        // Hovering it tells the project slots the rank gives.
        rank.OnPointerEnter(null);
        // Only tooltip lines active in the hierarchy are compared, so stale lines from earlier
        // tooltips are ignored.
        Assert.Contains("Project slots for your score rank: " + gm.Player.Programs.ScoreSlotsModifier.StringValue,
            UiTooltip.Instance.GetComponentsInChildren<UiTooltipLine>().Where(l => l.gameObject.activeInHierarchy).Select(l => l.Label.text));

        rank.OnScoreRankClick();
        // The click closes the projects window and opens the ranking window in its place.
        Assert.False(projects.IsWindowVisible);
        Assert.True(UnityUiRoot.Instance.RankingWindow.IsWindowVisible);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void MiniCampaignIsWonWhenItsTasksAreDone()
    {
        GlobalManager gm = StartBetaCampaign("BETA_ROADS");
        // The campaign takes the main task's place.
        Assert.Null(gm.tasks.GetTaskById("TASK_ROADS"));
        CountryTaskManager campaign = gm.tasks.AdditionalTasksManager;
        RunUntil(() => campaign.ActiveTasks.Count == 1, "campaign task");
        // Campaign tasks have DisableResign set, so the player cannot drop them.
        Assert.True(campaign.ActiveTasks[0].DisableResign);

        BuildRoads(gm);
        UiScoreRankingEndGame end = UnityUiRoot.Instance.ScoreRankEndgameWindow;
        RunUntil(() => end.IsWindowVisible, "end window");
        Assert.True(end.IsWin);
        Assert.Contains("Campaign won", Texts(end));
        Assert.True(gm.Player.IsGameFinished);
        // The task-complete popup is open together with the end window and is closed separately.
        UnityUiRoot.Instance.TaskCompletPopup.ClickOK();

        // Playing on, the game does not end twice.
        end.ClickContinue();
        // Three hundred frames after Continue, the end window has not come back, so finishing the
        // campaign does not trigger a second time.
        PlayerLoopRunner.RunFrames(300);
        Assert.False(end.IsWindowVisible);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void MiniCampaignIsLostAtItsTaskDeadlineAndGoesBackToTheMenu()
    {
        // Nothing is built here, so the railways task is left to pass its deadline.
        GlobalManager gm = StartBetaCampaign("BETA_RAILWAYS");
        UiScoreRankingEndGame end = UnityUiRoot.Instance.ScoreRankEndgameWindow;
        RunUntil(() => end.IsWindowVisible, "end window");
        Assert.False(end.IsWin);
        // The task's deadline (the tenth) ends it before the campaign's end date (the twentieth).
        Assert.Equal(new DateTime(2020, 1, 11), gm.timer.CurrDate);
        Assert.Contains("Too late", Texts(end));
        Assert.Contains("The railways were not built in time.", Texts(end));

        // Choosing the main menu from the end window leaves the game; WaitForMainMenu returns once
        // the menu is back.
        end.ClickMainMenu();
        GamePlayer.WaitForMainMenu();
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void HumanCountryLosingAllItsProvincesEndsTheGameAndGoesBackToTheMenu()
    {
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        GlobalPlayer human = gm.Player;
        // Handing every province to BETA makes the human country NoneExist and drops it from
        // PlayersByScore.
        human.GiveAllProvincesToPlayer(GamePlayer.Country("BETA"));
        Assert.True(human.NoneExist);
        Assert.DoesNotContain(human, gm.Countries.PlayersByScore);
        UiPopup popup = UnityUiRoot.Instance.PopupWindow;
        Assert.True(popup.IsWindowVisible);
        Assert.Equal("Game over", popup.CurrentPopup.Title);
        // The world goes on behind the popup without the human country.
        UiTimeControlView.Instance.FastTime();
        int day = gm.timer.GetCurentTime();
        // Thirty days pass with the game-over popup still open, checking the simulation runs
        // without the human player.
        RunUntil(() => gm.timer.GetCurentTime() > day + 30, "a month on");
        Assert.Empty(PlayerLoopRunner.Exceptions);

        popup.ClickOk();
        GamePlayer.WaitForMainMenu();
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void SavedGameKeepsTheRankingRewardAndTheActiveTask()
    {
        GamePlayer.OpenMainMenu();
        GlobalManager gm = GamePlayer.NewGame("ALPHA");
        // Keyed by country id rather than by GlobalPlayer, because after loading the winner is
        // looked up again through the reloaded manager.
        Dictionary<string, int> before = gm.Countries.Gplayers.ToDictionary(p => p.Country.id, p => p.Economy.Money.IterativeAddedMoneyPerMonth);
        UiTimeControlView.Instance.FastTime();
        RunUntil(() => gm.RankingManager.PreviousRanking != null && gm.tasks.ActiveTasks.Count == 1, "ranking ended, task offered");
        string top = gm.RankingManager.PreviousRanking.WinnersDictionary.Keys.Single().Country.id;
        UiTimeControlView.Instance.PauseTime();
        // The ended ranking's Duration is the number of days its reward has left.
        int daysOfReward = gm.RankingManager.PreviousRanking.Duration;
        UnityUiRoot.Instance.PauseMenu.Show();
        UnityUiRoot.Instance.PauseMenu.ShowSaveWindow();
        // The default save name from the input field is kept so the matching row can be found in
        // the load window.
        string name = UnityUiRoot.Instance.SaveWindow.GetComponentInChildren<InputField>(true).text;
        UnityUiRoot.Instance.SaveWindow.CreateNewSave();
        PlayerLoopRunner.RunFrames(5);
        // The game goes on and the reward's days run down.
        UiTimeControlView.Instance.FastTime();
        // Runs until more than five reward days have passed. Restoring daysOfReward on load can
        // then be told apart from keeping the current count.
        RunUntil(() => gm.RankingManager.PreviousRanking.Duration < daysOfReward - 5, "days on");
        UiTimeControlView.Instance.PauseTime();

        UnityUiRoot.Instance.PauseMenu.Show();
        UnityUiRoot.Instance.PauseMenu.ShowLoadWindow();
        // The current UI root is kept so the wait below can detect the loaded game's new
        // UnityUiRoot instance.
        UnityUiRoot ui = UnityUiRoot.Instance;
        UnityUiRoot.Instance.SaveWindow.GetComponentsInChildren<UiSaveEntry>().Single(r => r.CurrentSave.FileName == name).LoadSaveEntry();
        RunUntil(() => UnityUiRoot.Instance != null && UnityUiRoot.Instance != ui && gm.gameStage == GlobalManager.GameStage.actualyGame, "loaded game");

        GlobalPlayer winner = gm.RankingManager.PreviousRanking.WinnersDictionary.Keys.Single();
        Assert.Equal(top, winner.Country.id);
        // The winner's +20 income survives the save and load.
        Assert.Equal(before[top] + 20, winner.Economy.Money.IterativeAddedMoneyPerMonth);
        // The reward keeps the days it had left.
        Assert.Equal(daysOfReward, gm.RankingManager.PreviousRanking.Duration);
        Assert.Equal("TASK_ROADS", gm.tasks.ActiveTasks.Single().uniqueId);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }

    [Fact]
    public void PauseMenuShowsThePlatformsAchievementsAndLeaderboardsOnlyWhenSignedIn()
    {
        GamePlayer.OpenMainMenu();
        GamePlayer.NewGame("ALPHA");
        UiPauseMenu menu = UnityUiRoot.Instance.PauseMenu;
        menu.Show();
        RecordingPlatform refused = new RecordingPlatform { SignsIn = false };
        Social.Active = refused;
        menu.ShowLeaderboards();
        // With sign-in refused, the pause menu opens nothing on the platform.
        Assert.Empty(refused.Shown);

        RecordingPlatform recorder = new RecordingPlatform();
        Social.Active = recorder;
        menu.ShowAchievements();
        menu.ShowLeaderboards();
        // Both screens open, in the order they were requested, once the platform signs in.
        Assert.Equal(new[] { "achievements", "leaderboards" }, recorder.Shown);
        Assert.Empty(PlayerLoopRunner.Exceptions);
    }
}
