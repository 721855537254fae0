using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The race (issue 4, jobs G5-G11) and the user's path through the host (issue 6), on the host's scenes.
/// </summary>
public class GameTests
{
    const int ST_CHASE = 3, ST_OVERTAKE = 4, ST_OVERHEAD = 5;

    static Game game { get { return Game.Instance; } }
    static Transform car { get { return Game.Instance.mycarTrans; } }
    static float speed { get { return Game.Instance.moveSpeed.z; } }

    /// <summary>Menu -> start -> tap -> countdown, until the run starts. tune changes the Game scene's Global as it is built.</summary>
    static void Race(Action<Global> tune = null)
    {
        TestWorld.Start("Main");
        if (tune != null)
        {
            Host.RegisterScene("Game", () =>
            {
                GameSceneBuilder.Build();
                tune(Host.SceneObjects().Last(go => go.name == "Global").GetComponent<Global>());
            });
        }
        TestWorld.Run("frames 10", "click startBtn", "frames 60", "tap");
        Until(() => game.state == Game.ST_RUN, 300);
    }

    /// <summary>Steps frames until the condition holds, failing after max frames.</summary>
    static void Until(Func<bool> done, int max)
    {
        for (int i = 0; !done(); i++)
        {
            Assert.True(i < max, "not reached in " + max + " frames");
            Host.Step();
        }
    }

    /// <summary>No traffic and no pickups near the car (new pickups come 300 ahead).</summary>
    static void Quiet()
    {
        Global.instance.maxNpcNum = 0;
        Car.ClearActiveCars();
        GameScene.Instance.ClearRoadItem();
    }

    static NpcCar Npc(int lane, float ahead, float? x = null)
    {
        var npc = new NpcCar(0, game.getNpcCar(0));
        npc.updateRoadIdx(lane, x == null);
        if (x != null) npc.SetX(x.Value, false);
        npc.SetZ(car.position.z + ahead, false);
        return npc;
    }

    static Item Put(int type, float ahead, float x = 0)
    {
        var item = Item.CreateInstance(type, new Vector3(x, 0, car.position.z + ahead));
        GameScene.Instance.list_items.Add(item);
        return item;
    }

    static string Text(string name)
    {
        return Host.SceneObjects().First(go => go.name == name).GetComponent<UnityEngine.UI.Text>().text;
    }

    static bool Shown(string name)
    {
        return Host.SceneObjects().Any(go => go.name == name && go.activeInHierarchy);
    }

