/* Description：解鎖女神頁面
*/

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Spine.Unity;
using MasterClass;
using ElneRo;

/// <summary>
/// Popup for a newly unlocked guardian: SetInfo reads master data for the id, In resets the
/// visuals, OnIn starts the spine and the timed reveal, and Out releases master data and stops the
/// blink loop.
/// </summary>
public class Popup_GetNewGuardian : GamePanel
{
	#region Publish	
	public GameObject temple_Obj = null;

	public ParticleSystem light_ParticleSystem = null;
	public ParticleSystem shine_ParticleSystem = null;
	public Image white_Image = null;

	public GameObject final_Obj = null;
	public ParticleSystem bob_ParticleSystem = null;

	//Final Obj
	string guardian_ID;
	public GameObject spine_Obj = null;
	public SkeletonGraphic guardian_Spine = null;

	public RawImage guardianName_RawImage = null;
	public Image guardianNameBG_Image = null;
	public Text guardianNameEn_Text = null;
	public Text cvName_Text = null;

	public GameObject confirm_Btn = null;

	public RectTransform topFrame_Rect = null;
	public RectTransform botFrame_Rect = null;
	public Image topFrame_Image = null;
	public Image botFrame_Image = null;
	public CloudAnimation cloud_animation = null;
	#endregion

	#region Private
	string voiceKey;

	Dictionary<string, MasterClass.Guardian_Data> m_GuardianData;
	Dictionary<string, MasterClass.Char_Info_Data> m_CharInfoData;
	Dictionary<string, MasterClass.Char_Intimacy_Data> m_CharIntimacyData;
	/// <summary>
	/// Collects the master data kinds fetched in SetInfo so Out can release them with
	/// ResetMasterData.
	/// </summary>
	private List<ENUM.MasterData>	m_ResetList	= new List<ENUM.MasterData>();
	/// <summary>
	/// -1 means not measured yet; the original height is captured once, so repeated opens do not
	/// keep adding 28.
	/// </summary>
	private float m_NameBGBaseHeight = -1f;
	/// <summary>
	/// Kept so the endless blink loop can be killed on reopen and in Out.
	/// </summary>
	private Sequence m_EyeSequence;
	#endregion

	void Start()
	{
		// Both the confirm button and the spine report to OnClickFunction, but only the confirm
		// button does anything there.
		EventListener.Get(confirm_Btn).onClick = OnClickFunction;
		EventListener.Get(guardian_Spine.gameObject).onClick = OnClickFunction;

		Utility.GetComponent<Text>(confirm_Btn, "Btn_Text").text = Localization.GetString("016000005");
	}

	/// <summary>
	/// _data[0] must be a guardian id that is a key in guardian data, and its char_id must be a key
	/// in both char tables, or the dictionary lookups throw.
	/// </summary>
	public override void SetInfo(params object[] _data)
	{
		m_GuardianData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Guardian_Data>>(ENUM.MasterData.guardian_data, m_ResetList);
		m_CharInfoData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Char_Info_Data>>(ENUM.MasterData.char_info_data, m_ResetList);
		m_CharIntimacyData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Char_Intimacy_Data>>(ENUM.MasterData.char_intimacy_data, m_ResetList);

		// Stays hidden until FinalAnimation ends, so the popup cannot be closed mid-reveal.
		confirm_Btn.SetActive(false);
		guardian_ID = Utility.LoadString(_data[0]);
		string _char_ID = m_GuardianData[guardian_ID].char_id;

		cvName_Text.text = "CV：" + Localization.GetString(m_CharInfoData[_char_ID].cv);

		AssetBundleManager.Instance.LoadCharacterName(_char_ID, guardianName_RawImage, () => {
			guardianName_RawImage.SetNativeSize();
			var rect = guardianNameBG_Image.GetComponent<RectTransform>();
			if (m_NameBGBaseHeight < 0f)
				m_NameBGBaseHeight = rect.sizeDelta.y;
			// The height is always base plus 28, e.g. a base of 60 gives 88 on every open.
			rect.sizeDelta = new Vector2(rect.sizeDelta.x, m_NameBGBaseHeight + 28);
		});

		guardianNameEn_Text.text = string.Empty;
		voiceKey = m_CharIntimacyData[_char_ID].motto_voice_1;
	}

	public override void In()
	{
		// ResetAll runs before base.In so each open starts from the hidden, pre-animation state.
		ResetAll();
		base.In();
	}

	public override void Out(UnityEngine.Events.UnityAction action)
	{
		MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(m_ResetList);
		if (m_EyeSequence != null)
		{
			m_EyeSequence.Kill();
			m_EyeSequence = null;
		}
		guardian_Spine.Clear();
		cloud_animation.Reset();
		base.Out(action);
	}

