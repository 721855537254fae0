/*
 * Exercises the engine kit's scripts in a simulated host. Each test builds a small scene inside
 * TestWorld.Scene, advances it with Host.Step or Host.Frames, then checks component state, scene
 * objects or logged text. The small types at the top give the tests concrete behaviours, screens
 * and message mediators to attach. BaseUI's show list and LocalDB outlive a single test, so the
 * tests that read them reset them first. Frame counts read a frame as 1/30 s, the divisor the
 * wheel test uses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IceEngine.Core;
using IceEngine.Utils;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>
/// Marker interface with no members, used to check that interface lookups find KitPinger
/// components.
/// </summary>
public interface IKitPing { }

/// <summary>
/// Counts rings. RingLater schedules Ring through IceBehaviour's delayed Invoke instead of calling
/// it, so a test can measure the half-second delay in frames.
/// </summary>
public class KitPinger : IceBehaviour, IKitPing
{
    public int rings;

    void Ring() { rings++; }

    public void RingLater() { Invoke(Ring, 0.5f); }
}

public class KitScreen : BaseUI { }

public class KitPopup : BasePopupUI { }

public class KitMediator : MsgMediator
{
    /// <summary>
    /// Each delivered body is appended in arrival order, so a test can count deliveries and spot
    /// duplicates.
    /// </summary>
    public readonly List<object> got = new List<object>();

    /// <summary>
    /// Records the body, then runs the callback once per delivery, which lets the sender count how
    /// many mediators answered.
    /// </summary>
    public override void handleMsg(MsgFacade.MsgType msgId, object body, Action action)
    {
        got.Add(body);
        if (action != null) action();
    }
}

/// <summary>The kit's UI, audio, messaging, storage and utility scripts, and the iTween samples.</summary>
public partial class KitTests
{
    [Fact]
    public void UpdateUISprite_GivesEveryWidgetTheAtlasFontAndDepthOnce()
    {
        // These locals are assigned inside the scene callback so the assertions can reach the
        // created components afterwards.
        UpdateUISprite updater = null;
        UISprite sprite = null, icon = null;
        UILabel label = null;
        TestWorld.Scene(() =>
        {
            var root = Obj("Root").transform;
            sprite = Obj("Sprite", root).AddComponent<UISprite>();
            sprite.depth = 1;
            var group = Obj("Group", root).transform;
            label = Obj("Label", group).AddComponent<UILabel>();
            label.depth = 2;
            icon = Obj("Icon", group).AddComponent<UISprite>();
            updater = Obj("Updater").AddComponent<UpdateUISprite>();
            // The sprite sits directly under root, while the label and icon are one level down in
            // Group, so the updater has to reach nested widgets and not only direct children.
            updater.root = root;
            updater.atlas = Obj("Atlas").AddComponent<UIAtlas>();
            updater.font = Obj("Font").AddComponent<UIFont>();
            // Each depth is raised by depthAdd: the sprite's 1 becomes 11, the icon's default 0
            // becomes 10 and the label's 2 becomes 12.
            updater.depthAdd = 10;
        });
        Host.Frames(2);
        // After two frames the updater is disabled and each depth is up by exactly 10, which shows
        // the pass ran once.
        Assert.False(updater.enabled);
        Assert.Same(updater.atlas, sprite.atlas);
        Assert.Same(updater.atlas, icon.atlas);
        Assert.Same(updater.font, label.font);
        Assert.Equal(new[] { 11, 10, 12 }, new[] { sprite.depth, icon.depth, label.depth });
    }

    [Fact]
    public void CarWheel_SpinsWithThePlayersSpeed()
    {
        // The host's player car carries CarWheel; race until the run goes.
        TestWorld.Start("Main");
        // The startBtn click loads the race and the tap starts the countdown; 200 frames outlast
        // the countdown, so the state is ST_RUN.
        TestWorld.Run("frames 10", "click startBtn", "frames 60", "tap", "frames 200");
        Assert.Equal(Game.ST_RUN, Game.Instance.state);
        Transform wheel = Game.Instance.mycarTrans.GetComponent<CarWheel>().wheels[0];
        // The speed is read once and asserted unchanged after the 10 frames, so the expected angle
        // can use a single value.
        float speed = Game.Instance.moveSpeed.z;
        Quaternion before = wheel.localRotation;
        Host.Frames(10);
        Assert.Equal(speed, Game.Instance.moveSpeed.z);
        Assert.True(speed > 0);
        // The check compares where the rotation change sends Vector3.up, which sidesteps the two
        // quaternions that encode one rotation. The expected angle is 10 frames × speed × 0.15 ÷
        // 30 degrees about X; for example, a speed of 60 gives 3 degrees.
        Near(Quaternion.AngleAxis(10 * speed * 0.15f / 30, Vector3.right) * Vector3.up, Quaternion.Inverse(before) * wheel.localRotation * Vector3.up, 1e-4f);
    }

    [Fact]
    public void Effects_CoinFloatsUpThenReturnsToItsPool()
    {
        // The prefab is registered under the resource path so Effects.Show can instantiate it; the
        // clone takes the "(Clone)" suffix the lookup below searches for.
        TestWorld.Scene(() => Host.RegisterResource("Effects/E_COIN", Host.NewPrefab("Coin")));
        Effects.Show(Effects.E_COIN, new Vector3(1, 0, 0));
        GameObject coin = Host.SceneObjects().Single(go => go.name == "Coin(Clone)");
        Host.Frames(8);
        // After 8 frames, about 0.27 s, the coin has risen to between 1.2 and 1.8.
        Assert.InRange(coin.transform.position.y, 1.2f, 1.8f);
        Host.Frames(10);
        // By 18 frames the coin is deactivated rather than destroyed, and it stays where its rise
        // ended.
        Assert.False(coin.activeSelf);
        Near(new Vector3(1, 3, 1), coin.transform.position);
        // Showing the effect again reactivates that same object at the new spot; the single clone
        // in the scene shows it was reused.
        Effects.Show(Effects.E_COIN, new Vector3(5, 0, 0));
        Assert.True(coin.activeSelf);
        Near(new Vector3(5, 0, 0), coin.transform.position);
        Assert.Single(Host.SceneObjects(), go => go.name == "Coin(Clone)");
    }

    [Fact]
    public void IceBehaviour_InvokesATaskLaterAndFindsInterfaces()
    {
        KitPinger pinger = null;
        TestWorld.Scene(() =>
        {
            pinger = Obj("Pinger").AddComponent<KitPinger>();
            Obj("Other").AddComponent<KitPinger>();
        });
        pinger.RingLater();
        // Half a second is 15 frames: after 14 frames Ring has not run, and after 16 it has run
        // exactly once.
        Host.Frames(14);
        Assert.Equal(0, pinger.rings);
        Host.Frames(2);
        Assert.Equal(1, pinger.rings);
        // The lookup finds the interface on the pinger's own object. The "Other" pinger is counted
        // only by the scene-wide search, which gives 2.
        Assert.Same(pinger, pinger.GetInterfaceComponent<IKitPing>());
        Assert.Equal(2, IceBehaviour.FindObjectsOfInterface<IKitPing>().Count);
    }

    [Fact]
    public void IceSoundManager_ChannelsPlayPauseMuteVolumeAndSoundOff()
    {
        IceSoundManager sound = null;
        TestWorld.Scene(() =>
        {
            sound = Obj("Sound").AddComponent<IceSoundManager>();
            sound.channels = new List<string> { "sfx", "bgm" };
            foreach (string channel in sound.channels)
            {
                // Each channel gets a child IceAudio under the manager, named with the channel and
                // holding two clips. Only bgm has an auto-play list, and _SoundOff is cleared so
                // playback is allowed.
                var audio = Obj("[AudioPlayer:" + channel + "]", sound.transform).AddComponent<IceAudio>();
                audio.audioClips = new[] { new AudioClip(channel + "0"), new AudioClip(channel + "1") };
                audio.autoPlayList = channel == "bgm" ? new[] { 0, 1 } : new int[0];
                audio._SoundOff = false;
            }
        });
        // Two frames let the players start up and let bgm begin its auto-play.
        Host.Frames(2);
        IceAudio bgm = sound.GetAudioPlayer("bgm");
        // The music channel plays one of its auto-play clips, looping.
        AudioSource music = Assert.Single(bgm.GetAllAudioSources(), s => s.isPlaying);
        Assert.True(music.loop);

        AudioSource hit = sound.Play("sfx", 1);
        Assert.Equal("sfx1", hit.clip.name);
        Assert.True(hit.isPlaying);
        // The channel volume reaches the source that is already playing and, on the next line, a
        // newly played one.
        sound.SetChannelVolume("sfx", 0.5f);
        Assert.Equal(0.5f, hit.volume);
        Assert.Equal(0.5f, sound.Play("sfx", 0).volume);
        sound.Mute("sfx", 1, true);
        Assert.True(hit.mute);
        sound.Pause("sfx", 1);
        Assert.False(hit.isPlaying);
        // Switched off without auto play, a channel still pauses.
        sound.SetChannelSoundOff("sfx", true, false);
        Assert.False(sound.GetAudioSource(0, "sfx").isPlaying);

        // While the channel is off, Play returns null. Turning it back on restarts exactly one
        // looping bgm source.
        sound.SetChannelSoundOff("bgm", true);
        Assert.False(music.isPlaying);
        Assert.Null(sound.Play("bgm", 0));
        sound.SetChannelSoundOff("bgm", false);
        Assert.Single(bgm.GetAllAudioSources(), s => s.isPlaying && s.loop);
        // A dropped channel's player is gone after the frame.
        sound.channels.Remove("bgm");
        // InitAudioPlayers runs again after bgm is removed from the list. Destroy takes effect at
        // the end of the frame, hence the Step before counting.
        sound.InitAudioPlayers();
        Host.Step();
        Assert.Single(sound.GetComponentsInChildren<IceAudio>());
    }

    [Fact]
    public void IceAudio_ClampsIndexesAndThrottlesRepeats()
    {
        IceAudio audio = null;
        TestWorld.Scene(() =>
        {
            audio = Obj("Audio").AddComponent<IceAudio>();
            audio.audioClips = new[] { new AudioClip("a"), new AudioClip("b") };
            audio.autoPlayList = new int[0];
            audio._SoundOff = false;
        });
        // One step runs the component's start-up before anything is played.
        Host.Step();
        // Indexes are clamped to the clip range: 7 with two clips plays the last clip, b, and −1
        // plays the first, a.
        Assert.Equal("b", audio.Play(7).clip.name);
        Assert.Equal("a", audio.Play(-1).clip.name);
        // Clip 0 has just played, so a repeat within the 0.5 s given as the last argument is
        // refused. Twenty frames later, about 0.67 s, the same call plays.
        Assert.Null(audio.Play(0, false, 1, 1, AudioRolloffMode.Linear, 0.5f));
        Host.Frames(20);
        Assert.NotNull(audio.Play(0, false, 1, 1, AudioRolloffMode.Linear, 0.5f));
        // Looping a playing clip starts it again on a new source.
        audio.Play(0, true);
        Host.Step();
        Assert.True(audio.IsPlaying(0));
        // An empty clip slot plays nothing.
        audio.audioClips[0] = null;
        audio.ClearAll();
        Host.Step();
        Assert.Null(audio.Play(0));
    }

    [Fact]
    public void BaseUI_BackCommandPopsTheShowListAndPopups()
    {
        KitScreen home = null, shop = null;
        KitPopup popup = null;
        TestWorld.Scene(() =>
        {
            var root = Obj("UIRoot");
            root.AddComponent<UIPanel>();
            home = Obj("Home", root.transform).AddComponent<KitScreen>();
            shop = Obj("Shop", root.transform).AddComponent<KitScreen>();
            popup = Obj("Popup", root.transform).AddComponent<KitPopup>();
            Obj("Frame", popup.transform).AddComponent<UISprite>();
            // The popup starts inactive, so only Show brings it up.
            popup.gameObject.SetActive(false);
        });
        // The show list is static, so it is emptied before this test's screens are pushed.
        BaseUI.ClearShowList();
        home.Show();
        shop.Show();
        Assert.False(BasePopupUI.hasPopupShow());
        // hasPopupShow turns true only once the popup is shown; the plain screens do not count.
        popup.Show();
        Assert.True(BasePopupUI.hasPopupShow());
        // The first back closes the popup before any screen. The second back hides shop, the top
        // screen, and reactivates home beneath it.
        BaseUI.OnBackCommand();
        Assert.False(popup.gameObject.activeSelf);
        Assert.False(BasePopupUI.hasPopupShow());
        BaseUI.OnBackCommand();
        Assert.False(shop.gameObject.activeSelf);
        Assert.True(home.gameObject.activeSelf);
        // A screen hidden by other means is passed over.
        shop.Show();
        shop.gameObject.SetActive(false);
        // Because shop was deactivated directly, back falls through to home and hides it.
        BaseUI.OnBackCommand();
        Assert.False(home.gameObject.activeSelf);
    }

    [Fact]
    public void MsgFacade_DeliversOnceToLiveMediators()
    {
        KitMediator a = null, b = null;
        TestWorld.Scene(() =>
        {
            a = Obj("A").AddComponent<KitMediator>();
            b = Obj("B").AddComponent<KitMediator>();
        });
        // a is registered twice but receives "url" once. Each live mediator runs the callback
        // once, so acks reaches 2.
        MsgFacade.registorMediator(a);
        MsgFacade.registorMediator(a);
        MsgFacade.registorMediator(b);
        int acks = 0;
        MsgFacade.sendMsg(MsgFacade.MsgType.UpdatePromotionUrl, "url", () => acks++);
        Assert.Equal(new object[] { "url" }, a.got);
        Assert.Single(b.got);
        Assert.Equal(2, acks);
        // Destroy is deferred to the end of the frame. After the Step, b receives nothing more,
        // while a gets the message with no body, so its count rises to 2.
        UnityEngine.Object.Destroy(b.gameObject);
        Host.Step();
        MsgFacade.sendMsg(MsgFacade.MsgType.UpdatePromotionUrl);
        Assert.Equal(2, a.got.Count);
        Assert.Single(b.got);
        // Once a is removed, it gets nothing more.
        MsgFacade.removeMediator(a);
        MsgFacade.sendMsg(MsgFacade.MsgType.UpdatePromotionUrl);
        Assert.Equal(2, a.got.Count);
    }

    [Fact]
    public void LocalDB_KeepsGoldRankListAndUnlocksAcrossARestart()
    {
        TestWorld.Scene(() => { });
        LocalDB.Clear();
        LocalDB.gold = 1234;
        LocalDB.selectCar = 2;
        LocalDB.save();
        // After Clear, unlockCar is 1, so OR-ing in 1 << 2 gives 5, the value expected after the
        // restart.
        LocalDB.unlockCar = (byte)(LocalDB.unlockCar | 1 << 2);
        // Seeding the random generator makes the shuffle repeatable, so the scores arrive in a
        // fixed but mixed order.
        UnityEngine.Random.InitState(2);
        foreach (int s in ArrayUtil.Shuffle(Enumerable.Range(1000001, 25).ToList()))
            LocalDB.addScore("p" + s, s);
        PlayerPrefs.Save();
        // Host.Reset restarts the host, so what follows is read back from what was saved.
        Host.Reset();
        // Gold is stored under ".gold" offset by LocalDB.SALT, so subtracting SALT recovers 1234.
        Assert.Equal(1234, PlayerPrefs.GetInt(".gold") - LocalDB.SALT);
        Assert.Equal(5, LocalDB.unlockCar);
        // The 20 best, highest first, in memory and in the saved list.
        List<RankObj> ranks = LocalDB.rankList;
        // Of the scores 1000001 to 1000025, only the best 20 are kept, from 1000025 down to
        // 1000006.
        Assert.Equal(Enumerable.Range(1000006, 20).Reverse(), ranks.Select(r => r.score));
        Assert.Equal("p1000025", ranks[0].name);
        JsonData saved = JsonMapper.ToObject(PlayerPrefs.GetString(".ranklist"));
        Assert.Equal(20, saved.Count);
        Assert.Equal(1000025, (int)saved[0]["score"]);
        // Clear resets gold, ranks and selectCar, and the final Save writes the cleared store for
        // the tests that follow.
        LocalDB.Clear();
        Assert.Equal(0, LocalDB.gold);
        Assert.Empty(LocalDB.rankList);
        Assert.Equal(0, LocalDB.selectCar);
        PlayerPrefs.Save();
    }

    [Fact]
    public void ArrayUtil_SelectKeepsOrderAndShuffleMixes()
    {
        UnityEngine.Random.InitState(11);
        int[] numbers = Enumerable.Range(1, 10).ToArray();
        IList<int> picked = ArrayUtil.Select<int>(numbers, 3);
        Assert.Equal(3, picked.Count);
        // Select returns its picks in the source's order, so sorting them changes nothing.
        Assert.Equal(picked.OrderBy(n => n), picked);
        Assert.Single(ArrayUtil.Select<int>(numbers, 0));
        // A count beyond the length returns every element, in order.
        Assert.Equal(numbers, ArrayUtil.Select<int>(numbers, 99));
        IList<int> mixed = ArrayUtil.Shuffle<int>(numbers);
        // Shuffle keeps the same elements, and with seed 11 their order differs from the source.
        Assert.Equal(numbers, mixed.OrderBy(n => n));
        Assert.NotEqual(numbers, mixed);
    }

    [Fact]
    public void Base64Util_EncodesAndDecodes()
    {
        Assert.Equal("YWJj", Base64Util.Encode("abc"));
        // Non-ASCII text round-trips through Encode and Decode unchanged.
        Assert.Equal("金币 +5", Base64Util.Decode(Base64Util.Encode("金币 +5")));
    }

    [Fact]
    public void BenchMark_RunsTheCallsAndLogsTheCost()
    {
        var log = new StringWriter();
        TextWriter console = Console.Out;
        // Console.Out is swapped to capture the cost line and restored in finally, so a failure
        // does not leave later tests writing into this buffer.
        Console.SetOut(log);
        int calls = 0;
        try
        {
            // The action runs exactly the given count of 7 times, and a "cost : N ms." line is
            // expected in the output.
            BenchMark.Test(7, () => calls++);
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Equal(7, calls);
        Assert.Matches(@"cost : \d+ ms\.", log.ToString());
    }

    [Fact]
    public void AsyncUtil_LoadsARegisteredSceneAdditively()
    {
        KitPinger menu = null;
        TestWorld.Scene(() => menu = Obj("Menu").AddComponent<KitPinger>());
        Host.RegisterScene("Extra", () => Obj("Extra"));
        IceEngineCore.InitBehaviour(menu);
        AsyncUtil.AsyncLoadLevelAdditive("Extra");
        // The load is asynchronous: it is not done when the call returns but is done within 5
        // frames. Being additive, it leaves Menu beside Extra.
        Assert.False(AsyncUtil.async.isDone);
        Host.Frames(5);
        Assert.True(AsyncUtil.async.isDone);
        Assert.Contains(Host.SceneObjects(), go => go.name == "Extra");
        Assert.Contains(Host.SceneObjects(), go => go.name == "Menu");
    }

    [Fact]
    public void MoveSample_GoesTwoAlongXAndBack()
    {
        Transform t = null;
        TestWorld.Scene(() => t = Obj("Mover").AddComponent<MoveSample>().transform);
        // 0.1 s of delay, then half of the 1 s leg.
        Host.Frames(18);
        Assert.Equal(1f, t.position.x, 1);
        // After 33 frames, 1.1 s, the outward leg has ended at x = 2; 30 more frames bring the
        // object back to 0.
        Host.Frames(15);
        Assert.Equal(2f, t.position.x, 3);
        Host.Frames(30);
        Assert.Equal(0f, t.position.x, 3);
    }

    [Fact]
    public void RotateSample_TurnsAQuarterOnXAndBack()
    {
        Transform t = null;
        TestWorld.Scene(() => t = Obj("Spinner").AddComponent<RotateSample>().transform);
        // After 43 frames, forward has turned a quarter turn about X to −Y; 30 frames later it
        // points forward again.
        Host.Frames(43);
        Near(new Vector3(0, -1, 0), t.rotation * Vector3.forward, 0.002f);
        Host.Frames(30);
        Near(Vector3.forward, t.rotation * Vector3.forward, 0.002f);
    }

    [Fact]
    public void SampleInfo_ShowsItsGuiText()
    {
        TestWorld.Scene(() => Obj("Info").AddComponent<SampleInfo>());
        Host.Step();
        // One step draws the GUI: three text items, the third offered as a button.
        Assert.Equal(3, Host.guiText.Count);
        Assert.StartsWith("iTween can spin", Host.guiText[0]);
        Assert.Equal("http://itween.pixelplacement.com", Host.guiText[2]);
        // Setting guiButton to the third item's text makes the next Step report that button as
        // clicked, which logs the open-URL call.
        Host.guiButton = Host.guiText[2];
        Assert.Equal("OpenURL http://itween.pixelplacement.com\n", Logged(Host.Step));
    }
}
