/*
 * Keeps a static stack of shown UIs so a back command can act on the most recently shown one that
 * is still active, dropping entries whose objects were deactivated elsewhere.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 继承该类，表示该扩展类是用来表单的
/// 1：继承该类的，一定要为其它扩展类提供Show和Hide方法，因为该类拦截了gameobject的启用停用
/// 2：BaseUI列表，后打开的，先关闭
/// </summary>
public abstract class BaseUI : MonoBehaviour
{
	protected static List<BaseUI> _showList = new List<BaseUI>();

	/// <summary>
	/// When false, Show and Hide leave the stack untouched, so back commands never reach this UI.
	/// </summary>
	public bool addShowList = true;

	public virtual void Show()
	{
		gameObject.SetActive(true);
		this.enabled = true;
		
		// The Contains check keeps a repeated Show from pushing the same UI twice.
		if (addShowList && !_showList.Contains(this))
		{
			_showList.Add(this);
        }
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);

		if (addShowList)
		{
			_showList.Remove(this);
		}
	}

	protected virtual void _OnBackCommand()
	{
		Hide();
	}

	public static void OnBackCommand()
	{
		if(_showList.Count > 0)
		{
			BaseUI ui = _showList[_showList.Count - 1];
			// Only an active top entry handles the back command; an inactive one is popped and the
			// search repeats on the next entry down until the stack empties.
			if(ui.gameObject.activeSelf)
			{
				ui._OnBackCommand();

			}
            else
            {
                _showList.RemoveAt(_showList.Count - 1);
                OnBackCommand();
            }
		}
	}
	
	public static void ClearShowList()
	{
		_showList.Clear();
	}
}
