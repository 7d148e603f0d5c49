/*
 * Persistent singleton for feedback: pooled NGUI sprite effects, sounds, screen fades on a
 * background sprite, a character dialog and a confirm message box. Awake keeps the first instance
 * across scene loads and destroys any later copy. Start sets up both audio sources and reads the
 * sound setting into Enable, and every play method returns early when it is off. One shared
 * AudioSource plays hit clips, one-shots and at most one looping effect, tracked by
 * m_curBeginAudioEffectType and m_effectBegin, while coin sounds use their own source. showMessage
 * takes over FlowManager's return key handler until messageConfirm gives it back and runs the
 * stored callback.
 */
using System;
using System.Collections;
using UnityEngine;

public class FXManager : MonoSingleton<FXManager>
{
	//========
	//UI LAYER
	//========
	private const int BackgroundLayer = 100;

	public UIRoot m_uiRoot;
	public UISprite m_background;
	public UISprite m_loading;
	public GameObject m_hitEffect;
	public GameObject m_hitArmorEffect;
	public GameObject m_excellentEffect;
	public GameObject m_headTouchEffect;
	public GameObject m_punchTouchEffect;
	public GameObject m_kickTouchEffect;
	public GameObject m_rushEffect;
	public GameObject m_doubleEffect;
	public GameObject m_strikeEffect;
	public GameObject m_number;
	public GameObject m_omamoriGO;
	public AudioClip[] m_hitAudios;
	public AudioClip m_coinAudios;
	[Header("Message Dialog")]
	public UILabel m_messageText;
	public UILabel m_messageConfirmText;
	public GameObject m_messagePanelGO;

	[Header("Felis Dialog")]
	public GameObject m_dialogRootGO;
	public GameObject m_felisGO;
	public GameObject m_dialogGO;
	public GameObject m_tapGO;
	public UILabel m_dialogText;
	AudioSource m_audioSource;
	AudioSource m_coinAudioSource;
	TweenPosition m_omamoriTweenPos;
	TweenColor m_omamoriTweenColor;
	bool m_enable;
	bool m_effectBegin;
	Action m_messageConfirmCallBack;
	Action m_oldReturnKeyPress;
	/// <summary>
	/// Max means no looping effect is playing.
	/// </summary>
	AudioEffectType m_curBeginAudioEffectType = AudioEffectType.Max;
	/// <summary>
	/// Indexed by AudioEffectType, with Max as the length, so every value below Max has a slot.
	/// </summary>
	public AudioClip[] m_audioEffects = new AudioClip[(int)AudioEffectType.Max];

	//MANAGER
	ReuseManager m_reuseMgr = new ReuseManager();

	public bool Enable{
		get{return m_enable;}
		set{m_enable = value;}
	}

	public enum SpriteEffectType
	{
		Hit,
		Excellent,
		HeadTouch,
		PunchTouch,
		KickTouch,
		HitArmor,
		Number,
		DeadStrike,
	}

	//AudioClip[]
	public enum AudioEffectType
	{
		Button_Down,
		Scroll_Shift,
		No_Function,
		Game_Start,
		Suit_Make,
		Swing01,
		Swing02,
		Swing03,
		Chest_Apper,
		Armor_Apper,
		Item_Get,
		Aura_Dash,
		Aura_CoinX2,
		Keyti_Apper,
		Unlock,
		Get_Dash,
		Get_CoinX2,
		Get_Coins,
		Count_Back,
		Game_Over,
		Continue_Confirm,
		Counting,
		New_Record,
		HitArmor,
		ArmorX2,
		Strike01,
		Strike02,
		Strike03,
		Warning,
		Max,
	}

	public override void Awake ()
	{
		// A second copy, for example from reloading a scene that holds this object, destroys
		// itself and leaves the first instance in place.
		if (m_Instance != null && m_Instance != this) {
			GameObject.Destroy(gameObject);
		} else {
			base.Awake();
			GameObject.DontDestroyOnLoad(gameObject);
		}
	}

	void Start () 
	{
		// The shared source is the object's own AudioSource; the coin source is added beside it so
		// coin sounds never stop the hit or loop sounds.
		m_audioSource = audio;

		this.m_coinAudioSource = gameObject.AddComponent<AudioSource>();
		m_coinAudioSource.clip = m_coinAudios;
		m_coinAudioSource.playOnAwake = false;
		this.m_coinAudioSource.volume = 0.05f;

		this.Enable = GameData.m_soundEnable;
		this.m_reuseMgr.NGUIObj = true;
		this.m_reuseMgr.Parent = this.gameObject;
		this.m_omamoriTweenColor = this.m_omamoriGO.GetComponent<TweenColor>();
		this.m_omamoriTweenPos = this.m_omamoriGO.GetComponent<TweenPosition>();
		// Label text comes from CSV entry 0.
		GameData.setUILabelTextFromCSV(m_messageConfirmText, 0);
	}

