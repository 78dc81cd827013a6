/*
 * Plays the celebration popup shown when a unit's relationship grade rises. SetInfo stores the
 * unit, favorite level, icon background and bonus stat arrays. In loads the master tables, the
 * character image and the stat rows, then shows the panel once the background has loaded. OnIn
 * runs one long DOTween sequence of fades, particles, a voiced speech bubble and the grade icon
 * reveal. Tapping the mask while this plays skips to a short ending, and tapping again closes the
 * popup. OnOut clears textures, finishes the sequence and returns the pooled stat rows.
 */
using DG.Tweening;
using ElneRo;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;
using ENUM;
using MasterClass;

public class Popup_RelationshipHigherGradeUp : GamePanel {

  #region Inspector

	public GameObject main_obj;
	public GameObject relationIcon_obj;
	public GameObject tap_obj;
	public GameObject state_obj;
	public GameObject add_state_obj;

	public GameObject mask_image;
	public GameObject talk_obj;

	public RawImage background_rawImage;
	public RawImage unit_rawImage;
	public RawImage talking_mask;

	public Image heart_image;
	public Image ink_image;
	public Image transition_mask;

	public Text title_text;
	public Text button_text;

	public ParticleSystem fadeIn_particle;
	public ParticleSystem gradeLevel3_particle;
	public ParticleSystem explosion_particle;
	public ParticleSystem quick_bubble_light_particle;
	public ParticleSystem bubble_light_particle;
	public ParticleSystem pink_heart_particle;

	public float delayTime;
	public float delayTime4;
	public float unitMoveSpeed;
	public float heartAlphaSpeed;
	public float inkScaleSpeed;
	public float iconMoveSpeed;

	#endregion

	private string unit_id;
	private int favorite_lv;
	/// <summary>
	/// SetInfo replaces both arrays; SetAddValue reads only the first grade-count entries of each.
	/// </summary>
	private string[] add_type = new string[4];
	private string[] add_type_value = new string[4];
	private string relation_bg;
	private string char_voice;
	private string char_word;

	private Dictionary<string, Char_Intimacy_Data> char_intimacy_data;
	private Dictionary<string, Intimacy_Lv_Data> intimacy_lv_data;

	private List<GameObject> m_Add_State_Obj = new List<GameObject>();
	private readonly string ADD_STATE_OBJ = "Stat_OneSlot";

	private Sequence gradeUpSequence;
	private Sequence talk_sequence;

	/// <summary>
	/// Collects the master tables loaded in In so that Out can release them with ResetMasterData.
	/// </summary>
	List<MasterData> resetList = new List<MasterData>();

	public override void SetInfo( params object[] _data )
	{
		unit_id = Utility.LoadString(_data[0], string.Empty);
		favorite_lv = Utility.LoadInt(_data[1], 0);
		relation_bg = Utility.LoadString(_data[2], string.Empty);
		// Both arrays must hold at least as many entries as the grade of favorite_lv, or
		// SetAddValue indexes past their end.
		add_type = (string[])_data[3];
		add_type_value = (string[])_data[4];
	}

	public override void In()
	{
		// Both tables must be loaded before SetAddValue, which looks up the level and the unit in
		// them.
		char_intimacy_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Char_Intimacy_Data>>(MasterData.char_intimacy_data, resetList);
		intimacy_lv_data = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, Intimacy_Lv_Data>>(MasterData.intimacy_lv_data, resetList);

		AssetBundleManager.Instance.LoadCharacter(unit_id, unit_rawImage, null);

		SetAddValue();
		EventListener.Get(mask_image).onClick = OnClickFunction;

		// base.In waits until the background texture is set, so the animation in OnIn starts with
		// it in place.
		AssetBundleManager.Instance.LoadBackground("member_background2", background_rawImage, () =>
		{
			base.In();
		});
	}

	protected override void OnIn()
	{
		PlayAnimation();
	}

