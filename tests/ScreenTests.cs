/*
 * Drives the built game through TestWorld's command runner and checks what Program.Show prints,
 * such as "[screen] Name", "label: text" and "(sound) name" lines, along with LocalDB and the
 * saved prefs JSON. The helpers chain: StartMenu resets LocalDB and loads Main, StartRace adds
 * optional tuning and clicks start, and Go taps and waits out the countdown. The constructor
 * captures Console.Error for each test, and Dispose checks it and resets LocalDB for the next
 * test. RunProgram starts the program as a separate process on a given prefs file, so a test can
 * check what survives a real restart.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// The screens and the game's flow (jobs G1-G4, G12-G20) through the host program as it is joined.
/// LocalDB, the Facade and other statics outlive a test in this process, so each test sets what it reads.
/// </summary>
public class ScreenTests : IDisposable
{
    // The host logs a script's exception as an error and goes on, as Unity does: a test fails on any.
    readonly TextWriter errors = Console.Error;
    /// <summary>
    /// Collects every error line written during one test.
    /// </summary>
    readonly StringWriter logged = new StringWriter();

    public ScreenTests() { Console.SetError(logged); }

    /// <summary>
    /// The error stream is restored and LocalDB reset before the assertion, so both happen even
    /// when the assertion fails.
    /// </summary>
    public void Dispose()
    {
        Console.SetError(errors);
        NewInstall(0);
        Assert.DoesNotContain("Error:", logged.ToString());
    }

    /// <summary>
    /// Returns the runner's text output. A refused input shows as "no active button name", and an
    /// empty string means every command was accepted.
    /// </summary>
    static string Run(params string[] commands) { return TestWorld.Run(commands); }

    static string Show() { return Program.Show(); }

    /// <summary>A new install's menu: fresh save file, and LocalDB's memory set to a new install's.</summary>
    static void StartMenu(int gold = 0)
    {
        // NewInstall runs after Start, so its values replace whatever start-up put in LocalDB
        // before Main reads it; one frame lets the menu's start-up run.
        TestWorld.Start();
        NewInstall(gold);
        Host.LoadScene("Main");
        Run("frames 1");
    }

    /// <summary>The Game scene's Global tuned as a designer would: the tank lasts fuelSeconds; lives if given.</summary>
    static void TuneGame(float fuelSeconds, int lives = 0)
    {
        // Replaces the Game scene's builder. It builds the normal scene, then sets each car's
        // fuelConsume to maxFuel / fuelSeconds so a full tank lasts fuelSeconds; with 3, a third
        // of the tank goes each second and it runs dry after 90 frames. Lives of 0 leave each
        // car's own carLife. The builder must be registered before the Game scene loads.
        Host.RegisterScene("Game", () =>
        {
            GameSceneBuilder.Build();
            var global = Host.SceneObjects().Single(go => go.name == "Global").GetComponent<Global>();
            foreach (var car in global.myCars)
            {
                car.fuelConsume = car.maxFuel / fuelSeconds;
                if (lives > 0) car.carLife = lives;
            }
        });
    }

    /// <summary>LocalDB's memory as a new install's (after a test too, for the tests that follow).</summary>
    static void NewInstall(int gold)
    {
        // Clearing the variable makes ads count as watched again after a test that set it to skip
        // them.
        Environment.SetEnvironmentVariable("RISESDK_SKIP_ADS", null);
        LocalDB.Init();
        LocalDB.gold = gold;
        LocalDB.selectCar = 0;
        LocalDB.updateGameRated(false);
        // Only the in-memory list is cleared here.
        LocalDB.rankList.Clear();
    }

    /// <summary>From the menu to the race's countdown, ready for the tap.</summary>
    static void StartRace(float fuelSeconds = 0, int lives = 0)
    {
        StartMenu();
        if (fuelSeconds > 0) TuneGame(fuelSeconds, lives);
        // Twenty frames carry the loading screen into the race; G3 shows the game is reached
        // within 4 frames of the click.
        Run("click startBtn", "frames 20");
    }

    /// <summary>Tap, and the countdown runs out: the run is on.</summary>
    static void Go()
    {
        // 125 frames, about 4.2 s, outlast the countdown. The assertion makes a slow countdown
        // fail here rather than later.
        Run("tap", "frames 125");
        Assert.Equal(Game.ST_RUN, Game.Instance.state);
    }

    static T Find<T>(string name) where T : Component
    {
        // Takes the first object with the name; GetComponent gives null if that object lacks T.
        return Host.SceneObjects().First(go => go.name == name).GetComponent<T>();
    }

    static string Captured(Action act)
    {
        var old = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        // Standard output goes to the buffer only for the action and is restored in finally, so a
        // throwing action does not leave it redirected.
        try { act(); }
        finally { Console.SetOut(old); }
        return log.ToString();
    }

    static JsonElement Saved(string file)
    {
        // The prefs file is JSON with "ints" and "strings" objects keyed by pref name, as the
        // tests read it.
        return JsonDocument.Parse(File.ReadAllText(file)).RootElement;
    }

    /// <summary>The built host program run as its own process with these commands on its standard input.</summary>
    static string RunProgram(string prefs, string extraData, params string[] commands)
    {
        // The process starts in the test's output directory, where Example.dll is expected.
        var info = new ProcessStartInfo("dotnet", "Example.dll")
        {
            WorkingDirectory = AppContext.BaseDirectory,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        info.Environment["PLAYERPREFS_FILE"] = prefs;
        // A null extraData is passed as an empty string.
        info.Environment["RISESDK_EXTRA_DATA"] = extraData ?? "";
        info.Environment["RISESDK_SKIP_ADS"] = "";
        using (var process = Process.Start(info))
        {
            // Standard error is read asynchronously before standard input is written and standard
            // output read to the end, so neither output pipe can fill up and stall the child.
            var errors = process.StandardError.ReadToEndAsync();
            process.StandardInput.Write(string.Join("\n", commands) + "\n");
            // Closing standard input gives the program end of input after the last command.
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            // Waits up to 15 s for the exit, then fails on any "Error:" the program wrote to
            // standard error.
            Assert.True(process.WaitForExit(15000));
            Assert.DoesNotContain("Error:", errors.Result);
            return output;
        }
    }

    static string TempFile(string text)
    {
        // The "N" format writes the GUID as 32 hex digits without dashes, which gives a unique
        // name in the temp directory.
        string file = Path.Combine(Path.GetTempPath(), "screens-" + Guid.NewGuid().ToString("N"));
        File.WriteAllText(file, text);
        return file;
    }

    // ---- one test per job ----

    [Fact]
    public void G1_Splash_FadesInSlidesInLoadsMainAndGoes()
    {
        TestWorld.Start("Splash");
        var logo = Find<UISprite>("Logo");
        var label = Find<Transform>("Label");
        // At 15 frames, 0.5 s, the logo is mid fade and the label is still off to the right at x
        // 600. By 60 frames both have finished.
        Run("frames 15");
        Assert.InRange(logo.alpha, 0.3f, 0.7f);
        Assert.Equal(600, label.localPosition.x, 1);
        Run("frames 45");
        Assert.Equal(1f, logo.alpha);
        Assert.Equal(0, label.localPosition.x, 1);
        Assert.DoesNotContain("[screen]", Show());

        // After WaitTime (2.5 s) the menu is loaded beside the splash, which then fades out.
        Run("frames 25");
        Assert.Contains("[screen] SelectCarDlg", Show());
        Assert.Contains("Label: Tilt to steer", Show());
        // Ten frames later the logo is part way through its fade-out. After 25 more, the Splash
        // object is gone and only the menu remains.
        Run("frames 10");
        Assert.InRange(logo.alpha, 0.01f, 0.9f);
        Run("frames 25");
        Assert.DoesNotContain(Host.SceneObjects(), go => go.name == "Splash");
        Assert.DoesNotContain("Label:", Show());
        Assert.Contains("[screen] SelectCarDlg", Show());
    }

    class PromotionListener : MsgMediator
    {
        public int told;

        public override void handleMsg(MsgFacade.MsgType msgId, object body, Action action)
        {
            if (msgId == MsgFacade.MsgType.UpdatePromotionUrl) told++;
        }
    }

    [Fact]
    public void G2_Boot_ShowsCarSelectionInitsSdkOnceAndTellsMsgFacade()
    {
        TestWorld.Start();
        var keep = new GameObject("PromotionListener");
        // DontDestroyOnLoad keeps the listener alive through the Main load.
        UnityEngine.Object.DontDestroyOnLoad(keep);
        var listener = keep.AddComponent<PromotionListener>();
        MsgFacade.registorMediator(listener);
        // This is read before the load because extra data is static for the process: if an earlier
        // test already got it, the listener need not stay at 0 before the 5 s mark.
        bool waits = !LocalDB.extraDataGetted;
        Host.LoadScene("Main");
        Run("frames 1");
        Assert.Contains("[screen] SelectCarDlg", Show());
        Assert.DoesNotContain("[screen] MainMenu", Show());
        Assert.False(Find<MainMenu>("MainMenu").gameObject.activeSelf);

        // No extra data arrives: after 5 s the saved data stands in and MsgFacade's mediators are told.
        Run("frames 140");
        if (waits) Assert.Equal(0, listener.told);
        Run("frames 20");
        Assert.Equal(1, listener.told);

        // Back in the menu later (a second load): only MainMenu inits the SDK, InitTaltetix does not again.
        string log = Captured(() => { Host.LoadScene("Main"); Run("frames 30"); });
        // Only this reload's output is captured, and exactly one line of it carries the SDK init
        // message.
        Assert.Single(log.Split('\n'), line => line.Contains("RiseSdk: Init"));
        Assert.Contains("[screen] SelectCarDlg", Show());
    }

    [Fact]
    public void G3_CarSelection_BrowseBuyAndStartThroughLoading()
    {
        StartMenu(gold: 1500);
        string screen = Show();
        Assert.Contains("gold: 1500", screen);
        Assert.Contains("car: Coupe", screen);
        Assert.Contains("lock: unlocked", screen);

        Run("click nextBtn");
        Assert.Contains("car: Roadster", Show());
        // The Roadster is locked at 1000, so its startBtn is not active.
        Assert.Contains("lock: locked: 1000", Show());
        Assert.Contains("no active button startBtn", Run("click startBtn"));
        Run("click prevBtn");
        Assert.Contains("car: Coupe", Show());
        // Buying spends 1000 of the 1500, leaving 500, and buyBtn then deactivates.
        Run("click nextBtn", "click buyBtn");
        Assert.Contains("gold: 500", Show());
        Assert.Contains("lock: unlocked", Show());
        Assert.Contains("no active button buyBtn", Run("click buyBtn"));
        var saved = Saved(TestWorld.PrefsFile).GetProperty("ints");
        // A saved unlockCar of 3 sets bits 0 and 1, the first two cars; gold is saved offset by
        // SALT.
        Assert.Equal(3, saved.GetProperty(".unlockCar").GetInt32());
        Assert.Equal(500 + LocalDB.SALT, saved.GetProperty(".gold").GetInt32());

        Run("click startBtn");
        // The loading screen shows 30% at once and 60% a frame later. Three more frames reach the
        // game, with selectCar at 1 and MainMenu gone.
        Assert.Contains("[screen] Loading", Show());
        Assert.Contains("num: 30%", Show());
        Run("frames 1");
        Assert.Contains("num: 60%", Show());
        Run("frames 3");
        Assert.Equal(1, LocalDB.selectCar);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<GameUI>());
        Assert.Null(UnityEngine.Object.FindObjectOfType<MainMenu>());
        // The Roadster's own settings: 4 lives, base speed 65 (shown doubled).
        Assert.Contains("life: 4", Show());
        Assert.Contains("speed: 130", Show());
    }

    [Fact]
    public void G4_Countdown_CarDrivesTapCountsWithSoundThenRunWithMusic()
    {
        StartRace();
        var car = Game.Instance.mycarTrans;
        var cam = Game.Instance.transform;
        float z = car.position.z;
        Run("frames 60");
        Assert.Contains("tapToGo: Tap to go", Show());
        Assert.DoesNotContain("count", Show());
        // The car drives on in its slot ahead of the camera while waiting for the tap.
        Assert.True(car.position.z > z + 50, "car at " + car.position.z);
        // The gap between car and camera equals normalDistance to the nearest unit.
        Assert.Equal(Game.Instance.cameraSet.normalDistance, car.position.z - cam.position.z, 0);

        Run("tap");
        var shown = new System.Collections.Generic.List<string>();
        // Steps one frame at a time, at most 130, until the run starts. A count line is recorded
        // only when it differs from the last one, each new one must arrive with the start sound in
        // the same frame, and bgm must stay silent until the run.
        for (int i = 0; i < 130 && Game.Instance.state != Game.ST_RUN; i++)
        {
            Run("frames 1");
            string screen = Show();
            string num = screen.Split('\n').FirstOrDefault(line => line.StartsWith("count"));
            if (num != null && (shown.Count == 0 || shown[shown.Count - 1] != num))
            {
                shown.Add(num);
                Assert.Contains("(sound) start", screen);
            }
            if (Game.Instance.state != Game.ST_RUN) Assert.DoesNotContain("(sound) bgm", screen);
        }
        Assert.Equal(new[] { "count3: 3", "count2: 2", "count1: 1", "countGO: GO" }, shown);
        Assert.Equal(Game.ST_RUN, Game.Instance.state);
        // Fifteen frames of running read as half a second on the clock, with the countdown screen
        // gone and bgm playing.
        Run("frames 15");
        Assert.DoesNotContain("[screen] CountDownShow", Show());
        Assert.Contains("(sound) bgm", Show());
        Assert.Contains("time: 00:00.5", Show());
    }

    [Fact]
    public void G12_Pause_EscapeOrButtonFreezesThenResumeRestartHome()
    {
        StartRace();
        Go();
        Run("key Escape");
        Assert.Contains("[screen] PauseDlg", Show());
        var car = Game.Instance.mycarTrans;
        // Position and clock are read while paused; 30 frames later neither has changed.
        float z = car.position.z;
        string time = Find<UnityEngine.UI.Text>("time").text;
        Run("frames 30");
        Assert.Equal(z, car.position.z);
        Assert.Equal(time, Find<UnityEngine.UI.Text>("time").text);

        // Resume lets the car move more than 10 units in 10 frames and lets the clock run.
        Run("click resumeBtn", "frames 10");
        Assert.DoesNotContain("[screen] PauseDlg", Show());
        Assert.True(car.position.z > z + 10);
        Assert.NotEqual(time, Find<UnityEngine.UI.Text>("time").text);

        Run("click pauseBtn");
        Assert.Contains("[screen] PauseDlg", Show());
        // Restart from pause returns to the demo state, waiting for the tap with a score of 0.
        Run("click pauseRestartBtn", "frames 15");
        Assert.DoesNotContain("[screen] PauseDlg", Show());
        Assert.Contains("tapToGo: Tap to go", Show());
        Assert.Contains("score: 0", Show());
        Assert.Equal(Game.ST_DEMO, Game.Instance.state);

        // Home destroys the Game and returns to car selection.
        Run("click pauseBtn", "click pauseHomeBtn", "frames 5");
        Assert.Null(UnityEngine.Object.FindObjectOfType<Game>());
        Assert.Contains("[screen] SelectCarDlg", Show());
    }

    [Fact]
    public void G13_GameOver_RecordsRunContinuesOnceByAdRestartsAndGoesHome()
    {
        StartRace(fuelSeconds: 3, lives: 1);
        Go();
        // Nitro for some score, then a giant obstacle ahead takes the one life.
        Run("press nitroBtn", "frames 45");
        var car = Game.Instance.mycarTrans;
        // Item type 4 is placed 15 units ahead at the car's x, squarely in its path.
        GameScene.Instance.list_items.Add(Item.CreateInstance(4, new Vector3(car.position.x, 0, car.position.z + 15)));
        Run("frames 30");
        string screen = Show();
        Assert.Contains("[screen] GameOverDlg", screen);
        Assert.Contains("life: 0", screen);
        // The score on the game-over dialog is the only rank entry and appears in the saved rank
        // list; saved gold equals memory plus SALT.
        int score = int.Parse(Find<UnityEngine.UI.Text>("overScore").text);
        Assert.True(score > 0, "score " + score);
        Assert.Equal(score, LocalDB.rankList.Single().score);
        var saved = Saved(TestWorld.PrefsFile);
        Assert.Equal(LocalDB.gold + LocalDB.SALT, saved.GetProperty("ints").GetProperty(".gold").GetInt32());
        Assert.Contains("\"score\":" + score, saved.GetProperty("strings").GetProperty(".ranklist").GetString());
        // The clock text is kept to compare with after the continue.
        string time = Find<UnityEngine.UI.Text>("time").text;

        // Continue: the ad is watched, a life is given, the tank is full and the countdown runs again.
        Run("click continueBtn", "frames 1");
        screen = Show();
        Assert.DoesNotContain("[screen] GameOverDlg", screen);
        Assert.Contains("[screen] CountDownShow", screen);
        Assert.Contains("life: 1", screen);
        // A fill of 1 is a full tank.
        Assert.Equal(1f, Find<UnityEngine.UI.Image>("fuelBar").fillAmount);
        Run("frames 15");
        Go();
        Run("frames 5");
        // The clock has a fixed "00:00.0" width, so an ordinal comparison orders times. A later
        // value shows the clock went on from the stopped time instead of restarting at zero.
        Assert.True(string.CompareOrdinal(Find<UnityEngine.UI.Text>("time").text, time) > 0);

        // The tank runs dry again: game over without a second continue.
        Run("frames 100");
        Assert.Contains("[screen] GameOverDlg", Show());
        Assert.Contains("no active button continueBtn", Run("click continueBtn"));
        // There is still a single rank entry, now holding the final score on the dialog.
        Assert.Equal(int.Parse(Find<UnityEngine.UI.Text>("overScore").text), LocalDB.rankList.Single().score);

        // Restart gives a fresh run with the tuned single life, and continue is offered again at
        // its game over.
        Run("click overRestartBtn", "frames 15");
        screen = Show();
        Assert.DoesNotContain("[screen] GameOverDlg", screen);
        Assert.Contains("tapToGo: Tap to go", screen);
        Assert.Contains("score: 0", screen);
        Assert.Contains("life: 1", screen);
        Go();
        Run("frames 100");
        Assert.Contains("[screen] GameOverDlg", Show());
        Assert.True(Find<Transform>("continueBtn").gameObject.activeSelf);

        Run("click overHomeBtn", "frames 5");
        Assert.Null(UnityEngine.Object.FindObjectOfType<Game>());
        // Back on the menu, the shown gold matches LocalDB.
        Assert.Contains("gold: " + LocalDB.gold, Show());
    }

    [Fact]
    public void G14_RankList_Top20HighestFirstRowsBeyondHiddenBack()
    {
        StartMenu();
        // Three scores added out of order come out as 900, 500, 300, with one active item row
        // each.
        foreach (int score in new[] { 300, 900, 500 }) LocalDB.addScore("Player", score);
        Run("click rankBtn");
        Assert.Equal(new[] { 900, 500, 300 }, RankScores());
        Assert.Equal(3, Host.SceneObjects().Count(go => go.name.StartsWith("item") && go.activeInHierarchy));
        Run("click backBtn");
        Assert.DoesNotContain("[screen] RankDlg", Show());
        Assert.Contains("[screen] SelectCarDlg", Show());

        // 22 more scores, 10 to 220, make 25 entries. Only the top 20 remain: 900, 500 and 300,
        // then 220 down to 60 (17 values). The last row is numbered 20.
        for (int score = 10; score <= 220; score += 10) LocalDB.addScore("Player", score);
        Run("click rankBtn");
        var expected = new[] { 900, 500, 300 }.Concat(Enumerable.Range(6, 17).Select(i => i * 10).Reverse()).ToArray();
        Assert.Equal(expected, RankScores());
        Assert.Contains("idx: 20", Show());
    }

    static int[] RankScores()
    {
        // Substring(7) skips "score: ", which is seven characters.
        return Show().Split('\n').Where(line => line.StartsWith("score: ")).Select(line => int.Parse(line.Substring(7))).ToArray();
    }

    [Fact]
    public void G15_Sound_ToggleSavesAndTurnsEveryChannelAndTheSirenOffAndOn()
    {
        StartMenu();
        // After this opening sequence sound is still on, as the click of nextBtn is heard.
        Run("click exitBtn", "click SoundToggle", "click CancelBtn", "frames 10", "click nextBtn");
        Assert.Contains("(sound) click", Show());
        // The toggle turns sound off and stores it in LocalDB, so the next click plays nothing.
        Run("click SoundToggle", "click prevBtn");
        Assert.True(LocalDB.soundOff);
        Assert.DoesNotContain("(sound)", Show());

        // The run starts with the setting saved: no effects, no music.
        Run("click startBtn", "frames 20");
        Go();
        Assert.DoesNotContain("(sound)", Show());

        // The siren's AudioSource and both IceAudio channels under GameUI, inactive ones included,
        // follow the toggle in the pause dialog.
        var siren = Find<AudioSource>("PoliceCar");
        var channels = UnityEngine.Object.FindObjectOfType<GameUI>().GetComponentsInChildren<IceAudio>(true);
        Assert.Equal(2, channels.Length);
        Run("click pauseBtn", "frames 1", "click SoundToggle");
        Assert.False(LocalDB.soundOff);
        Assert.Contains("(sound) bgm", Show());
        Assert.All(channels, channel => Assert.False(channel.SoundOff));
        Assert.True(siren.enabled);

        Run("click SoundToggle");
        Assert.True(LocalDB.soundOff);
        Assert.DoesNotContain("(sound)", Show());
        Assert.All(channels, channel => Assert.True(channel.SoundOff));
        Assert.False(siren.enabled);
        Assert.False(siren.isPlaying);
    }

    [Fact]
    public void G16_FreeCoins_WatchPays500RateOnce3000AndHides()
    {
        StartMenu();
        // Watching pays 500. Rating pays 3000 more for 3500, logs the rate call and deactivates
        // the rate button; the saved rated flag is 1.
        Run("click freeBtn", "click WatchBtn", "frames 1");
        Assert.Contains("gold: 500", Show());
        string log = Captured(() => Run("click RateBtn"));
        Assert.Contains("RiseSdk: Rate", log);
        Assert.Contains("gold: 3500", Show());
        Assert.Contains("no active button RateBtn", Run("click RateBtn"));
        var saved = Saved(TestWorld.PrefsFile).GetProperty("ints");
        Assert.Equal(3500 + LocalDB.SALT, saved.GetProperty(".gold").GetInt32());
        Assert.Equal(1, saved.GetProperty(".rated").GetInt32());
    }

    [Fact]
    public void G17_RateDialog_SlidesInBlocksConfirmRatesCancelSlidesOut()
    {
        StartMenu();
        Run("click rateBtn");
        var dlg = Find<RateDlg>("RateDlg").transform;
        // From 1200 above, easing with an overshoot (BackOut) to 0 in 0.3 s.
        Assert.InRange(dlg.localPosition.y, 1f, 1199f);
        // Ten frames, about 0.33 s, outlast the 0.3 s ease.
        Run("frames 10");
        Assert.Equal(0, dlg.localPosition.y, 2);
        Assert.Contains("[screen] RateDlg", Show());
        // While the dialog is up, it blocks the menu buttons beneath it.
        Assert.Contains("no active button nextBtn", Run("click nextBtn"));
        Assert.Contains("no active button SoundToggle", Run("click SoundToggle"));

        // Confirm logs a rate call but leaves the dialog up. Cancel slides it out: it is still on
        // screen 2 frames later and gone 6 frames after that.
        Assert.Contains("RiseSdk: Rate", Captured(() => Run("click ComfirmBtn")));
        Run("click CancelBtn", "frames 2");
        Assert.Contains("[screen] RateDlg", Show());
        Assert.InRange(dlg.localPosition.y, 1f, 1199f);
        Run("frames 6");
        Assert.DoesNotContain("[screen] RateDlg", Show());
        // The empty output means nextBtn was accepted, which moves the menu to the Roadster.
        Assert.Empty(Run("click nextBtn"));
        Assert.Contains("car: Roadster", Show());
    }

    [Fact]
    public void G18_Help_BackButtonOrBackKeyClosesIt()
    {
        StartMenu();
        Run("click helpBtn");
        Assert.Contains("[screen] HelpDlg", Show());
        Assert.DoesNotContain("[screen] SelectCarDlg", Show());
        Run("click backBtn");
        Assert.DoesNotContain("[screen] HelpDlg", Show());
        Assert.Contains("[screen] SelectCarDlg", Show());
        // Escape closes help just as backBtn does.
        Run("click helpBtn", "key Escape");
        Assert.DoesNotContain("[screen] HelpDlg", Show());
        Assert.Contains("[screen] SelectCarDlg", Show());
    }

    [Fact]
    public void G19_Exit_BackOnCarSelectionAsksThenConfirmQuits()
    {
        StartMenu();
        // On car selection, Escape opens the exit dialog.
        Run("key Escape", "frames 10");
        Assert.Contains("[screen] ExitDlg", Show());
        Assert.Contains("exitText: Quit the game?", Show());
        // Escape on the dialog closes it; again asks again.
        Run("key Escape", "frames 10");
        Assert.DoesNotContain("[screen] ExitDlg", Show());
        Assert.Contains("[screen] SelectCarDlg", Show());
        Run("key Escape", "frames 10");
        Assert.Contains("[screen] ExitDlg", Show());
        // Quitting happens only on confirm.
        Assert.False(Host.quit);
        Run("click ComfirmBtn");
        Assert.True(Host.quit);
    }

    [Fact]
    public void G20_Persistence_SavedStateSurvivesARestartOfTheProgram()
    {
        // The first run (here): coins, rating, a bought and chosen car, sound off and a finished run, then quit.
        StartMenu();
        // The tank lasts 2 s in this run.
        TuneGame(2);
        // Watching and rating give 500 + 3000 = 3500.
        Run("click freeBtn", "click WatchBtn", "frames 1", "click RateBtn", "click backBtn");
        // Buying the Roadster leaves 2500, and the toggle saves sound off before the race starts.
        Run("click nextBtn", "click buyBtn", "click SoundToggle", "click startBtn", "frames 20");
        Go();
        // Seventy frames outlast the 2 s tank and end at game over; the run's coins keep gold at
        // 2500 or more.
        Run("press nitroBtn", "frames 70");
        int score = int.Parse(Find<UnityEngine.UI.Text>("overScore").text);
        int gold = LocalDB.gold;
        Assert.True(gold >= 2500);
        // A coin in a run left through pause and home is saved on the way home; then the exit dialog quits.
        Run("click overRestartBtn", "frames 15");
        Go();
        var car = Game.Instance.mycarTrans;
        // Item type 0 is placed 15 units ahead at the car's x, and 20 frames later its coin is
        // counted.
        GameScene.Instance.list_items.Add(Item.CreateInstance(0, new Vector3(car.position.x, 0, car.position.z + 15)));
        Run("frames 20", "key Escape", "click pauseHomeBtn", "frames 5");
        Assert.True(LocalDB.gold > gold);
        Assert.Equal(LocalDB.gold + LocalDB.SALT, Saved(TestWorld.PrefsFile).GetProperty("ints").GetProperty(".gold").GetInt32());
        gold = LocalDB.gold;
        Run("click exitBtn", "click ComfirmBtn");
        Assert.True(Host.quit);

        // The second run: the program as its own process on the same save file.
        string output = RunProgram(TestWorld.PrefsFile, null, "frames 120", "show", "click freeBtn", "click RateBtn",
            "click backBtn", "click rankBtn", "show", "quit");
        Assert.Contains("gold: " + gold + "\ncar: Roadster\nlock: unlocked", output);
        Assert.Contains("no active button RateBtn", output);
        Assert.Contains("[screen] RankDlg", output);
        Assert.Contains("idx: 1\nnamefield: Player\nscore: " + score, output);
        Assert.DoesNotContain("idx: 2", output);
        Assert.DoesNotContain("(sound)", output);
        // An empty save file (as mktemp makes) is an empty store.
        Assert.Contains("gold: 0", RunProgram(TempFile(""), null, "frames 120", "show"));
    }

    // ---- the branches the jobs rest on ----

    [Fact]
    public void SkippedAd_GivesNoCoinsAndNoContinue()
    {
        // With a 2 s tank, 70 frames end in game over.
        StartRace(fuelSeconds: 2);
        Go();
        Run("frames 70");
        Assert.Contains("[screen] GameOverDlg", Show());
        // With RISESDK_SKIP_ADS set to 1, the ad counts as skipped: no continue, the state stays
        // ST_OVER and free coins pay nothing. NewInstall in Dispose clears the variable again.
        Environment.SetEnvironmentVariable("RISESDK_SKIP_ADS", "1");
        Run("click continueBtn", "frames 2");
        Assert.Contains("[screen] GameOverDlg", Show());
        Assert.DoesNotContain("[screen] CountDownShow", Show());
        Assert.Equal(Game.ST_OVER, Game.Instance.state);

        Run("click overHomeBtn", "frames 5");
        int gold = LocalDB.gold;
        Run("click freeBtn", "click WatchBtn", "frames 2");
        Assert.Equal(gold, LocalDB.gold);
        Assert.Contains("gold: " + gold, Show());
    }

    [Fact]
    public void LockedCar_ShortOfGold_OpensFreeCoins()
    {
        // 999 is one short of the Roadster's 1000, so buy opens the free-coins dialog instead and
        // unlockCar stays 1.
        StartMenu(gold: 999);
        Run("click nextBtn", "click buyBtn");
        Assert.Contains("[screen] FreeDlg", Show());
        Assert.Contains("gold: 999", Show());
        Assert.Contains("lock: locked: 1000", Show());
        Assert.Equal(1, LocalDB.unlockCar);
    }

    [Fact]
    public void ExtraData_OlderVersionIgnored_NewerUpdatesPromotionUrls()
    {
        // The prefs file is seeded with a stored extra-data version of 5 and the old promotion
        // URLs.
        const string seed = "{\"ints\": {\"VerExtDt\": 5}, \"strings\": {\"MktUrl\": \"http://old\", \"MktImgUrl\": \"http://old.png\"}}";
        string prefs = TempFile(seed);
        string older = TempFile("{\"Version\": 4, \"PromotionUrl\": \"http://a\", \"PromotionImg\": \"http://a.png\"}");
        // Version 4 is older than the stored 5, so it is logged but nothing stored changes.
        Assert.Contains("ExtraData.version: 4", RunProgram(prefs, older, "frames 100", "quit"));
        var saved = Saved(prefs);
        Assert.Equal(5, saved.GetProperty("ints").GetProperty("VerExtDt").GetInt32());
        Assert.Equal("http://old", saved.GetProperty("strings").GetProperty("MktUrl").GetString());

        // Version 6 is newer, so the stored version and both URLs are replaced.
        string newer = TempFile("{\"Version\": 6, \"PromotionUrl\": \"http://b\", \"PromotionImg\": \"http://b.png\"}");
        string output = RunProgram(prefs, newer, "frames 100", "quit");
        Assert.Contains("ExtraData.version: 6", output);
        saved = Saved(prefs);
        Assert.Equal(6, saved.GetProperty("ints").GetProperty("VerExtDt").GetInt32());
        Assert.Equal("http://b", saved.GetProperty("strings").GetProperty("MktUrl").GetString());
        Assert.Equal("http://b.png", saved.GetProperty("strings").GetProperty("MktImgUrl").GetString());
    }
}
