/*
 * Wraps a pooled item GameObject: Init preloads one pool per item type, CreateInstance takes an
 * object from pool 300 plus the type and places it, and SetActive(false) or Dispose returns it.
 * Update must be called each frame to spin the item, pull it toward a MoveTo target while the
 * magnet is shown, and, for the giant type, flash a warning on the game screen once. HitTest
 * checks overlap against the item's box until RemoveItemCollider switches it off.
 */
using UnityEngine;
using IceEngine.Patterns;
using IceEngine;
using IceEngine.Interfaces;
using IceEngine.Utils;

public class Item : DeObject
{
    public const int ITEM_STATE_IDLE = 0;
    public const int ITEM_STATE_MOVING = 1;

    private const float rotate_speed = 3f;
    private const float moving_speed = 45;

    private const int POOL_ID_BASE = 300;
    private const int ITEM_TYPE_GIANT = 4;

    /// <summary>
    /// One entry per item type; the first instance's position fixes the height that every later
    /// instance of that type uses.
    /// </summary>
    public static Vector3[] InitPositions = new Vector3[Global.ITEM_NAME.Length];

    public int Type;

    private float item_rotate_angle;

    private bool _isMoving;
    private Transform _moveTarget;

    private bool isShowAttention;

	
    private Item(int type, Vector3 pos, Transform trans) : base(trans)
    {
        Type = type;

        _isMoving = false;
        _moveTarget = null;

        if(InitPositions[type] == Global.ITEM_UNINIT_POS)
        {
            InitPositions[type] = trans.position;
        }

        // Takes x and z from pos and y from the stored entry, e.g. pos (3, 0, 50) with a stored y
        // of 1.2 gives (3, 1.2, 50).
        transform.position = new Vector3(pos.x, InitPositions[type].y, pos.z);
        transform.parent = null;
        SetActive(true);
		collider = transform.GetComponent<BoxCollider>();
		// A pooled object whose box RemoveItemCollider turned off can be hit again.
		if(collider != null){
			collider.enabled = true;
		}
    }

	private BoxCollider collider;
	/// <summary>
	/// Returns false when the object has no BoxCollider, or after RemoveItemCollider turned it
	/// off.
	/// </summary>
	public bool HitTest(Bounds bounds){
		if(collider != null && collider.enabled){
			return collider.bounds.Intersects(bounds);
		}else{
			return false;
		}
	}
    
    public override void SetActive(bool value)
    {
        base.SetActive(value);
        if(!value)
        {
            // Returns the object to its type's pool, e.g. type 2 goes back to pool 302.
            SafeObjPool<GameObject>.Add(POOL_ID_BASE + Type, transform.gameObject);
        }
    }

    public void MoveTo(Transform target)
    {
        if(transform == null)
        {
            return;
        }
        _moveTarget = target;
        _isMoving = true;
	}
    

    public void Update()
    {
        if (transform == null)
        {
            return;
        }
        if(Global.isShowMagnet && _moveTarget != null)
        {
            Vector3 p = _moveTarget.position;
            // Aims 5 units past the target on z; MoveTowards covers at most 45 units per second
            // and never overshoots.
            p.z += 5;
            transform.position = Vector3.MoveTowards(transform.position, p, Time.deltaTime * moving_speed);
        }
        item_rotate_angle += rotate_speed;
        if (item_rotate_angle > 360)
        {
            item_rotate_angle = 0;
        }
		if (Type == ITEM_TYPE_GIANT) {
			if(!isShowAttention){
				Vector3 w = transform.position;
				float d = w.z - Game.Instance.mycarTrans.position.z;
				// Shown once, when the giant is 0 to 400 units ahead of the player's car, e.g.
				// 1350 against 1000 gives 350.
				if(d > 0 && d <= 400){
					isShowAttention = true; 
					GameUI.Instance.ShowAttentionSprite(transform.position.x,true);
					DelayInvoke.delayDo(()=>{
						// Hidden even when the item was disposed before the delay ends, unless the
						// game screen is gone.
						if (GameUI.Instance != null) {
							GameUI.Instance.ShowAttentionSprite(w.x,false);
						}
					}, 2);
				}
			}
		} else {
		   transform.eulerAngles = new Vector3(0, item_rotate_angle, 0);
		}
    }

    public void RemoveItemCollider()
    {
        if (transform != null)
        {
            BoxCollider bc = transform.GetComponent<BoxCollider>();
            if (bc)
            {
                bc.enabled = false;
            }
        }
    }
    public override void Dispose()
    {
        if (transform)
        {
			SetActive(false);
            // Nulling the transform makes a second Dispose, Update and MoveTo do nothing.
            transform = null;
        }
    }

    public bool isMoving
    {
        get { return _isMoving; }
    }

    public static void Init()
    {
        string[] arr = Global.ITEM_NAME;

        for (int i = 0; i < arr.Length; i++)
        {
            int id = POOL_ID_BASE + i;
            int initSize = Global.P_SIZE_ITEM[i];
            SafeObjPool<GameObject>.Init(id, initSize, false);
            for (int j = 0; j < initSize; j++)
            {
                GameObject go = GameScene.LoadGameObject(arr[i]);
                go.SetActive(false);
                SafeObjPool<GameObject>.Add(id, go);
            }
        }
    }

    public static Item CreateInstance(int type, Vector3 pos)
    {
		GameObject go = SafeObjPool<GameObject>.Get(POOL_ID_BASE + type);
        if (go == null)
        {
            // An empty pool yields null, so callers must check the result.
            return null;
        }
        return new Item(type, pos, go.transform);
    }


}
