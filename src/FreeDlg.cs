/*
 * Free-coin popup: the rate button shows only while the game is unrated, and each click is routed
 * by the name of the object the UI camera last hit, granting coins and refreshing the car dialog's
 * gold.
 */
using UnityEngine;
using IceEngine.Patterns;

public class FreeDlg : BasePopupUI
{
	public override void Show()
	{
        base.Show ();
        transform.Find("RateBtn").gameObject.SetActive(!LocalDB.gameRated);
        
	}

	public void OnClick()
	{
		Facade.Instance.SendNotification (Notifications.PLAY_SOUND, Global.AU_MAIN.click);
		GameObject go = UICamera.lastHit.collider.gameObject;
		switch(go.name)
		{
		case "backBtn":
			Hide();
			break;
		case "WatchBtn":
			Global.getFreeCoin( delegate(int gold){
				if (gold > 0){
					// The callback's amount only decides whether to grant; the grant itself is a
					// fixed 500.
					LocalDB.gold += 500;
					LocalDB.save();
					SelectCarDlg.Instance.RefreshGold();
				}
			});
			break;
		case "RateBtn":
			RiseSdk.Instance.Rate();
			LocalDB.gold += 3000;
			LocalDB.updateGameRated(true);
			LocalDB.save();
			SelectCarDlg.Instance.RefreshGold();
			transform.Find("RateBtn").gameObject.SetActive(false);
			break;
		default:
			break;
		}
	}
}
