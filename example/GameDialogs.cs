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
        var pause = MainScene.Dialog<PauseDlg>(uiRoot, "PauseDlg");
        GameSceneBuilder.Label(pause.gameObject, "pauseTitle", "Paused");
        NewButton(pause.transform, "resumeBtn", pause.OnResume);
        NewButton(pause.transform, "pauseRestartBtn", pause.OnRestart);
        NewButton(pause.transform, "pauseHomeBtn", pause.OnHome);
        MainScene.SoundToggle(pause.transform);

        var over = MainScene.Dialog<GameOverDlg>(uiRoot, "GameOverDlg");
        GameSceneBuilder.Label(over.gameObject, "overTitle", "Game Over");
        over.scoreTxt = GameSceneBuilder.Label(over.gameObject, "overScore", "");
        over.goldTxt = GameSceneBuilder.Label(over.gameObject, "overGold", "");
        over.continueBtn = NewButton(over.transform, "continueBtn", over.OnContinue);
        NewButton(over.transform, "overRestartBtn", over.OnRestart);
        NewButton(over.transform, "overHomeBtn", over.OnHome);

        // Effects by Global.AU_GAME index on "sound"; "bgm" loops the music once the run turns it on.
        var sound = MainScene.NewSoundManager(uiRoot);
        MainScene.AddChannel(sound, "sound", Enum.GetNames(typeof(Global.AU_GAME)));
        MainScene.AddChannel(sound, "bgm", new[] { "bgm" }).autoPlayList = new[] { 0 };
    }

    static GameObject NewButton(Transform parent, string name, UnityEngine.Events.UnityAction onClick)
    {
        var go = World.Child(parent.gameObject, name);
        go.AddComponent<Button>().onClick.AddListener(onClick);
        return go;
    }
}
