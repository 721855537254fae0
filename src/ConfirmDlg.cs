/*
 * Confirmation dialog that slides in over a parent object, disabling the parent's BoxColliders
 * while open and restoring them once the slide-out finishes.
 */
using IceEngine.Patterns;
using UnityEngine;

/// <summary>
/// 提示框
/// 
/// 目的：该类一定要继承上，除了系统里面提供的需要，还主要拦截了BaseUI里面的show和hide
/// </summary>
public class ConfirmDlg : BasePopupUI
{
    private GameObject parent;

    /// <summary>
    /// Calls Show before the tween so the object is active, then starts it off-screen at y 1200 and
    /// eases it to the origin over 0.3 seconds with a BackOut overshoot.
    /// </summary>
    public virtual void ShowOn(GameObject parent)
    {
        Show();

        this.parent = parent;
        SetParentBtnEnabled(false);

        transform.localPosition = new Vector3(0, 1200, -1);

        Go.to(transform, 0.3f, new GoTweenConfig()
            .localPosition(new Vector3(0, 0, -1))
            .setEaseType(GoEaseType.BackOut));
    }

    /// <summary>
    /// Overrides Hide so the object stays active during a 0.2 second slide back to y 1200;
    /// base.Hide, collider re-enabling and the parent reset happen only in the completion callback.
    /// </summary>
    public override void Hide()
    {
        Go.to(transform, 0.2f, new GoTweenConfig()
            .localPosition(new Vector3(0, 1200, -1))
            .onComplete((c) =>
            {
                base.Hide();

                SetParentBtnEnabled(true);
                // Cleared after re-enabling, since SetParentBtnEnabled does nothing once parent is
                // null.
                parent = null;
            }));
    }

    /// <summary>
    /// Every click plays the click sound; the clicked object's name picks the action, and any other
    /// name only plays the sound.
    /// </summary>
    public virtual void OnBtnClick(GameObject obj)
    {
        Facade.Instance.SendNotification(Notifications.PLAY_SOUND, Global.AU_MAIN.click);

        switch (obj.name)
        {
            case "ComfirmBtn":
                OnConfirm();
                break;
            case "CancelBtn":
                Debug.Log("cancel");
                OnCancel();
                break;
        }
    }

    /// <summary>
    /// Touches every BoxCollider under the parent, including nested ones, so none of its buttons
    /// react while the dialog is open.
    /// </summary>
    private void SetParentBtnEnabled(bool value)
    {
        if (parent == null) return;

        var cols = parent.GetComponentsInChildren<BoxCollider>();
        foreach (var col in cols)
        {
            col.enabled = value;
        }
    }

    /// <summary>
    /// 确认
    /// </summary>
    protected virtual void OnConfirm()
    {
    }

    /// <summary>
    /// 关闭
    /// </summary>
    protected virtual void OnCancel()
    {
        Hide();
    }
}
