/* Description：女神選擇列表單元件
*/

using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using DG.Tweening;
using APIClass;
using MasterClass;
using ElneRo;

/// <summary>
/// A list slot for one guardian that draws a locked or unlocked layout from its data, sends
/// level-up, select and unlock clicks to delegates or GameAPI, and plays a release animation after
/// a successful unlock.
/// </summary>
public class Guardian_OneSlot : MonoBehaviour, IReset
{

	#region Define
	public delegate void SelectDelegate(string id);
	public delegate void UnlockedDelegate(string id);
	public delegate void LevelDelegate(string id, Player_Guardian.Guardian_Data data);
	#endregion

	#region Publish
	/// <summary>
	/// Callbacks set by the owner; each one is checked for null before it is invoked, so leaving
	/// one unset just skips that notification.
	/// </summary>
	public SelectDelegate onSelected = null;
	public UnlockedDelegate onUnlocked = null;
	public LevelDelegate onLevel = null;

	[Header("Unlocked")]
	public GameObject unlocked_Obj = null;

	[Header("Locked")]
	public GameObject locked_Obj = null;
	public GameObject release_Obj = null;

	[Header("Level Up")]
	public GameObject levelUp_Obj = null;

	[Header("Select")]
	public GameObject select_Obj = null;

	[Header("Red Dot")]
	public GameObject redDot_Obj = null;

	[Header("Background")]
	public UnityEngine.UI.Extensions.Gradient background_Gradient = null;

	[Header("Raw Image")]
	public RawImage		char_RawImage = null;
	public RawImage		name_RawImage = null;

	[Header("Text")]
	public Image		title_Image = null;
	public Text			level_Text = null;
	public Text			name_Text = null;
	#endregion

	#region Private
	/// <summary>
	/// Set by SetInfo; it is parsed with Utility.LoadInt for API calls, and that number modulo 1000
	/// picks the character texture.
	/// </summary>
	string m_ID = "";
	Player_Guardian.Guardian_Data m_Data;
	#endregion

	#region Release Effect
	public GameObject mParticle_Obj = null;
	public Image whiteBack_Image = null;
	public Image white_Image = null;
	public Image blueImage = null;
	public ParticleSystem explosion_Particle = null;
	public GameObject lightBg_Obj = null;
	#endregion

	#region MonoBehaviour
	private void Update()
	{
		// Runs every frame: left of world x -0.3 the unlock particle is always hidden, otherwise
		// it is shown only while guardian_can_unlock is 1.
		if (gameObject.transform.position.x < -0.3f)
			mParticle_Obj.SetActive(false);
		else
			mParticle_Obj.SetActive(m_Data.guardian_can_unlock == 1);
	}
	#endregion

	#region Method
	public string Guardian_ID
	{
		get { return m_ID; }
	}

	/// <summary>
	/// Stores the id and data, then rebuilds the whole slot through UpdateInfo; the red dot comes
	/// only from the red argument, not from the data.
	/// </summary>
	public void SetInfo(string id, Player_Guardian.Guardian_Data data, bool red)
	{
		m_ID = id;
		m_Data = data;
		UpdateInfo();
		//RedDot Function
		redDot_Obj.SetActive(red);
	}

	public void UpdateInfo()
	{
		// Both images load asynchronously; each callback sizes the image to its texture and sets
		// it opaque, which undoes the alpha 0 that Reset leaves.
		AssetBundleManager.Instance.LoadGuardian(m_ID, char_RawImage, () => {
			char_RawImage.SetNativeSize();
			Utility.SetAlpha(char_RawImage.transform, 1f);
		});

		AssetBundleManager.Instance.LoadGuardianName(m_ID, name_RawImage, () => {
			name_RawImage.SetNativeSize();
			Utility.SetAlpha(name_RawImage.transform, 1f);
		});

		// Only the last three digits of the numeric id are used, e.g. "20003" gives 20003 % 1000 =
		// 3, sent as "3" with no leading zeros.
		string _char_id = (Utility.LoadInt(m_ID) % 1000).ToString();
		// The portrait's local position goes back to defaultPosi on each refresh, so a value left
		// by earlier use of this slot does not carry over.
		char_RawImage.transform.localPosition = defaultPosi;
		GameManager.Instance.SetCharTexture(ENUM.CharDisplayType.narrow, _char_id, char_RawImage);

		//Update status
		bool isUnlock = m_Data.guardian_unlock == 1;
		title_Image.sprite = isUnlock ? SpriteManager.Instance.LoadSprite("guardian_icon_Deified01_tw") :
			SpriteManager.Instance.LoadSprite("guardian_icon_Deified02_tw");	//設定right title sprite

		// Release-effect objects are switched off on every refresh, so the UpdateInfo call at the
		// end of LockOnShow also clears the light background it turned on.
		lightBg_Obj.SetActive(false);
		whiteBack_Image.gameObject.SetActive(false);
		blueImage.gameObject.SetActive(false);

		// Only guardian_unlock == 1 gives the unlocked layout; any other value draws the slot as
		// locked.
		if (isUnlock)
			SetUnlocked();
		else
			SetLocked();
	}

