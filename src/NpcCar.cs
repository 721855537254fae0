/*
 * An NPC car that changes activity only while it still owns a transform, and on disposal gives
 * that transform to the game for recycling.
 */
using UnityEngine;
using IceEngine.Utils;
public class NpcCar : Car
{
    
    public NpcCar(int type, Transform trans)
        : base(type, trans)
    {

    }


    public override void SetActive(bool value)
    {
        if (transform != null)
        {
            base.SetActive(value);
        }
        
    }
    public override void Dispose()
    {
        Game.Instance.recycleNpcCar(transform);
        base.Dispose();
    }

    
}