	protected override void OnOut()
	{
		background_rawImage.texture = null;
		unit_rawImage.texture = null;

		// Kill(true) completes the sequence before killing it, so its remaining tweens jump to
		// their end values.
		gradeUpSequence.Kill(true);

		PoolManager.Instance.DespawnList(ADD_STATE_OBJ, m_Add_State_Obj);
	}

	public override void Out(UnityAction action)
	{
		MasterDataManager.Instance.ResetMasterData(resetList);
		base.Out( action );
	}

	private void OnClickFunction( GameObject obj )
	{
		if( obj == mask_image )
		{
			// Skip path. Kill(false) stops the long sequence where it is, the masks are hidden,
			// the unit scale is restored and the short ending plays. ShowPowerUp is called here
			// because the skipped final callback would have called it.
			if(gradeUpSequence.IsPlaying() == true)
			{
				gradeUpSequence.Kill(false);
				transition_mask.gameObject.SetActive(false);
				talking_mask.gameObject.SetActive(false);
				unit_rawImage.transform.localScale = Vector3.one;
				AfterClickPlay();
				PanelManager.Instance.GetPopPanelScript<Popup_Relationship>(PopPanelType.Relationship).ShowPowerUp();
        talk_obj.SetActive(false);
      }
			else
      {
        talk_obj.SetActive(false);
				PanelManager.Instance.ClosePopPanel(PopPanelType.RelationshipHigherGradeUp);
      }
		}
	}

	private void PlayAnimation()
	{
		// Locals captured by the DOTween.To getters and setters; OnUpdate applies each value as it
		// is interpolated.
		float background_alpha = 0f;
		float heart_alpha = 1f;

		// Any previous sequence is finished and killed before a new one is built, so two sequences
		// never drive the same objects.
		gradeUpSequence.Kill(true);
		gradeUpSequence = DOTween.Sequence();
		gradeUpSequence.PrependCallback( () =>
		{
			// Resetting inside the sequence means every play starts from hidden images, a
			// zero-scale heart and an inactive icon.
			AnimtionInit();
			fadeIn_particle.Play();
		})
		.Append(DOTween.To(() => background_alpha, x => background_alpha = x, 1f, 0.5f).OnUpdate(() =>
		{
			SetBackgroundAlpha(background_alpha);

		}))
		.AppendInterval(delayTime)
		.AppendCallback(() =>
		{
			gradeLevel3_particle.Play();
		})
		.AppendInterval(1f)
		.AppendCallback( () =>
		{
			// These two callbacks and the Joins that follow all start together, about 0.5 s +
			// delayTime + 1 s in. Join aligns each tween with the start of the last appended step,
			// so this step lasts as long as its longest part, the 3 s heart scale.
			pink_heart_particle.Play();
		})
		.AppendCallback(() =>
		{
			quick_bubble_light_particle.Play();
		})
		.Join(heart_image.transform.DOLocalMoveY(100f, 1f))
		.Join(heart_image.transform.DOScale(new Vector3(1.5f, 1.5f, 1f), 3f).SetEase(Ease.OutQuart))
		.Join(unit_rawImage.transform.DOScale(new Vector3(1.65f, 1.65f, 1f), 1f))
		.Join(unit_rawImage.transform.DOLocalMoveY(-250f, unitMoveSpeed))
		.AppendCallback(() =>
		{
			// Activated as the white fade starts so that the mask covers the zoomed unit.
			transition_mask.gameObject.SetActive(true);
		})
		.Join(transition_mask.DOColor(new Color(1, 1, 1, 1), 1.5f))
		.Append(transition_mask.DOColor(new Color(1, 1, 1, 0), 1f))
		.Join(heart_image.transform.DOScale(new Vector3(0f, 0f, 1f), 0.1f))
		.AppendCallback( () =>
		{
			// By now the mask has faded back to clear. The speech bubble and the talking mask fill
			// the next 5 s interval.
			transition_mask.gameObject.SetActive(false);
			talking_mask.gameObject.SetActive(true);
			bubble_light_particle.Play();
			// char_voice and char_word were picked in SetAddValue with one shared random index.
			Show_Message(char_voice, char_word);
		})
		.AppendInterval(5f)
		.AppendCallback(() =>
		{
			transition_mask.gameObject.SetActive(true);
			talking_mask.gameObject.SetActive(false);
		})
		.Join(transition_mask.DOColor(new Color(1, 1, 1, 1), 0.5f))
		.AppendCallback(() =>
		{
			// The mask is hidden at the start of its 0.5 s fade, while the unit shrinks back to
			// scale 1 and moves to its resting position (-395, 0).
			transition_mask.gameObject.SetActive(false);
		})
		.Join(unit_rawImage.transform.DOScale(new Vector3(1, 1, 1), 0.5f))
		.Join(unit_rawImage.transform.DOLocalMoveX(-395f, unitMoveSpeed))
		.Join( unit_rawImage.transform.DOLocalMoveY(0f, unitMoveSpeed))
		.AppendCallback( () =>
		{
			explosion_particle.Play();
			relationIcon_obj.gameObject.SetActive(true);
		})
		.Append( ink_image.rectTransform.DOSizeDelta(new Vector2(0f, 316f), inkScaleSpeed).SetEase(Ease.OutBack))
		.Join( DOTween.To(() => heart_alpha, x => heart_alpha = x, 0f, heartAlphaSpeed).OnUpdate(() =>
		{
			// The heart fades out in place while the ink bar grows to height 316.
			Utility.SetAlpha(heart_image.transform, heart_alpha);
		}))
		.AppendInterval(delayTime4)
		.Append(relationIcon_obj.transform.DOLocalMoveY(345f, iconMoveSpeed))
		.AppendCallback( () =>
		{
			state_obj.SetActive(true);
			tap_obj.SetActive(true);
			// Tells the parent relationship popup to show the power-up, once the icon has reached
			// y 345.
			PanelManager.Instance.GetPopPanelScript<Popup_Relationship>(PopPanelType.Relationship).ShowPowerUp();
		});
	}