	/// <summary>
	/// Hides both images and clears their textures and the title sprite; the alpha stays 0 until a
	/// later UpdateInfo load callback sets it back to 1.
	/// </summary>
	public void Reset()
	{
		char_RawImage.gameObject.SetActive(false);
		name_RawImage.gameObject.SetActive(false);
		char_RawImage.texture = null;
		name_RawImage.texture = null;
		Utility.SetAlpha(char_RawImage.transform, 0f);
		Utility.SetAlpha(name_RawImage.transform, 0f);
		title_Image.sprite = null;
	}
	#endregion

	#region Private

	/// <summary>
	/// Gradient pairs: the _1 colour feeds vertex1 and the _2 colour vertex2 in SetBackgroundColor;
	/// orange_2 and blue_2 also tint the name text.
	/// </summary>
	static readonly Color orange_1 = new Color(1f, 0.980392158f, 0.7686275f);
	static readonly Color orange_2 = new Color(1f, 0.6078432f, 0.0392156877f);

	static readonly Color blue_1 = new Color(1f, 0.8666667f, 0.7137255f);
	static readonly Color blue_2 = new Color(1f, 0.5568628f, 0.6509804f);

	static readonly Color greycanunlock_1 = new Color(0.2470588f, 0.2392157f, 0.1882353f, 1f);
	static readonly Color greycanunlock_2 = new Color(0.4823529f, 0.8352941f, 1f, 1f);
	static readonly Color greylock_1 = new Color(0.2745098f, 0.2745098f, 0.2156863f);
	static readonly Color greylock_2 = new Color(0.7647059f, 0.6666667f, 0.6470588f);

	static readonly Vector2 defaultPosi = new Vector2(-60, 31f);

	void Start()
	{
		// The three buttons and the slot itself all report to OnClick, which tells them apart by
		// the sender object.
		EventListenerScroll.Get(levelUp_Obj).onClick = OnClick;
		EventListenerScroll.Get(select_Obj).onClick = OnClick;
		EventListenerScroll.Get(release_Obj).onClick = OnClick;
		EventListenerScroll.Get(gameObject).onClick = OnClick;
	}

	void SetUnlocked()
	{
		// guardian_using == 1 gives the Selected label, orange name and orange background; any
		// other value gives Select and blue.
		bool isSelected = m_Data.guardian_using == 1;

		// Full white undoes the dark tint SetLocked puts on the portrait when a reused slot was
		// locked before.
		char_RawImage.color = new Color(1, 1, 1, 1);

		level_Text.text = Localization.GetString("038000005") + m_Data.guardian_lv;	//等级: 
		Utility.GetComponent<Text>(levelUp_Obj, "LevelUp_Text").text = Localization.GetString("038000001");

		Text selectText = Utility.GetComponent<Text>(select_Obj, "Select_Text");
		Text selectedText = Utility.GetComponent<Text>(select_Obj, "Selected_Text");

		selectText.text = Localization.GetString("038000003");
		selectedText.text = Localization.GetString("038000002");

		selectText.gameObject.SetActive(!isSelected);
		selectedText.gameObject.SetActive(isSelected);

		name_Text.text = Localization.GetString(m_ID);
		name_Text.color = isSelected ? orange_2 : blue_2;

		SetBackgroundColor(false, isSelected);

		locked_Obj.SetActive(false);
		unlocked_Obj.SetActive(true);
	}

	void SetLocked()
	{
		// A dim grey at about 78% alpha marks the portrait as locked.
		char_RawImage.color = new Color(0.3137255f, 0.3137255f, 0.3137255f, 0.7843137f);

		Image button_Image = Utility.GetComponent<Image>(release_Obj, "Button_Image");
		// Release icon if the guardian can be unlocked, lock icon otherwise; the same flag drives
		// the particle and the grey gradient pair.
		button_Image.sprite = m_Data.guardian_can_unlock == 1 ? SpriteManager.Instance.LoadSprite("guardian_icon_release") :
			SpriteManager.Instance.LoadSprite("guardian_icon_lock01");

		mParticle_Obj.SetActive(m_Data.guardian_can_unlock == 1);

		SetBackgroundColor(true);

		locked_Obj.SetActive(true);
		unlocked_Obj.SetActive(false);
	}

