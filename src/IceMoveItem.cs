using UnityEngine;

/// <summary>
/// One row of a doubly linked chain. Along dir each row sits one step past the row before it, in
/// local coordinates: height on y for UP/DOWN, width on x for LEFT/RIGHT, plus offset.
/// </summary>
public class IceMoveItem
{
    public readonly Transform Trans;
    public readonly int Id;
    public IceMoveItem Next;
    public IceMoveItem Prev;

    private readonly CommonEnum.DIR dir;
    private readonly Vector3 step;

    /// <summary>
    /// Links the new row after prev (none when prev is null).
    /// </summary>
    public IceMoveItem(Transform trans, int id, float width, float height, Vector3 offset, CommonEnum.DIR dir, IceMoveItem prev)
    {
        Trans = trans;
        Id = id;
        this.dir = dir;
        switch (dir)
        {
            case CommonEnum.DIR.UP:
                step = new Vector3(0, height, 0);
                break;
            case CommonEnum.DIR.DOWN:
                step = new Vector3(0, -height, 0);
                break;
            case CommonEnum.DIR.LEFT:
                step = new Vector3(-width, 0, 0);
                break;
            default:
                step = new Vector3(width, 0, 0);
                break;
        }
        step += offset;
        if (prev != null)
        {
            prev.Next = this;
            Prev = prev;
        }
    }

    public IceMoveItem First
    {
        get
        {
            IceMoveItem item = this;
            while (item.Prev != null)
                item = item.Prev;
            return item;
        }
    }

    public IceMoveItem Last
    {
        get
        {
            IceMoveItem item = this;
            while (item.Next != null)
                item = item.Next;
            return item;
        }
    }

    /// <summary>
    /// Lays the chain out from First, which keeps its place.
    /// </summary>
    public void Reset()
    {
        for (IceMoveItem item = First; item.Next != null; item = item.Next)
            item.Next.Trans.localPosition = item.Trans.localPosition + item.Next.step;
    }

    /// <summary>
    /// Moves this row by delta on its axis (y for UP/DOWN, x for LEFT/RIGHT).
    /// </summary>
    public void Move(float delta)
    {
        Vector3 pos = Trans.localPosition;
        if (dir == CommonEnum.DIR.UP || dir == CommonEnum.DIR.DOWN)
            pos.y += delta;
        else
            pos.x += delta;
        Trans.localPosition = pos;
    }

    /// <summary>
    /// Relinks this row after the last one and places it one step past it.
    /// </summary>
    public void MoveToLast()
    {
        IceMoveItem last = Last;
        if (last == this)
            return;
        Unlink();
        last.Next = this;
        Prev = last;
        Trans.localPosition = last.Trans.localPosition + step;
    }

    /// <summary>
    /// Relinks this row before the first one and places it one step ahead of it.
    /// </summary>
    public void MoveToFirst()
    {
        IceMoveItem first = First;
        if (first == this)
            return;
        Unlink();
        first.Prev = this;
        Next = first;
        Trans.localPosition = first.Trans.localPosition - step;
    }

    /// <summary>
    /// Destroys every row's object and unlinks the chain.
    /// </summary>
    public void DistroyAll()
    {
        IceMoveItem item = First;
        while (item != null)
        {
            IceMoveItem next = item.Next;
            Object.Destroy(item.Trans.gameObject);
            item.Prev = null;
            item.Next = null;
            item = next;
        }
    }

    private void Unlink()
    {
        if (Prev != null)
            Prev.Next = Next;
        if (Next != null)
            Next.Prev = Prev;
        Prev = null;
        Next = null;
    }
}