	private void AfterClickPlay()
	{
		float heart_alpha = 1f;

		// The old sequence is not killed here because the caller already killed it with
		// Kill(false). Each 0.1 s tween jumps the objects to the same end state as the full
		// animation.
		gradeUpSequence = DOTween.Sequence();
		gradeUpSequence.Append(unit_rawImage.transform.DOLocalMoveX(-395f, 0.1f))
		.Join(unit_rawImage.transform.DOLocalMoveY(0f, 0.1f))
		.AppendCallback(() =>
		{
			relationIcon_obj.gameObject.SetActive(true);
		})
		.Append(ink_image.rectTransform.DOSizeDelta(new Vector2(0f, 316f), 0.1f).SetEase(Ease.OutBack))
		.Join(DOTween.To(() => heart_alpha, x => heart_alpha = x, 0f, 0.1f).OnUpdate(() =>
		{
			Utility.SetAlpha(heart_image.transform, heart_alpha);
		}))
		.Join(relationIcon_obj.transform.DOLocalMoveY(345f, 0.1f))
		.AppendCallback(() =>
		{
			state_obj.SetActive(true);
			tap_obj.SetActive(true);
		});

		talk_obj.SetActive(false);
	}

	private void SetBackgroundAlpha( float alpha )
	{
		Utility.SetAlpha(background_rawImage.transform, alpha);
		Utility.SetAlpha(unit_rawImage.transform, alpha);
	}

