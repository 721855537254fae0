/*
 * Drives a police car that hunts the player's car through a state machine. Active spawns it behind
 * the player in a random lane once a shared cooldown has passed, and Update, run each frame, moves
 * it from idle to chase, overtake and a blocking state ahead, with turn states easing it between
 * lanes before returning to the previous state. The state setter applies each state's speed, siren
 * and turn once per change. Falling over 300 units behind disposes it, and hitting another active
 * car stops both and knocks this one aside with a Rigidbody.
 */
using UnityEngine;
using IceEngine.Interfaces;
using IceEngine.Patterns;

public class PoliceCar : Car
{
    private const byte ST_TURN_LEFT = 1;
    private const byte ST_TURN_RIGHT = 2;
    private const byte ST_CHASE = 3;
    private const byte ST_OVERTAKE = 4;
    private const byte ST_OVERHEAD = 5;

    private const float CHASE_SPEED_UP = 20f;
    private const float OVERTAKE_ODDS = 0.7f;
    private const float SAFETY_DISTANCE = 10f;
    private const int NOTIFY_PLAY_SFX = 1;

	/// <summary>
	/// Shared by all police cars, so one car's Dispose delays every car's Active by
	/// policeCarActiveInterval.
	/// </summary>
	private static float _lastDeactiveTime;
    private float _keepChaseTime;
    public PoliceCar(Transform trans):base(5, trans)
    {
        SetActive(false);
        
        isPolice = true;
    }

    public override void SetActive(bool value)
    {
        base.SetActive(value);
        if (value)
        {
            soundOff = LocalDB.soundOff;
        }else
        {
            soundOff = true;
        }
    }
    
