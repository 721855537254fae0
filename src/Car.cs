/*
 * Runs the NPC traffic cars on a multi-lane road. Each car moves forward in z at a speed set by
 * its lane, and slides sideways to change lanes, with a short tilt tween and blinking indicators.
 * The static activeCars registry lets game code update, cull, hit-test, overtake-check and clear
 * every car in one place. Every static loop walks the list backwards, so removing a null or
 * disposed entry mid-loop never skips an element. A crash below safeSpeed makes the car blink and
 * removes it after 1.5 s. A crash at or above safeSpeed freezes the car and hands all nearby cars
 * to physics.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class Car : DeObject
{
    /// <summary>
    /// These state codes drive the state property. Because ST_NORMAL is 0, a fresh car's _state
    /// already equals it.
    /// </summary>
    protected const byte ST_NORMAL = 0;
    protected const byte ST_TURN_LEFT = 1;
    protected const byte ST_TURN_RIGHT = 2;
    protected int turnIdx;
    protected TURN_DIR dir;
    /// <summary>
    /// _preState holds the state before the last change. When a lane change ends, the car restores
    /// it.
    /// </summary>
    protected byte _state;
    protected byte _preState;
    /// <summary>
    /// Working position for one Update pass. It is written back to the transform at the end of the
    /// pass.
    /// </summary>
    protected Vector3 CurPos;
    protected GameObject brakeLightL;
    protected GameObject brakeLightR;
    protected GameObject turnLightL;
    protected GameObject turnLightR;
    /// <summary>
    /// Sideways step applied once per Update call while turning. It is not scaled by deltaTime, so
    /// the slide speed depends on frame rate.
    /// </summary>
    protected static readonly Vector3 alarmSpeed = new Vector3(0.03f, 0f, 0f);
    /// <summary>
    /// Keyed by transform name, so the first car seen with a given name sets the rest rotation that
    /// all same-named cars use.
    /// </summary>
    protected static readonly Dictionary<string, Vector3> originRotation = new Dictionary<string, Vector3>();
    /// <summary>
    /// SetActive(true) adds a car here and Dispose removes it. Static loops also drop entries whose
    /// transform has been nulled.
    /// </summary>
    public static readonly List<Car> activeCars = new List<Car>();
    public static readonly Dictionary<string, float> originPosY = new Dictionary<string, float>();
    public bool IsCollider;
    public BoxCollider collider;
    public float Speed;
    public int Type;
    public bool isOvertaked;
    public int curRoadIdx;
    public bool flashing;
    public int rowIdx;
    public bool isPolice;
    protected float lightFlashInterval = 0.2f;
    /// <summary>
    /// Half-lane offset toward the lane centre. Its sign is chosen in updateRoadIdx.
    /// </summary>
    public float roadPosIdxOffset = 0.5f;
    /// <summary>
    /// Blink timer used while flashing. When it passes 0.2 s it is reset and visibility toggles.
    /// </summary>
    public float carFlashInterval = 0.2f;

    /// <summary>
    /// The transform must have children Lights/RL, RR, TL and TR. If one is missing, Transform.Find
    /// returns null and the .gameObject access throws.
    /// </summary>
    public Car(int type, Transform trans)
        : base(trans)
    {
        // The rest rotation and height must be recorded before SetActive and SetY below, because
        // both read these dictionaries.
        if (!originRotation.ContainsKey(trans.name))
            originRotation.Add(trans.name, trans.eulerAngles);
        if (!originPosY.ContainsKey(trans.name))
            originPosY.Add(trans.name, trans.position.y);
        var tmp = trans.Find("Lights");
        brakeLightL = tmp.Find("RL").gameObject;
        brakeLightR = tmp.Find("RR").gameObject;
        turnLightL = tmp.Find("TL").gameObject;
        turnLightR = tmp.Find("TR").gameObject;
        brakeLightL.SetActive(false);
        brakeLightR.SetActive(false);
        turnLightL.SetActive(false);
        turnLightR.SetActive(false);
        Type = type;
        IsCollider = false;
        collider = trans.GetComponent<BoxCollider>();
        state = ST_NORMAL;
        // Registers the car in activeCars, restores its rest rotation and enables its collider.
        SetActive(true);
        SetY(originPosY[trans.name], false);
        flashing = false;
        isPolice = false;
    }

    /// <summary>
    /// Tilts the car 5 degrees from its rest rotation over 0.3 s: around y for Type 5, around z
    /// otherwise. Left subtracts and right adds. It returns early when the direction is unchanged,
    /// so calling it every frame does not restart the tween.
    /// </summary>
    protected void Turn(TURN_DIR dir)
    {
        if (this.dir == dir)
            return;
        this.dir = dir;
        if(dir == TURN_DIR.NORMAL)
        {
            Go.to(transform, 0.3f, new GoTweenConfig().rotation(originRotation[transform.name], false));
            return;
        }
        if (dir == TURN_DIR.LEFT)
        {
            Vector3 rotation = originRotation[transform.name];
            if (Type == 5)
                rotation.y = rotation.y - 5f;
            else
                rotation.z = rotation.z - 5f;
            Go.to(transform, 0.3f, new GoTweenConfig().rotation(rotation, false));
        }
        else
        {
            Vector3 rotation = originRotation[transform.name];
            if (Type == 5)
                rotation.y = rotation.y + 5f;
            else
                rotation.z = rotation.z + 5f;
            Go.to(transform, 0.3f, new GoTweenConfig().rotation(rotation, false));
        }
    }

    /// <summary>
    /// The setter is a no-op when the value is unchanged, so _preState only records real
    /// transitions. _state is written last, after the side effects have run.
    /// </summary>
    public virtual byte state
    {
        get
        {
            return _state;
        }
        set
        {
            if (_state == value)
                return;
            _preState = _state;
            switch (value)
            {
                case (byte)Car.ST_TURN_LEFT:
                    Turn(TURN_DIR.LEFT);
                    turnLightL.SetActive(true);
                    turnLightR.SetActive(false);
                    break;
                case (byte)Car.ST_TURN_RIGHT:
                    Turn(TURN_DIR.RIGHT);
                    turnLightL.SetActive(false);
                    turnLightR.SetActive(true);
                    break;
                // Any value other than the two turn codes counts as normal. The car straightens,
                // its lane speed is recomputed and both indicators turn off.
                default:
                    Speed = getCarRoadSpeed();
                    Turn(TURN_DIR.NORMAL);
                    turnLightL.SetActive(false);
                    turnLightR.SetActive(false);
                    lightFlashInterval = 0f;
                    break;
            }
            _state = value;
        }
    }

    /// <summary>
    /// Called through UpdateActiveCars rather than by Unity. A flashing car blinks and can be
    /// nudged forward. A collided car stops here and is left to physics. Otherwise the car either
    /// continues a lane slide or looks for a reason to dodge, then advances in z.
    /// </summary>
    protected virtual void Update()
    {
        if (!active)
            return;
        
        if (flashing)
        {
            carFlashInterval += Time.deltaTime;
            if (carFlashInterval > 0.2f)
            {
                carFlashInterval = 0f;
                transform.gameObject.SetActive(!transform.gameObject.activeSelf);
            }

            if (!IsCollider)
            {
                Vector3 pos = transform.position;
                // The nudge applies only when the car is between 1 and 5 units ahead of the
                // player. For example, at player speed 20 and deltaTime 0.02 it adds 20 * 1.5 *
                // 0.02 = 0.6 in z.
                if (pos.z - Game.Instance.mycarTrans.position.z < 5)
                {
                    if (pos.z - Game.Instance.mycarTrans.position.z > 1)
                        pos.z += Game.Instance.moveSpeed.z * 1.5f * Time.deltaTime;
                }

                transform.position = pos;
            }
        }

        if (IsCollider)
            return;
        Speed = getCarRoadSpeed();
        float[] roadPos = Global.RANDOM_OBJ_POSX;
        CurPos = transform.position;
        switch (_state)
        {
            case ST_TURN_LEFT:
                CurPos -= alarmSpeed;
                // The slide ends within 0.1 of the target lane x. The car snaps exactly onto that
                // x and returns to its previous state, which goes through the setter and turns off
                // the indicators.
                if (Math.Abs(CurPos.x - getCarRoadPosX()) < 0.1f)
                {
                    CurPos = new Vector3(getCarRoadPosX(), CurPos.y, CurPos.z);
                    state = _preState;
                }
                lightFlashInterval += Time.deltaTime;
                if (lightFlashInterval > 0.2f)
                {
                    lightFlashInterval = 0f;
                    turnLightL.SetActive(!turnLightL.activeSelf);
                }
                break;
            case ST_TURN_RIGHT:
                CurPos += alarmSpeed;
                if (Math.Abs(CurPos.x - getCarRoadPosX()) < 0.1f)
                {
                    CurPos = new Vector3(getCarRoadPosX(), CurPos.y, CurPos.z);
                    state = _preState;
                }
                lightFlashInterval += Time.deltaTime;
                if (lightFlashInterval > 0.2f)
                {
                    lightFlashInterval = 0f;
                    turnLightR.SetActive(!turnLightR.activeSelf);
                }
                break;
            default:
                CheckDodge();
                break;
        }
        // A flashing car always outruns the player by 10 units per second, whatever its lane
        // speed.
        if (flashing)
        {
            Speed = Game.Instance.moveSpeed.z + 10;
        }
        CurPos.z += Speed * Time.deltaTime;
        transform.position = CurPos;
    }

    /// <summary>
    /// Looks for another car in the normal state that is within 0.5 in x and strictly ahead by less
    /// than 0.4 * npcRowDis (for example, 8 when npcRowDis is 20). In that case it starts a lane
    /// change. updateRoadIdx runs without resetting the position, so only the target lane changes
    /// and Update performs the slide. It returns true on the first trigger.
    /// </summary>
    protected bool CheckDodge()
    {
        Car temp = null;
        float radius = Global.instance.npcRowDis * 0.4f;
        float posZ;
        float posX;
        int i;
        Vector3 mycarPos = Game.Instance.mycarTrans.position;
        posZ = mycarPos.z;
        Vector3 tmpPos = transform.position;
        posX = tmpPos.x;
        for (i = activeCars.Count - 1; i >= 0; i--)
        {
            temp = activeCars[i];
            if (temp == null || temp.transform == null)
            {
                activeCars.RemoveAt(i);
                continue;
            }
            if (!temp.isCarCanCheck())
                continue;

            if (temp != this && temp.state == ST_NORMAL)
            {
                // posXDis is reused below for the z gap.
                float posXDis = temp.GetX() - posX;
                if (Mathf.Abs(posXDis) < 0.5f)
                {
                    posXDis = temp.GetZ() - transform.position.z;
                    if (posXDis < radius && posXDis > 0)
                    {
                        // From the last lane the car can only go left, and from lane 0 only right.
                        // Anywhere else it picks a side at 50/50. Left means a lower lane index
                        // and decreasing x.
                        if (curRoadIdx >= Global.CAR_ROAD_POS_IDX.Length - 1)
                        {

                            updateRoadIdx(curRoadIdx - 1, false);
                            state = ST_TURN_LEFT;
                        }
                        else if(curRoadIdx <= 0)
                        {
                            updateRoadIdx(curRoadIdx + 1, false);
                            state = ST_TURN_RIGHT;
                        }
                        else if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
                        {
                            updateRoadIdx(curRoadIdx - 1, false);
                            state = ST_TURN_LEFT;
                        }
                        else
                        {
                            updateRoadIdx(curRoadIdx + 1, false);
                            state = ST_TURN_RIGHT;
                        }
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Removes the car from the registry, deactivates it and strips any crash Rigidbody. Nulling
    /// transform makes a repeated Dispose skip this block and lets the static loops prune stale
    /// references. The Unity bool check is also false for a destroyed transform.
    /// </summary>
    public override void Dispose()
    {
        activeCars.Remove(this);

        if (transform)
        {
            SetActive(false);
            IsCollider = false;

            Rigidbody rb = transform.GetComponent<Rigidbody>();
            if (rb != null)
            {
                GameObject.Destroy(rb);
            }
            transform = null;
        }
    }

    public override void SetActive(bool value)
    {
        base.SetActive(value);
        // Resets the tilt so a reused car never keeps a lane-change rotation.
        transform.eulerAngles = originRotation[transform.name];
        collider.enabled = value;
        // Deactivating does not remove the car from activeCars. Only Dispose does that.
        if (value && !activeCars.Contains(this))
        {
            activeCars.Add(this);
        }
    }

    /// <summary>
    /// Tests the given collider's world-space bounding box against each checkable, non-flashing
    /// car. Below safeSpeed the hit car starts flashing, which excludes it from later tests, and
    /// the player slows down; checking continues and the method returns false. At or above
    /// safeSpeed the car freezes, every checkable car gets a Rigidbody, and the method returns
    /// true.
    /// </summary>
    public static bool HitTestWithActiveCars(Collider collider)
    {
        Car temp = null;
        for (int i = activeCars.Count - 1; i >= 0; i--)
        {
            temp = activeCars[i];
            if (temp == null || temp.transform == null)
            {
                activeCars.RemoveAt(i);
                continue;
            }
            if (temp.flashing)
            {
                continue;
            }
            if (!temp.isCarCanCheck())
                continue;
            if (temp.collider.bounds.Intersects(collider.bounds))
            {
                if (Game.Instance.moveSpeed.z < Global.instance.safeSpeed)
                {
                    temp.flashCar();
                    Game.Instance.curSpeedState = Game.SPEED_STATE.SLOW_DOWN;
                    Game.Instance.shakeCam(1);
                }
                else
                {
                    temp.IsCollider = true;
                    temp.Speed = 0;
                    AddRigidOnActiveCars();
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the first car, scanning from the end of the list, that the player has passed in z
    /// and that has not been reported before. It marks that car so each car is reported at most
    /// once. Returns null if no car qualifies.
    /// </summary>
    public static Transform IsOvertake(Transform myCar)
    {
        Car temp = null;
        for (int i = activeCars.Count - 1; i >= 0; i--)
        {
            temp = activeCars[i];
            if (temp == null || temp.transform == null)
            {
                activeCars.RemoveAt(i);
                continue;
            }
            if (!temp.isCarCanCheck())
                continue;
            Vector3 tmpPos = myCar.position;
            if (tmpPos.z > temp.transform.position.z && !temp.isOvertaked)
            {
                temp.isOvertaked = true;
                return temp.transform;
            }
        }
        return null;
    }

    /// <summary>
    /// Only cars that pass isCarCanCheck, meaning those no more than 300 ahead of the player,
    /// become physical.
    /// </summary>
    public static void AddRigidOnActiveCars()
    {
        Car temp = null;
        for (int i = activeCars.Count - 1; i >= 0; i--)
        {
            temp = activeCars[i];
            if (temp == null || temp.transform == null)
            {
                activeCars.RemoveAt(i);
                continue;
            }
            if (!temp.isCarCanCheck())
                continue;
            AddRigidOnCar(temp);
        }
    }

    /// <summary>
    /// Reuses an existing Rigidbody if one is present, so repeated calls never stack components.
    /// Either way it sets mass 3 and drag 2.
    /// </summary>
    public static Rigidbody AddRigidOnCar(Car car)
    {
        if (car == null || car.transform == null)
            return null;
        Rigidbody rigdbody = car.transform.GetComponent<Rigidbody>();
        if(rigdbody == null)
            rigdbody = car.transform.gameObject.AddComponent<Rigidbody>();
        rigdbody.mass = 3;
        rigdbody.drag = 2;
        return rigdbody;
    }

    /// <summary>
    /// Per-frame driver for all cars. A non-police car at or behind outSign is disposed instead of
    /// updated. Police cars are never culled here.
    /// </summary>
    public static void UpdateActiveCars(float outSign)
    {
        Car temp = null;
        for (int i = activeCars.Count - 1; i >= 0; i--)
        {
            temp = activeCars[i];
            if (temp == null || temp.transform == null)
            {
                activeCars.RemoveAt(i);
                continue;
            }
            if (!temp.isPolice)
            {
                if (temp.transform.position.z <= outSign)
                {
                    temp.Dispose();
                    continue;
                }
            }
            temp.Update();
        }
    }

    public static void ClearActiveCars()
    {
        Car temp = null;
        for (int i = activeCars.Count - 1; i >= 0; i--)
        {
            temp = activeCars[i];
            if (temp == null || temp.transform == null)
            {
                activeCars.RemoveAt(i);
                continue;
            }
            temp.Dispose();
        }
        // Clear empties the list even if some Dispose call left an entry behind.
        activeCars.Clear();
    }

    /// <summary>
    /// idx must be a valid index into CAR_ROAD_POS_IDX. The offset is +0.5 for lane values of 0 or
    /// less and -0.5 for positive ones. For example, a value of 2 gives (2 - 0.5) * 4.2 = 6.3 and
    /// -1 gives (-1 + 0.5) * 4.2 = -2.1.
    /// </summary>
    public void updateRoadIdx(int idx, bool resetPos)
    {
        curRoadIdx = idx;
        roadPosIdxOffset = 0.5f;
        int roadIdx = Global.CAR_ROAD_POS_IDX[idx];
        if (roadIdx > 0)
            roadPosIdxOffset *= -1;
        if (resetPos)
        {
            SetX((roadIdx + roadPosIdxOffset) * 4.2f, false);
        }
    }

    /// <summary>
    /// The speed is the selected player car's minSpeed plus npcPerRoadSpeed for each lane index,
    /// counting from 1. For example, minSpeed 10, per-lane 2 and lane 2 give 10 + 2 * 3 = 16, so
    /// higher lane indices drive faster.
    /// </summary>
    public float getCarRoadSpeed()
    {
        float speed = Global.instance.myCars[LocalDB.selectCar].minSpeed + Global.instance.npcPerRoadSpeed * (curRoadIdx + 1);
        return speed;
    }

    /// <summary>
    /// Uses the same formula as updateRoadIdx, with the offset stored there, so it returns the x
    /// that the lane slide aims for.
    /// </summary>
    public float getCarRoadPosX()
    {
        float posX = (Global.CAR_ROAD_POS_IDX[curRoadIdx] + roadPosIdxOffset) * 4.2f;
        return posX;
    }

    /// <summary>
    /// Repeated calls while flashing are ignored. After 1.5 s the car stops flashing and is
    /// disposed, while Update blinks it in the meantime.
    /// </summary>
    public void flashCar()
    {
        if (flashing)
            return;
        flashing = true;
        carFlashInterval = 0;
        DelayInvoke.delayDo(() => {
            flashing = false;
            Dispose();
        }, 1.5f);
    }

    /// <summary>
    /// Cars behind the player always pass. Only cars more than 300 ahead are excluded.
    /// </summary>
    public bool isCarCanCheck()
    {
        Vector3 pos = transform.position;
        if (pos.z - Game.Instance.mycarTrans.position.z > 300)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns -1 for left, 1 for right and 0 to stay. It scans other live cars within 15 in z. One
    /// within 2.1 in x counts as a car in this lane. Cars closer in z than this car's collider
    /// length block a side when they are within 5.2 in x on that side. Because disPos is this minus
    /// other, a non-negative x means the other car sits at lower x, which is the left.
    /// </summary>
    public int checkShouldTurn(bool forceTurn = false)
    {
        int dir = 0;
        Vector3 tmpPos = transform.position;
        Vector3 pos;
        Car temp = null;
        bool canTurnLeft = true;
        bool canTurnRight = true;
        bool carInFront = forceTurn;//检查是否可以变道，本车道前一定距离如果没有其它车辆，则不换道
        Vector3 disPos;
        float checkCarDisZ = collider.size.z;
        for (int i = activeCars.Count - 1; i >= 0; i--)
        {
            temp = activeCars[i];
            if (temp != this && temp.active && !temp.IsCollider && !temp.flashing)
            {
                pos = temp.transform.position;
                disPos = tmpPos - pos;
                if (disPos.z > -15f && Mathf.Abs(disPos.z) < 15)
                {
                    if (Mathf.Abs(disPos.x) < 2.1f)
                    {
                        carInFront = true;
                    }
                    if (disPos.z > -checkCarDisZ && Mathf.Abs(disPos.z) < checkCarDisZ)
                    {
                        if (disPos.x >= 0 && disPos.x < 5.2f)
                        {
                            canTurnLeft = false;
                        }
                        if (disPos.x <= 0 && disPos.x > -5.2f)
                        {
                            canTurnRight = false;
                        }
                    }
                }
            }
        }
        if (carInFront)
        {
            // This overwrites curRoadIdx with the lane nearest the car's actual x before the lane
            // limits are applied.
            curRoadIdx = convertPosToRoadIdx(transform.position);
            if (curRoadIdx == 0)
                canTurnLeft = false;
            else if (curRoadIdx == Global.CAR_ROAD_POS_IDX.Length - 1)
                canTurnRight = false;
            //可以两侧变道时随机选择车道
            if (canTurnLeft && canTurnRight)
            {
                // Range(1, 10) returns an integer from 1 to 9, so the left/right pick is 4/9
                // versus 5/9 rather than even.
                if (UnityEngine.Random.Range(1, 10) < 5)
                {
                    dir = 1;
                }
                else
                {
                    dir = -1;
                }
                // When forced and both sides are free, the car steers toward the player's lane. It
                // returns 0 if it already shares that lane.
                if (forceTurn)
                {
                    int idx = convertPosToRoadIdx(Game.Instance.mycarTrans.position);
                    if (idx > curRoadIdx)
                        dir = 1;
                    else if (idx < curRoadIdx)
                        dir = -1;
                    else
                        dir = 0;
                }
            }
            //只可以单侧变道选择其中一侧
            else if (canTurnLeft)
            {
                dir = -1;
            }
            else if (canTurnRight)
            {
                dir = 1;
            }
            //不可以变道则正常行驶
        }
        return dir;
    }

    /// <summary>
    /// Returns the index of the lane centre nearest pos.x, using the same offset rule as
    /// updateRoadIdx. Because the comparison is strict and the loop runs downward, ties keep the
    /// higher index. If the position is 42 or more from every centre, the result is 0.
    /// </summary>
    public int convertPosToRoadIdx(Vector3 pos)
    {
        int idx = 0;
        float minPos = 42f;
        float tempMinPos = 0;
        float roadOffset = 0;
        for (int i = Global.CAR_ROAD_POS_IDX.Length - 1; i >= 0; i--)
        {
            int roadIdx = Global.CAR_ROAD_POS_IDX[i];
            if (roadIdx > 0)
                roadOffset = -0.5f;
            else
                roadOffset = 0.5f;
            tempMinPos = Mathf.Abs(pos.x - ((Global.CAR_ROAD_POS_IDX[i] + roadOffset) * 4.2f));
            if (tempMinPos < minPos)
            {
                minPos = tempMinPos;
                idx = i;
            }
        }
        return idx;
    }

    /// <summary>
    /// Starts at most one forced lane change among cars driving straight 50 to 100 ahead of the
    /// player; returns whether one began.
    /// </summary>
    public static bool randomNpcTurn()
    {
        bool turned = false;
        float minDisZ = 50;
        float maxDisZ = 100;
        List<Car> tempCars = new List<Car>();
        Car temp = null;
        float posZ;
        float disZ;
        int i;
        int j;
        float tmpFloat;
        Vector3 mycarPos = Game.Instance.mycarTrans.position;
        posZ = mycarPos.z;
        disZ = 0;
        for (i = activeCars.Count - 1; i >= 0; i--)
        {
            temp = activeCars[i];
            // Candidates must be live, uncrashed, not flashing and driving straight.
            if (temp.transform != null && temp.active && !temp.IsCollider && !temp.flashing && temp.state == ST_NORMAL)
            {
                disZ = temp.transform.position.z - posZ;
                if (disZ > minDisZ && disZ < maxDisZ)
                {
                    tempCars.Add(temp);
                }
            }
        }
        // tempCars was filled in reverse, so walking it backwards tests cars in activeCars order.
        for (j = tempCars.Count - 1; j >= 0; j--)
        {
            temp = tempCars[j];
            // The direction is held in a float but is always -1, 0 or 1.
            tmpFloat = temp.checkShouldTurn(true);
            if (tmpFloat != 0)
            {
                if (tmpFloat == 1)
                {
                    temp.updateRoadIdx(temp.curRoadIdx + 1, false);
                    temp.state = ST_TURN_RIGHT;
                }
                else
                {
                    temp.updateRoadIdx(temp.curRoadIdx - 1, false);
                    temp.state = ST_TURN_LEFT;
                }
                turned = true;
                break;
            }
        }
        return turned;
    }

    /// <summary>
    /// Numerically these values match the ST_ codes, but only Turn uses them.
    /// </summary>
    public enum TURN_DIR
    {
        NORMAL = 0,
        LEFT = 1,
        RIGHT = 2
    }
}
