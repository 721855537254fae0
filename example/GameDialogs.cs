// The host's part of the Game scene that the screens hold: the pause and game-over dialogs (uGUI,
// hidden at start) and the sound manager that GameMediator plays through.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class GameDialogs
{
    /// <summary>Builds under uiRoot, which must be in GameUI's hierarchy: GameMediator looks there.</summary>
    public static void Build(Transform uiRoot)
    {
        var pause = Dialog<PauseDlg>(uiRoot, "PauseDlg");
        Label(pause.transform, "pauseTitle", "Paused");
        NewButton(pause.transform, "resumeBtn", pause.OnResume);
        NewButton(pause.transform, "pauseRestartBtn", pause.OnRestart);
        NewButton(pause.transform, "pauseHomeBtn", pause.OnHome);
        MainScene.SoundToggle(pause.transform);

        var over = Dialog<GameOverDlg>(uiRoot, "GameOverDlg");
        Label(over.transform, "overTitle", "Game Over");
        over.scoreTxt = Label(over.transform, "overScore", "");
        over.goldTxt = Label(over.transform, "overGold", "");
        over.continueBtn = NewButton(over.transform, "continueBtn", over.OnContinue);
        NewButton(over.transform, "overRestartBtn", over.OnRestart);
        NewButton(over.transform, "overHomeBtn", over.OnHome);

        // Effects by Global.AU_GAME index on "sound"; "bgm" loops the music once the run turns it on.
        var sound = MainScene.NewSoundManager(uiRoot);
        MainScene.AddChannel(sound, "sound", Enum.GetNames(typeof(Global.AU_GAME)));
        MainScene.AddChannel(sound, "bgm", new[] { "bgm" }).autoPlayList = new[] { 0 };
    }

    static T Dialog<T>(Transform parent, string name) where T : Component
    {
        var go = MainScene.Node(parent, name);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    static Text Label(Transform parent, string name, string text)
    {
        var label = MainScene.Node(parent, name).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static GameObject NewButton(Transform parent, string name, UnityEngine.Events.UnityAction onClick)
    {
        var go = MainScene.Node(parent, name);
        go.AddComponent<Button>().onClick.AddListener(onClick);
        return go;
    }
}
