/*
 * Lays out the child transforms of its GameObject as a chain of IceMoveItem rows. Reposition runs
 * from Update whenever RepositionNow is set, whether by Start, the inspector or code. It picks
 * children by name prefix, can sort them by the number after the prefix, builds one IceMoveItem
 * per child with the one built before it passed in, and resets the last one. ActiveItems and
 * ClearAllItems then walk or clear that chain through _MoveItem.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("IceEngine/UI/NGUI/IceItemContainer")]
[ExecuteInEditMode]
public class IceItemContainer : IceBehaviour, IItemLayer, ITransform
{
    public enum POSITION_STYLE
    {
        HORIZONTAL,
        VERTICAL
    }
    public bool RepositionNow = false;

	public string ItemPrefix;
	public bool sortByName = false;
	
	[HideInInspector]
	public IceMoveItem _MoveItem;
	
	[SerializeField]
	private Vector2 _ItemSize = new Vector2();
	public Vector3 ItemRelativeOffset = new Vector3();
	public POSITION_STYLE ItemPositionStyle = POSITION_STYLE.VERTICAL;
	
    void Start() {
        RepositionNow = true;
    }
	void Update ()
	{
        if (RepositionNow)
            Reposition();
	}
	
	public void Reposition()
	{
        // Cleared first, so that a layout runs once per request.
        RepositionNow = false;
		
		Transform itemLayer = this.transform;
		
        // The container itself is put back at its parent's origin with no scale or rotation.
        itemLayer.localPosition = Vector3.zero;
        itemLayer.localScale = Vector3.one;
        itemLayer.localRotation = Quaternion.Euler(Vector3.zero);
		
		if(itemLayer.childCount > 0)
		{
			Transform child = null;
			_MoveItem = null;

			List<Transform> itemList = new List<Transform>();
			for(int i = 0; i < itemLayer.childCount; ++i)
			{
				child = itemLayer.GetChild(i);
				// An empty or null prefix takes every child.
				if((ItemPrefix == null || ItemPrefix == string.Empty || child.name.Contains(ItemPrefix)))
					itemList.Add(child);
			}
			
			if(sortByName && itemList.Count > 1)
				itemList.Sort(new NameComparer(ItemPrefix));
			
			if(itemList.Count > 0)
			{
				Transform iTemp = null;
				for(int i = 0; i < itemList.Count; ++i)
				{
					iTemp = itemList[i];
					
					// Vertical layouts pass DIR.DOWN and horizontal ones DIR.LEFT; after the loop,
					// _MoveItem holds the item for the last child.
					_MoveItem = new IceMoveItem(iTemp, i, ItemSize.x, ItemSize.y, ItemRelativeOffset, (ItemPositionStyle == POSITION_STYLE.VERTICAL? CommonEnum.DIR.DOWN: CommonEnum.DIR.LEFT), _MoveItem);
				}
			}
			
			if(_MoveItem != null)
				_MoveItem.Reset();
		}
	}
    public List<Transform> ActiveItems
    {
        get
        {
        List<Transform> res = new List<Transform>();
        IceMoveItem iTemp = _MoveItem.First;
        while(iTemp != null){
            if(iTemp.Trans.gameObject.active)
                res.Add(iTemp.Trans);
            iTemp = iTemp.Next;
        }
        return res;
        }
    }
    public Vector2 ItemSize
    {
        get { return _ItemSize; }
		set{
            // Only a changed size triggers a new layout.
            if(_ItemSize.x != value.x || _ItemSize.y != value.y){
                _ItemSize = value;
			    Reposition();
            }
		}
    }

    public IceMoveItem MoveItem
    {
        get { return _MoveItem; }
    }

    public void ClearAllItems()
    {
        if(_MoveItem != null)
            _MoveItem.DistroyAll();
    }

    Transform ITransform.transform
    {
        get { return transform; }
    }
}

class NameComparer : IComparer<Transform>
{
	int prefixLen = 0;
	public NameComparer(string prefix)
	{	
		// For example, prefix "item" and a child named "item12" compare as 12; a suffix that does
		// not parse as a float compares as 0.
		prefixLen = prefix == null ? 0 : prefix.Length;
	}
	public int Compare(Transform x, Transform y) 
	{
		float a, b;
	            
		var aName = x.name;
		float.TryParse(aName.Substring(prefixLen), out a);
		
		var bName = y.name;
		float.TryParse(bName.Substring(prefixLen), out b);
		
		if(a < b)
			return -1;
		else if(a > b)
			return 1;
		else
			return 0;
	}
}
