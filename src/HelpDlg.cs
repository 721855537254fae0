using IceEngine.Patterns;
using UnityEngine;

public class HelpDlg : BaseUI
{
	void OnClick()
	{
		Facade.Instance.SendNotification(Notifications.PLAY_SOUND, Global.AU_MAIN.click);

		// Uses the object last hit by the UI camera to tell which button was clicked.
		GameObject lastHit = UICamera.lastHit.collider.gameObject;
		
		if(lastHit.name.Equals("backBtn"))
		{
			Facade.Instance.SendNotification(Notifications.SHOW_MAIN);
			Hide();
		}
	}
	
	protected override void _OnBackCommand()
	{
		// The back command hides and sends SHOW_MAIN, just like the back button.
		base._OnBackCommand();
	
		Facade.Instance.SendNotification(Notifications.SHOW_MAIN);
	}
}
