// The host's Main scene (the menu): the NGUI root with MainMenu and the menu screens, their buttons,
// the sound manager and the Global object.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class MainScene
{
    public static void Build()
    {
        var root = new GameObject("UI Root");
        root.AddComponent<UIPanel>();
        root.AddComponent<BackKey>();
        var camera = World.Child(root, "UICamera");
        camera.AddComponent<Camera>();
        camera.AddComponent<UICamera>();

        var menu = World.Child(root, "MainMenu");
        menu.AddComponent<MainMenu>();
        menu.AddComponent<InitTaltetix>();

        BuildSelectCar(root.transform);
        BuildRank(root.transform);

        var help = Dialog<HelpDlg>(root.transform, "HelpDlg");
        Label(help.transform, "helpText", "Tilt to steer, hold nitro to speed up, brake to slow down. Dodge traffic, collect coins, refuel at the stations.");
        Button(help.transform, "backBtn", help.gameObject, "OnClick");

        var free = Dialog<FreeDlg>(root.transform, "FreeDlg");
        Label(free.transform, "freeText", "Free coins");
        Button(free.transform, "WatchBtn", free.gameObject, "OnClick");
        Button(free.transform, "RateBtn", free.gameObject, "OnClick");
        Button(free.transform, "backBtn", free.gameObject, "OnClick");

        Confirm<RateDlg>(root.transform, "RateDlg", "rateText", "Do you like the game? Rate it!");
        Confirm<ExitDlg>(root.transform, "ExitDlg", "exitText", "Quit the game?");

        var loading = Dialog<Loading>(root.transform, "Loading");
        loading.num = World.Child(loading.gameObject, "num").AddComponent<Text>();

        AddChannel(NewSoundManager(root.transform), "sound", Enum.GetNames(typeof(Global.AU_MAIN)));
        Prefabs.NewGlobal();
    }

    static void BuildSelectCar(Transform root)
    {
        var dlg = Dialog<SelectCarDlg>(root, "SelectCarDlg");
        dlg.goldLabel = Label(dlg.transform, "gold", "");
        dlg.carLabel = Label(dlg.transform, "car", "");
        dlg.lockLabel = Label(dlg.transform, "lock", "");
        foreach (string name in new[] { "prevBtn", "nextBtn", "rankBtn", "helpBtn", "freeBtn", "rateBtn", "exitBtn" })
        {
            Button(dlg.transform, name, dlg.gameObject, "OnClick");
        }
        dlg.buyBtn = Button(dlg.transform, "buyBtn", dlg.gameObject, "OnClick");
        dlg.startBtn = Button(dlg.transform, "startBtn", dlg.gameObject, "OnClick");
        SoundToggle(dlg.transform);
    }

    // RankDlg lays out the rows of DragPanel/ItemLayer through its IceItemContainer: 20 rows for the
    // top 20 scores, each with the labels idx, namefield and score.
    static void BuildRank(Transform root)
    {
        var dlg = Dialog<RankDlg>(root, "RankDlg");
        Label(dlg.transform, "rankTitle", "Rank");
        var layer = World.Child(World.Child(dlg.gameObject, "DragPanel"), "ItemLayer");
        for (int i = 0; i < 20; i++)
        {
            var row = World.Child(layer, "item" + i).transform;
            Label(row, "idx", "");
            Label(row, "namefield", "");
            Label(row, "score", "");
        }
        var container = layer.AddComponent<IceItemContainer>();
        container.ItemPrefix = "item";
        container.sortByName = true;
        container.ItemSize = new Vector2(400, 40);
        Button(dlg.transform, "backBtn", dlg.gameObject, "OnClick");
    }

    // ConfirmDlg's buttons pass themselves, as it tells them apart by name.
    static void Confirm<T>(Transform root, string name, string labelName, string text) where T : ConfirmDlg
    {
        var dlg = Dialog<T>(root, name);
        Label(dlg.transform, labelName, text);
        Button(dlg.transform, "ComfirmBtn", dlg.gameObject, "OnBtnClick", true);
        Button(dlg.transform, "CancelBtn", dlg.gameObject, "OnBtnClick", true);
    }

    /// <summary>
    /// The toggle of SoundButton: on when sound plays; btns are the on and off icons.
    /// </summary>
    public static void SoundToggle(Transform parent)
    {
        var go = World.Child(parent.gameObject, "SoundToggle");
        go.AddComponent<BoxCollider>();
        var toggle = go.AddComponent<Toggle>();
        var button = go.AddComponent<SoundButton>();
        button.btns = new List<GameObject> { World.Child(go, "soundOn"), World.Child(go, "soundOff") };
        toggle.onValueChanged.AddListener(on => button.ToggleValueChange());
    }

    /// <summary>
    /// An IceSoundManager without channels. It and its IceAudio channels are left disabled, as their
    /// edit-mode Update leaves them in a saved scene, so that their one-time Update does not run over
    /// sources that already play.
    /// </summary>
    public static IceSoundManager NewSoundManager(Transform parent)
    {
        var manager = World.Child(parent.gameObject, "SoundManager").AddComponent<IceSoundManager>();
        manager.enabled = false;
        manager.channels = new List<string>();
        return manager;
    }

    /// <summary>
    /// A channel with a placeholder clip per name (the clip indexes), sound off until the mediator
    /// sets it.
    /// </summary>
    public static IceAudio AddChannel(IceSoundManager manager, string channel, string[] clipNames)
    {
        manager.channels.Add(channel);
        var audio = World.Child(manager.gameObject, "[AudioPlayer:" + channel + "]").AddComponent<IceAudio>();
        audio.enabled = false;
        audio.audioClips = Array.ConvertAll(clipNames, n => new AudioClip(n));
        audio.autoPlayList = new int[0];
        return audio;
    }

    public static T Dialog<T>(Transform parent, string name) where T : Component
    {
        var go = World.Child(parent.gameObject, name);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    static UILabel Label(Transform parent, string name, string text)
    {
        var label = World.Child(parent.gameObject, name).AddComponent<UILabel>();
        label.text = text;
        return label;
    }

    static GameObject Button(Transform parent, string name, GameObject target, string functionName, bool passSelf = false)
    {
        var go = World.Child(parent.gameObject, name);
        go.AddComponent<BoxCollider>();
        var message = go.AddComponent<ButtonMessage>();
        message.target = target;
        message.functionName = functionName;
        message.passSelf = passSelf;
        return go;
    }

}
