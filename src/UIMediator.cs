/*
 * Switches the menu scene's screens, sound and scene load by notification id. The constructor
 * looks up each screen and the sound manager once and keeps the first match, so every one of them
 * must already sit under that root when it runs, or indexing the empty result throws.
 * HandleNotification is only called for the ids that ListNotificationInterests returns, since
 * Facade checks that list first. Because Facade keeps one mediator per class, the instance a
 * reloaded menu registers replaces this one.
 */
using System;
using IceEngine.Patterns;
using UnityEngine;

/// <summary>
/// The menu scene's notification handler, registered by MainMenu.Start. It finds the screens and the
/// sound manager under MainMenu's root and does nothing once that scene is gone.
/// </summary>
public class UIMediator : Mediator
{
    // Effects by Global.AU_MAIN index.
    const string SOUND = "sound";

    readonly Transform root;
    readonly SelectCarDlg selectCar;
    readonly RankDlg rank;
    readonly HelpDlg help;
    readonly FreeDlg free;
    readonly RateDlg rate;
    readonly ExitDlg exit;
    readonly Loading loading;
    readonly IceSoundManager sound;

    public UIMediator()
    {
        // FindObjectOfType skips inactive objects, so the MainMenu object has to be active when
        // this mediator is built.
        root = UnityEngine.Object.FindObjectOfType<MainMenu>().transform.root;
        // Passing true also searches inactive children, so a screen that is deactivated while
        // hidden is still found.
        selectCar = root.GetComponentsInChildren<SelectCarDlg>(true)[0];
        rank = root.GetComponentsInChildren<RankDlg>(true)[0];
        help = root.GetComponentsInChildren<HelpDlg>(true)[0];
        free = root.GetComponentsInChildren<FreeDlg>(true)[0];
        rate = root.GetComponentsInChildren<RateDlg>(true)[0];
        exit = root.GetComponentsInChildren<ExitDlg>(true)[0];
        loading = root.GetComponentsInChildren<Loading>(true)[0];
        sound = root.GetComponentsInChildren<IceSoundManager>(true)[0];
    }

    public override int[] ListNotificationInterests()
    {
        return new int[] {
            Notifications.SHOW_SELECT_CAR, Notifications.SHOW_MAIN, Notifications.SHOW_RANK,
            Notifications.SHOW_HELP, Notifications.SHOW_RATE, Notifications.SHOW_FREE_DLG, Notifications.SHOW_NOT_ENOUGH_GOLD,
            Notifications.SHOW_EXIT, Notifications.LOAD_GAME, Notifications.PLAY_SOUND,
            Notifications.SOUND_OFF
        };
    }

    public override void HandleNotification(int id, object body)
    {
        if (root == null)
        {
            return;
        }
        switch (id)
        {
            // The car selection is the hub: the rank list and help replace it and go back to it
            // through SHOW_MAIN.
            case Notifications.SHOW_SELECT_CAR:
            case Notifications.SHOW_MAIN:
                selectCar.Show();
                break;
            case Notifications.SHOW_RANK:
                selectCar.Hide();
                rank.Show();
                break;
            case Notifications.SHOW_HELP:
                selectCar.Hide();
                help.Show();
                break;
            case Notifications.SHOW_RATE:
                // Rate and exit open through ShowOn with the car selection object, which this
                // mediator does not hide first.
                rate.ShowOn(selectCar.gameObject);
                break;
            case Notifications.SHOW_FREE_DLG:
            case Notifications.SHOW_NOT_ENOUGH_GOLD:
                free.Show();
                break;
            case Notifications.SHOW_EXIT:
                exit.ShowOn(selectCar.gameObject);
                break;
            case Notifications.LOAD_GAME:
                loading.Load("Game");
                break;
            case Notifications.PLAY_SOUND:
                // body carries the clip index, e.g. Global.AU_MAIN.click gives 0; Convert.ToInt32
                // accepts the boxed enum.
                sound.Play(SOUND, Convert.ToInt32(body));
                break;
            case Notifications.SOUND_OFF:
                // body must be a boxed bool, or the cast throws.
                sound.SetChannelSoundOff(SOUND, (bool)body);
                break;
        }
    }
}
