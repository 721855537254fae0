using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Content that IceScrollPanel scrolls: rows of ItemSize chained in MoveItem.
/// </summary>
public interface IItemLayer
{
    Vector2 ItemSize { get; }

    /// <summary>
    /// The rows whose objects are active, in chain order.
    /// </summary>
    List<Transform> ActiveItems { get; }

    IceMoveItem MoveItem { get; }
}

public interface ITransform
{
    Transform transform { get; }
}