    /// <summary>
    /// True stops and disables the AudioSource; false enables it and restarts playback from the
    /// start. The object must carry an AudioSource.
    /// </summary>
    public bool soundOff
    {
        set
        {
		    AudioSource sou = transform.GetComponent<AudioSource>();
            if (value)
            {
                sou.Stop();
			    sou.enabled = false;
            }else
            {
                sou.enabled = true;
                if (sou.isPlaying)
                {
                    sou.Stop();
                }
                sou.Play();
            }
        }
    }
    public override byte state
    {
        get
        {
            return _state;
        }
        set
        {
			// Same-state assignments are ignored, so entry effects run once per change.
			if (_state == value) {
				return;
			}
            switch (value)
            {
                case ST_CHASE:
					soundOff = LocalDB.soundOff;
                    Speed = Game.Instance.moveSpeed.z + CHASE_SPEED_UP;
                    break;
                case ST_OVERTAKE:
                    soundOff = LocalDB.soundOff;
                    // The side is a 50/50 pick; OVERTAKE_ODDS only decides whether an overtake
                    // starts.
                    if(Random.Range(0f, 1f) < 0.5f)
                    {
                        Turn(TURN_DIR.LEFT);
                    }else
                    {
                        Turn(TURN_DIR.RIGHT);
                    }
                    break;
                case ST_OVERHEAD:
                    Turn(TURN_DIR.NORMAL);
                    break;
                // Idle and both turn states drop to the selected car's minimum speed.
                default:
                    Speed = Global.instance.myCars[LocalDB.selectCar].minSpeed;
                    break;
            }
            base.state = value;
        }
    }
	protected override void Update () {
        if (!active)
        {
            return;
        }
        if (flashing)
        {
            carFlashInterval += Time.deltaTime;
            if (carFlashInterval > 0.2f)
            {
                carFlashInterval = 0;
                transform.gameObject.SetActive(!transform.gameObject.activeSelf);
            }
        }

        if (IsCollider)
        {
            return;
        }
        

        Transform myCar = Game.Instance.mycarTrans;
        float baseMoveSpd = Game.Instance.moveSpeed.z;
        CurPos = transform.position;
        // Positive distZ means the police car is ahead; e.g. police at z 985 and player at 1000
        // give -15, beyond the 10-unit safety gap.
        float distZ = CurPos.z - myCar.position.z;
        float distX = CurPos.x - myCar.position.x;

        switch (_state)
        {

            case ST_CHASE:
                // Within 10 units behind or anywhere ahead it matches the player's speed, rolls a
                // 70% overtake once the hold time has run out, otherwise holds 2 to 4 seconds
                // more, and leaves the player's lane when sharing it.
                if (distZ > -SAFETY_DISTANCE)
                {
                    Speed = baseMoveSpd;
                    if (Time.time > _keepChaseTime)
                    {
                        if (Random.Range(0f, 1f) < OVERTAKE_ODDS)
                        {
                            state = ST_OVERTAKE;
                        }else
                        {
                            _keepChaseTime = Time.time + Random.Range(2f, 4f);
                        }
                    }
                    takeDifferentRoadToPlayer();
                }
                else
                {
                    Speed = baseMoveSpd + CHASE_SPEED_UP;
                }
                
                break;

            case ST_OVERTAKE:
                if (distZ > 0)
                {
                    // At least 9 units ahead it slides 0.05 per frame toward the player's x and
                    // becomes a blocker once within 0.1; closer than that it runs straight at the
                    // boosted speed to pull further ahead.
                    if (distZ > SAFETY_DISTANCE - 1)
                    {
                        Speed = baseMoveSpd;
                        if (distX > 0.1f)
                        {
                            CurPos.x -= 0.05f;
                            Turn(TURN_DIR.LEFT);
                        }
                        else if (distX < -0.1f)
                        {
                            CurPos.x += 0.05f;
                            Turn(TURN_DIR.RIGHT);
                        }
                        else
                        {
                            state = ST_OVERHEAD;
                        }
                    }else
                    {
                        Turn(TURN_DIR.NORMAL);
                        Speed = baseMoveSpd + CHASE_SPEED_UP;
                    }
                    
                    updateRoadIdx(convertPosToRoadIdx(myCar.position), false);
                }
                else
                {
                    // Still behind: within 14 units it also moves out of the player's lane.
                    if (distZ > -14f)
                    {
                        Speed = baseMoveSpd;
						takeDifferentRoadToPlayer();
                    }
                    Speed = baseMoveSpd + CHASE_SPEED_UP;
                }
                break;
            case ST_OVERHEAD:
                // Blocks ahead at 80% of the player's speed until the player has passed and it
                // sits 0 to 10 units behind, then chases again.
                Speed = baseMoveSpd * 0.8f;
                if(distZ < 0 && distZ > -SAFETY_DISTANCE)
                {
                    state = ST_CHASE;
                }
                break;

            case ST_TURN_LEFT:
                // Eases 10% of the remaining gap per frame, e.g. 0 toward 3 gives 0.3 then 0.57,
                // and snaps once within 0.2.
                CurPos.x = Mathf.Lerp(CurPos.x, getCarRoadPosX(), 0.1f);
                if (Mathf.Abs(CurPos.x - getCarRoadPosX()) < 0.2f)
                {
                    CurPos.x = getCarRoadPosX();
                    state = _preState;
                }
                break;
            case ST_TURN_RIGHT:
                CurPos.x = Mathf.Lerp(CurPos.x, getCarRoadPosX(), 0.1f);
                if (Mathf.Abs(CurPos.x - getCarRoadPosX()) < 0.2f)
                {
                    CurPos.x = getCarRoadPosX();
                    state = _preState;
                }
                break;
            default:
                // Idle cars wait until they drop more than 10 units behind before chasing.
                if (distZ < -SAFETY_DISTANCE && _state != ST_OVERTAKE)
                {
                    state = ST_CHASE;
                }
                break;
        }

        
        CurPos.z += Speed * Time.deltaTime;
        // 更新位置
        transform.position = CurPos;

        
        // A result of 1 starts a right turn into the next lane up, -1 a left turn into the next
        // lane down; other values keep the lane.
        if (_state != ST_TURN_LEFT && _state != ST_TURN_RIGHT)
        {
            // 更新方向
            int turnState = checkShouldTurn(false);
            
            switch (turnState)
            {
                case 1:
                    state = ST_TURN_RIGHT;
                    updateRoadIdx(curRoadIdx + 1 , false);
                    break;
                case -1:
                    state = ST_TURN_LEFT;
                    updateRoadIdx(curRoadIdx - 1 , false);
                    break;
            }
        }
        

        if(Game.Instance.mycarTrans.position.z - CurPos.z > 300)
        {
            IsCollider = true;
            Dispose();
        }
        CheckCollisition();
	}

