/*
 * Pre-game countdown popup: a tap banner slides in, a tap slides it away, then each object in nums
 * drops in and disappears in turn before the game starts or an ad resume ends.
 */
using IceEngine.Patterns;
using System.Collections.Generic;
using UnityEngine;

public class CountDownShow : BasePopupUI
{
    public Transform tapToGo;
    public List<GameObject> nums;
    bool isTouchToGo = false;
    bool startCountDown;
    int idxNum = 0;

    public override void Show()
    {
        base.Show();
        // Update stays off until the banner's 0.4 second slide-in completes, so an early tap
        // cannot start the countdown.
        enabled = false;

        tapToGo.localPosition = new Vector3(1000, 0, 0);

        Go.to(tapToGo, 0.4f, new GoTweenConfig()
            .localPosition(Vector3.zero)
            .setEaseType(GoEaseType.BackOut)
            .onComplete((c) =>
            {
                enabled = true;
            }));

        foreach (var obj in nums)
        {
            obj.SetActive(false);
        }
    }

    /// <summary>
    /// Hides without calling base.Hide; it deactivates, disables and pops itself from the shared
    /// stack, then either starts the game or ends an ad resume depending on
    /// Game.Instance.isWatchAdResume.
    /// </summary>
    public override void Hide()
    {
        isTouchToGo = false;
        gameObject.SetActive(false);
        enabled = false;
		if(this.addShowList && BaseUI._showList.Contains(this))
		{
			BaseUI._showList.Remove(this);
		}
        if (!Game.Instance.isWatchAdResume)
        {
            Facade.Instance.SendNotification(Notifications.START_GAME);
        }
        else if (Game.Instance.isWatchAdResume)
        {
            Game.Instance.WatchAdEnd();
        }
    }

    void Update()
    {
        // While not paused, the first mouse press starts the countdown; after that, ShowNum runs
        // whenever startCountDown is set. While paused, the start sound is stopped on every frame.
        if (!Global.m_gamePause && !isTouchToGo && Input.GetMouseButtonDown(0))
        {
            StartCountDown();
            // Resets the index so each countdown begins with the first entry of nums.
            idxNum = 0;
        }
        else if (!Global.m_gamePause && startCountDown)
        {
            ShowNum();
        }
        else if (Global.m_gamePause)
        {
            Facade.Instance.SendNotification(Notifications.STOP_SOUND, Global.AU_GAME.start);
        }
    }

    private void StartCountDown()
    {
        isTouchToGo = true;

        Go.to(tapToGo, 0.3f, new GoTweenConfig()
            .localPosition(new Vector3(-2000, 0, 0))
            .setEaseType(GoEaseType.BackIn)
            .onComplete((c) =>
            {
                // Set only once the banner has left, so the first number appears after the 0.3
                // second slide-out.
                startCountDown = true;
            }));
    }

    private void ShowNum()
    {
        Facade.Instance.SendNotification(Notifications.PLAY_SOUND, Global.AU_GAME.start);

        // Cleared at once so Update does not call ShowNum again on the following frames while this
        // number is animating.
        startCountDown = false;

        var obj = nums[idxNum];
        obj.SetActive(true);

        var trans = obj.transform;
        trans.localPosition = new Vector3(0, 1000, 0);

        Go.to(trans, 0.6f, new GoTweenConfig()
            .localPosition(new Vector3(0, 0, 0))
            .setEaseType(GoEaseType.BounceOut)
            .onComplete((c) =>
            {
                // This tween changes no property and only serves as a 0.3 second pause after the
                // 0.6 second bounce before the number is hidden.
                Go.to(transform, 0.3f, new GoTweenConfig()
                    .onComplete((cc) =>
                        {
                            trans.gameObject.SetActive(false);
                            startCountDown = true;
                            ++idxNum;

                            // With three entries in nums, idxNum goes 0, 1, 2, reaches 3 here, and
                            // the popup hides after the third number.
                            if (idxNum >= nums.Count)
                            {
                                startCountDown = false;
                                Hide();
                            }
                        }));
            }));
    }
}
