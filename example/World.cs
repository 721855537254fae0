// The host's scene registry: the Splash scene, and the Main and Game scenes and prefabs built beside it.
using UnityEngine;

public static class World
{
    public static void Register()
    {
        // Host state is reset first. Then prefabs are registered, because the scene builders,
        // which run only when their scene loads, read them.
        Host.Reset();
        Prefabs.Register();
        Host.RegisterScene("Splash", BuildSplash);
        Host.RegisterScene("Main", MainScene.Build);
        Host.RegisterScene("Game", GameSceneBuilder.Build);
    }

    static void BuildSplash()
    {
        var root = new GameObject("Splash");
        root.AddComponent<UIPanel>();
        var cam = new GameObject("SplashCamera");
        cam.transform.parent = root.transform;
        cam.AddComponent<Camera>();
        Child(root, "Logo").AddComponent<UISprite>();
        var label = Child(root, "Label");
        label.transform.localPosition = new Vector3(0, -200, 0);
        label.AddComponent<UILabel>().text = "Tilt to steer, tap to go";
        // When done, the splash moves on to the Main scene.
        root.AddComponent<SplashScript>().EntrySceneName = "Main";
    }

    /// <summary>
    /// Creates an empty object and parents it under parent, keeping its world position.
    /// </summary>
    public static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }
}