    /// <summary>A private field the screen does not show.</summary>
    static T Field<T>(object o, string name)
    {
        return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    [Fact]
    public void G5_Driving()
    {
        Race();
        Quiet();
        TestWorld.Run("frames 1");
        float distance = Global.m_distance;
        var time = TimeSpan.ParseExact(Text("time"), @"mm\:ss\.ff", null);
        TestWorld.Run("press nitroBtn", "frames 150");
        Assert.Equal("200", Text("speed"));
        Assert.Equal(260f, car.Find("Meshes/Instrument_01").localEulerAngles.z, 2);
        Assert.True(car.Find("Meshes/Instrument_02").localEulerAngles.z < 300, "needle");
        // The camera pulls back with a wider view.
        Assert.True(car.position.z - Camera.main.transform.position.z > 7.9f);
        Assert.True(Camera.main.fieldOfView > 74);
        Assert.True(Global.m_distance - distance > 400);
        Assert.True(int.Parse(Text("score")) > 300);
        Assert.True(Shown("highSpeedTip"));
        Assert.Matches(@"^[1-9]\.\ds$", Text("highSpeedTime"));
        Assert.Equal(5, (TimeSpan.ParseExact(Text("time"), @"mm\:ss\.ff", null) - time).TotalSeconds, 1);

        var wheel = car.Find("Meshes/Steering");
        var body = car.Find("Meshes");
        TestWorld.Run("tilt 0.4", "frames 5");
        Assert.True(car.position.x > 1);
        Assert.True(Mathf.DeltaAngle(0, wheel.localEulerAngles.z) < -5, "wheel " + wheel.localEulerAngles);
        Assert.True(Mathf.DeltaAngle(0, body.localEulerAngles.z) > 1, "body " + body.localEulerAngles);
        // The road edge stops the car, slows it and shakes the camera around it.
        TestWorld.Run("frames 30");
        Assert.Equal(8f, car.position.x);
        Assert.True(speed < Global.instance.myCars[0].maxSpeed, "speed " + speed);
        var cam = Camera.main.transform.position;
        Assert.NotEqual(8f, cam.x);
        Assert.Equal(8f, cam.x, 1);
    }

    [Fact]
    public void G6_Traffic()
    {
        Race(g => g.addNpcDis = 100);
        TestWorld.Run("frames 90");
        var npcs = Car.activeCars.OfType<NpcCar>().ToList();
        Assert.True(npcs.Count >= 2);
        Assert.All(npcs, npc =>
        {
            Assert.True(npc.GetZ() - car.position.z > 150);
            Assert.Equal(Global.instance.myCars[0].minSpeed + Global.instance.npcPerRoadSpeed * (npc.curRoadIdx + 1), npc.Speed);
        });
        Assert.True(Global.maxNpcCarNum > Global.instance.minNpcNum);

        // A car closing on another in its lane dodges; from the right edge lane it can only go left.
        Quiet();
        var dodger = Npc(3, 60);
        Npc(3, 70);
        Host.Step();
        Assert.Equal(2, dodger.curRoadIdx);
        Until(() => dodger.GetX() == 2.1f, 200);

        // A random lane change steers a car 50 to 100 ahead towards the player's lane.
        car.position = new Vector3(-6.3f, car.position.y, car.position.z);
        var turner = Npc(2, 70);
        Global.instance.randomNpcTurnDis = 1;
        Host.Step();
        Global.instance.randomNpcTurnDis = 300;
        Assert.Equal(1, turner.curRoadIdx);

        // Passed cars are recycled behind the camera and come back ahead.
        var recycled = dodger.transform.gameObject;
        TestWorld.Run("press nitroBtn");
        Until(() => dodger.transform == null, 600);
        Assert.False(recycled.activeSelf);
        Global.instance.maxNpcNum = 8;
        Until(() => recycled.activeSelf, 600);
        Assert.True(recycled.transform.position.z - car.position.z > 150);

        // A car already changing lanes is left to finish its change.
        Quiet();
        var changing = Npc(2, 70);
        changing.updateRoadIdx(1, false);
        changing.state = 1; // turning left
        car.position = new Vector3(6.3f, car.position.y, car.position.z);
        Global.instance.randomNpcTurnDis = 1;
        Host.Step();
        Global.instance.randomNpcTurnDis = 300;
        Until(() => changing.state == 0, 300);
        Assert.Equal(-2.1f, changing.GetX());

        // A restarted run asks for random lane changes from its own start.
        TestWorld.Run("click pauseBtn", "click pauseRestartBtn", "frames 15", "tap");
        Until(() => game.state == Game.ST_RUN, 300);
        Quiet();
        car.position = new Vector3(-6.3f, car.position.y, car.position.z);
        turner = Npc(2, 70);
        Global.instance.randomNpcTurnDis = 1;
        Host.Step();
        Global.instance.randomNpcTurnDis = 300;
        Assert.Equal(1, turner.curRoadIdx);
    }

    [Fact]
    public void G7_Crash()
    {
        Race();
        Quiet();
        // Below safeSpeed the other car flashes away and the player slows.
        TestWorld.Run("press nitroBtn");
        Until(() => speed > 70, 300);
        var first = Npc(0, 2, car.position.x);
        Host.Step();
        Assert.True(first.flashing);
        float hitSpeed = speed;
        TestWorld.Run("frames 10");
        Assert.True(speed < hitSpeed);
        Until(() => first.transform == null, 60);
        Assert.Equal("3", Text("life"));

        // At or above safeSpeed a hit costs a life and shows the die effect; the car is reset and driven out again.
        TestWorld.Run("press nitroBtn", "tilt 0.12", "frames 13", "tilt 0");
        Until(() => speed >= Global.instance.safeSpeed, 300);
        Npc(0, 2, car.position.x);
        Host.Step();
        Assert.Equal(Game.ST_AFTER_COLLIDE, game.state);
        Assert.Equal("2", Text("life"));
        Assert.True(Shown("dieEffect"));
        Assert.True(car.position.x > 2);
        Until(() => game.state == Game.ST_START, 300);
        Assert.Equal(0f, car.position.x);
        Until(() => game.state == Game.ST_RUN, 300);
        Assert.False(Shown("dieEffect"));

        // With no life left the run is over.
        game.carLife = 1;
        TestWorld.Run("press nitroBtn");
        Until(() => speed >= Global.instance.safeSpeed, 300);
        Npc(0, 2, car.position.x);
        Until(() => game.state == Game.ST_OVER, 300);
        Assert.Equal("0", Text("life"));
        Assert.True(Shown("GameOverDlg"));
    }

    [Fact]
    public void G8_Pickups()
    {
        Race();
        Quiet();
        int gold = LocalDB.gold;
        Put(0, 6);
        TestWorld.Run("frames 5");
        Assert.Equal("5", Text("gold"));
        Assert.Equal(gold + 5, LocalDB.gold);

        // The magnet pulls a coin from another lane.
        Put(1, 6);
        TestWorld.Run("frames 5");
        Assert.True(Shown("Magnet"));
        var coin = Put(0, 25, 6.3f);
        TestWorld.Run("frames 30");
        Assert.Null(coin.transform);
        Assert.Equal("10", Text("gold"));

        game.carLife = 2;
        Put(3, 6);
        TestWorld.Run("frames 5");
        Assert.Equal("3", Text("life"));

        // A giant obstacle shows a warning for 2 s and crashes the car.
        var far = Put(0, 290);
        Put(4, 200);
        TestWorld.Run("frames 2");
        Assert.True(Shown("Attention"));
        TestWorld.Run("frames 60");
        Assert.False(Shown("Attention"));
        Until(() => game.state == Game.ST_AFTER_COLLIDE, 60);
        Assert.Equal("2", Text("life"));

        // The crash turned off the boxes of the items on the road; their pooled objects can be collected again.
        far.Dispose();
        GameScene.Instance.list_items.Remove(far);
        Until(() => game.state == Game.ST_RUN, 300);
        Put(0, 6);
        TestWorld.Run("frames 5");
        Assert.Equal("15", Text("gold"));

        // God mode makes the car see-through.
        Put(2, 6);
        TestWorld.Run("frames 5");
        Assert.True(Shown("God"));
        Assert.All(car.GetComponentsInChildren<Renderer>(), r => Assert.Equal("iPhone/AlphaBlend_Color", r.material.shader.name));
    }

    [Fact]
    public void G9_Police()
    {
        Race(g => g.policeCarActiveInterval = 1);
        // The last removal time is static; a previous test's run must not delay this one.
        typeof(PoliceCar).GetField("_lastDeactiveTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0f);
        var police = Field<PoliceCar>(game, "police");
        Until(() => police.active, 60);
        Assert.InRange(police.GetZ() - car.position.z, -100, -30);
        Assert.Contains("(sound) siren", Program.Show());
        Until(() => police.state == ST_CHASE, 10);
        Until(() => police.state == ST_OVERTAKE, 300);
        Until(() => police.state == ST_OVERHEAD, 300);
        Assert.True(police.GetZ() > car.position.z);
        Assert.Equal(car.position.x, police.GetX(), 0);

        // It crashes into a car in its way and is removed.
        var npc = Npc(1, 0, police.GetX());
        npc.SetZ(police.GetZ() + 3, false);
        Host.Step();
        Assert.True(police.IsCollider && npc.IsCollider && police.flashing);
        Until(() => !police.active, 60);
        Assert.DoesNotContain("(sound) siren", Program.Show());

        // It comes back after its interval and is removed once far behind.
        Until(() => police.active, 60);
        police.SetZ(car.position.z - 320, false);
        Host.Step();
        Assert.False(police.active);
        // Removed, it is no obstacle where it stands.
        police.SetX(car.position.x, false);
        police.SetZ(car.position.z + 1, false);
        Host.Step();
        Assert.False(police.flashing);
    }

    static Transform Station()
    {
        return Host.SceneObjects().Last(go => go.activeInHierarchy && go.GetComponent<CheckStation>() != null).transform;
    }

    static float Fuel()
    {
        return Host.SceneObjects().First(go => go.name == "fuelBar").GetComponent<UnityEngine.UI.Image>().fillAmount;
    }

    static float StationBar()
    {
        return Host.SceneObjects().First(go => go.name == "stationBar").GetComponent<UnityEngine.UI.Slider>().value;
    }

    [Fact]
    public void G10_FuelAndStations()
    {
        Race(g =>
        {
            g.checkStationDistance = 1000;
            g.myCars[0].maxFuel = 250;
            g.myCars[0].fuelConsume = 15;
        });
        Quiet();
        float fuel = Fuel(), bar = StationBar();
        TestWorld.Run("frames 30");
        Assert.Equal(fuel - 15f / 250, Fuel(), 3);
        Assert.True(StationBar() > bar);

        var station = Station();
        TestWorld.Run("press nitroBtn");
        for (int i = 0; i < 600 && Fuel() <= fuel; i++)
        {
            fuel = Fuel();
            Host.Step();
        }
        // +100 on a tank of 250, less one frame's use.
        Assert.Equal(fuel + (100 - 15f / 30) / 250, Fuel(), 3);
        TestWorld.Run("frames 1");
        Assert.True(StationBar() < 0.1f);
        Assert.NotSame(station, Station());
        Assert.Equal(station.position.z + 1000, Station().position.z);
    }

    [Fact]
    public void G11_NearMiss()
    {
        Race();
        Quiet();
        TestWorld.Run("press nitroBtn");
        Until(() => speed > Global.instance.highSpeed, 300);
        int gold = LocalDB.gold;
        Npc(2, 10);
        Until(() => Shown("comboTip"), 60);
        Assert.Equal("x1", Text("combo"));
        Assert.Equal("10", Text("gold"));
        Assert.Equal("+10", Text("addScore"));
        Npc(2, 10);
        Until(() => Text("combo") == "x2", 60);
        Assert.Equal("30", Text("gold"));
        Assert.Equal(gold + 30, LocalDB.gold);
        // The combo lapses after comboTime.
        TestWorld.Run("frames 61");
        Assert.False(Shown("comboTip"));
        Npc(2, 10);
        Until(() => Shown("comboTip"), 60);
        Assert.Equal("x1", Text("combo"));
    }

    [Fact]
    public void Lives_ClampToCarMaximum_AdExtraLifeGivesOneMore()
    {
        Race();
        Quiet();
        Put(3, 6);
        TestWorld.Run("frames 5");
        Assert.Equal("3", Text("life"));
        Global.adExtraLife = true;
        Put(3, 6);
        TestWorld.Run("frames 5");
        Assert.Equal("4", Text("life"));
        Assert.False(Global.adExtraLife);
        game.carLife = -1;
        Assert.Equal("0", Text("life"));
    }

    [Fact]
    public void SpeedStates_ReleaseToBase_BrakeToMin()
    {
        Race();
        Quiet();
        var set = Global.instance.myCars[0];
        TestWorld.Run("press nitroBtn", "frames 150", "release nitroBtn", "frames 30");
        Assert.InRange(speed, set.minSpeed + 1, set.maxSpeed - 1);
        TestWorld.Run("frames 60");
        Assert.Equal(set.minSpeed, speed);

        // The brake gets there in the time that a release only slows.
        TestWorld.Run("press nitroBtn", "frames 150", "press brakeBtn", "frames 30");
        Assert.Equal(set.minSpeed, speed);
        TestWorld.Run("release brakeBtn", "frames 30");
        Assert.Equal(set.minSpeed, speed);
    }

    [Fact]
    public void StationBody_EndsTheRunOnlyAboveSafeSpeed()
    {
        Race();
        Quiet();
        // Moved ahead so that its left post stands in the car's lane.
        var station = Station();
        station.position = new Vector3(8.6f, 0, car.position.z + 30);
        Until(() => station.position.z < car.position.z, 60);
        Assert.True(Field<bool>(station.GetComponent<CheckStation>(), "isCrashChecked"));
        Assert.Equal(Game.ST_RUN, game.state);

        TestWorld.Run("press nitroBtn");
        Until(() => speed > Global.instance.safeSpeed, 300);
        Station().position = new Vector3(8.6f, 0, car.position.z + 30);
        Until(() => game.state == Game.ST_OVER, 60);
    }

    [Fact]
    public void GodMode_GiantObstacleIsHarmless()
    {
        Race();
        Quiet();
        Put(2, 6);
        TestWorld.Run("frames 5");
        var giant = Put(4, 20);
        Until(() => giant.transform.position.z < car.position.z - 5, 60);
        Assert.Equal(Game.ST_RUN, game.state);
        Assert.Equal("3", Text("life"));
    }

    [Fact]
    public void MagnetAndGod_EndAfterTheirDurations_CarLookRestored()
    {
        Race(g => g.magnetTime = g.godTime = 3);
        Quiet();
        Put(1, 6);
        Put(2, 12);
        TestWorld.Run("frames 75");
        Assert.True(Global.isShowMagnet && Global.isShowGod);
        TestWorld.Run("frames 30");
        Assert.False(Global.isShowMagnet || Global.isShowGod);
        Assert.False(Shown("Magnet") || Shown("God"));
        Assert.True(car.gameObject.activeSelf);
        Assert.All(car.GetComponentsInChildren<Renderer>(), r => Assert.Equal("iPhone/SolidTexture", r.material.shader.name));
    }

    [Fact]
    public void CarTwoLanesRight_DoesNotBlockLeftTurn()
    {
        Race();
        Quiet();
        // The player in the left lane: a free car turns towards it.
        car.position = new Vector3(-6.3f, car.position.y, car.position.z);
        var turner = Npc(1, 52);
        // Alongside, two lanes to the right, outside the 50-100 range of random turns.
        Npc(3, 48);
        Global.instance.randomNpcTurnDis = 1;
        Host.Step();
        Global.instance.randomNpcTurnDis = 300;
        Assert.Equal(0, turner.curRoadIdx);
        Until(() => Mathf.Approximately(turner.GetX(), -6.3f), 200);
    }
}