	/// <summary>
	/// isSelected only matters when unlocked; a locked slot picks the can-unlock or the plain grey
	/// pair from guardian_can_unlock.
	/// </summary>
	void SetBackgroundColor(bool isLocked, bool isSelected = false)
	{
		background_Gradient.vertex1 = isLocked ?
			(m_Data.guardian_can_unlock == 1 ? greycanunlock_1 : greylock_1) : (isSelected ? orange_1 : blue_1);

		background_Gradient.vertex2 = isLocked ?
			(m_Data.guardian_can_unlock == 1 ? greycanunlock_2 : greylock_2) : (isSelected ? orange_2 : blue_2);
	}

	/// <summary>
	/// On success the owner is told through onSelected; a failure and its errorCode are ignored
	/// here.
	/// </summary>
	void OnPlayer_Guardian_Using(bool isSuccess, int errorCode, object userData)
	{
		if (isSuccess && onSelected != null)
			onSelected(m_ID);
	}

	void OnPlayer_Guardian_Unlock(bool isSuccess, int errorCode, object userData)
	{
		// The data flag is only set to unlocked at the end of the release animation, not here.
		if (isSuccess)
		{
			//Release Animation
			LockOnShow();
		}
	}

	private void OnClick(GameObject obj)
	{
		// Taps on the slot background play no sound; button taps play the common effect before
		// dispatch.
		if (obj != gameObject)
		{
			//play click SE
			AudioManager.Instance.PlayEffect(CONST.SE_Common);
		}

		if (obj == levelUp_Obj)
		{
			if (onLevel != null)
				onLevel(m_ID, m_Data);
		}
		else if (obj == select_Obj)
		{
			// The select request is sent only when the guardian is not already in use.
			if (m_Data.guardian_using == 0)
				GameAPI.Instance.Player_Guardian_Using(Utility.LoadInt(m_ID), OnPlayer_Guardian_Using);
		}
		else if (obj == release_Obj)
		{
			// The confirm popup receives SendUnLock as a UnityAction in its data object; the
			// unlock request is sent only if the popup invokes it.
			if (m_Data.guardian_can_unlock == 1)
			{
				UnityEngine.Events.UnityAction uac = new UnityEngine.Events.UnityAction(SendUnLock);

				object _data = new object();
				_data = uac;
				PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.GuardianReleaseConfirm, m_ID, _data);
				PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.GuardianReleaseConfirm);
			}
		}else if (obj == gameObject)
		{
			// A guardian that is neither unlocked nor unlockable answers a tap with a one-second
			// toast.
			if (m_Data.guardian_unlock == 0 && m_Data.guardian_can_unlock == 0)
				PanelManager.Instance.ShowToastMessage(Localization.GetString("038000050"), 1f);
		}
	}

	void SendUnLock()
	{   //This function is used to release unclocked button pushed after confirm
		GameAPI.Instance.Player_Guardian_Unlock(Utility.LoadInt(m_ID), OnPlayer_Guardian_Unlock);
	}

	void LockOnShow()
	{//This function is used to release unclocked button animation
		blueImage.gameObject.SetActive(true);
		whiteBack_Image.gameObject.SetActive(true);
		// Timeline: white fades in over 1s, the locked layer hides, white snaps clear, explosion
		// and light start, after 1.5s turnToGetPage is called on Guardian_Main, and after 1.5s
		// more onUnlocked fires and the slot redraws, about 4s in all.
		Sequence mSequence = DOTween.Sequence();
		mSequence.Append(white_Image.DOColor(new Color(1f, 1f, 1f, 1f), 1f)).AppendCallback(() =>
		{
			locked_Obj.SetActive(false);
		})
			.Append(white_Image.DOColor(new Color(1f, 1f, 1f, 0f), 0f)).AppendCallback(() =>
			{
				explosion_Particle.Play();
				lightBg_Obj.SetActive(true);
				char_RawImage.color = new Color(1f, 1f, 1f, 1f);
			})
			.AppendInterval(1.5f).AppendCallback(() =>
			{
				blueImage.gameObject.SetActive(false);
				//turn to get new girl page
				PanelManager.Instance.GetPanelScript<Guardian_Main>(ENUM.GamePanelType.Guardian, ENUM.PanelType.Main).turnToGetPage(m_ID);
			})
			.AppendInterval(1.5f).AppendCallback(() =>
			{
				if(onUnlocked != null)
				{
					onUnlocked(m_ID);
				}
				// The flag is set locally before UpdateInfo, so the redraw takes the unlocked
				// layout without new server data.
				m_Data.guardian_unlock = 1;
				UpdateInfo();
			});
	}
	#endregion
}