	void Update () 
	{
	}

	public void setLoadingEnable(bool enable)
	{
		this.m_loading.gameObject.SetActive(enable);
	}

	public void setRushEffectEnable(bool enable)
	{
		this.m_rushEffect.SetActive(enable);
	}

	public void setDoubleEffectEnable(bool enable)
	{
		if (m_doubleEffect != null) {
			m_doubleEffect.SetActive(enable);
		}
	}

	public void setStrikeEffectEnable(bool enable)
	{
		this.m_strikeEffect.SetActive(enable);
	}

	public void playCoinAudio()
	{
		if (!m_enable) {
			return;
		}
		m_coinAudioSource.PlayOneShot(m_coinAudios);
	}

	public void setOmamoriEnable(bool value)
	{
		m_omamoriGO.SetActive(value);
		if (value) {
			// Rewinding before playing makes each enable restart both tweens from the start.
			m_omamoriTweenPos.ResetToBeginning();
			m_omamoriTweenColor.ResetToBeginning();
			m_omamoriTweenPos.PlayForward();
			m_omamoriTweenColor.PlayForward();
		}
	}

	void playStrikeAudio()
	{
		// Random.Range with ints excludes the upper bound, hence the +1, so Strike01 to Strike03
		// can all be picked; this relies on their order in the enum.
		int minIndex = (int)AudioEffectType.Strike01;
		int maxIndex = (int)AudioEffectType.Strike03;
		int randomIndex = UnityEngine.Random.Range(minIndex, maxIndex + 1);
		this.playAudioEffect((AudioEffectType)randomIndex);
	}

	void playHitAudio()
	{
		if (m_audioSource == null || !m_enable) {
			return;
		}
		// Stopping first makes a rapid hit cut off the previous hit sound instead of overlapping
		// it; a looping effect on the shared source is ended first.
		this.endAudioEffect();
		if (m_audioSource.isPlaying) {
			m_audioSource.Stop();
		}
		// Any hit clip may be picked, so the array must not be empty.
		m_audioSource.clip = m_hitAudios[UnityEngine.Random.Range(0, m_hitAudios.Length)];
		m_audioSource.Play();
	}

	public void playPunch4Audio()
	{
		if (m_audioSource == null || !m_enable) {
			return;
		}
		this.endAudioEffect();
		// Needs at least four hit clips.
		m_audioSource.clip = m_hitAudios[3];
		m_audioSource.Play();
	}

	public void addSpriteEffect(SpriteEffectType type, Vector3 pos, int number = 0)
	{
		GameObject obj = null;
		switch (type)
		{
		// Excellent and DeadStrike use the same sprite but play different sounds.
		case SpriteEffectType.Excellent:
			this.playStrikeAudio();
			obj = this.addSpriteEffect(this.m_excellentEffect);
			break;
		case SpriteEffectType.DeadStrike:
			this.playHitAudio();
			obj = this.addSpriteEffect(this.m_excellentEffect);
			break;
		// The number label stays for HitScoreStayTime and jumps over HitScoreJumpTime from pos;
		// its localPosition is set to pos again after the switch.
		case SpriteEffectType.Number:
			obj = m_reuseMgr.get(this.m_number) as GameObject;
			UILabel label = obj.GetComponent<UILabel>();
			label.text = number.ToString();
			obj.SetActive(true);
			TimeToDestroy ttd = obj.GetComponent<TimeToDestroy>();
			ttd.m_time = GameData.HitScoreStayTime;
			ttd.start();
			JumpTween jt = obj.GetComponent<JumpTween>();
			jt.m_totalTime = GameData.HitScoreJumpTime;
			jt.reset();
			jt.play(pos);
			break;
		case SpriteEffectType.HeadTouch:
			obj = this.addSpriteEffect(this.m_headTouchEffect);
			// Range(0, 3) gives 0 to 2, added to Swing01 to pick Swing01, Swing02 or Swing03.
			this.playAudioEffect((AudioEffectType)(UnityEngine.Random.Range(0, 3) + (int)AudioEffectType.Swing01));
			break;
		case SpriteEffectType.PunchTouch:
			obj = this.addSpriteEffect(this.m_punchTouchEffect);
			this.playAudioEffect((AudioEffectType)(UnityEngine.Random.Range(0, 3) + (int)AudioEffectType.Swing01));
			break;
		case SpriteEffectType.KickTouch:
			obj = this.addSpriteEffect(this.m_kickTouchEffect);
			this.playAudioEffect((AudioEffectType)(UnityEngine.Random.Range(0, 3) + (int)AudioEffectType.Swing01));
			break;
		case SpriteEffectType.HitArmor:
			obj = this.addSpriteEffect(this.m_hitArmorEffect);
			this.playAudioEffect(AudioEffectType.HitArmor);
			break;
		default:
			this.playHitAudio();
			obj = this.addSpriteEffect(this.m_hitEffect);
			break;
		}
		if (obj != null) {
			obj.transform.localPosition = pos;
		}
	}

