/*
 * Runs one endless-road driving session as a MonoBehaviour on the camera object, where an integer
 * state in _curState picks which per-state routine Update runs each frame. FirstStart must be
 * called once to cache the camera, UI and scene and to call InitGame; until then scene is null and
 * Update does nothing. In the driving states the accelerometer steers the player car, SPEED_STATE
 * shapes its forward speed and the camera follows it. In those same states NPC cars are spawned in
 * rows from a name-keyed object pool, and items, fuel and check stations are updated. A collision
 * leads through ST_AFTER_COLLIDE to either ST_RESET and a fresh run-up or ST_OVER, and the state
 * setter applies the entry effects of each transition.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IceEngine.Interfaces;
using IceEngine.Patterns;
using IceEngine.Utils;

/// <summary>
/// Only one instance is expected: GetCoin and the moveSpeed setter reach it through the static
/// _instance, which FirstStart assigns.
/// </summary>
public class Game: MonoBehaviour
{

    /// <summary>
    /// State codes stored in _curState. Update has cases for START, RUN, MAGNETIC, GOD,
    /// AFTER_COLLIDE, COUNTDOWN, DEMO and RESET, and it treats MAGNETIC and GOD exactly like RUN.
    /// </summary>
    public const int ST_START = 0;
    // 游戏开始
    public const int ST_RUN = 1;
    // 游戏运行中
    public const int ST_OVER = 2;
    // 游戏结束
    public const int ST_ANIMATION = 4;
    public const int ST_AFTER_COLLIDE = 5;
    // 车子碰撞后
    public const int ST_PAUSE = 6;
    public const int ST_RESET = 7;
    // 游戏复位
    public const int ST_MAGNETIC = 8;
    // 磁铁状态
    public const int ST_GOD = 9;
    // 无敌状态
    public const int ST_COUNTDOWN = 10;
    // 游戏倒数
    public const int ST_DEMO = 11;

    private const int FORWARD = 0;
    private const int LEFT = 1;
    private const int RIGHT = 2;

    private List<Material> mycar_solidShader_materials = new List<Material>();
    private List<Material> mycar_alphaShader_materials = new List<Material>();
    /// <summary>
    /// mycarAllMaterials and mycarOriginShaders are filled together by checkCarMaterial, so index i
    /// of one pairs with index i of the other; SetCarUnHiding relies on this pairing.
    /// </summary>
    private List<Material> mycarAllMaterials = new List<Material>();
    private List<Shader> mycarOriginShaders = new List<Shader>();
    /// <summary>
    /// Stays -1 until the first state assignment; Update's switch has no case for it.
    /// </summary>
    private  int _curState = -1;
    private float camStartZ = 30f;
    
    /// <summary>
    /// Selects how UpdateMyCarByGravitySense changes forward speed each frame; it is written
    /// through curSpeedState so that audio notifications fire only on a change.
    /// </summary>
    public enum SPEED_STATE
    {
        NORMAL = 0,
        SPEED_UP = 1,
        SLOW_DOWN = 2,
        BRAKE = 3
    }
    
    public enum ANIM_STATE
    {
        None = 0,
        Idle = 1,
        Acc_01 = 2,
        Acc_02 = 3,
        Brake_01 = 4,
        Brake_02 = 5,
    }

    private delegate void Callback();

    [System.Serializable]
    public class CameraSet
    {
        /// <summary>
        /// When false, camFollow ignores the car's x and places the camera at x = 0 plus
        /// cameraOffsetX.
        /// </summary>
        public bool followX = true;
        // 相机角度
        public Vector3 angle = Vector3.zero;
        // 相机高度
        public float height = 5.0f;
        /// <summary>
        /// Camera trailing distance in normal driving, and also the gap the car must open ahead of
        /// the camera before ST_START and ST_COUNTDOWN end; nitroDistance replaces it while
        /// SPEED_UP is active.
        /// </summary>
        public float normalDistance = 7;
        // 相机距离
        public float nitroDistance = 8;
        // 相机跟随速度
        public float followSpeed = 4.0f;
        // 视角大小
        public float normalFOV = 60.0f;
        public float nitroFOV = 75.0f;
    }
    

    // 相机设置
    public CameraSet cameraSet;

    public Transform policeCar;

    // 警车

    public Transform[] weather;

    [HideInInspector]
    public bool isWatchAdResume;

    /// <summary>
    /// Captured in FirstStart from the camera's scene position; LoadMyCar derives
    /// cameraCarInitDistance and cameraInitOffset from it.
    /// </summary>
    public static Vector3 cameraInitialPos;
    // 相机原始位置
    public static float cameraCarInitDistance;
    // 游戏开始时相机和车子的距离
    public static float maxSpeed;
    // 当前游戏场景中 玩家的最大速度    
    public static float acc_DirX;// 重力感应方向x
 
    /// <summary>
    /// Created by LoadMyCar from the selected car prefab; most per-frame code assumes it exists, so
    /// it is valid only after InitGame.
    /// </summary>
    [HideInInspector]
    public Transform mycarTrans;
    [HideInInspector]
    public Transform cameraTrans;
    private static Game _instance;
    private static Vector3 mycarInitialPos;
    // 玩家汽车原始位置
    private static Vector3 mycarInitAngle;
    // 玩家汽车原始角度
    private static Quaternion mycarInitRotation;
    // 玩家汽车原始旋转
    private Collider mycarCollider;
    // 玩家碰撞体
    private static Vector3 cameraMove;
    // 相机移动偏移
    private static Vector3 cameraInitOffset;
    // 相机原始偏移量
    private Dictionary<string, List<Transform>> objPool = new Dictionary<string, List<Transform>>(); // 对象池
    /// <summary>
    /// Set to 20 on entering ST_AFTER_COLLIDE and subtracted from forward speed once per frame, not
    /// per second, while that state lasts.
    /// </summary>
    private float speed_after_collide;
    // 碰撞后的速度
    private float last_magnetic_time = 0.0f;
    // 磁铁最后使用时间
    private float last_god_time = 0.0f;
    // 无敌状态 
    private Vector3 _moveAcc = Vector3.zero;
    Shader alphaColor_shader;
    Shader solid_shader;
    private Vector3 _slowDownAcc = Vector3.zero;
    Shader alpha_shader;
    private Vector3 _brakeAcc = Vector3.zero;
    /// <summary>
    /// Copied from LocalDB in Awake and used as the index into Global.instance.myCars for most car
    /// settings, although some code reads LocalDB.selectCar directly.
    /// </summary>
    static int selectCar;
    
    #region sence

    private GameUI ui;
    private GameScene scene;

    #endregion


    private SPEED_STATE _curSpeedState = SPEED_STATE.NORMAL;
    private Camera mainCam;
    private float last_sense_time = 0.0f;
    private float last_sense_x = 0.0f;
    /// <summary>
    /// Current camera trailing distance, eased toward the normal or nitro distance by camFollow;
    /// FirstStart sets it to normalDistance.
    /// </summary>
    private float curCamDis;

    #region Particle

    Transform carEffects;
    ParticleSystem goldEffect;
    ParticleSystem toolEffect;

    #endregion

    #region Animation

    private float gameTime = 0;

    ANIM_STATE curAnimState = ANIM_STATE.None;
    
    private Transform speedPointer;
    private Transform accPointer;
    /// <summary>
    /// Rotation in degrees of the acceleration needle, kept in [-260, 0] by updateState.
    /// </summary>
    private float accTime = 0.0f;
    private bool shakingCam = false;
    private Transform steerWheel;
    private Vector3 steerOriginAngle;
    private Transform carBody;

    #endregion

    /// <summary>
    /// Seconds since the last NPC spawn attempt and since the last police activation, both advanced
    /// in UpdateCar.
    /// </summary>
    private float npcLastGenerateTime = 0;
    private float policeLastActiveTime = 0;

    /// <summary>
    /// Caps the frame rate at 30, enables one randomly chosen weather object when the array is not
    /// empty, and reads the selected car index; no game logic starts here.
    /// </summary>
    void Awake()
    {
        Application.targetFrameRate = 30;
        
        ////Set Weather
        if (weather != null)
        {
            // Integer Random.Range excludes its upper bound, so index is always a valid element;
            // with 3 weather objects it is 0, 1 or 2.
            int index = UnityEngine.Random.Range(0, weather.Length);
            for (int i = 0; i < weather.Length; i++)
            {
                if (i == index)
                    weather[i].gameObject.SetActive(true);
                else
                    weather[i].gameObject.SetActive(false);
            }
        }
        selectCar = LocalDB.selectCar;

    }

    /// <summary>
    /// Caches the selected car's settings in carSet, which moveAcc, slowDownAcc and brakeAcc read,
    /// so Start must run before any driving frame.
    /// </summary>
    void Start()
    {
        
        // -1 is Unity's never-sleep value, so the screen stays on during play.
        Screen.sleepTimeout = ((-(1)));
        Application.runInBackground = false;
        ShowBanner();
        carSet = Global.instance.myCars[selectCar];
    }

    /// <summary>
    /// Escape pauses once and returns. While paused, or before FirstStart has assigned scene,
    /// nothing else runs.
    /// </summary>
    void Update()
    {
        if ((!Global.m_gamePause) && (Input.GetKeyDown(KeyCode.Escape)))
        {
            Global.m_gamePause = true;
            ((INotifier)Facade.Instance).SendNotification(18);
            return;
        }
        
        if (scene == null || Global.m_gamePause)
        {
            return;
        }         
        
        // States without a case here (OVER, PAUSE, ANIMATION and -1) do no per-frame work.
        switch (_curState)
        {
            // Full driving frame, and the order matters: NPCs move, steering and speed update
            // _moveSpeed, and car collisions may switch state. updateState then uses the speed for
            // distance and fuel, and only after that is the car moved and the camera placed behind
            // its new position.
            case ST_RUN:
            case ST_MAGNETIC:
            case ST_GOD:

                UpdateCar();
                UpdateMyCarByGravitySense();
                
                UpdateDetectCollisionWithCars();
                
                updateState();                
                mycarTrans.position += _moveSpeed * Time.deltaTime;
                
                if (_curSpeedState == SPEED_STATE.SPEED_UP)
                {
                    camNitroFollow();
                }
                else
                {
                    camNormalFollow();
                }                

                // Items are checked after the camera moves, because items far behind the new
                // camera position are discarded in this call.
                DetectCollisionWithItems();
                scene.UpdateGround();
                
                break;
            // Crash roll-out: physics takes over through a Rigidbody with gravity and no
            // constraints. A forward push and a random torque about the world y axis are added on
            // every frame the state lasts.
            case ST_AFTER_COLLIDE:
                
                ShowCarGas(false);
                var r = mycarTrans.GetComponent<Rigidbody>();
                if (r == null)
                {
                    r = mycarTrans.gameObject.AddComponent<Rigidbody>();
                }
                r.useGravity = true;
                r.constraints = RigidbodyConstraints.None;
                r.mass = Global.instance.myCars[selectCar].carMass;
                r.drag = Global.instance.myCars[selectCar].carDrag;
                r.AddRelativeForce(new Vector3(0, 0, 10));
                r.AddTorque(new Vector3(0, (float)(UnityEngine.Random.Range(0, 360)), 0));
                
                // Written to the field directly, bypassing the moveSpeed clamp and UI update.
                // Example: entering at minSpeed 30 gives 10 after the first frame and -10 after
                // the second, which is then set to 0 and ends the state.
                _moveSpeed.z = _moveSpeed.z - (speed_after_collide);
                // The script moves the car only while it is less than 50 units ahead of the
                // camera.
                if (mycarTrans.position.z < (cameraTrans.position.z + 50))
                {
                    mycarTrans.position += _moveSpeed * Time.deltaTime;
                }
                
                if (_moveSpeed.z <= 0)
                {
                    _moveSpeed.z = 0;
                    // The ST_AFTER_COLLIDE setter already took a life, so zero here means no lives
                    // are left.
                    if (carLife<=0)
                    {
                        state = ST_OVER;
                    }
                    else
                    {
                        state = ST_RESET;
                    }
                    
                }
                break;
            // Run-up after ST_RESET or WatchAdEnd, with NPCs and updateState running but no
            // steering or collisions; it ends once the car is within 0.5 of being normalDistance
            // ahead of the camera.
            case ST_START:
                if (mycarTrans.position.z + 0.5f >= cameraTrans.position.z + cameraSet.normalDistance)
                {
                    state = ST_RUN;
                }
                else
                {
                    ShowMyCar();
                    updateState();
                    UpdateCar();
                }
                break;
            // Waits for the car to be more than normalDistance ahead of the camera. InitGame
            // places the camera exactly normalDistance behind, so if that gap is unchanged the 0.5
            // margin passes on the first frame.
            case ST_COUNTDOWN:
                
                if (mycarTrans.position.z + 0.5f >  cameraTrans.position.z + cameraSet.normalDistance)
                {
                    state = ST_DEMO;
                }
                else
                {
                    ShowMyCar();
                }
                break;
            // Cruise with no steering, collisions or updateState; it lasts until StartGame
            // switches to ST_RUN.
            case ST_DEMO:
                mycarTrans.position += _moveSpeed * Time.deltaTime;
                camNormalFollow();
                scene.UpdateGround();
                break;
            // The script no longer moves the car, while the camera travels forward at the current
            // speed until it reaches the car's z. Reset then clears the road, and ST_START runs
            // the car back out ahead.
            case ST_RESET:
                if (mycarTrans.position.z <= cameraTrans.position.z)
                {
                    Reset();
                    state = ST_START;
                }
                else
                {
                    camMoveForwardSelf();
                    UpdateCar();
                    scene.UpdateGround();
                }
                break;
        }
    }

    /// <summary>
    /// Restores the car's original shaders and clears the cached singleton, so Instance searches
    /// the scene again.
    /// </summary>
    void OnDestroy()
    {
        SetCarUnHiding();
        _instance = null;
    }

    /// <summary>
    /// Lazily finds a Game in the scene when _instance is unset; FirstStart assigns it directly.
    /// </summary>
    public static Game Instance { 
        get {
            if (_instance == null)
            {
                _instance = (FindObjectOfType(typeof(Game)) as Game);
            }
            return _instance;
        }
    }

    /// <summary>
    /// Write-only; the value is forwarded to the police car once FirstStart has created it and is
    /// ignored before that.
    /// </summary>
    public bool SoundOff
    {
        set
        {
            if (police != null)
            {
                police.soundOff = value;
            }
        }    
    }

    /// <summary>
    /// Applies accelerometer steering to position, steering wheel and body roll, keeps the car
    /// within x in [-8, 8], then updates forward speed according to _curSpeedState. It runs only in
    /// the driving states, after UpdateCar and before the collision checks.
    /// </summary>
    private void UpdateMyCarByGravitySense()
    {
        if (Global.m_gamePause)
        {
            return;
        }
        
        float g = 0;
        // Lateral offset for this frame in world units, proportional to tilt and frame time.
        // Example: acceleration.x 0.25 at 30 fps gives 0.25 * 0.0333 * 40 ≈ 0.33.
        g = Input.acceleration.x * Time.deltaTime * 40;
        var abs_g = Mathf.Abs(g);
        
        var steerLocalAngle = steerWheel.localEulerAngles;
        // The wheel eases toward -120 degrees per unit of g; for example, g = 0.33 gives a target
        // of -40 degrees.
        steerWheel.localRotation = Quaternion.Slerp (steerWheel.localRotation , Quaternion.Euler(new Vector3(steerOriginAngle.x, steerOriginAngle.y, -g * 120)), Time.deltaTime * 10);
        // If the eased wheel passes 55 degrees either way, the previous frame's angle is restored,
        // so the wheel holds under 55 instead of turning further.
        if (Mathf.Abs(Mathf.DeltaAngle(0, steerWheel.localEulerAngles.z))>55)
        {
            steerWheel.localEulerAngles = steerLocalAngle;
        }

        // Rolls the body toward the right or left slope angle scaled by |g|; within ±0.01 it eases
        // back to level.
        if (g > 0.01f)
        {
            carBody.localRotation = Quaternion.Slerp (carBody.localRotation, Quaternion.Euler(abs_g * Global.RIGHT_SLOPE_ANGLE), Time.deltaTime * 10);
        }
        else if (g < -0.01f)
        {
            carBody.localRotation = Quaternion.Slerp (carBody.localRotation, Quaternion.Euler(abs_g * Global.LEFT_SLOPE_ANGLE), Time.deltaTime * 10);
        }
        else
        {
            carBody.localRotation = Quaternion.Slerp (carBody.localRotation, Quaternion.Euler(new Vector3(0, 0, 0)), Time.deltaTime * 10);
        }
       
        if (abs_g >= 0.1f && last_sense_time != 0 && Time.time - last_sense_time <= 0.1f)
        {// 转弯速率大于一定量，传感器会失灵
            if (Mathf.Abs(g - last_sense_x) >= 0.02f) // 克制缺陷

            {
                last_sense_time = Time.time;
                last_sense_x = g;
            }
        }
        // Publishes this frame's steering offset statically for other classes.
        acc_DirX = g;

        float acc_x = g;
        float upDownSlow = 0.01f;
        if (Mathf.Abs(acc_x) >= upDownSlow)
        {
            if (acc_x > 0)
            {
                acc_x = acc_x - upDownSlow;
                if (acc_x < 0)
                {
                    acc_x = 0;
                }
            }
            else if (acc_x <= 0)
            {
                acc_x = acc_x + upDownSlow;
                if (acc_x > 0)
                {
                    acc_x = 0;
                }
            }
            var max_Nor_Speed = 3.5f;
            float realSpeed = (acc_x * 60);
            var nig_pos = max_Nor_Speed;
            var pos_pos = max_Nor_Speed;
            realSpeed = (realSpeed >= pos_pos ? pos_pos : (realSpeed <= -nig_pos ? -nig_pos : realSpeed));
        }        

        // Steering moves the car directly, since g is already scaled by frame time.
        mycarTrans.position += new Vector3(g, 0, 0);
        last_sense_time = Time.time;
        last_sense_x = g;

        var mycarPos = mycarTrans.position;

        // Distance left to the road edge at |x| = 8; zero or less means the car has reached the
        // side.
        float d = 8 - (mycarPos.x > 0 ? mycarPos.x : -mycarPos.x);
        if (d <= 0)
        {// 最大距离限制
            if (mycarPos.x > 0)
            {
                mycarPos.x = 8;
            }
            else 
            {
                mycarPos.x = -8;
            }
            
            mycarTrans.position = mycarPos;
            // Hitting the edge shakes the camera for 0.2 s and, while above minSpeed, removes 1.5
            // times one frame's acceleration.
            shakeCam(0.2f);
            // 碰撞后再减速一次
            if (_moveSpeed.z > Global.instance.myCars[selectCar].minSpeed)
            {
                moveSpeed = _moveSpeed - moveAcc * 1.5f * Time.deltaTime;
            }
        }

        switch (_curSpeedState)
        {
            case SPEED_STATE.NORMAL:
                // Speed eases back to baseCarSpeed at three times acceleration. It snaps exactly
                // once within one such step, which avoids oscillating around the target.
                if (_moveSpeed.z < baseCarSpeed.z - moveAcc.z * Time.deltaTime * 3)
                {
                    moveSpeed = _moveSpeed + moveAcc * Time.deltaTime * 3;
                }
                else if (_moveSpeed.z > baseCarSpeed.z + moveAcc.z * Time.deltaTime * 3)
                {
                    moveSpeed = _moveSpeed - moveAcc * Time.deltaTime * 3;
                }
                else
                {
                    moveSpeed = baseCarSpeed;
                }
                break;
            // Accelerates by moveAcc until maxSpeed, where speed is pinned; the moveSpeed setter
            // also clamps to maxSpeed.
            case SPEED_STATE.SPEED_UP:

                if (_moveSpeed.z >= maxSpeed)
                {
                    moveSpeed = new Vector3(0, 0, maxSpeed);
                }
                else
                {
                    moveSpeed = _moveSpeed + moveAcc * Time.deltaTime;
                }

                carBody.localRotation = Quaternion.Slerp (carBody.localRotation, Quaternion.Euler(Global.START_ACC_ANGLE), Time.deltaTime * 10);
                break;
            // Decelerates by slowDownAcc until speed drops below the base cruise speed, then snaps
            // to it and returns to NORMAL on its own.
            case SPEED_STATE.SLOW_DOWN:
                
                if (_moveSpeed.z < baseCarSpeed.z)
                {
                    moveSpeed = baseCarSpeed;
                    curSpeedState = SPEED_STATE.NORMAL;
                }
                else
                {
                    moveSpeed = _moveSpeed - slowDownAcc * Time.deltaTime;
                }  
                carBody.localRotation = Quaternion.Slerp (carBody.localRotation, Quaternion.Euler(Global.STOP_ACC_ANGLE), Time.deltaTime * 10);
                break;
            // Decelerates by brakeAcc but never below the car's minSpeed; braking stays active
            // until updateBrakeState(false) or another speed state is set.
            case SPEED_STATE.BRAKE:
                moveSpeed = _moveSpeed - brakeAcc * Time.deltaTime;
                if (_moveSpeed.z < Global.instance.myCars[LocalDB.selectCar].minSpeed)
                {
                    moveSpeed = new Vector3(0, 0, Global.instance.myCars[LocalDB.selectCar].minSpeed);
                }
                carBody.localRotation = Quaternion.Slerp (carBody.localRotation, Quaternion.Euler(Global.START_BRAKE_ANGLE), Time.deltaTime * 10);
                break;
        }
    }

    /// <summary>
    /// Entry point for the accelerate control, ignored in the countdown, demo, crash, game-over and
    /// pause states. Releasing it starts SLOW_DOWN rather than NORMAL, so speed bleeds off
    /// gradually.
    /// </summary>
    public void updateSpeedUpState(bool speedUp)
    {
        if (_curState == ST_COUNTDOWN || _curState == ST_DEMO || _curState == ST_AFTER_COLLIDE || _curState == ST_OVER
            || _curState == ST_PAUSE)
        {
            return;
        }

        if (speedUp)
        {
            curSpeedState = SPEED_STATE.SPEED_UP;
        }
        else
        {
            curSpeedState = SPEED_STATE.SLOW_DOWN;
        }
    }
    
    /// <summary>
    /// Brake control with the same state guard; releasing it returns straight to NORMAL, where
    /// speed eases back to the base speed.
    /// </summary>
    public void updateBrakeState(bool brake)
    {
        if (_curState == ST_COUNTDOWN || _curState == ST_DEMO || _curState == ST_AFTER_COLLIDE || _curState == ST_OVER
            || _curState == ST_PAUSE)
        {
            return;
        }

        if (brake)
        {
            curSpeedState = SPEED_STATE.BRAKE;
        }
        else
        {
            curSpeedState = SPEED_STATE.NORMAL;
        }
    }
    
    private void camNormalFollow()
    {
        camFollow(cameraSet.normalDistance, cameraSet.normalFOV);
    }

    private void camNitroFollow()
    {
        camFollow(cameraSet.nitroDistance, cameraSet.nitroFOV);
    }

    /// <summary>
    /// Places the camera at the car's position plus offsets, so position tracks the car exactly
    /// each frame. Only the trailing distance, eased at followSpeed, and the field of view, eased
    /// with factor Time.deltaTime, lag behind.
    /// </summary>
    private void camFollow(float camDis, float camFOV)
    {
        curCamDis = Mathf.Lerp(curCamDis, camDis, Time.deltaTime * cameraSet.followSpeed);
        cameraMove = mycarTrans.position;
        if (cameraSet.followX)
        {
        }
        else
        {
            cameraMove.x = 0;
        }

        cameraMove.x += cameraOffsetX;
        cameraMove.y += cameraSet.height;
        cameraMove.z -= curCamDis;
        
        // While a shakeCam is running, adds up to 0.004 units of random jitter on x and y.
        if( shakingCam )
        {
            cameraMove.x += UnityEngine.Random.Range(-0.004f,0.004f);
            cameraMove.y += UnityEngine.Random.Range(-0.004f,0.004f);
        }
        
        cameraTrans.position = cameraMove;
        cameraTrans.eulerAngles = cameraSet.angle;
        mainCam.fieldOfView = Mathf.Lerp(mainCam.fieldOfView, camFOV, Time.deltaTime);
    }

    /// <summary>
    /// Moves the camera on its own at the car's current speed, centring it in x and holding it at
    /// the car's height plus cameraSet.height. It is used while the car runs out ahead or while the
    /// camera catches up after a crash.
    /// </summary>
    private void camMoveForwardSelf()
    {
        cameraMove = cameraTrans.position;
        cameraMove.x = Mathf.Lerp(cameraMove.x, 0, Time.deltaTime * cameraSet.followSpeed);
        cameraMove.y = mycarTrans.position.y + cameraSet.height;
        cameraMove.z += _moveSpeed.z * Time.deltaTime;
        cameraTrans.position = cameraMove;
        cameraTrans.eulerAngles = cameraSet.angle;
        mainCam.fieldOfView = Mathf.Lerp(mainCam.fieldOfView, cameraSet.normalFOV, Time.deltaTime * cameraSet.followSpeed);
    }

    /// <summary>
    /// The car moves at 1.2 times _moveSpeed while camMoveForwardSelf moves the camera at 1 times,
    /// so at 30 units/s the car gains 6 units/s. Below the base speed, speed rises by 10 per frame.
    /// </summary>
    private void ShowMyCar()
    {
        if (_moveSpeed.z < baseCarSpeed.z)
        {
            _moveSpeed.z += 10;
        }
        mycarTrans.position += _moveSpeed * 1.2f * Time.deltaTime;
        camMoveForwardSelf();
        
        scene.UpdateGround();
    }

    /// <summary>
    /// Steps cameraMove.x toward pos.x by at most 0.06 per call and snaps once within that step.
    /// Example: 1.0 toward 0.5 gives 0.94. Only the buffer changes, not the camera transform.
    /// </summary>
    private void ReviseCameraX(Vector3 pos)
    {
        float x = cameraMove.x - pos.x;
        if (x > 0.06f)
        {
            cameraMove.x = cameraMove.x - 0.06f;
        }
        else if (x < -0.06f)
        {
            cameraMove.x = cameraMove.x + 0.06f;
        }
        else
        {
            cameraMove.x = pos.x;
        }
    }

    /// <summary>
    /// Global.m_distance at the last crash or InitGame; NPC count and spawn row layout are measured
    /// from it, so each crash restarts the difficulty ramp.
    /// </summary>
    private float lastDieDistance;
    /// <summary>
    /// Handles at most one item pickup per frame and discards items left far behind; it needs
    /// mycarCollider, the effect systems and ui set up by LoadMyCar and FirstStart.
    /// </summary>
    public void DetectCollisionWithItems()
    {
        if (scene.list_items.Count == 0)
        {
            return;
        }

        if (Global.isShowMagnet)
        {// 吸引所有旁边的金币
            var itemList = scene.GetItem(0/*金币*/);
            var pos = mycarTrans.position;
            foreach (Item item in itemList)
            {
                if(item.isMoving == false)
                {
                    // Only coins within 30 units that are not already flying are sent toward the
                    // car.
                    if (Vector3.Distance(pos, item.transform.position) < 30)
                    {
                        item.MoveTo(mycarTrans);
                    }
                }
            }
        }
        
        // Iterates from the end, so removing the current item does not skip the next one.
        for (int i = scene.list_items.Count - 1; i >= 0; i--)
        {
            Item item = scene.list_items[i];
            if (item == null)
            {
                continue;
            }
            // On a hit, type 0 adds gold, 1 starts the magnet, 2 starts god mode, 3 adds a life
            // and 4 crashes the car.
            if (item.HitTest(mycarCollider.bounds))
            {
                switch (item.Type)
                {
                    case 0: {
                            GetCoin(item);
                            // Restarts the gold particles and hides them after a 0.5 s tween;
                            // killing earlier tweens first stops an older completion from hiding
                            // the new burst early.
                            Go.killAllTweensWithTarget(goldEffect);
                            goldEffect.time = 0;
                            goldEffect.Play();
                            goldEffect.gameObject.SetActive(true);
                            Go.to(goldEffect, 0.5f, new GoTweenConfig { }).setOnCompleteHandler(
                                (c) =>
                                {
                                    if (goldEffect != null)
                                    {
                                        goldEffect.gameObject.SetActive(false);
                                    }
                                });
                        }
                        break;
                    case 1: {
						    // Magnet start time; updateState starts ending the magnet 2 s before
						    // Global.instance.magnetTime.
						    last_magnetic_time = Time.time;
						    ui.ShowManget();
                            Go.killAllTweensWithTarget(toolEffect);
                            toolEffect.time = 0;
                            toolEffect.Play();
                            toolEffect.gameObject.SetActive(true);
                            Go.to(toolEffect, 0.5f, new GoTweenConfig { }).setOnCompleteHandler(
                                (c) =>
                                {
                                    if (toolEffect != null)
                                    {
                                        toolEffect.gameObject.SetActive(false);
                                    }
                                });
                        }
                        break;
                    case 2: {
                        // God mode makes the car translucent; updateState later restores the
                        // shaders through the HideGod callback.
                        last_god_time = Time.time;

                        SetCarHiding();

                        ui.ShowGod();

                        Go.killAllTweensWithTarget(toolEffect);
                        toolEffect.gameObject.SetActive(true);
                        toolEffect.time = 0;
                        toolEffect.Play();
                        Go.to(toolEffect, 0.5f, new GoTweenConfig { }).setOnCompleteHandler(
			         		(c) =>
					        {
						        if (toolEffect != null)
						        {
						            toolEffect.gameObject.SetActive(false);
						        }
					        });
                    }
                        break;
                    case 3:
                        carLife += 1;
                        break;
                    // A type 4 item crashes the car unless god mode is showing, and the item stays
                    // on the road.
                    case 4:
                        if (!Global.isShowGod)
                        {
                            state = ST_AFTER_COLLIDE;
                        }

                        break;
                }

                // Coins were already removed by GetCoin and type 4 items stay, so only types 1 to
                // 3 are disposed here.
                if (!(item.Type == 0 || item.Type == 4))
                {
                    item.Dispose();
                    scene.list_items.Remove(item);
                }

                ((INotifier)Facade.Instance).SendNotification(1, Global.AU_GAME.coins);
                // The sound notification above is sent for every hit type. The loop then ends, so
                // the cleanup below skips the remaining items until the next frame.
                break;
            }

            //Item收集
            Vector3 pos = item.transform.position;
            // Items 30 or more units behind the camera are disposed and dropped from the list.
            if (pos.z <= (cameraTrans.position.z - 30))
            {
                item.Dispose();
                scene.list_items.Remove(item);
            }
        }
    }

    /// <summary>
    /// Switches every recorded material to the alpha-colour shader at 20% opacity; the original
    /// shaders stay in mycarOriginShaders for SetCarUnHiding.
    /// </summary>
    public void SetCarHiding()
    {
        string shadername = null;
        for (int i = mycarAllMaterials.Count - 1; i >= 0; i--)
        {
            if (mycarAllMaterials[i] != null)
            {
                shadername = mycarAllMaterials[i].shader.name;
                mycarAllMaterials[i].shader = alphaColor_shader;
                mycarAllMaterials[i].SetColor("_TintColor", new Color(1, 1, 1, 0.2f));
            }
        }
    }

    /// <summary>
    /// Restores each material's shader from the paired list; it is called on load, countdown,
    /// reset, destroy and at the end of god mode.
    /// </summary>
    public void SetCarUnHiding()
    {
        for (int i = mycarAllMaterials.Count - 1; i >= 0; i--)
        {
            if (mycarAllMaterials[i] != null)
            {
                mycarAllMaterials[i].shader = mycarOriginShaders[i];
            }
        }
    }
    
    
    //NPC车子 
    private void UpdateDetectCollisionWithCars()
    {
        // Any hit with an active NPC car crashes the player; this check does not look at god mode.
        if (Car.HitTestWithActiveCars(mycarCollider))
        {// 碰撞
            state = ST_AFTER_COLLIDE;
        }
    }

    /// <summary>
    /// Per-frame bookkeeping for the driving and run-up states: clock, power-up expiry,
    /// acceleration needle, distance and score, NPC limit and turns, fuel and station bar. It reads
    /// _moveSpeed before Update moves the car.
    /// </summary>
    private void updateState()
    {// 更新状态
        gameTime += Time.deltaTime;
        ui.time = (int)(gameTime * 1000);
        // Magnet and god mode end after their Global durations, blinking for the last 2 s.
        if (last_magnetic_time > 0 && Time.time - last_magnetic_time > Global.instance.magnetTime - 2)
        {
            last_magnetic_time = 0;
            ui.HideMagnet(2);
        }
        if (last_god_time > 0 && Time.time - last_god_time > Global.instance.godTime - 2)
        {
            last_god_time = 0;
            ui.HideGod(2, SetCarUnHiding);
        }
        // The needle moves toward -260 at 30 degrees/s while accelerating, and back toward 0 at
        // 300 degrees/s when braking or 30 degrees/s otherwise.
        if(_curSpeedState == SPEED_STATE.SPEED_UP)
        {
            accTime -= Time.deltaTime * 30;
        }
        else if(_curSpeedState == SPEED_STATE.BRAKE)
        {
            accTime += Time.deltaTime * 300;
        }
        else
        {
            accTime += Time.deltaTime * 30;
        }
        
        if (accTime < -260)
        {
            accTime = -260;
        } 
        else if(accTime>0)
        {
            accTime = 0;
        } 
        accPointer.localRotation = Quaternion.Euler(new Vector3(0, 0, accTime));

        // Distance grows by speed times frame time; at 40 units/s and 30 fps that is about 1.33
        // per frame.
        float change = Time.deltaTime * _moveSpeed.z;
        Global.m_distance += change;
        // The NPC limit rises by one for each addNpcDis travelled since the last crash, clamped to
        // [minNpcNum, maxNpcNum]. Example: minNpcNum 3, addNpcDis 500 and 1200 travelled give 3 +
        // 2 = 5.
        Global.maxNpcCarNum = Global.instance.minNpcNum + (int)((Global.m_distance - lastDieDistance) / Global.instance.addNpcDis);
        if (Global.maxNpcCarNum > Global.instance.maxNpcNum)
        {
            Global.maxNpcCarNum = Global.instance.maxNpcNum;
        }
        else if (Global.maxNpcCarNum < Global.instance.minNpcNum)
        {
            Global.maxNpcCarNum = Global.instance.minNpcNum;   
        }
        // Score grows by the same distance, but only while faster than safeSpeed.
        if (_moveSpeed.z > Global.instance.safeSpeed)
        {
            Global.m_score += change;
        }
        
        ui.score = (int)(Global.m_score);

        // One NPC lane change is requested per randomNpcTurnDis of distance. The counter advances
        // only when Car.randomNpcTurn reports success, so a refused turn is retried on the next
        // frame.
        change = Global.m_distance / Global.instance.randomNpcTurnDis;
        if((int)(change)>randomNpcTurnCount)
        {
            if(Car.randomNpcTurn())
            {
                randomNpcTurnCount = (int)(change);
            }
        } 

        // Fuel drains at fuelConsume per second whatever the speed, and running out ends the game.
        totalFuel -= fuelConsume * Time.deltaTime;
        GameUI.Instance.updateFuelBar(totalFuel / maxFuel);
        if(totalFuel<0)
        {
            state = ST_OVER;
        }

        // Progress toward the next station, from 0 when it was placed to 1 on reaching it, using
        // the gap recorded in generateCheckStation.
        GameUI.Instance.updateStationBar(1 - (nextStationPosZ - mycarTrans.position.z) / nextStationMaxDis);
    }

    // 更新npc车辆
    private void UpdateCar()
    {
        // Active NPC cars are updated with camera z minus 100 passed as their limit.
        Car.UpdateActiveCars(cameraTrans.position.z - 100);

        npcLastGenerateTime += Time.deltaTime;
        policeLastActiveTime += Time.deltaTime;
        // A spawn is attempted every 0.7 s; generateNpcCars itself returns early once the NPC
        // limit is reached.
        if (npcLastGenerateTime > 0.7f)
        {
            npcLastGenerateTime = 0;
            generateNpcCars();
        }
        // The police car is activated once per policeCarActiveInterval seconds.
        if (policeLastActiveTime > Global.instance.policeCarActiveInterval)
        {
            policeLastActiveTime = 0;
            police.Active();
        }
    }

    /// <summary>
    /// Returns the physics hit point under the mouse within 10000 units, or Vector3.zero when
    /// nothing is hit, which cannot be told apart from a real hit at the origin.
    /// </summary>
    public Vector3 GetPhyWorldPoint()
    {
        Vector3 point = Vector3.zero;
        Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);

        RaycastHit hit;
        hit = new RaycastHit();
        if (Physics.Raycast (ray, out hit, 10000)) {
            point = hit.point;
        }

        return point;
    }


    /// <summary>
    /// Tests only x and z with inclusive edges; y is ignored, so a point above or below the box
    /// still counts as inside.
    /// </summary>
    public bool IsPointInBounds(Bounds _bounds, Vector3 _point)
    {
        bool isInBounds = false;

        Vector3 min = _bounds.min;
        Vector3 max = _bounds.max;

        if (_point.x >= min.x && _point.x <= max.x
            && _point.z >= min.z && _point.z <= max.z)
        {
            isInBounds = true;
        }

        return isInBounds;
    }

    private Vector3 GetScreenPoint(Vector3 worldPoint)
    {
        Vector3 point = Camera.main.WorldToScreenPoint(worldPoint);
        return point;
    }

    Vector3 _moveSpeed = Vector3.zero;
    /// <summary>
    /// Every write clamps z to [0, maxSpeed] and updates the UI speed and speed needle. Example:
    /// with maxSpeed 80, writing 95 stores 80 and turns the needle to -80 degrees. It goes through
    /// _instance, so FirstStart must have run.
    /// </summary>
    public Vector3 moveSpeed
    {
        get
        {
            return _moveSpeed;
        }

        set
        {
            float max_speed = maxSpeed;
            value.z = (value.z > max_speed ? max_speed : (value.z < 0 ? 0 : value.z));
            _moveSpeed = value;
            float ex_point = _moveSpeed.z;
            
            _instance.ui.speed = ex_point;
            speedPointer.localEulerAngles = new Vector3(0, 0, -_moveSpeed.z);
        }
    }

    /// <summary>
    /// The value is stored in the UI. Writes are clamped to [0, the car's carLife]; if
    /// Global.adExtraLife is set, it is cleared and one life is added after the clamp. Example: cap
    /// 3 and writing 3 with the flag set gives 4.
    /// </summary>
    public int carLife
    {
        get
        {
            return ui.life;
        }
        set
        {
            value = (value <= Global.instance.myCars[selectCar].carLife ? (value >= 0 ? value : 0) : Global.instance.myCars[selectCar].carLife);

            if (Global.adExtraLife)
            {
                Global.adExtraLife = false;
                ui.life = value + 1;
            }
            else
            {
                ui.life = value;
            }
        }
    }
    
    // 汽车碰撞到金币
    static private void GetCoin(Item item, bool destroyFlag = true)
    {
    
        // Adds 5 gold to both the UI and LocalDB, reparents the item under the main camera, then
        // disposes it and removes it from the scene list; it relies on _instance being set.
        _instance.ui.gold += 5;
        LocalDB.gold += 5;
        item.transform.parent = Camera.main.transform;
        Vector3 pos = item.transform.localPosition;
        item.Dispose();
        _instance.scene.list_items.Remove(item);
    }

    /// <summary>
    /// Forward acceleration scaled by carSet.upAccCurve at the current fraction of the car's
    /// maxSpeed. Example: upAcc 20 with the curve giving 0.5 at speed 40 of 80 yields 10 per
    /// second.
    /// </summary>
    Vector3 moveAcc
    {
        get
        {
            _moveAcc.z = carSet.upAcc * carSet.upAccCurve.Evaluate(_moveSpeed.z / carSet.maxSpeed);
            return _moveAcc;
        }
    }

    /// <summary>
    /// Loads carSet.downAcc into the cached vector on first use, and again whenever the cached
    /// value is below 0.1.
    /// </summary>
    Vector3 slowDownAcc
    {
        get
        {
            if (_slowDownAcc.z < 0.1f)
            {
                _slowDownAcc.z = carSet.downAcc;
            }
            return _slowDownAcc;
        }
    }

    /// <summary>
    /// Brake strength scaled by carSet.brakeAccCurve at minSpeed divided by the current speed, a
    /// ratio that rises toward 1 as the car slows. Example: minSpeed 30 at speed 60 evaluates the
    /// curve at 0.5.
    /// </summary>
    Vector3 brakeAcc
    {
        get
        {
            _brakeAcc.z = carSet.brakeAcc * carSet.brakeAccCurve.Evaluate(carSet.minSpeed / _moveSpeed.z);
            return _brakeAcc;
        }
    }

    void ResetSpeed()
    {
        curSpeedState = SPEED_STATE.NORMAL;
    }

    /// <summary>
    /// Write-only. Writing the current value again does nothing, so notifications fire only on a
    /// change: 3 when entering SPEED_UP and 2 for any other state.
    /// </summary>
    public SPEED_STATE curSpeedState
    {
        set
        {
            if (_curSpeedState == value)
            {
                return;
            }
            _curSpeedState = value;
            if (value == SPEED_STATE.SPEED_UP)
            {
                ((INotifier)Facade.Instance).SendNotification(3, Global.AU_GAME.run);
            }
            else
            {
                ((INotifier)Facade.Instance).SendNotification(2, Global.AU_GAME.run);
            }
        }
    }



    //============================================车子============================================

    void GC()
    {
        // FirstStart schedules this every 30 s after a 50 s delay; it collects the pool, unloads
        // unused assets and forces a garbage collection.
        Debug.Log("CALL GC");
        SafeObjPool<GameObject>.GC();
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    void ShowCarGas(bool state)
    {

    }

    /// <summary>
    /// Settings of the selected car, cached in Start.
    /// </summary>
    Global.Car carSet;
    private PoliceCar police;
    /// <summary>
    /// Cruise speed (0, 0, minSpeed) set in InitGame; NORMAL eases toward it and SLOW_DOWN stops at
    /// it.
    /// </summary>
    private Vector3 baseCarSpeed;
    /// <summary>
    /// Per-car sideways camera offset added in camFollow.
    /// </summary>
    private float cameraOffsetX;

    /// <summary>
    /// Replaces any previous player car with a fresh instance of the selected prefab. It caches the
    /// child transforms the class drives: Meshes for collider and body roll, Meshes/Steering, two
    /// instrument needles, and the gold and item particle effects. The prefab must contain these
    /// children.
    /// </summary>
    void LoadMyCar()
    {
        if (mycarTrans != null)
        {
            Destroy(mycarTrans.gameObject);
        }

        // maxSpeed is static and is the cap applied by the moveSpeed setter.
        maxSpeed = Global.instance.myCars[selectCar].maxSpeed;
        mycarTrans = Instantiate(Global.instance.myCars[selectCar].prefabs).transform;
        mycarTrans.name = "mycar";
        mycarCollider = mycarTrans.Find("Meshes").GetComponent<Collider>();

        mycarInitialPos = mycarTrans.position;

        mycarInitAngle = mycarTrans.localEulerAngles;
        mycarInitRotation = mycarTrans.rotation;



        // Derived from the prefab's spawn position, before InitGame moves the car.
        cameraCarInitDistance = mycarInitialPos.z - cameraInitialPos.z;
        cameraInitOffset = new Vector3(cameraInitialPos.x, cameraInitialPos.y, -cameraCarInitDistance);
        cameraMove = Vector3.zero;
        cameraOffsetX = Global.instance.myCars[selectCar].cameraOffsetX;

        //Effects
        carEffects = Instantiate(Resources.Load<Transform>("Effects/CarEffect"));
        // Effects are parented to the car at the Meshes offset, so they travel with it.
        carEffects.parent = mycarTrans;
        carEffects.localPosition = mycarTrans.Find("Meshes").localPosition;
        carEffects.localEulerAngles = Vector3.zero;
        carEffects.localScale = Vector3.one;
        goldEffect = carEffects.Find("Gold").GetComponent<ParticleSystem>();
        goldEffect.gameObject.SetActive(false);

        toolEffect = carEffects.Find("Item").GetComponent<ParticleSystem>();
        toolEffect.gameObject.SetActive(false);

        carBody = mycarTrans.Find("Meshes");
        // 获取车子动画
        Animation anim_meshes = carBody.GetComponent<Animation>();
        // Removing the Animation leaves the body's rotation to the roll and tilt code alone.
        if (anim_meshes != null)
        {
            // 去除车子的动画
            Destroy(anim_meshes);
        }

        steerWheel = mycarTrans.Find("Meshes/Steering");
        steerOriginAngle = steerWheel.localEulerAngles;

        speedPointer = mycarTrans.Find("Meshes/Instrument_01");
        accPointer = mycarTrans.Find("Meshes/Instrument_02");

        // The lists are cleared before collecting, so their indices stay paired for the new car.
        // Both Whells and Wheels are searched, and checkCarMaterial skips whichever is missing.
        mycarAllMaterials.Clear();
        mycarOriginShaders.Clear();
        checkCarMaterial(mycarTrans.Find("Meshes"));
        checkCarMaterial(mycarTrans.Find("Whells"));
        checkCarMaterial(mycarTrans.Find("Wheels"));

        SetCarUnHiding();
    }

    /// <summary>
    /// Recursively records each renderer's material under obj together with its current shader,
    /// adding to both lists at once. Renderer.material returns a per-renderer copy, so later shader
    /// swaps affect only this car.
    /// </summary>
    private void checkCarMaterial(Transform obj)
    {
        if (obj == null)
        {
            return;
        }
        
        Renderer meshRender = obj.GetComponent<Renderer>();
        if (meshRender != null)
        {
            Material mt = null;
            mt = meshRender.material;
            mycarAllMaterials.Add(mt);
            mycarOriginShaders.Add(mt.shader);
        }
        
        for (int i = obj.childCount - 1; i >= 0; i--)
        {
            checkCarMaterial(obj.GetChild(i));
        }
    }
    
    /// <summary>
    /// Builds a new run and starts its countdown. It loads the car at z = 150 with the camera
    /// normalDistance behind and height above, then resets UI, globals, scene, lives, needles, NPC
    /// rows, stations and fuel.
    /// </summary>
    public void InitGame()
    {
        baseCarSpeed = new Vector3(0, 0, Global.instance.myCars[selectCar].minSpeed);
        // 初始化游戏	
        cameraMove = Vector3.zero;

        LoadMyCar();
        
        Vector3 pos = mycarInitialPos;
        pos.z = 150;
        mycarTrans.position = pos;

        // 相机位置
        cameraMove = Vector3.zero;
        cameraMove.y = pos.y + (cameraSet.height);
        cameraMove.z = pos.z - (cameraSet.normalDistance);
        cameraTrans.position = cameraMove;
        cameraTrans.eulerAngles = cameraSet.angle;

        ShowCarGas(false);

        curSpeedState = SPEED_STATE.NORMAL;

        ui.Reset(true);
        
        ui.StartGame();

        Global.m_gamePause = false;
        Global.maxNpcCarNum = Global.instance.minNpcNum;
        Global.m_score = 0;
        Global.m_distance = 0;
        randomNpcTurnCount = 0;
        scene.InitScene();
        
        // Set after ui.Reset, because carLife is stored in the UI.
        carLife = Global.instance.myCars[selectCar].carLife;
        
        // Sets ST_COUNTDOWN, whose setter writes moveSpeed, so the car and needles from LoadMyCar
        // must already exist.
        StartCountDown();
        
        shakingCam = false;
        accTime = 0;
        accPointer.localEulerAngles = new Vector3(0, 0, 0);
        speedPointer.localEulerAngles = new Vector3(0, 0, -baseCarSpeed.z);

        curNpcMaxRowIdx = -1;
        npcRoadPosIdxMark.Clear();
        // Distance was just zeroed, so the NPC ramp starts from zero.
        lastDieDistance = Global.m_distance;
        
        curStationIdx = -1;
        recycleAllCheckStation();
        
        fuelConsume = Global.instance.myCars[selectCar].fuelConsume;
        totalFuel = Global.instance.myCars[selectCar].maxFuel;
        maxFuel = totalFuel;
        // Until the first station is placed, the next station sits at float.MaxValue with a gap of
        // 1.
        nextStationMaxDis = 1;
        nextStationPosZ = float.MaxValue;
        DelayInvoke.delayDo(()=>{
            GameUI.Instance.updateFuelBar(totalFuel / maxFuel);
            GameUI.Instance.updateStationBar(0);
        },.2f);
    }

    // 第一次启动
    public void FirstStart()
    {
        // Must be called once before anything else. The camera is this object's own transform, and
        // ui, scene, shaders and the police car are cached here before InitGame uses them.
        _instance = this;
        curCamDis = cameraSet.normalDistance;
        cameraTrans = this.transform;
        mainCam = cameraTrans.GetComponent<Camera>();
        cameraInitialPos = cameraTrans.position;
        ui = GameUI.Instance;
        scene = GameScene.Instance;
        // Periodic cleanup through the GC method, first after 50 s and then every 30 s.
        InvokeRepeating("GC", 50, 30);
        // 获取面片着色器

        alphaColor_shader = Shader.Find("iPhone/AlphaBlend_Color");
        alpha_shader = Shader.Find("iPhone/AlphaBlend");
        solid_shader = Shader.Find("iPhone/SolidTexture");
        
        police = new PoliceCar(policeCar);
        
        InitGame();
    }

    // 倒计时界面
    public void StartCountDown()
    {
        // Enters ST_COUNTDOWN at minSpeed, restores the car's normal shaders and sends
        // notification 0 for the UI countdown.
        state = ST_COUNTDOWN;
        SetCarUnHiding();
        ((INotifier)Facade.Instance).SendNotification(0);//ui倒计时
    }


    // 开启一局新游戏
    public void RestartGame()
    {
        // Clears the clock, tears down scene and NPCs through Dispose, then rebuilds everything
        // with InitGame.
        gameTime = 0;

        Dispose();

        InitGame();
    }


    // 释放资源
    public void Dispose()
    {// 释放游戏资源
        // Destroys the scene and active NPC cars; pooled objects in objPool are left in place.
        scene.DestroyGameScene();        
        Car.ClearActiveCars();
    }

    // 重置游戏对象以开始一局新游戏。
    public void Reset()
    {
        // Returns the car to a standing state after a crash or an ad while keeping its z. Needles,
        // wheel and body are zeroed, NPCs and road items cleared, and the crash Rigidbody frozen
        // so physics stops moving the car. The state is not changed here; callers set it.
        shakingCam = false;
        accTime = 0;
        accPointer.localEulerAngles = new Vector3(0, 0, 0);
        steerWheel.localEulerAngles = steerOriginAngle;
        carBody.localEulerAngles = new Vector3(0, 0, 0);

        Global.m_gamePause = false;
        curSpeedState = SPEED_STATE.NORMAL;
        ui.Reset(false);
        ShowCarGas(false);
        
        SetCarUnHiding();

        Car.ClearActiveCars();
        scene.ClearRoadItem();
        
        Rigidbody r = mycarTrans.GetComponent<Rigidbody>();
        if (r != null)
        {
            r.useGravity = false;
            r.constraints = RigidbodyConstraints.FreezeAll;
        }
        // x and y come from the prefab spawn position, and z is kept so the run continues from
        // where the car stopped.
        mycarTrans.position = new Vector3(mycarInitialPos.x,mycarInitialPos.y,mycarTrans.position.z);
        mycarTrans.rotation = mycarInitRotation;
    }

    // 游戏开始
    public void StartGame()
    {
        // Moves from the demo cruise into driving, records the start z that station positions are
        // measured from, and places the first check station.
        state = ST_RUN;
        ui.StartGame();
        ((INotifier)Facade.Instance).SendNotification(4);

        gameStartZ = mycarTrans.position.z;
        
        generateCheckStation();
    }

    // 继续游戏
    public void WatchAdResume()
    {
        // Grants one extra life before Reset and the countdown, then refills fuel; the countdown
        // leads into the demo cruise as in a new run.
        carLife += 1;
        isWatchAdResume = true;
        Reset();
        StartCountDown();
        fuelConsume = Global.instance.myCars[selectCar].fuelConsume;
        totalFuel = Global.instance.myCars[selectCar].maxFuel;
        maxFuel = totalFuel;
        GameUI.Instance.updateFuelBar(totalFuel / maxFuel);
    }

    /// <summary>
    /// Clears the ad flag and enters ST_START, whose setter resets speed to minSpeed, so the run-up
    /// begins.
    /// </summary>
    public void WatchAdEnd()
    {
        isWatchAdResume = false;
        state = ST_START;
    }

    /// <summary>
    /// Setting a state applies its entry effects before storing it. Writes are not filtered, so
    /// setting the current state again repeats those effects.
    /// </summary>
    public int state
    {
        get
        {
            return _curState;
        }
        set
        {
            var val = value;
            switch (val)
            {
                case ST_RUN:
                    // Zeroes the shared cameraMove buffer; camFollow rebuilds it from the car each
                    // frame.
                    cameraMove = Vector3.zero;
                    break;
                case ST_START:
                case ST_COUNTDOWN:
                    moveSpeed = new Vector3(0, 0, Global.instance.myCars[LocalDB.selectCar].minSpeed);
                    break;
                case ST_DEMO:
                    moveSpeed = baseCarSpeed;
                    cameraMove = Vector3.zero;
                    break;
                case ST_RESET:
                    Global.m_gamePause = false;
                    moveSpeed = new Vector3(0, 0, Global.instance.myCars[LocalDB.selectCar].minSpeed);
                    break;
                // Game over unpauses, returns speed handling to NORMAL and sends notification 19.
                case ST_OVER:
                    Global.m_gamePause = false;
                    curSpeedState = SPEED_STATE.NORMAL;
                    _curState = -1;
                    ((INotifier)Facade.Instance).SendNotification(19);
                    break;
                // Crash entry: plays the collision sound, drops speed to minSpeed for the
                // roll-out, removes item colliders and takes a life. It also restarts the NPC ramp
                // and row layout from the current distance.
                case ST_AFTER_COLLIDE:
                    ((INotifier)Facade.Instance).SendNotification(1, Global.AU_GAME.collision);
                    this.speed_after_collide = 20;
                    scene.RemoveItemCollider();
                    moveSpeed = new Vector3(0, 0, Global.instance.myCars[LocalDB.selectCar].minSpeed);

                    carLife -= 1;
                    GameUI.Instance.showDieEffect();
                    lastDieDistance = Global.m_distance;
                    curNpcMaxRowIdx = -1;
                    npcRoadPosIdxMark.Clear();
                    Global.maxNpcCarNum = Global.instance.minNpcNum;
                    break;
            }
            this._curState = value;
        }
    }


    public void ShowBanner()
    {
        RiseSdk.Instance.ShowBanner(4);
    }



    // 生成NpcCars,企图平滑过度，不出现团队,逻辑按节点切割
    
    public void generateNpcCars()
    {
        // Spawns at most one NPC per call and does nothing once Global.maxNpcCarNum cars are
        // active.
        if (Car.activeCars.Count >= Global.maxNpcCarNum)
        {
            return;
        }

        int index = UnityEngine.Random.Range(0, Global.instance.npcCarPrefabs.Length);

        // The car instance is taken from the pool before its lane is chosen.
        NpcCar car = new NpcCar(index, getNpcCar(index));

        // npcRoadPosIdxMark holds the lanes still free in the current row. When it is empty, a new
        // row starts one npcRowDis further ahead and each lane is picked with 50% chance. If none
        // is picked, one random lane is forced, so every row has at least one car.
        if (npcRoadPosIdxMark.Count < 1)
        {//生成

            float rate = (Global.m_distance - lastDieDistance) / Global.instance.addNpcRateDis * 0.05f + Global.instance.minGenerateNpcRate;
            if (rate > Global.instance.maxGenerateNpcRate)
            {
                rate = Global.instance.maxGenerateNpcRate;
            }
            else if (rate < Global.instance.minGenerateNpcRate)
            {
                rate = Global.instance.minGenerateNpcRate;
            }

            curNpcMaxRowIdx++;

            for (int i = Global.CAR_ROAD_POS_IDX.Length - 1; i >= 0; i--)
            {
                if (UnityEngine.Random.Range(0, 100) < 50)
                {
                    npcRoadPosIdxMark.Add(i);
                }
            }

            if (npcRoadPosIdxMark.Count < 1)
            {
                npcRoadPosIdxMark.Add(UnityEngine.Random.Range(0, Global.CAR_ROAD_POS_IDX.Length));
            }
        }

        var randomIdx = UnityEngine.Random.Range(0, npcRoadPosIdxMark.Count);
        // Takes a random free lane of the row and removes it afterwards, so no two cars share a
        // lane in one row.
        car.updateRoadIdx(npcRoadPosIdxMark[randomIdx], true);

        // Y comes from Car.originPosY keyed by the object name, which getNpcCar sets to the prefab
        // name.
        car.SetY(Car.originPosY[car.transform.name], false);
        float mcp = Game.Instance.mycarTrans.position.z;
        // Z is the player's current z plus generateNpcDisPlayer plus npcRowDis per row index.
        // Example: 100 and 20 at row 3 give player z + 160.
        car.SetZ(mcp + Global.instance.generateNpcDisPlayer + Global.instance.npcRowDis * curNpcMaxRowIdx, false);
        // Each lane index adds 5 to the minSpeed base, so lane 2 drives at minSpeed + 10.
        car.Speed = Global.instance.myCars[LocalDB.selectCar].minSpeed + car.curRoadIdx * 5;

        npcRoadPosIdxMark.RemoveAt(randomIdx);
    }
    
    // 获取npc车辆
    public Transform getNpcCar(int idx)
    {
        // Pops the last pooled instance for this prefab name, or instantiates a new one renamed to
        // the prefab name without Unity's (Clone) suffix, so recycleNpcCar files it under the same
        // key. Pooled instances come back still inactive.
        Transform npcCarTrans=null;
        var cacheName = Global.instance.npcCarPrefabs[idx].name;
        List<Transform> list=null;
        if(objPool.ContainsKey(cacheName) && (list=objPool[cacheName]).Count>0)
        {
            npcCarTrans = list[list.Count-1];
            list.RemoveAt(list.Count-1);
        }
        else
        {
            // 如果缓存中没有，创建一个
            npcCarTrans = Instantiate(Global.instance.npcCarPrefabs[idx].transform);
            npcCarTrans.name = cacheName;
        }

        return npcCarTrans;
    }
    
    // 回收npc车辆
    public void recycleNpcCar(Transform carTrans)
    {
        // Returns a car to the pool under its name, creating the list on first use; a car already
        // pooled is not added twice.
        if(carTrans==null)
        {
            return;
        }
        List<Transform> list = null;
        if(objPool.ContainsKey(carTrans.name))
        {
            list = objPool[carTrans.name];
        }
        else
        {
            list = new List<Transform>();
            objPool.Add(carTrans.name,list);
        }
                
        if (!list.Contains(carTrans))
        {
            list.Add(carTrans);
            carTrans.gameObject.SetActive(false);
        }
    }

    // 清空对象池
    void clearNpcDict()
    {
        // Empties every pool list and then the dictionary; the pooled objects themselves are not
        // destroyed here.
        foreach (var item in objPool)
        {
            item.Value.Clear();
        }
        objPool.Clear();
    }

    public void shakeCam(float time)
    {
        // A shake already running is not extended; the flag clears after time seconds, and
        // camFollow jitters the camera while it is set.
        if (shakingCam)
        {
            return;
        }
        
        shakingCam = true;
        DelayInvoke.delayDo(() =>
        {
            shakingCam = false;
        }, time);
    }

    /// <summary>
    /// Number of randomNpcTurnDis intervals for which an NPC turn has succeeded.
    /// </summary>
    private float randomNpcTurnCount = 0;
    /// <summary>
    /// Car z when StartGame ran; station positions are offsets from it.
    /// </summary>
    private float gameStartZ = 0;
    private float totalFuel = 0;
    private float maxFuel = 1;
    private float fuelConsume = 5;
    /// <summary>
    /// z of the current check station and the car's gap to it at placement time; the station bar
    /// divides by that gap.
    /// </summary>
    private float nextStationPosZ = 0;
    private float nextStationMaxDis = 1;

    /// <summary>
    /// Index of the newest NPC row, -1 before the first; InitGame and every crash reset it.
    /// </summary>
    private int curNpcMaxRowIdx = -1;
    private List<int> npcRoadPosIdxMark = new List<int>();

    /// <summary>
    /// Index of the last station placed, -1 before any; checkStations lists the stations currently
    /// in use.
    /// </summary>
    private int curStationIdx = -1;
    private List<Transform> checkStations = new List<Transform>();
    
    // 生成检查站
    public void generateCheckStation()
    {
        // Places the next check station one checkStationDistance beyond the previous one, counting
        // from gameStartZ. It picks at random among station types whose enabledDistance is below a
        // lookahead; if none qualifies, nothing is placed and the index stays.
        int index = 0;
        List<int> list = new List<int>();
        // Example: distance 0, gameStartZ 0, checkStationDistance 1000 and no station yet give 0 +
        // 5 + 1000 = 1005, so types with enabledDistance under 1005 qualify.
        var time = Global.m_distance - gameStartZ + 5/*第一个0.5倍*/ + Global.instance.checkStationDistance * (curStationIdx + 2);
        for (int i = Global.instance.checkStations.Length - 1; i >= 0; i--)
        {
            if (time > Global.instance.checkStations[i].enabledDistance)
            {
                list.Add(i);
            }
        }
        if (list.Count < 1)
        {
            return;
        }

        index = list[UnityEngine.Random.Range(0, list.Count)];
        
        
        Transform station = null;
        var cacheName = Global.instance.checkStations[index].station.name;
        List<Transform> listz = null;
        // Uses the same name-keyed objPool as the NPC cars.
        if(objPool.ContainsKey(cacheName) && (listz=objPool[cacheName]).Count>0)
        {
            station = listz[listz.Count-1];
            listz.RemoveAt(listz.Count-1);
        }
        else
        {
            // 如果缓存中没有，创建一个
            station = Instantiate(Global.instance.checkStations[index].station);
            station.name = cacheName;
        }

        // Tracked so that recycleAllCheckStation can find it later.
        if(!checkStations.Contains(station))
        {
            checkStations.Add(station);
        }

        
        curStationIdx++;
        Vector3 vector = Vector3.zero;
        // Example: gameStartZ 200 and checkStationDistance 1000 put the first station (index 0) at
        // z = 1200.
        vector.z = gameStartZ + Global.instance.checkStationDistance * (curStationIdx + 1);
        station.position = vector;
        station.gameObject.SetActive(true);
        nextStationPosZ = vector.z;
        // The current gap becomes the station bar's denominator, so the bar starts at 0.
        nextStationMaxDis = nextStationPosZ - mycarTrans.position.z;
    }
    
    /// <summary>
    /// Pools the station only if it was still tracked, so recycling an untracked or already
    /// recycled station only creates the pool list.
    /// </summary>
    public void recycleCheckStation(Transform station)
    {
        if(station==null)
        {
            return;
        }
        List<Transform> list = null;
        if(objPool.ContainsKey(station.name))
        {
            list = objPool[station.name];
        }
        else
        {
            list = new List<Transform>();
            objPool.Add(station.name,list);
        }

        if (checkStations.Remove(station))
        {
            if (!list.Contains(station))
            {
                list.Add(station);
                station.gameObject.SetActive(false);
            }
        }
    }
    
    public  void recycleAllCheckStation()
    {
        // Iterates backwards because each recycle removes the station from checkStations.
        for (int i = checkStations.Count - 1; i >= 0; i--)
        {
            recycleCheckStation(checkStations[i]);
        }
    }

    /// <summary>
    /// Adds 100 fuel, capped at the car's maxFuel, and refreshes the bar.
    /// </summary>
    public  void refuel()
    {
        totalFuel += 100;
        if (totalFuel > maxFuel)
        {
            totalFuel = maxFuel;    
        }
        GameUI.Instance.updateFuelBar(totalFuel / maxFuel);
    }
    
    /// <summary>
    /// Remaining z distance to the current station; very large until the first station is placed.
    /// </summary>
    public float getNextStationDistance()
    {
        return nextStationPosZ - mycarTrans.position.z;
    }
}