    /// <summary>
    /// Stops at the first other active car whose box overlaps this one: plays the collision sound,
    /// halts and flashes both, pushes this car 12 along its local z, forward when turning right and
    /// backward otherwise, spins it randomly and resets the state to idle.
    /// </summary>
    void CheckCollisition()
    {
        Car tempCar = null;
        for (int i = activeCars.Count - 1; i >= 0; i--)
        {
            tempCar = activeCars[i];
            if (tempCar != (object)this)
            {
                if (tempCar.collider.bounds.Intersects(collider.bounds))
                {
                    Facade.Instance.SendNotification(NOTIFY_PLAY_SFX, Global.AU_GAME.collision);
                    IsCollider = true;
                    Speed = 0;
                    tempCar.IsCollider = true;
                    tempCar.Speed = 0;

                    tempCar.flashCar();
                    flashCar();
                    AddRigidOnCar(tempCar);
                    
                    
                    Rigidbody rig = transform.GetComponent<Rigidbody>();
                    if (rig == null)
                    {
                        rig = transform.gameObject.AddComponent<Rigidbody>();
                        
                    }
                    rig.AddRelativeForce(new Vector3(0, 0, dir == TURN_DIR.RIGHT ? 12 : -12));
                    rig.AddTorque(new Vector3(0, Random.Range(0, 360), 0));
                    state = 0;

                    break;
                }
            }
        }
    }

    /// <summary>
    /// Ignored during the cooldown or while already active.
    /// </summary>
    public void Active()
    {
        if (Time.time - _lastDeactiveTime < Global.instance.policeCarActiveInterval)
        {
            return;
        }
		if (active) {
			return;
		}
        _state = 0;
        SetActive(true);
		updateRoadIdx (Random.Range (0, Global.CAR_ROAD_POS_IDX.Length), true);
        SetY(originPosY[transform.name], false);
        // Integer Random.Range gives 30 to 99 units behind, and the speed factor is 6, 7 or 8
        // tenths, e.g. a minSpeed of 100 gives 60, 70 or 80.
        SetZ(Game.Instance.mycarTrans.position.z - Random.Range(30, 100), false);
        // 设置初始状态
        Speed = Random.Range(6, 9) * 0.1f * Global.instance.myCars[LocalDB.selectCar].minSpeed;
    }
    public override void Dispose()
    {
        if (transform)
        {
            IsCollider = false;
            _state = 0;
			_lastDeactiveTime = Time.time;
            Rigidbody rig = transform.GetComponent<Rigidbody>();
            if (rig != null)
            {
                // Removes the Rigidbody a collision added, so a reused car moves only by its own
                // code.
                GameObject.Destroy(rig);
			}
            SetActive(false);
        }
    }

	/// <summary>
	/// Within 2.1 units of the player's x, moves one lane further from the player; on an edge lane
	/// it goes two lanes inward instead, e.g. lane 2 of 3 lanes becomes lane 0.
	/// </summary>
	private void takeDifferentRoadToPlayer(){
		
		float distX = transform.position.x - Game.Instance.mycarTrans.position.x;
		if (Mathf.Abs(distX) < 2.1f) {
			int cidx = convertPosToRoadIdx(transform.position);
			if (distX > 0) {
				if(cidx == Global.CAR_ROAD_POS_IDX.Length - 1){
					cidx = cidx - 2;
					state = ST_TURN_LEFT;
				}else{
					cidx++;
					state = ST_TURN_RIGHT;
				}
			} else if (distX < 0) {
				if(cidx == 0){
					cidx = cidx + 2;
					state = ST_TURN_RIGHT;
				}else{
					cidx--;
					state = ST_TURN_LEFT;
				}
			}
			updateRoadIdx (cidx, false);
		}
	}
}