	/// <summary>
	/// Prepares a pooled object for reuse by rewinding and restarting whichever of sprite,
	/// animation and timer it has; missing components are skipped.
	/// </summary>
	GameObject addSpriteEffect(GameObject seo)
	{
		GameObject go = m_reuseMgr.get(seo) as GameObject;
		UISprite sprite = go.GetComponent<UISprite>();
		if (sprite != null) {
			sprite.enabled = true;
		}

		UISpriteAnimation sa = go.GetComponent<UISpriteAnimation>();
		if (sa != null) {
			sa.ResetToBeginning();
			sa.Play();
		}

		TimeToDestroy ttd = go.GetComponent<TimeToDestroy>();
		if (ttd != null) {
			ttd.enabled = true;
			ttd.start ();
		}
		go.SetActive(true);
		return go;
	}

	public void deleteSpriteEffect(SpriteEffect se)
	{
		se.gameObject.SetActive(false);
		m_reuseMgr.back(se);
	}

	public void deleteNumberEffect(TimeToDestroy ttd)
	{
		GameObject go = ttd.gameObject;
		go.SetActive(false);
		m_reuseMgr.back(go);
	}

	public void playAudioEffect(AudioEffectType type)
	{
		if (!m_enable) {
			return;
		}
		// A one-shot overlaps whatever is playing and leaves a running loop alone.
		m_audioSource.PlayOneShot(m_audioEffects[(int)type]);
	}

	public void beginAudioEffect(AudioEffectType type)
	{
		if (!m_enable) {
			return;
		}
		// Asking for the loop that is already playing does nothing, so it doesn't restart; a
		// different type first ends the current loop.
		if (type != m_curBeginAudioEffectType) {
			this.endAudioEffect();
			m_audioSource.clip = this.m_audioEffects[(int)type];
			m_audioSource.loop = true;
			m_audioSource.Play();
			m_curBeginAudioEffectType = type;
			m_effectBegin = true;
		}
	}

	public void endAudioEffect()
	{
		// Stop is skipped when nothing was begun, so a one-shot on the shared source is not cut
		// off by a needless end call. A loop begun before sound was turned off still ends.
		if (!m_effectBegin) {
			return;
		}
		m_effectBegin = false;
		m_audioSource.Stop();
		m_audioSource.loop = false;
		m_curBeginAudioEffectType = AudioEffectType.Max;
	}

	public void screenToBlack(bool positive, float speed = 0.3f, int layer = BackgroundLayer)
	{
		StartCoroutine(screenToBlack_p(positive, speed, layer));
	}

	public void screenToValue(bool positive, float value, float speed = 0.3f, int layer = BackgroundLayer)
	{
		StartCoroutine(screenToValue_p(positive, value, speed, layer));
	}

