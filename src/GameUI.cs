/*
 * Drives the in-game HUD through one scene-wide instance: Awake caches child widgets, Start
 * registers the game mediator and starts the game, and game code then updates it through property
 * setters and Show/Hide calls. Score and gold live only in their label text, while speed, time and
 * life also refresh labels as they are set. Update runs the combo countdown and, while the god
 * power-up is ending, the car flashing that HideGod turns on and its tween completion turns off.
 * The magnet and god hides use empty Go tweens as timers.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using IceEngine.Patterns;

public class GameUI : MonoBehaviour {

	public GameObject hitRoadSideEffect;
	public Text scoreTxt;
	public Text goldTxt;
	public Text timeTxt;
	public Text speedTxt;
	public Image accSprite;
	public GameObject dieEffect;
	public Transform addScore;
	public Text lifeText;
	public GameObject highSpeedTipObj;
	public Text highScoreSpeedTimeTxt;

	public GameObject comboTipObj;
	public Text comboTxt;
	public Image comboBar;

	public Slider stationBar;
	public Image fuelBar;

	//全局变量
	int selectCar;

    private float _speedNum;
	private int _timeNum;
	private int _lifeNum;
	private Transform attentionSprite;
	private Transform speedUpSprite;
    
	private Image magnet;
	private Image god;
	[HideInInspector]
	public float totalHighSpeedTime;
	[HideInInspector]
	public int curComboTimes;

	private Slider nitroBar;
	private Animation nitroAnim;
	private float highScoreSpeedTime;

	/// <summary>
	/// Seconds left before the combo expires; set to Global.instance.comboTime on each pass and
	/// decreased every frame, even when no combo is shown.
	/// </summary>
	private float comboTime;
	private static GameUI _instance;
	private List<Transform> addScoreTxtList = new List<Transform>();
	/// <summary>
	/// Starts at the 0.2 s threshold so the first flashCar call toggles the car at once.
	/// </summary>
	private float flashInterval = 0.2f;
	private bool flashingCar;

	/// <summary>
	/// Children are looked up by exact name; a missing Magnet, God or NitroBar child makes the
	/// GetComponent chain throw.
	/// </summary>
	void Awake(){
		_instance = this;
		selectCar = LocalDB.selectCar;
		magnet = transform.Find("Magnet").GetComponent<Image>();
		god = transform.Find("God").GetComponent<Image>();
		attentionSprite = transform.Find("Attention");
		speedUpSprite = transform.Find("SpeedUp");
		nitroBar = transform.Find("NitroBar").GetComponent<Slider>();
		nitroAnim = nitroBar.GetComponent<Animation>();
	}

	// 游戏开始调用的方法
	void Start ()
    {
		BaseUI.ClearShowList();
		// The single inspector-assigned label is the whole pool for ShowAddScoreTxt, so only one
		// floating score shows at a time.
		addScoreTxtList.Add(addScore);
		for(int i = 0; i < addScoreTxtList.Count; i ++){
			addScoreTxtList[i].gameObject.SetActive(false);
		}

		hideDieEffect();

		speed = Global.instance.myCars[LocalDB.selectCar].minSpeed;
		Facade.Instance.RegisterMediator(new GameMediator());
		// Nothing else starts the game; its countdown goes through the mediator just registered.
		Game.Instance.FirstStart();
	}

	void Update(){
		if(flashingCar){
			flashCar();
		}

		comboTime -= Time.deltaTime;
		if(comboTipObj.activeSelf){
			// The bar shrinks linearly; e.g. with a comboTime setting of 3 and 1.5 s left it is
			// half full.
			comboBar.fillAmount = comboTime / Global.instance.comboTime;
			if(comboTime < 0){
				curComboTimes = 0;
				comboTipObj.SetActive(false);
			}
		}
	}
	/// <summary>
	/// 初始化ui 重新开始游戏时调用
	/// </summary>
	public void Reset(bool resetAll)
	{
		hideDieEffect();

		Global.isShowMagnet = false;
		Global.isShowGod = false;

		ShowBlood(0);

		// A partial reset keeps score, gold and the total high-speed time.
		if(resetAll){
			this.score = 0;
			this.gold = 0;
			totalHighSpeedTime = 0;
		}
		this.speed = Global.instance.myCars[LocalDB.selectCar].minSpeed;
		// Sets the value at once, then tweens the same property by name; each tween step goes
		// through the speed setter, which also updates the high-speed timers.
		Go.to(this, 0.1f, new GoTweenConfig().floatProp("speed", Global.instance.myCars[LocalDB.selectCar].minSpeed));
		comboTipObj.gameObject.SetActive(false);
		highSpeedTipObj.gameObject.SetActive(false);
		curComboTimes = 0;
		highScoreSpeedTime = 0f;
	}
	/// <summary>
	/// 开始游戏时调用
	/// </summary>
	public void StartGame()
	{
		this.speed = Global.instance.myCars[LocalDB.selectCar].minSpeed;
		Go.to(this, 0.1f, new GoTweenConfig().floatProp("speed", Global.instance.myCars[LocalDB.selectCar].minSpeed));
	}

    public void ShowBlood(float alpha = 1){
		if(hitRoadSideEffect == null){
			return;
		}
		// Any positive alpha activates the effect and applies to every UISprite under it; zero or
		// below hides it.
		if(alpha > 0){
			if(!hitRoadSideEffect.activeSelf){
				hitRoadSideEffect.SetActive(true);
			}
			UISprite[] images = hitRoadSideEffect.GetComponentsInChildren<UISprite>();
			for(int i = images.Length - 1; i >= 0; i--) {
				images[i].alpha = alpha;
			}
		}else{
			if(hitRoadSideEffect.activeSelf){
				hitRoadSideEffect.SetActive(false);
			}
		}
	}

	public void ShowAddScoreTxt(float targetX, int scoreNum){
		// If every pooled label is still animating, the new score is not shown.
		for(int i = 0; i < addScoreTxtList.Count; i++ ){
			if(!addScoreTxtList[i].gameObject.activeSelf){
				// The label starts at 50 units per unit of car x and slides 100 toward the centre;
				// e.g. targetX 2 goes from 100 to 0, targetX -1 from -50 to 50, and a centred car
				// stays at 0.
				addScoreTxtList[i].localPosition = new Vector3(targetX * 50, -30, 0);
				addScoreTxtList[i].gameObject.SetActive(true);
				addScoreTxtList[i].GetComponent<Text>().text = "+" + scoreNum;
				float targetPos;
				if(targetX > 0){
					targetPos = targetX * 50 - 100;
				}else if(targetX < 0){
					targetPos = targetX * 50 + 100;
				}else{
					targetPos = 0;
				}
				// The callback captures i; the break below ends the loop, so i still names this
				// entry when the tween completes.
				Go.to(addScoreTxtList[i], 0.5f, new GoTweenConfig().localPosition(new Vector3(targetPos, 0, 0)).setEaseType(GoEaseType.BackOut).onComplete(delegate(AbstractGoTween c) {
					addScoreTxtList[i].gameObject.SetActive(false);
				}));
				break;
			}
		}

	}

	public void ShowAttentionSprite(float targetX, bool value){
		if(!value){
			attentionSprite.gameObject.SetActive(false);
		}else{
			// Positive x picks slot 2, negative slot 0, zero slot 1.
			if(targetX > 0){
				attentionSprite.localPosition = Global.ATTENTION_SPRITE_POSITION[2];
			}else if(targetX < 0){
				attentionSprite.localPosition = Global.ATTENTION_SPRITE_POSITION[0];
			}else{
				attentionSprite.localPosition = Global.ATTENTION_SPRITE_POSITION[1];
			}
			attentionSprite.gameObject.SetActive(true);
			Animation aniamtion = attentionSprite.GetComponent<Animation>();
			if(aniamtion!= null){
				// Rewinding before PlayNow restarts the clip even if it is mid-play.
				aniamtion[aniamtion.clip.name].normalizedTime = 0;
				aniamtion.PlayQueued(aniamtion.clip.name, QueueMode.PlayNow, PlayMode.StopAll);
			}
		}
	}

	public void ShowSpeedUpSprite(bool value){
		speedUpSprite.gameObject.SetActive(value);
		// A 3 s hide is scheduled on every call, including when value is false.
		StartCoroutine (WaitForSecondsSetFalse (3, speedUpSprite.gameObject));
	}

	private IEnumerator WaitForSecondsSetFalse(float second, GameObject targetGameObject){
		yield return new WaitForSeconds(second);
		targetGameObject.SetActive(false);
	}

	private IEnumerator FlashSprite(UISprite targeSprite)
	{
		// Blinks the sprite every half second until the coroutine is stopped.
		while(true)
		{
			targeSprite.enabled = false;
			yield return new WaitForSeconds(0.5f);
			targeSprite.enabled = true;
			yield return new WaitForSeconds(0.5f);
		}
	}

	/// <summary>
	/// The label text is the only storage and the getter parses it back, so any non-numeric text
	/// written to scoreTxt makes reads throw.
	/// </summary>
	public int score{
		set{
			this.scoreTxt.text = value.ToString();
		}
		get{
			return int.Parse(this.scoreTxt.text);
		}
	}

	public int gold{
		set{
			this.goldTxt.text = value.ToString();
		}
		get{
			return int.Parse(this.goldTxt.text);
		}
	}

	public float speed{
		set{
			// Uses the car cached in Awake, while callers pass the minSpeed of LocalDB.selectCar.
			float maxSpeed = Global.instance.myCars[selectCar].maxSpeed;
			_speedNum = value>maxSpeed?maxSpeed:value;
			// Clamped to the car's maxSpeed, then shown doubled and truncated; e.g. 37.6 shows 75.
			this.speedTxt.text = ((int)(_speedNum * 2)).ToString();
			this.accSprite.fillAmount = _speedNum / maxSpeed;

			if(_speedNum > Global.instance.highSpeed){
				// Adds one frame's deltaTime per assignment, so the timers assume one set per
				// frame; dropping to the threshold or below clears only the current streak.
				highScoreSpeedTime += Time.deltaTime;
				totalHighSpeedTime += Time.deltaTime;
				highScoreSpeedTimeTxt.text = Math.Round(highScoreSpeedTime, 1) + "s";
				if(!highSpeedTipObj.activeSelf){
					highSpeedTipObj.SetActive(true);
				}
			}else{
				highScoreSpeedTime = 0;
				if(highSpeedTipObj.activeSelf){
					highSpeedTipObj.SetActive(false);
				}
			}
		}
		get {
			return _speedNum;

		}
	}

	public int time
	{
		set
		{
			this._timeNum = value;
			this.timeTxt.text = IceEngine.Utils.TimeUtil.FormatMilliSecondsToString(this._timeNum, 2 ,false);
		}
		get
		{
			return this._timeNum;
		}
	}

	public string timeStr{
		get{
			return this.timeTxt.text;
		}
	}

	public int life{
		get {
			return this._lifeNum;
		}

		set {
			this._lifeNum = value;
			this.lifeText.text = this._lifeNum.ToString();
		}
	}

	public void nitroPress(){
		Game.Instance.updateSpeedUpState(true);
	}
	
	public void nitroRelease(){
		Game.Instance.updateSpeedUpState(false);
	}

	public void brakePress(){
		Game.Instance.updateBrakeState(true);
	}
	
	public void brakeRelease(){
		Game.Instance.updateBrakeState(false);
	}

	public void OnClickPause()
	{
		// Ignored while already paused, so repeated clicks send a single PAUSE_GAME.
		if(!Global.m_gamePause)
			Facade.Instance.SendNotification(Notifications.PAUSE_GAME);
	}



	public void ShowManget(){
		
		// Killing pending tweens stops an earlier HideMagnet timer from hiding the icon after it
		// is shown again.
		Go.killAllTweensWithTarget(magnet.gameObject);
		Animation ta = magnet.GetComponent<Animation>();
		if(ta!= null) ta.Stop();
		magnet.transform.GetComponent<CanvasRenderer>().SetAlpha(1);
		magnet.gameObject.SetActive(true);
		Global.isShowMagnet = true;
	}



	public void HideMagnet(float duration){
		Animation ta = magnet.GetComponent<Animation>();
		if(ta!= null){
				ta[ta.clip.name].normalizedTime = 0;
				ta.PlayQueued(ta.clip.name, QueueMode.PlayNow, PlayMode.StopAll);
		}
		// The empty tween only measures duration; its completion hides the icon and clears the
		// flag.
		Go.to(magnet.gameObject, duration, new GoTweenConfig()).setOnCompleteHandler(delegate(AbstractGoTween c){
			this.magnet.gameObject.SetActive(false);
			Global.isShowMagnet = false;
		});
	}

	public void ShowGod(){
		
		Go.killAllTweensWithTarget(god.gameObject);
		Animation ta = god.GetComponent<Animation>();
		if(ta!= null) ta.Stop();
		god.transform.GetComponent<CanvasRenderer>().SetAlpha(1);
		god.gameObject.SetActive(true);
		Global.isShowGod = true;
		// Stops any flashing started by HideGod and leaves the car visible.
		flashingCar = false;
		Game.Instance.mycarTrans.gameObject.SetActive(true);
	}
  
	public void HideGod(float duration, Action callback)
	{
		Animation ta = god.GetComponent<Animation>();
		if(ta!= null){
			ta[ta.clip.name].normalizedTime = 0;
			ta.PlayQueued(ta.clip.name, QueueMode.PlayNow, PlayMode.StopAll);
		}
		// flashCar, run from Update, toggles the car until the timer completes, which forces it
		// visible again before the callback.
		flashingCar = true;
		Go.to(god.gameObject, duration, new GoTweenConfig()).setOnCompleteHandler(delegate(AbstractGoTween c){
			this.god.gameObject.SetActive(false);
			Global.isShowGod = false;
			flashingCar = false;
			Game.Instance.mycarTrans.gameObject.SetActive(true);
			if(callback!=null) 
				callback();
		});
	}

	private void flashCar(){
		flashInterval += Time.deltaTime;
		// Toggles once the accumulated time passes 0.2 s, then restarts from zero, so the blink
		// rate follows frame timing.
		if(flashInterval > 0.2f){
			flashInterval = 0;
			Game.Instance.mycarTrans.gameObject.SetActive (!Game.Instance.mycarTrans.gameObject.activeSelf);
		}
	}

    public static GameUI Instance
	{
        get
        {
            // Falls back to a scene search when called before Awake has set the instance.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(GameUI)) as GameUI;
            }
            return _instance;
        }
    }

	public void showDieEffect(){
		dieEffect.SetActive(true);
	}
	public void hideDieEffect(){
		dieEffect.SetActive(false);
	}

	public void updateNitroBarValue(float num){
		nitroBar.value = num;
		// Near-full counts as full, so a value just under 1 still starts the ready animation; it
		// stops once the value drops below.
		if(num >= 0.99f){
			if(!nitroAnim.isPlaying){
				nitroAnim.PlayQueued(nitroAnim.clip.name, QueueMode.PlayNow, PlayMode.StopAll);
			}
		}else{
			if(nitroAnim.isPlaying){
				nitroAnim.Stop();
			}
		}
	}

	public void updateNitroBarState(bool state){
		if(state){
			nitroBar.transform.GetComponent<CanvasRenderer>().SetAlpha(1);
		}else{
			// Dimmed rather than hidden when unavailable.
			nitroBar.transform.GetComponent<CanvasRenderer>().SetAlpha(0.2f);
		}
	}

	public void brushPastNpcCar(){
		// Each pass extends the combo and pays 10 times its length; e.g. the third pass in a row
		// adds 30 to session gold and to LocalDB.gold and shows +30 at the car's x.
		curComboTimes ++;
		comboTime = Global.instance.comboTime;
		comboTipObj.SetActive(true);
		comboTxt.text = "x" + curComboTimes;
		comboBar.fillAmount = 1;
		Facade.Instance.SendNotification (Notifications.PLAY_SOUND, Global.AU_GAME.passcar);
		ShowAddScoreTxt(Game.Instance.mycarTrans.position.x, 10 * curComboTimes);
		gold += 10 * curComboTimes;
		LocalDB.gold += 10 * curComboTimes;
	}

	public void updateFuelBar(float amount){
		fuelBar.fillAmount = amount;
	}

	public void updateStationBar(float amount){
		stationBar.value = amount;
	}
}