	protected override void OnIn()
	{	//Play In animation
		//Spine Animation
		AssetBundleManager.Instance.LoadGuardianSpine(guardian_ID, guardian_Spine, () => {
			guardian_Spine.gameObject.SetActive(true);
			guardian_Spine.Initialize(true);
			guardian_Spine.AnimationState.SetAnimation(0, "idle", true);
		});

		if (m_EyeSequence != null)
			m_EyeSequence.Kill();
		Sequence mSequence = DOTween.Sequence();
		m_EyeSequence = mSequence;
		// Plays the eye animation on track 1 over idle; Random.Range is evaluated once while
		// building, so every loop reuses that same 3–6 second wait.
		mSequence.AppendInterval(Random.Range(3f, 6f)).AppendCallback(() =>
		{
			guardian_Spine.AnimationState.SetAnimation(1, "eye", false);
		}).SetLoops(-1);

		TweenAnimation();
	}

	void TweenAnimation()
	{
		// Timeline: light and sound at once, wait 1.5s, temple to y -1250 in 0.35s, wait 1.5s,
		// shine, wait 1s, white in over 2s, burst, white out over 1s, then the final layer: 7.35s
		// in all.
		Sequence mSequence = DOTween.Sequence();
		mSequence.PrependCallback(() =>
		{
			AudioManager.Instance.PlayEffect("sys_sh_un03");
			light_ParticleSystem.Play();
		})
		.AppendInterval(1.5f).Append(temple_Obj.transform.DOLocalMoveY(-1250f, 0.35f))
		.AppendInterval(1.5f).AppendCallback(() =>
		{
			AudioManager.Instance.PlayEffect("sys_sh_stu01");
			shine_ParticleSystem.Play();
		})
		.AppendInterval(1f).Append(white_Image.DOColor(new Color(1f, 1f, 1f, 1f), 2f)).AppendCallback(() =>
		{
			AudioManager.Instance.PlayEffect("sys_sh_ga06");
			bob_ParticleSystem.Play();
		})
		.Append(white_Image.DOColor(new Color(1f, 1f, 1f, 0f), 1f)).AppendCallback(() =>
		{
			final_Obj.SetActive(true);
			FinalAnimation();
		});
	}

	void FinalAnimation()
	{
		// The tween's getter resets alpha to 0 when it starts, so the fade always runs from 0 to 1
		// over 0.5s.
		float alpha = 0f;

		Sequence mSequence = DOTween.Sequence();
		// The top frame opens in 0.25s, then the bottom frame and the 0.5s spine fade start
		// together, so the voice and confirm button arrive at 0.75s.
		mSequence.Append(topFrame_Rect.DOScaleX(1f, 0.25f).SetEase(Ease.OutBack))
			.Join(topFrame_Image.DOFade(1f, 0.25f))
			.Append(botFrame_Rect.DOScaleX(1f, 0.25f).SetEase(Ease.OutBack))
			.Join(botFrame_Image.DOFade(1f, 0.25f))
			.Join(DOTween.To(() => { return alpha = 0; },
						x => alpha = x, 1f, 0.5f).OnUpdate(() =>
						{
							Utility.SetAlpha(spine_Obj.transform, alpha);
							guardian_Spine.color = new Color(1f, 1f, 1f, alpha);
						}))
			.AppendCallback(() => {
				AudioManager.Instance.PlayVoice(voiceKey);
				confirm_Btn.SetActive(true);
			});
	}

	void ResetAll()
	{	//Reset All animation
		// Puts everything the timelines animate back to its start: clear black overlay, temple at
		// origin, final layer hidden, spine transparent, frames scaled to 0 and faded out by
		// zero-length tweens.
		cloud_animation.Initialize(true);
		white_Image.gameObject.SetActive(true);
		white_Image.color = new Color(0f, 0f, 0f, 0f);
		temple_Obj.transform.localPosition = new Vector3(0f, 0f, 0f);

		final_Obj.SetActive(false);
		confirm_Btn.SetActive(false);

		Utility.SetAlpha(spine_Obj.transform, 0);
		guardian_Spine.color = new Color(1f, 1f, 1f, 0f);

		topFrame_Rect.DOScaleX(0f, 0f);
		botFrame_Rect.DOScaleX(0f, 0f);
		topFrame_Image.DOFade(0f, 0f);
		botFrame_Image.DOFade(0f, 0f);
	}

	void OnClickFunction(GameObject btn)
	{
		if (btn == confirm_Btn)
		{	//Close the panel
			AudioManager.Instance.PlayEffect(CONST.SE_Confirm);
			PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.GetNewGuardian);

			// For this id, closing also sends NewStarRating with the current server id and the
			// login uid.
			if (guardian_ID == "10147")
				API.Instance.NewStarRating(0, DataManager.Instance.NowLoginServerId,
												GameAPI.Instance.GetLogin().uid, null, null);
		}
	}

}
