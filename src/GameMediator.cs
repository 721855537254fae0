/*
 * Turns game notifications into actions on the race scene's countdown, dialogs, sound manager and
 * Game. The constructor looks everything up under GameUI.Instance's root, so GameUI must exist
 * when it is created. HandleNotification dispatches by id, and it becomes a no-op once that root
 * has been destroyed. The music channel is held off until PLAY_BGMUSIC marks the run as started,
 * and SOUND_OFF respects that. A reward-ad request subscribes a one-shot handler that resumes the
 * run only if the ad completed.
 */
using System;
using IceEngine.Patterns;
using UnityEngine;

/// <summary>
/// The game scene's notification handler, registered by GameUI.Start. It finds its screens and the
/// sound manager under GameUI's root and does nothing once that scene is gone.
/// </summary>
public class GameMediator : Mediator
{
    // Sound channels of the scene's IceSoundManager: effects by Global.AU_GAME index, and the
    // background music (its auto-play list), which starts with the run.
    const string SOUND = "sound";
    const string BGM = "bgm";
    /// <summary>
    /// This is the ad position passed to ShowRewardAd for continuing a run.
    /// </summary>
    const int AD_POS_CONTINUE = 2;

    readonly Transform root;
    readonly CountDownShow countDown;
    readonly PauseDlg pauseDlg;
    readonly GameOverDlg gameOverDlg;
    readonly IceSoundManager sound;
    bool musicStarted;

    public GameMediator()
    {
        root = GameUI.Instance.transform.root;
        // Taking [0] throws if the component is missing, because the search includes inactive
        // objects but may still return an empty array.
        countDown = root.GetComponentsInChildren<CountDownShow>(true)[0];
        pauseDlg = root.GetComponentsInChildren<PauseDlg>(true)[0];
        gameOverDlg = root.GetComponentsInChildren<GameOverDlg>(true)[0];
        sound = root.GetComponentsInChildren<IceSoundManager>(true)[0];
        // Only the effects channel takes the saved setting here. The music channel stays off as
        // the scene built it.
        sound.SetChannelSoundOff(SOUND, LocalDB.soundOff);
    }

    public override int[] ListNotificationInterests()
    {
        return new int[] {
            Notifications.SHOW_COUNTDOWN, Notifications.START_GAME, Notifications.PAUSE_GAME,
            Notifications.RESUME_GAME, Notifications.RESTART_GAME, Notifications.GAME_OVER,
            Notifications.WATCH_AD_RESUME_GAME, Notifications.SOUND_OFF, Notifications.PLAY_SOUND,
            Notifications.STOP_SOUND, Notifications.PLAY_MUSIC, Notifications.PLAY_BGMUSIC,
            Notifications.SHOW_MAIN
        };
    }

    public override void HandleNotification(int id, object body)
    {
        // Unity's null comparison is true once the Transform has been destroyed, as after leaving
        // the scene.
        if (root == null)
        {
            return;
        }
        switch (id)
        {
            case Notifications.SHOW_COUNTDOWN:
                countDown.Show();
                break;
            case Notifications.START_GAME:
                Game.Instance.StartGame();
                break;
            case Notifications.PAUSE_GAME:
                // The pause button sends this without setting the flag.
                Global.m_gamePause = true;
                pauseDlg.Show();
                break;
            case Notifications.RESUME_GAME:
                pauseDlg.Hide();
                Global.m_gamePause = false;
                break;
            case Notifications.RESTART_GAME:
                pauseDlg.Hide();
                gameOverDlg.Hide();
                // adUsed is cleared on restart and set only after a completed reward ad.
                gameOverDlg.adUsed = false;
                Game.Instance.RestartGame();
                break;
            case Notifications.GAME_OVER:
                gameOverDlg.Show();
                break;
            case Notifications.WATCH_AD_RESUME_GAME:
                // The handler is subscribed before the ad is shown, and it removes itself on the
                // first event.
                RiseSdkListener.OnRewardAdEvent += OnRewardAd;
                RiseSdk.Instance.ShowRewardAd(AD_POS_CONTINUE);
                break;
            case Notifications.SOUND_OFF:
                // The body must be a boxed bool, or the cast throws.
                bool off = (bool)body;
                Game.Instance.SoundOff = off;
                foreach (string channel in sound.channels)
                {
                    // The music channel stays off until the run has started it.
                    if (channel != BGM || musicStarted)
                    {
                        sound.SetChannelSoundOff(channel, off);
                    }
                }
                break;
            case Notifications.PLAY_SOUND:
                // The body is converted with Convert.ToInt32, so a Global.AU_GAME value or an int
                // both work as the clip index.
                sound.Play(SOUND, Convert.ToInt32(body));
                break;
            case Notifications.PLAY_MUSIC:
                sound.Play(SOUND, Convert.ToInt32(body), true);
                break;
            case Notifications.STOP_SOUND:
                sound.Stop(SOUND, Convert.ToInt32(body));
                break;
            case Notifications.PLAY_BGMUSIC:
                // Turning the channel on plays its auto-play list in a loop.
                musicStarted = true;
                // The saved setting still applies, so with sound off the music stays silent even
                // though it is marked started.
                sound.SetChannelSoundOff(BGM, LocalDB.soundOff);
                break;
            case Notifications.SHOW_MAIN:
                LocalDB.save();
                // The game is saved before the Main scene starts loading.
                Application.LoadLevelAsync("Main");
                break;
        }
    }

    void OnRewardAd(bool completed, int adPos)
    {
        RiseSdkListener.OnRewardAdEvent -= OnRewardAd;
        // The scene may have been left while the ad played. In that case nothing is touched.
        if (completed && root != null)
        {
            gameOverDlg.adUsed = true;
            gameOverDlg.Hide();
            Game.Instance.WatchAdResume();
        }
    }
}
