using IceEngine.Patterns;

/// <summary>
/// Shown on PAUSE_GAME over the frozen run; the scene wires its buttons to these methods.
/// </summary>
public class PauseDlg : BasePopupUI
{
    public void OnResume()
    {
        Facade.Instance.SendNotification(Notifications.RESUME_GAME);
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
