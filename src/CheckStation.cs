/*
 * A pooled checkpoint that acts once per activation. The player's car entering its trigger refuels
 * it, and either that or the camera passing it spawns the next checkpoint. A crash faster than
 * safeSpeed ends the game. OnEnable clears the flags so a recycled instance works again. recycle
 * returns it to the pool after five seconds, at most once per activation.
 */
using UnityEngine;

public class CheckStation : MonoBehaviour
{
    private Transform trans;
    private bool isTriggerChecked;
    private bool isCrashChecked;
    private bool recycled;

    private void Awake()
    {
        trans = transform;
    }

    private void OnEnable()
    {
        isTriggerChecked = false;
        isCrashChecked = false;
        recycled = false;
    }
    // Update is called once per frame
    void Update()
    {
        if (!isTriggerChecked)
        {
            Vector3 pos = trans.position;
            if (pos.z < Game.Instance.cameraTrans.position.z)
            {
                isTriggerChecked = true;
                Game.Instance.generateCheckStation();
                recycle();
            }
        }
    }

    void OnTriggerEnter(Collider col)
    {
        if (isTriggerChecked)
            return;
        // Only a child collider of the player's car counts. The root transform itself is excluded.
        if (col.transform != Game.Instance.mycarTrans && col.transform.root == Game.Instance.mycarTrans)
        {
            isTriggerChecked = true;
            Game.Instance.refuel();
            Game.Instance.generateCheckStation();
            recycle();
        }
    }

    void OnCollisionEnter(Collision colInfo)
    {
        if (isCrashChecked)
            return;
        if (colInfo.transform.root == Game.Instance.mycarTrans)
        {
            isCrashChecked = true;
            // A speed exactly equal to safeSpeed does not end the game.
            if (Game.Instance.moveSpeed.z > Global.instance.safeSpeed)
            {
                Game.Instance.state = Game.ST_OVER;
            }
            recycle();
        }
    }

    private void recycle()
    {
        if (recycled)
            return;
        recycled = true;
        StartCoroutine(DelayInvoke.start(() =>
        {
            Game.Instance.recycleCheckStation(trans);
        }, 5f));
    }
}