	/// <summary>
	/// Alpha starts at the opposite end and moves a fraction speed toward the target each frame,
	/// for example 0, 0.3, 0.51, 0.657 toward 1 at speed 0.3, until it is within 0.01, then snaps.
	/// A speed of 1 or more jumps at once, and fading out hides the sprite.
	/// </summary>
	public IEnumerator screenToBlack_p(bool positive, float speed, int layer = BackgroundLayer)
	{
		this.setBackgroundLayer(layer);
		this.m_background.gameObject.SetActive(true);
		float targetV = positive ? 1 : 0;
		Color color = this.m_background.color;
		color.a = 1 - targetV;
		this.m_background.color = color;
		if (speed < 1) {
			while (!Common.compareFloat(m_background.color.a, targetV, 0.01f)) {
				color.a = Mathf.Lerp(color.a, targetV, speed);
				m_background.color = color;
				yield return new WaitForEndOfFrame();
			}
		}
		color.a = targetV;
		m_background.color = color;
		if (!positive) {
			this.m_background.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Same fade toward value instead of 1: with value 0.6 alpha starts at 0.4 and rises, with a
	/// finer tolerance of 0.0001; fading out starts at 1 and ends hidden.
	/// </summary>
	public IEnumerator screenToValue_p(bool positive, float value, float speed, int layer = BackgroundLayer)
	{
		this.setBackgroundLayer(layer);
		this.m_background.gameObject.SetActive(true);
		float targetV = positive ? value : 0.0f;
		Color color = this.m_background.color;
		color.a = 1 - targetV;
		this.m_background.color = color;
		if (speed < 1) {
			while (!Common.compareFloat(m_background.color.a, targetV, 0.0001f)) {
				color.a = Mathf.Lerp(color.a, targetV, speed);
				m_background.color = color;
				yield return new WaitForEndOfFrame();
			}
		}
		color.a = targetV;
		m_background.color = color;
		if (!positive) {
			this.m_background.gameObject.SetActive(false);
		}
	}

	public void setBackgroundLayer(int layer)
	{
		this.m_background.depth = layer;
	}

	/// <summary>
	/// Clearing the pool drops all pooled effect objects.
	/// </summary>
	public void releaseForGame()
	{
		setRushEffectEnable(false);
		setDoubleEffectEnable(false);
		this.m_reuseMgr.clear();
	}

	public void showFelisDialog(int felisType, int dialogType, string message)
	{
		this.m_dialogRootGO.SetActive(true);
		// The child name passed is the object's own name, an underscore and the type number, for
		// example felisType 2 with a root named Felis gives Felis_2.
		Common.setChildInaciveButThis(this.m_felisGO, this.m_felisGO.name + "_" + felisType);
		Common.setChildInaciveButThis(this.m_dialogGO, this.m_dialogGO.name + "_" + dialogType);
		this.m_dialogText.text = message;
	}

	public void hideFelisDialog()
	{
		this.m_dialogRootGO.SetActive(false);
	}

	public void showTap(Vector3 pos)
	{
		this.m_tapGO.SetActive(true);
		this.m_tapGO.transform.localPosition = pos;
	}

	public void hideTap()
	{
		this.m_tapGO.SetActive(false);
	}

	public void showNetErrorMessage(Action callBack)
	{
		// The looked-up text holds literal backslash-n pairs, which are turned into real line
		// breaks.
		GameData.m_allTextCSV.searchKey("NetworkFailed");
		this.showMessage(GameData.m_allTextCSV.getString().Replace("\\n", "\n"), callBack);
	}

	public void showMessage(string messageStr, Action callBack)
	{
		// The back key is taken over while the message shows and given back on confirm; a second
		// showMessage before confirm keeps the handler recorded by the first.
		if (FlowManager.Instance.ReturnKeyPress != (Action)messageConfirm) {
			m_oldReturnKeyPress = FlowManager.Instance.ReturnKeyPress;
		}
		FlowManager.Instance.ReturnKeyPress = messageConfirm;
		this.m_messageText.text = messageStr;
		this.m_messagePanelGO.SetActive(true);
		this.m_messageConfirmCallBack = callBack;
	}

	public void messageConfirm()
	{
		playAudioEffect(AudioEffectType.Button_Down);
		this.m_messagePanelGO.SetActive(false);
		FlowManager.Instance.ReturnKeyPress = m_oldReturnKeyPress;
		m_oldReturnKeyPress = null;
		if (this.m_messageConfirmCallBack != null) {
			// The callback is cleared before it runs, so each message calls it at most once and a
			// message it shows keeps its own callback.
			Action callBack = this.m_messageConfirmCallBack;
			m_messageConfirmCallBack = null;
			callBack();
		}
	}

	/// <summary>
	/// Moves the origin from the bottom-left corner to the screen center and scales by the root's
	/// pixel adjustment; the halves use integer division, so a width of 1081 subtracts 540.
	/// </summary>
	public static Vector3 TransToScreenCenter(Vector3 pos)
	{
		pos.x -= Screen.width / 2;
		pos.y -= Screen.height / 2;
		pos *= FXManager.Instance.m_uiRoot.pixelSizeAdjustment;
		return pos;
	}
}
