/*
 * A confirm dialog whose confirm action calls the SDK's Rate.
 */
using UnityEngine;

public class RateDlg : ConfirmDlg {
    protected override void OnConfirm()
    {
        RiseSdk.Instance.Rate();
    }
}
