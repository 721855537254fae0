/*
 * Bootstraps the app and then steps aside: Awake caps the frame rate at 30 and initializes the
 * local store and the SDK, while Start keeps the screen awake, registers the UI mediator, asks for
 * the car selection screen, closes the banner ad, loads extra data and hides this menu.
 */
using UnityEngine;

public class MainMenu : BaseUI
{
    void Awake()
    {
        Application.targetFrameRate = 30;
        LocalDB.Init();
        RiseSdk.Instance.Init();
    }

    // Use this for initialization
    void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.runInBackground = false;

        BaseUI.ClearShowList();

        IceEngine.Patterns.Facade.Instance.RegisterMediator(new UIMediator());
        IceEngine.Patterns.Facade.Instance.SendNotification((int)Notifications.SHOW_SELECT_CAR);
        RiseSdk.Instance.CloseBanner();
        parseExtraData();

        Hide();
    }
    protected override void _OnBackCommand()
    {
        IceEngine.Patterns.Facade.Instance.SendNotification((int)Notifications.SHOW_EXIT);
    }

    private static bool firstEnter = true;

    public override void Show()
    {
        Application.Quit();
    }
    public void BtnOnClick(GameObject obj)
    {
    }


    void parseExtraData()
    {
        // The callback ignores the loaded data and only tells listeners to refresh the promotion
        // URL.
        LocalDB.initExtraData((data) => {
            MsgFacade.sendMsg(MsgFacade.MsgType.UpdatePromotionUrl);
        });
    }
}
