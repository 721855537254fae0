using IceEngine.Patterns;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown on GAME_OVER: records the run in the rank list, saves the gold and shows the score and the
/// gold earned. A run may be continued once by a rewarded ad; the scene wires the buttons.
/// </summary>
public class GameOverDlg : BasePopupUI
{
    public Text scoreTxt;
    public Text goldTxt;
    public GameObject continueBtn;

    // Set by GameMediator once an ad continued this run, cleared when a new run starts.
    [HideInInspector]
    public bool adUsed;
    RankObj row;

    public override void Show()
    {
        base.Show();
        int score = GameUI.Instance.score;
        if (adUsed) LocalDB.rankList.Remove(row);
        row = LocalDB.addScore("Player", score);
        LocalDB.save();
        scoreTxt.text = score.ToString();
        goldTxt.text = GameUI.Instance.gold.ToString();
        continueBtn.SetActive(!adUsed);
    }

    public void OnContinue()
    {
        Facade.Instance.SendNotification(Notifications.WATCH_AD_RESUME_GAME);
    }

    public void OnRestart()
    {
        Facade.Instance.SendNotification(Notifications.RESTART_GAME);
    }

    public void OnHome()
    {
        Facade.Instance.SendNotification(Notifications.SHOW_MAIN);
    }
}
