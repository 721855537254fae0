/*
 * Popups share one cached root UIPanel, taken from the first popup shown, and whether any popup is
 * up is judged by that panel's widget count.
 */
using UnityEngine;

/// <summary>
/// 继承该类，表示该扩展类是用来表弹出框的
/// </summary>
public abstract class BasePopupUI : BaseUI
{
	/// <summary>
	/// Static, so set once by whichever popup shows first and then reused by every subclass.
	/// </summary>
	static UIPanel rootPanel;
	public override void Show()
	{
		base.Show();
		
		if(rootPanel == null)
		{
			rootPanel = transform.root.GetComponent<UIPanel>();
		}
	}

	public override void Hide()
	{
		base.Hide();
	}

	public static bool hasPopupShow()
	{
		if(rootPanel == null)
		{
			return false;
		}

		// Any widget on the root panel counts as a popup being shown.
		return rootPanel.widgets.Count > 0;
	}
}
