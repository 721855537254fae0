using System;
using UnityEngine;
using Random = UnityEngine.Random;

[AddComponentMenu("IceEngine/UI/NGUI/IceSlot")]
[ExecuteInEditMode]
public class IceSlot : MonoBehaviour {
    public float StartSpeed = 60;
    public float Duration = 5;

    public Vector3 ItemOffset = Vector3.zero;
    public float ItemHeight;
    public Transform[] Items;
    public float[] Rates;
    public float StopSpeed = 6;

    public bool Reposition = false;

    IceMoveItem Item;
    Action onComplete;
    int stopIdx = -1;
    bool HasStart = false;
    float speed;
    float speedAcc;

	/// <summary>
	/// Builds a doubly linked chain in array order, so each item's Id is its index in Items. Re-run
	/// when Reposition is set.
	/// </summary>
	void Start () {
        if (Items.Length != Rates.Length)
        {
            Debug.LogError("Items's Length must equals Rates's Length.");
        }
        int idx = 0;
        Item = null;
        IceMoveItem newItem = null;
        foreach (Transform t in Items) {
            newItem = new IceMoveItem(t, idx++, ItemHeight, ItemHeight, ItemOffset, CommonEnum.DIR.UP, null);
            if (Item != null)
            {
                Item.Next = newItem;
                newItem.Prev = Item;
            }
            Item = newItem;
        }
        // Duration is kept at 1 or more; StartRoll decelerates over Duration - 1 seconds.
        Duration = Duration < 1 ? 1 : Duration;
        Item = Item.First;
        Item.Reset();
        gameObject.SetActiveRecursively(true);
	}

    void Update()
    {
        if (Reposition)
        {
            Start();
            Reposition = false;
        }
        if (HasStart)
        {
            // Walks from the last item backward, moving each down. An item that drops below
            // -ItemHeight is relinked to the end.
            Item = Item.Last;
            //向下移动
            Item.Move(-speed);
            while (Item.Prev != null)
            {
                Item = Item.Prev;
                //向下移动
                Item.Move(-speed);
                //如果超出则回到顶点
                if (Item.Trans.localPosition.y < -ItemHeight)
                {
                    //最下放一个最上
                    Item.MoveToLast();
                    // Relinked after the last row, which has moved already: the walk is done.
                    break;
                }
            }
            // Decelerates linearly until StopSpeed, then holds that speed until the chosen item
            // comes first.
            if (speed > StopSpeed)
            {
                speed -= speedAcc;
            }
            else
            {
                Item = Item.First;
                if (Item.Id == stopIdx)
                {
                    // The chosen item, first and below y = 0, keeps slowing until it turns back
                    // up; once no more than stopSpeed below 0, it snaps to y = 0 and onComplete
                    // fires once.
                    Vector3 pos = Item.Trans.localPosition;
                    float stopSpeed = StopSpeed * 0.2f;
                    if (pos.y >= -stopSpeed)
                    {
                        pos.y = 0;
                        Item.Trans.localPosition = pos;
                        Item.Reset();
                        HasStart = false;
                        if (onComplete != null)
                        {

                            onComplete();
                        }
                    }
                    //慢慢减速
                    speed -= stopSpeed;
                }
                else
                {
                    speed = StopSpeed;
                }
            }
        }
    }
    /// <summary>
    /// 开始摇奖，并且返回结果序号,负数表示随机
    /// </summary>
    public int StartRoll(float Speed = -1, Action onComplete = null, int idx = -1)
    {
        speed = Speed < 0 ? StartSpeed : Speed;
        this.onComplete = onComplete;
        // Per-frame decrement using this frame's deltaTime. For example, 60 * 0.02 / 4 = 0.3 per
        // frame takes 180 frames to fall from 60 to 6. A Duration of 1 or less drops it in one
        // frame.
        speedAcc = Duration > 1 ? speed * Time.deltaTime / (Duration - 1) : speed;
        if (idx < 0)
        {
            // Weighted pick on cumulative Rates. With Rates {0.2, 0.3, 0.5}, a roll of 0.55 passes
            // 0.2 and 0.5 and stops at index 2.
            float rate = Random.Range(0f, 1f);
            float add = 0;
            int i = 0;
            float rt = 0;
            foreach (float r in Rates)
            {
                rt = r;
                add += rt;
                if (rate <= add)
                {
                    idx = i;
                    break;
                }
                i++;
            }
        }

        // If Rates sum below the roll, falls back to a uniform index. A caller's idx of 0 or more
        // is used unchanged.
        idx = idx >= 0 ? idx : Random.Range(0, Items.Length);
        stopIdx = idx;
        HasStart = true;
        return stopIdx;
    }
}
