using UnityEngine;

/// <summary>
/// Asks before leaving the game; confirming quits.
/// </summary>
public class ExitDlg : ConfirmDlg
{
    protected override void OnConfirm()
    {
        LocalDB.save();
        Application.Quit();
    }
}
