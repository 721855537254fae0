/*
 * Scrolls an item container inside a UIPanel in two ways. With mouseEnabled, a press that hits the
 * BoxCollider starts a drag that moves ScrollContent with the cursor. On release, the content
 * glides on by tweening the S_X or S_Y property, then tweens back if it ended outside the range
 * from scrollContentStart to scrollContentEnd. With autoScroll, the items of the IItemLayer found
 * on ScrollContent drift by scrollSpeed every frame and are relinked to the other end of the chain
 * as they leave the window.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

/// <summary>
/// Attach to the container that has a UIPanel. Virtual Items in IItemLayer must be scrollable
/// </summary>
[AddComponentMenu("IceEngine/UI/NGUI/IceScrollPanel")]
[RequireComponent(typeof(UIPanel))]
[RequireComponent(typeof(BoxCollider))]
public class IceScrollPanel : IceBehaviour
{
    public enum DebugInfo
    {
        None,
        Gizmos
    }

    public enum SCROLL_STYLE
    {
        HORIZONTAL,
        VERTICAL,
        BOTH
    }

    /// <summary>
    /// Longest glide after a release, in seconds.
    /// </summary>
    private const float MAX_SCROLL_TIME = 0.6f;
    /// <summary>
    /// Rollback duration in seconds: used alone for vertical scrolling and multiplied by
    /// mouseMomentum for horizontal scrolling.
    /// </summary>
    private const float ROLL_BACK_TIME = 0.3f;

    /// <summary> The scrollContent which you want to scroll. the Item MUST put in it, and it can not be null</summary>
    /// <value>Only Transform</value>
    [HideInInspector]
    public Transform ScrollContent;


	/// <summary>
	/// Enables the press, drag and release handling in Update.
	/// </summary>
	[HideInInspector]
	public bool mouseEnabled = false;
	/// <summary>
	/// Enables the per-frame item wrapping at the end of Update; it needs the layer's MoveItem
	/// chain.
	/// </summary>
	[HideInInspector]
	public bool autoScroll = false;
	
	[SerializeField][HideInInspector]
    DebugInfo mDebugInfo = DebugInfo.Gizmos;
	
	public SCROLL_STYLE ScrollType = SCROLL_STYLE.VERTICAL;
	/// <summary>
	/// Scales the glide distance after a release, and also the horizontal rollback time.
	/// </summary>
	[HideInInspector]
    public float mouseMomentum = 3f;
	/// <summary>
	/// Distance added to each item's position per frame in auto scroll; its sign sets the direction
	/// and which edge wraps.
	/// </summary>
	[HideInInspector]
    public float scrollSpeed = 3f;
    /// <summary>
    /// Turns release speed into glide time: time = (|speed| * speedRate) squared, at most
    /// MAX_SCROLL_TIME.
    /// </summary>
    public float speedRate = 0.01f;

    /// <summary>
    /// Size of the visible window in content units; it sets how many items fit (showCount) and the
    /// auto-scroll wrap bounds.
    /// </summary>
    public Vector2 activeArea = Vector2.zero;
    /// <summary>
    /// Chooses endDir and, in auto scroll, which end of the chain a wrapped item is moved to.
    /// </summary>
    public bool itemPosDecrease = true;


    bool mouseDown;
    BoxCollider bc;

    Vector3 mousePosition;
    /// <summary>
    /// Cursor position and realtime at the press, used to compute the release speed.
    /// </summary>
    Vector3 mouseDownPosition;
    float mouseDownTime;

    /// <summary>
    /// Content position minus cursor position at the press; adding it to the live cursor keeps the
    /// same offset between content and cursor while dragging.
    /// </summary>
    Vector3 contentOffset;
    /// <summary>
    /// Content position when Start ran; one end of the allowed scroll range.
    /// </summary>
    Vector2 scrollContentStart;
    /// <summary>
    /// Other end of the range, recomputed at each press from the active item count.
    /// </summary>
    Vector2 scrollContentEnd;

    /// <summary>
    /// How many items fit in activeArea along the scroll axis, as a fraction.
    /// </summary>
    float showCount = 1;
    /// <summary>
    /// +1 or -1: the sign of the offset from scrollContentStart to scrollContentEnd.
    /// </summary>
    int endDir = 1;
    IItemLayer layer;
    public Camera viewCamera;

    public DebugInfo debugInfo
    {
        get
        {
            return mDebugInfo;
        }
        set
        {
            if (mDebugInfo != value)
                mDebugInfo = value;
        }
    }

	/// <summary>
	/// Falls back to the main camera, caches the collider, takes the first MonoBehaviour on
	/// ScrollContent that implements IItemLayer and records the content's start position; if none
	/// is found, layer stays null.
	/// </summary>
	void Start ()
	{
        if (viewCamera == null)
        {
            viewCamera = Camera.main;
        }
		bc = GetComponent<BoxCollider>();
        if (ScrollContent == null)
        {
            Debug.LogError("You mast first set the scroll content object!");
        }
        else
        {
            MonoBehaviour[] monos = ScrollContent.GetComponents<MonoBehaviour>();
            bool logError = true;
            foreach (MonoBehaviour m in monos)
            {
                if (m is IItemLayer)
                {
                    layer = m as IItemLayer;
                    scrollContentStart = new Vector2(ScrollContent.localPosition.x, ScrollContent.localPosition.y);
                    logError = false;
                    break;
                }
            }
            if (logError)
            {
                Debug.LogError("The scroll content object must add the component that implements the interface IItemLayer !");
            }
            else
            {
                // For example, an activeArea.y of 300 with items 60 high gives showCount 5; BOTH
                // uses the vertical axis.
                showCount = ScrollType == SCROLL_STYLE.HORIZONTAL ? activeArea.x / layer.ItemSize.x : activeArea.y / layer.ItemSize.y;
            }
        }
        if (itemPosDecrease)
        {
            endDir = 1;
        }
        else
        {
            endDir = -1;
        }
    }
	
	void Update ()
	{
		if(mouseEnabled)
		{
			mousePosition = Input.mousePosition;
			mousePosition.z = 100;
				
			// While the button is held, the content follows the cursor on one axis; BOTH is
			// handled as vertical.
			if (mouseDown)
			{
				if(ScrollType == SCROLL_STYLE.HORIZONTAL)
                {
					S_X = mousePosition.x + contentOffset.x;
				}
                else
                {
                    S_Y = mousePosition.y + contentOffset.y;
				}
	
				// On release, the speed is the cursor's travel since the press divided by the
				// elapsed seconds, in screen pixels per second.
				if (Input.GetMouseButtonUp(0))
				{
					mouseDown = false;
	
                    float speed = 0;
                    float time = 0;
                    float offset = 0;

                    if (ScrollType == SCROLL_STYLE.HORIZONTAL)
                    {
                        speed = (mousePosition.x - mouseDownPosition.x) / (Time.realtimeSinceStartup - mouseDownTime);

                        // A still release glides for no time, so that content a press stopped
                        // past a bound still rolls back.
                        {
                            // For example, speed 50 with speedRate 0.01 gives 0.5, squared 0.25 s;
                            // speed 500 gives 25, capped to 0.6 s.
                            time = (speed < 0 ? -speed : speed) * speedRate;
                            time = time * time;
                            time = time > MAX_SCROLL_TIME ? MAX_SCROLL_TIME : time;

                            // Glide distance is mouseMomentum * speed * time, added to the current
                            // position: 3 * 50 * 0.25 = 37.5 units past it.
                            offset = mouseMomentum * speed * time + ScrollContent.localPosition.x;

                            // Tweens the S_X property of this component, so the content moves
                            // through the setter; the callback runs when the glide ends.
                            Go.to(this, time,
                            new GoTweenConfig()
                            .floatProp("S_X", offset)
                                .onComplete(delegate(AbstractGoTween twl)
                                {
                                    Vector3 lp = ScrollContent.localPosition;
                                    // With endDir 1 the allowed range runs from start up to end,
                                    // and with -1 from start down to end; a position outside it
                                    // tweens back to the bound it crossed.
                                    if (endDir > 0)
                                    {
                                        if (lp.x < scrollContentStart.x)
                                        {
                                            // Here the rollback lasts mouseMomentum *
                                            // ROLL_BACK_TIME, which is 0.9 s with the defaults.
                                            Go.to(this, mouseMomentum * ROLL_BACK_TIME, new GoTweenConfig().floatProp("S_X", scrollContentStart.x));
                                        }
                                        else if (lp.x > scrollContentEnd.x)
                                        {
                                            Go.to(this, mouseMomentum * ROLL_BACK_TIME, new GoTweenConfig().floatProp("S_X", scrollContentEnd.x));
                                        }
                                    }
                                    else
                                    {
                                        if (lp.x > scrollContentStart.x)
                                        {
                                            Go.to(this, mouseMomentum * ROLL_BACK_TIME, new GoTweenConfig().floatProp("S_X", scrollContentStart.x));
                                        }
                                        else if (lp.x < scrollContentEnd.x)
                                        {
                                            Go.to(this, mouseMomentum * ROLL_BACK_TIME, new GoTweenConfig().floatProp("S_X", scrollContentEnd.x));
                                        }
                                    }
                                })
                            );
                        }
                    }
                    else
                    {
                        // Same as the horizontal case on the y axis, except that rollbacks last
                        // ROLL_BACK_TIME alone.
                        speed = (mousePosition.y - mouseDownPosition.y) / (Time.realtimeSinceStartup - mouseDownTime);

                        {
                            time = (speed < 0 ? -speed : speed) * speedRate;
                            time = time * time;
                            time = time > MAX_SCROLL_TIME? MAX_SCROLL_TIME: time;

                            offset = mouseMomentum * speed * time + ScrollContent.localPosition.y;

                            Go.to(this, time, 
                                new GoTweenConfig()
                                .floatProp("S_Y", offset)
                                    .onComplete(delegate(AbstractGoTween twl)
                                    {
					                    Vector3 lp = ScrollContent.localPosition;
                                        if (endDir > 0)
                                        {
                                            if (lp.y < scrollContentStart.y)
                                            {
                                                Go.to(this, ROLL_BACK_TIME, new GoTweenConfig().floatProp("S_Y", scrollContentStart.y));
                                            }
                                            else if (lp.y > scrollContentEnd.y)
                                            {
                                                Go.to(this, ROLL_BACK_TIME, new GoTweenConfig().floatProp("S_Y", scrollContentEnd.y));
                                            }
                                        }
                                        else
                                        {
                                            if (lp.y > scrollContentStart.y)
                                            {
                                                Go.to(this, ROLL_BACK_TIME, new GoTweenConfig().floatProp("S_Y", scrollContentStart.y));
                                            }
                                            else if (lp.y < scrollContentEnd.y)
                                            {
                                                Go.to(this, ROLL_BACK_TIME, new GoTweenConfig().floatProp("S_Y", scrollContentEnd.y));
                                            }
                                        }
                                    })
                            );
                        }
                    }
				}
			}
			else if (Input.GetMouseButtonDown(0)) 
			{
                // A press counts only when the ray from viewCamera through the cursor hits this
                // object's BoxCollider.
                if (bc.bounds.IntersectRay(viewCamera.ScreenPointToRay(mousePosition)))
				{
					mouseDown = true;
					mouseDownPosition = mousePosition;
					// A glide or rollback still running stops, so that it does not move the content
					// away from the cursor.
					Go.killAllTweensWithTarget(this);
					
					contentOffset = ScrollContent.localPosition - mouseDownPosition;
					mouseDownTime = Time.realtimeSinceStartup;

                    // The end bound is recomputed here because the active item count can change
                    // between drags; it reads layer, which Start sets.
                    float showCnt = layer.ActiveItems.Count - showCount;
                    if (showCnt > 0)
                    {
                        // For example, 8 active items and showCount 5 give 3, so with items of
                        // size (100, 60) and endDir 1 the end is start + (300, 180); both axes are
                        // scaled, though only one is used.
                        scrollContentEnd = scrollContentStart + layer.ItemSize * showCnt * endDir;
                    }
                    else
                    {
                        // With no more items than fit, the range collapses to the start, so any
                        // glide rolls back to it.
                        scrollContentEnd = scrollContentStart;
                    }
				}
            }
		}

        // Auto scroll wraps items instead of moving the content. An item that leaves the window on
        // the trailing side is relinked to the opposite end (the first row's end when itemPosDecrease).
        if (autoScroll && layer != null && layer.MoveItem != null)
        {
            IceMoveItem iTemp = layer.MoveItem.First;
            // Read before a row is relinked, so that every row moves once a frame.
            IceMoveItem next;
            Vector3 pos = Vector3.zero;
            float minc = 0;
            float maxc = 0;

            if (ScrollType == SCROLL_STYLE.HORIZONTAL)
            {
                // Items wrap once their position passes half the window plus half an item: an
                // activeArea.x of 400 with width 100 gives bounds -250 and 250.
                float offset = (activeArea.x + layer.ItemSize.x) * 0.5f;
                minc = -offset;
                maxc = offset;

                while (iTemp != null)
                {
                    next = iTemp.Next;
                    pos = iTemp.Trans.localPosition;
                    // Only the edge the items move towards is checked; a wrapped item is not moved
                    // this frame.
                    if (scrollSpeed < 0 && pos.x < minc)
                    {
                        if (itemPosDecrease) iTemp.MoveToFirst(); else iTemp.MoveToLast();
                    }
                    else if (scrollSpeed > 0 && pos.x > maxc)
                    {
                        if (itemPosDecrease) iTemp.MoveToLast(); else iTemp.MoveToFirst();
                    }
                    else
                    {
                        pos.x += scrollSpeed;
                        iTemp.Trans.localPosition = pos;
                    }

                    iTemp = next;
                }
            }
            else
            {
                float offset = (activeArea.y + layer.ItemSize.y) * 0.5f;
                minc = -offset;
                maxc = offset;

                while(iTemp != null)
                {
                    next = iTemp.Next;
                    pos = iTemp.Trans.localPosition;
                    if(scrollSpeed < 0 && pos.y < minc)
                    {
                        if (itemPosDecrease) iTemp.MoveToFirst(); else iTemp.MoveToLast();
                    }
                    else if(scrollSpeed > 0 && pos.y > maxc)
                    {
                        if (itemPosDecrease) iTemp.MoveToLast(); else iTemp.MoveToFirst();
                    }
                    else
                    {
                        pos.y += scrollSpeed;
                        iTemp.Trans.localPosition = pos;
                    }
					
					iTemp = next;
                }
            }
        }
	}

	/// <summary>
	/// Tween and drag target for the content's x; reads and writes ScrollContent.localPosition
	/// directly.
	/// </summary>
	public float S_X
	{
		get
		{
            return ScrollContent.localPosition.x;
		}
		set
		{
            Vector3 pos = ScrollContent.localPosition;
			// NaN is written as 0, so the content position never becomes NaN.
			pos.x = float.IsNaN(value)? 0: value;
            ScrollContent.localPosition = pos;
		}
	}

	public float S_Y
	{
		get
		{
            return ScrollContent.localPosition.y;
		}
		set
		{
            Vector3 pos = ScrollContent.localPosition;
			pos.y = float.IsNaN(value)? 0: value;
            ScrollContent.localPosition = pos;
		}
	}
}
