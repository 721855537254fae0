// The host's Game scene (the race): the camera with Game, the police car, Global, and the uGUI canvas with GameUI,
// the countdown, the driving buttons and the dialogs.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Creates every object of the race scene as a fresh root or child. Prefabs.Register must already
/// have filled the prefab fields, since the police car and NewGlobal copy them.
/// </summary>
public static class GameSceneBuilder
{
    /// <summary>
    /// Game sits on the camera object. The canvas holds GameUI. The dialogs are built last, under
    /// the canvas, because GameMediator searches GameUI's root, which is this canvas, for them.
    /// </summary>
    public static void Build()
    {
        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        var game = camera.AddComponent<Game>();
        // Only the pitch is set, 10 degrees about x. The rest of the camera set keeps its
        // defaults.
        game.cameraSet = new Game.CameraSet { angle = new Vector3(10, 0, 0) };
        // This is a copy of the registered police prefab, including its looping siren source,
        // which does not play on awake.
        var police = Object.Instantiate(Prefabs.police);
        police.name = "PoliceCar";
        game.policeCar = police.transform;
        var weather = new GameObject("Weather");
        // There are two empty weather transforms, kept in order: index 0 is sunny and index 1 is
        // dusk.
        game.weather = new[] { World.Child(weather, "sunny").transform, World.Child(weather, "dusk").transform };
        Prefabs.NewGlobal();

        var canvas = new GameObject("Canvas");
        canvas.AddComponent<Canvas>();
        var ui = canvas.AddComponent<GameUI>();
        ui.scoreTxt = Label(canvas, "score", "0");
        ui.goldTxt = Label(canvas, "gold", "0");
        ui.timeTxt = Label(canvas, "time", "");
        ui.speedTxt = Label(canvas, "speed", "");
        ui.accSprite = Bar(canvas, "speedBar");
        ui.lifeText = Label(canvas, "life", "");
        ui.fuelBar = Bar(canvas, "fuelBar");
        // The station bar is a Slider, unlike the other bars, which are Images from Bar.
        ui.stationBar = World.Child(canvas, "stationBar").AddComponent<Slider>();
        ui.addScore = Label(canvas, "addScore", "").transform;
        ui.dieEffect = Label(canvas, "dieEffect", "Crash!").gameObject;
        ui.hitRoadSideEffect = World.Child(canvas, "hitRoadSide");
        World.Child(ui.hitRoadSideEffect, "blood").AddComponent<UISprite>();
        ui.highSpeedTipObj = World.Child(canvas, "highSpeedTip");
        ui.highScoreSpeedTimeTxt = Label(ui.highSpeedTipObj, "highSpeedTime", "");
        ui.comboTipObj = World.Child(canvas, "comboTip");
        ui.comboTxt = Label(ui.comboTipObj, "combo", "");
        ui.comboBar = Bar(ui.comboTipObj, "comboBar");

        Icon(canvas, "Magnet", "magnetTip", "Magnet");
        Icon(canvas, "God", "godTip", "God mode");
        // These two labels start inactive, and no field here keeps a reference to them.
        Label(canvas, "Attention", "Obstacle ahead!").gameObject.SetActive(false);
        Label(canvas, "SpeedUp", "Speed up!").gameObject.SetActive(false);
        var nitro = World.Child(canvas, "NitroBar");
        nitro.AddComponent<Slider>();
        nitro.AddComponent<CanvasRenderer>();
        nitro.AddComponent<Animation>().clip = new AnimationClip { name = "nitroReady" };

        var countDown = World.Child(canvas, "countDown");
        // The countdown starts hidden. GameMediator still finds it because it searches with
        // inactive objects included.
        countDown.SetActive(false);
        var show = countDown.AddComponent<CountDownShow>();
        show.tapToGo = Label(countDown, "tapToGo", "Tap to go").transform;
        show.nums = new List<GameObject>();
        // The labels are added to nums in the order 3, 2, 1, GO.
        foreach (string num in new[] { "3", "2", "1", "GO" })
        {
            show.nums.Add(Label(countDown, "count" + num, num).gameObject);
        }

        // Pause uses a uGUI Button, which Program's click command fires through onClick.
        World.Child(canvas, "pauseBtn").AddComponent<Button>().onClick.AddListener(ui.OnClickPause);
        // Hold buttons carry only the press and release delegates from GameUI. Program's press and
        // release commands invoke them.
        Hold(canvas, "nitroBtn", ui.nitroPress, ui.nitroRelease);
        Hold(canvas, "brakeBtn", ui.brakePress, ui.brakeRelease);
        GameDialogs.Build(canvas.transform);
    }

    /// <summary>
    /// This is public because GameDialogs builds its labels with it.
    /// </summary>
    public static Text Label(GameObject parent, string name, string text)
    {
        var label = World.Child(parent, name).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// A bar is a bare Image. Program.Show prints it only while its fillAmount is below 1.
    /// </summary>
    static Image Bar(GameObject parent, string name)
    {
        return World.Child(parent, name).AddComponent<Image>();
    }

    /// <summary>
    /// An icon is an Image with a CanvasRenderer and a tip label child. The whole icon starts
    /// hidden.
    /// </summary>
    static void Icon(GameObject parent, string name, string tipName, string tip)
    {
        var icon = Bar(parent, name).gameObject;
        icon.AddComponent<CanvasRenderer>();
        Label(icon, tipName, tip);
        icon.SetActive(false);
    }

    static void Hold(GameObject parent, string name, System.Action onPress, System.Action onRelease)
    {
        var button = World.Child(parent, name).AddComponent<PressButton>();
        button.onPress = onPress;
        button.onRelease = onRelease;
    }
}
