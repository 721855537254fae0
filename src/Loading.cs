/*
 * Loading popup that starts an asynchronous level load and shows its progress as an integer
 * percentage each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using IceEngine.Core;
using IceEngine.Utils;

public class Loading : BasePopupUI {
	public Text num;
	const string MAX_PROGRESS = "100%";

	void Awake()
	{
		this.enabled = false;
        // Kept off the back stack so a back command cannot close the loading screen.
        this.addShowList = false;
	}

	public void Load(string level)
	{
		Show();
        IceEngineCore.InitBehaviour(this);
		// Update is enabled only here, after the load has been started.
		this.enabled = true;
		AsyncUtil.AsyncLoadLevel(level);
	}

	void Update () {
		// Truncates progress, so 0.456 shows as "45%".
		num.text = string.Format("{0}%", (int)(AsyncUtil.async.progress * 100));
	}
}