	private void AnimtionInit()
	{
		Utility.SetAlpha(background_rawImage.transform, 0f);
		Utility.SetAlpha(unit_rawImage.transform, 0f);
		Utility.SetAlpha(heart_image.transform, 1f);

		unit_rawImage.transform.localPosition = Vector3.zero;
		// Parenting the heart to the unit image makes it follow the unit's zoom and moves. Its
		// zero scale is the start point for the later growth to 1.5.
		heart_image.transform.SetParent(unit_rawImage.transform);
		heart_image.transform.localPosition = Vector3.zero;
		heart_image.transform.localScale = Vector3.zero;

		relationIcon_obj.gameObject.SetActive(false);
		ink_image.rectTransform.sizeDelta = new Vector2(0f, 0f);
		// Keeps the icon's x and sets y to 0, so the later move to y 345 always starts from the
		// same place.
		relationIcon_obj.transform.localPosition = new Vector3(relationIcon_obj.transform.localPosition.x, 0f, 0f);

		state_obj.SetActive(false);
		tap_obj.SetActive(false);
	}

	private void SetAddValue()
	{
		// The grade sets how many stat rows are spawned and which voice and word fields are read.
		// For grade 2, two rows are shown and quality_voice_2 and quality_2 are used.
		int upgradeNum = intimacy_lv_data[favorite_lv.ToString()].grade;

		// Counting from 1 lets i - 1 index both arrays from 0.
		for (int i = 1; i <= upgradeNum; i++)
		{
			GameObject obj = PoolManager.Instance.SpawnInList( ADD_STATE_OBJ, add_state_obj, m_Add_State_Obj );
			Utility.GetComponent<Text>( obj, "Name_Text").text = add_type[i - 1];
			Utility.GetComponent<Text>( obj, "Number_Text").text = "+" + add_type_value[i - 1];
			obj.SetActive(true);
		}

		Utility.GetComponent<Image>(relationIcon_obj, "Image").sprite = SpriteManager.Instance.LoadSprite(relation_bg);
		Utility.GetComponent<Text>(relationIcon_obj, "Text").text = Localization.GetString( intimacy_lv_data[favorite_lv.ToString()].grade_name );
		Utility.GetComponent<Text>(relationIcon_obj, "GradeUp_Prompt_Text").text = Localization.GetString( "016000071" );

		title_text.text = Localization.GetString("016000067");
		button_text.text = Localization.GetString("009000028");

		string voice_field = "quality_voice_0";
		string word_field = "quality_0";

		// Each template holds a single '0', which is replaced with the grade number; grade 3 gives
		// quality_voice_3 and quality_3.
		voice_field = voice_field.Replace( "0", upgradeNum.ToString() );
		word_field = word_field.Replace( "0", upgradeNum.ToString() );

		string[] voice_data = Utility.GetValue< string[] >(char_intimacy_data[unit_id], voice_field);
		string[] word_data = Utility.GetValue< string[] >(char_intimacy_data[unit_id], word_field);

		// One index serves both arrays so that the voice and its text match. voice_data must be
		// non-empty, and word_data must be at least as long as voice_data.
		int index = UnityEngine.Random.Range(0, voice_data.Length);

		char_voice = voice_data[index];
		char_word = word_data[index];
	}

	private void Show_Message( string voice_field, string word_field )
	{
		AudioManager.Instance.PlayVoice(voice_field);
		Utility.GetComponent<Text>( talk_obj, "Talk_Text").text = Localization.GetString( word_field );

		// The bubble is hidden and collapsed to zero scale, then shown and grown over 0.3 s, held
		// for 5 s, and shrunk and hidden again.
		talk_sequence = DOTween.Sequence();
		talk_sequence.AppendCallback(() =>
		{
			talk_obj.SetActive(false);
		})
		.Append(talk_obj.transform.DOScale(new Vector3(0f, 0f, 0f), 0.1f))
		.AppendCallback( () =>
		{
			talk_obj.SetActive(true);
		})
		.Append(talk_obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f).SetEase(Ease.InOutQuart))
		.AppendInterval(5f)
		.Append(talk_obj.transform.DOScale(new Vector3(0f, 0f, 0f), 0.3f).SetEase(Ease.InOutQuart))
		.AppendCallback(() =>
		{
			talk_obj.SetActive(false);
		});
	}
}
