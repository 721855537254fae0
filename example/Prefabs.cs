// The host's placeholder prefabs and Resources: blank cars, pickups, check stations, road tiles and effects.
using UnityEngine;

public static class Prefabs
{
    /// <summary>
    /// These are the physics layers for pickups and for the player's brush-past trigger. Register
    /// turns off collisions between the two layers, so pickups never hit that trigger.
    /// </summary>
    public const int ItemLayer = 8;
    public const int DetectLayer = 9;

    /// <summary>
    /// A car box is 2 wide, 1.5 high and 4.5 long. Boxes are centred at half their height, so a
    /// car's base sits at y = 0.
    /// </summary>
    static readonly Vector3 CarSize = new Vector3(2, 1.5f, 4.5f);

    public static GameObject[] cars;
    public static GameObject[] npcCars;
    public static GameObject police;
    public static Transform station;

    /// <summary>
    /// This must run before any scene is built, because NewGlobal and GameSceneBuilder read the
    /// static fields it fills.
    /// </summary>
    public static void Register()
    {
        Physics.IgnoreLayerCollision(ItemLayer, DetectLayer);
        cars = new[] { PlayerCar("Coupe"), PlayerCar("Roadster") };
        npcCars = new[] { Traffic("Sedan", CarSize), Traffic("Truck", new Vector3(2, 3, 8)) };
        police = Traffic("PoliceCar", CarSize);
        var siren = police.AddComponent<AudioSource>();
        siren.clip = new AudioClip("siren");
        siren.loop = true;
        siren.playOnAwake = false;
        station = CheckStation();

        for (int i = 0; i < Global.ITEM_NAME.Length; i++)
        {
            // Each item resource is registered under its own name. The item at index 4 gets a 2 by
            // 3 by 3 box, and all others get a 1.5 cube.
            Host.RegisterResource(Global.ITEM_NAME[i], Item(Global.ITEM_NAME[i], i == 4 ? new Vector3(2, 3, 3) : new Vector3(1.5f, 1.5f, 1.5f)));
        }
        Host.RegisterResource("Road", Host.NewPrefab("Road"));
        var effect = Host.NewPrefab("CarEffect");
        World.Child(effect, "Gold").AddComponent<ParticleSystem>();
        World.Child(effect, "Item").AddComponent<ParticleSystem>();
        Host.RegisterResource("Effects/CarEffect", effect);
        Host.RegisterResource("Effects/E_COIN", Host.NewPrefab("E_COIN"));
        var line = Host.NewPrefab("LineSegObj");
        line.AddComponent<LineRenderer>();
        Host.RegisterResource("TouchLine/LineSegObj", line);
    }

    public static Global NewGlobal()
    {
        var global = new GameObject("Global").AddComponent<Global>();
        // Car slots are filled round-robin from the two player cars. For example, slots 0, 2 and 4
        // get Coupe, and slots 1 and 3 get Roadster.
        for (int i = 0; i < global.myCars.Length; i++)
        {
            global.myCars[i].prefabs = cars[i % cars.Length];
        }
        global.npcCarPrefabs = npcCars;
        // Every check-station entry shares the one station transform.
        foreach (var entry in global.checkStations)
        {
            entry.station = station;
        }
        return global;
    }

    static GameObject PlayerCar(string name)
    {
        var car = Host.NewPrefab(name);
        var meshes = World.Child(car, "Meshes");
        Box(meshes, new Vector3(0, CarSize.y / 2, 0), CarSize, false);
        Paint(World.Child(meshes, "Body"));
        Paint(World.Child(meshes, "Steering"));
        World.Child(meshes, "Instrument_01");
        World.Child(meshes, "Instrument_02");
        var wheels = World.Child(car, "Wheels");
        // There are four wheels. An even index puts x at -0.9 and an odd one at 0.9, and an index
        // below 2 puts z at 1.4, else -1.4. For example, wheel 3 sits at (0.9, 0.35, -1.4).
        var spin = new Transform[4];
        for (int i = 0; i < spin.Length; i++)
        {
            spin[i] = Paint(World.Child(wheels, "Wheel" + i)).transform;
            spin[i].localPosition = new Vector3(i % 2 == 0 ? -0.9f : 0.9f, 0.35f, i < 2 ? 1.4f : -1.4f);
        }
        car.AddComponent<CarWheel>().wheels = spin;
        // The brush-past trigger is 7.2 wide, far wider than the car, with the car's height and
        // length, and it sits on DetectLayer.
        var brush = World.Child(car, "BrushPast");
        brush.layer = DetectLayer;
        Box(brush, new Vector3(0, CarSize.y / 2, 0), new Vector3(7.2f, CarSize.y, CarSize.z), true);
        brush.AddComponent<BrushPastDetect>();
        return car;
    }

    static GameObject Traffic(string name, Vector3 size)
    {
        var car = Host.NewPrefab(name);
        var lights = World.Child(car, "Lights");
        // These are four empty light children and nothing else.
        foreach (string light in new[] { "RL", "RR", "TL", "TR" })
        {
            World.Child(lights, light);
        }
        Box(car, new Vector3(0, size.y / 2, 0), size, false);
        return car;
    }

    static Transform CheckStation()
    {
        var station = Host.NewPrefab("CheckStation");
        // The trigger spans x from -8 to 8. The solid posts, centred at ±8.6 and 1.2 wide, fill 8
        // to 9.2 on each side, just outside the trigger.
        Box(station, new Vector3(0, 1.5f, 0), new Vector3(16, 3, 4), true);
        Box(station, new Vector3(-8.6f, 1.5f, 0), new Vector3(1.2f, 3, 4), false);
        Box(station, new Vector3(8.6f, 1.5f, 0), new Vector3(1.2f, 3, 4), false);
        station.AddComponent<Rigidbody>().isKinematic = true;
        station.AddComponent<CheckStation>();
        return station.transform;
    }

    static GameObject Item(string name, Vector3 size)
    {
        var item = Host.NewPrefab(name);
        item.layer = ItemLayer;
        // The item is raised so its box base sits 0.25 above the ground. For example, a 1.5 cube
        // ends up at y = 1.0.
        item.transform.position = new Vector3(0, size.y / 2 + 0.25f, 0);
        Box(item, Vector3.zero, size, true);
        return item;
    }

    static void Box(GameObject go, Vector3 center, Vector3 size, bool trigger)
    {
        var box = go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = trigger;
    }

    static GameObject Paint(GameObject go)
    {
        // Each painted part gets a new material whose shader is looked up by name.
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("iPhone/SolidTexture"));
        return go;
    }
}
