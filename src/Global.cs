using System;
using UnityEngine;

/// <summary>
/// Game-wide tunables (set on the scene's "Global" object, defaults below), run state and constants.
/// Speeds are in units per second; the road is 8 units wide either side of x 0.
/// </summary>
public class Global : MonoBehaviour
{
    [Serializable]
    public class Car
    {
        public GameObject prefabs;
        public float carMass = 3;
        public float carDrag = 2;
        // Base speed (the car's cruising speed) and the nitro top speed.
        public float minSpeed = 60;
        public float maxSpeed = 100;
        public int carLife = 3;
        // Nitro acceleration, scaled by upAccCurve at speed / maxSpeed.
        public float upAcc = 20;
        public AnimationCurve upAccCurve = AnimationCurve.Linear(0, 1, 1, 0.5f);
        // Deceleration after nitro is released.
        public float downAcc = 30;
        // Braking, scaled by brakeAccCurve at minSpeed / speed.
        public float brakeAcc = 60;
        public AnimationCurve brakeAccCurve = AnimationCurve.Linear(0, 0.5f, 1, 1);
        // Fuel used per second, and a full tank.
        public float fuelConsume = 3;
        public float maxFuel = 100;
        public float cameraOffsetX = 0;
        // Gold to unlock the car.
        public int price = 0;
    }

    [Serializable]
    public class Station
    {
        // The station may be placed once the run's projected distance passes this.
        public float enabledDistance;
        public Transform station;
    }

    public static Global instance;

    public Car[] myCars = new Car[]
    {
        new Car(),
        new Car { carMass = 4, minSpeed = 65, maxSpeed = 120, carLife = 4, upAcc = 25, brakeAcc = 70,
                  fuelConsume = 3.5f, maxFuel = 120, price = 1000 },
    };
    public GameObject[] npcCarPrefabs;

    // Traffic: cars on the road grow from minNpcNum by one every addNpcDis, up to maxNpcNum.
    public int minNpcNum = 3;
    public int maxNpcNum = 8;
    public float addNpcDis = 500;
    public float addNpcRateDis = 1000;
    public float minGenerateNpcRate = 0.3f;
    public float maxGenerateNpcRate = 0.8f;
    // Rows spawn this far ahead of the player, npcRowDis apart.
    public float generateNpcDisPlayer = 200;
    public float npcRowDis = 50;
    // Lane speed step above the player's minSpeed.
    public float npcPerRoadSpeed = 5;
    public float randomNpcTurnDis = 300;

    // Seconds between police appearances.
    public float policeCarActiveInterval = 20;
    // Below safeSpeed a hit is harmless and no score accrues; passing above highSpeed pays combos.
    public float safeSpeed = 75;
    public float highSpeed = 90;
    public float comboTime = 2;

    public float checkStationDistance = 1500;
    public Station[] checkStations = new Station[] { new Station(), new Station { enabledDistance = 3000 } };

    // Seconds that magnet and god mode last (the last 2 blinking).
    public float magnetTime = 8;
    public float godTime = 8;

    public static bool m_gamePause;
    public static float m_score;
    public static float m_distance;
    public static int maxNpcCarNum;
    public static bool isShowMagnet;
    public static bool isShowGod;
    // A rewarded ad grants one life above the car's maximum.
    public static bool adExtraLife;

    // Body lean (multiplied by the frame's steering) and nitro / release / brake pitch.
    public static readonly Vector3 RIGHT_SLOPE_ANGLE = new Vector3(0, 8, 6);
    public static readonly Vector3 LEFT_SLOPE_ANGLE = new Vector3(0, -8, -6);
    public static readonly Vector3 START_ACC_ANGLE = new Vector3(-3, 0, 0);
    public static readonly Vector3 STOP_ACC_ANGLE = new Vector3(2, 0, 0);
    public static readonly Vector3 START_BRAKE_ANGLE = new Vector3(4, 0, 0);

    // Lanes at (idx -/+ 0.5) * 4.2: -6.3, -2.1, 2.1, 6.3.
    public static readonly int[] CAR_ROAD_POS_IDX = { -2, -1, 1, 2 };
    public static readonly float[] RANDOM_OBJ_POSX = { -6.3f, -2.1f, 2.1f, 6.3f };

    // Item types 0..4, also their Resources names; P_SIZE_ITEM are their pool sizes.
    public static readonly string[] ITEM_NAME = { "coin", "magnet", "god", "life", "giant" };
    public static readonly int[] P_SIZE_ITEM = { 40, 2, 2, 2, 3 };
    public static readonly Vector3 ITEM_UNINIT_POS = new Vector3();

    // Giant warning sprite: left, centre, right.
    public static readonly Vector3[] ATTENTION_SPRITE_POSITION =
    {
        new Vector3(-200, 120, 0), new Vector3(0, 120, 0), new Vector3(200, 120, 0)
    };

    // Clip indexes in the sound channels.
    public enum AU_GAME { collision, coins, run, passcar, start }
    public enum AU_MAIN { click }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Shows a rewarded video; callback gets 500 coins when it was watched, 0 when skipped.
    /// </summary>
    public static void getFreeCoin(Action<int> callback)
    {
        Action<bool, int> onResult = null;
        onResult = (completed, adPos) =>
        {
            RiseSdkListener.OnRewardAdEvent -= onResult;
            callback(completed ? 500 : 0);
        };
        RiseSdkListener.OnRewardAdEvent += onResult;
        RiseSdk.Instance.ShowRewardAd(1);
    }
}
