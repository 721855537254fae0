/*
 * Lets the player step through Global's cars, buy a locked one with gold and start the race with
 * the one shown. Awake takes the shown index from the saved selection and publishes the instance.
 * Show and every browse or purchase redraw the labels and buttons from LocalDB's gold and unlock
 * bits. Clicks arrive in OnClick, which routes by the hit object's name and turns most choices
 * into Facade notifications that UIMediator handles. The shown car is written back to
 * LocalDB.selectCar only when the race starts.
 */
using IceEngine.Patterns;
using UnityEngine;

/// <summary>
/// The hub after MainMenu: gold, the chosen car and its lock state, buying, and the way to the race
/// and to the other menu screens.
/// </summary>
public class SelectCarDlg : BaseUI
{
    public static SelectCarDlg Instance;

    public UILabel goldLabel;
    public UILabel carLabel;
    // Shows the price while the car is locked, "unlocked" otherwise.
    public UILabel lockLabel;
    public GameObject buyBtn;
    public GameObject startBtn;

    int curCar;

    void Awake()
    {
        Instance = this;
        curCar = LocalDB.selectCar;
    }

    public override void Show()
    {
        base.Show();
        Refresh();
    }

    public void RefreshGold()
    {
        goldLabel.text = LocalDB.gold.ToString();
    }

    void Refresh()
    {
        RefreshGold();
        // Each car index owns one bit of unlockCar, so car 1 stays locked while the bit of value 2
        // is clear.
        bool locked = (LocalDB.unlockCar & (1 << curCar)) == 0;
        carLabel.text = Global.instance.myCars[curCar].prefabs.name;
        lockLabel.text = locked ? "locked: " + Global.instance.myCars[curCar].price : "unlocked";
        buyBtn.SetActive(locked);
        startBtn.SetActive(!locked);
    }

    void OnClick()
    {
        var sender = Facade.Instance;
        sender.SendNotification(Notifications.PLAY_SOUND, Global.AU_MAIN.click);
        int count = Global.instance.myCars.Length;
        switch (UICamera.lastHit.collider.gameObject.name)
        {
            case "prevBtn":
                // Wraps both ways: with 2 cars, prev from car 0 gives (0 + 2 - 1) % 2 = 1.
                curCar = (curCar + count - 1) % count;
                Refresh();
                break;
            case "nextBtn":
                curCar = (curCar + 1) % count;
                Refresh();
                break;
            case "buyBtn":
                int price = Global.instance.myCars[curCar].price;
                // Too little gold changes nothing here and only opens the not-enough-gold screen,
                // which UIMediator shows as the free-gold dialog.
                if (LocalDB.gold < price)
                {
                    sender.SendNotification(Notifications.SHOW_NOT_ENOUGH_GOLD);
                    break;
                }
                LocalDB.gold -= price;
                LocalDB.unlockCar = (byte)(LocalDB.unlockCar | (1 << curCar));
                // Gold and the unlock bit are saved together before the redraw swaps the buy
                // button for start.
                LocalDB.save();
                Refresh();
                break;
            case "startBtn":
                LocalDB.selectCar = curCar;
                sender.SendNotification(Notifications.LOAD_GAME);
                break;
            case "rankBtn":
                sender.SendNotification(Notifications.SHOW_RANK);
                break;
            case "helpBtn":
                sender.SendNotification(Notifications.SHOW_HELP);
                break;
            case "freeBtn":
                sender.SendNotification(Notifications.SHOW_FREE_DLG);
                break;
            case "rateBtn":
                sender.SendNotification(Notifications.SHOW_RATE);
                break;
            case "exitBtn":
                _OnBackCommand();
                break;
        }
    }

    protected override void _OnBackCommand()
    {
        Facade.Instance.SendNotification(Notifications.SHOW_EXIT);
    }
}
