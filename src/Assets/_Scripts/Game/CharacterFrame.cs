/*
 * Shows a character's head icon inside a quality frame and reports clicks with the current id.
 * Both SetInfo overloads store the id, set the frame and start an asynchronous head load. Each
 * then lets at most one extra-info interface implemented by the subclass fill in more. The first
 * overload reads the player's own unit data, while the second takes level, star and quality as
 * given. The icon stays hidden until its load finishes for the id that is still shown.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 角色頭像框: 顯示一名角色的頭像與品質框, 點擊時以角色ID通知 (onClick).
/// 子類別以 IStarQuality / ILevelRarity / ISoulRarity / IBattle / ISupport 補上其他資訊 (SetAdditionalInfo)
/// </summary>
public class CharacterFrame : MonoBehaviour
{
	public delegate void ClickDelegate(string id, GameObject obj);

	public RawImage icon_RawImage;

	public Image frame_Image;

	public ClickDelegate onClick;

	private string m_ID = string.Empty;

	private APIClass.Player_Unit.Unit_Data m_UnitData;

	/// <summary>
	/// 角色ID (空字串: 沒有角色)
	/// </summary>
	public string ID
	{
		get
		{
			return m_ID;
		}
	}

	/// <summary>
	/// 玩家持有角色的資料 (SetInfo(id) 設定; 他人的角色為 null)
	/// </summary>
	public APIClass.Player_Unit.Unit_Data UnitData
	{
		get
		{
			return m_UnitData;
		}
	}

	private void Awake()
	{
		EventListener.Get(base.gameObject).onClick += OnClicked;
	}

	/// <summary>
	/// 玩家持有的角色 (空字串或未持有: 空框)
	/// </summary>
	public void SetInfo(string id)
	{
		m_ID = id;
		m_UnitData = null;
		// An empty id, or one the player does not own, leaves m_ID set but shows an empty icon.
		if (!Utility.StringCheck(id) || !MonoBehaviourSingleton<DataManager>.Instance.HasCharacter(id))
		{
			Reset();
			return;
		}
		m_UnitData = MonoBehaviourSingleton<DataManager>.Instance.GetUnitData(id);
		SetCharacter(m_UnitData.quality_lv);
		// Only the first matching interface in this order runs, so a class implementing several is
		// treated as ILevelRarity first.
		if (this is ILevelRarity)
		{
			((ILevelRarity)this).SetAdditionalInfo();
		}
		else if (this is ISoulRarity)
		{
			((ISoulRarity)this).SetAdditionalInfo();
		}
		else if (this is IBattle)
		{
			((IBattle)this).SetAdditionalInfo();
		}
		else if (this is IStarQuality)
		{
			((IStarQuality)this).SetAdditionalInfo();
		}
		else if (this is ISupport)
		{
			((ISupport)this).SetAdditionalInfo();
		}
	}

	/// <summary>
	/// 指定等級、星級、品質的角色 (其他玩家的角色)
	/// </summary>
	public void SetInfo(string id, int lv, int star_lv, int quality_lv)
	{
		m_ID = id;
		m_UnitData = null;
		if (!Utility.StringCheck(id))
		{
			Reset();
			return;
		}
		SetCharacter(quality_lv);
		// This overload checks only three interfaces; ISoulRarity and IBattle frames get no extra
		// info here.
		if (this is ILevelRarity)
		{
			((ILevelRarity)this).SetAdditionalInfo(lv, star_lv, quality_lv);
		}
		else if (this is IStarQuality)
		{
			((IStarQuality)this).SetAdditionalInfo(star_lv, quality_lv);
		}
		else if (this is ISupport)
		{
			((ISupport)this).SetAdditionalInfo();
		}
	}

	/// <summary>
	/// 清除角色資料 (回收前)
	/// </summary>
	public void ClearUnitData()
	{
		m_ID = string.Empty;
		m_UnitData = null;
		Reset();
	}

	/// <summary>
	/// 清除頭像圖片
	/// </summary>
	public void Reset()
	{
		icon_RawImage.transform.SetAlpha(0f);
		icon_RawImage.texture = null;
	}

	private void SetCharacter(int quality_lv)
	{
		frame_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.CHARACTER_FRAME_BASE_SPRITE_NAME + MonoBehaviourSingleton<DataManager>.Instance.GetQualityDispData(quality_lv).equip_frame);
		icon_RawImage.transform.SetAlpha(0f);
		string id = m_ID;
		// The callback may arrive after the frame was reused or destroyed. The this != null check
		// fails for a destroyed Unity object, and the id check stops an older load from revealing
		// the icon of a newer character.
		MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterHead(id, icon_RawImage, delegate
		{
			if (this != null && m_ID == id)
			{
				icon_RawImage.transform.SetAlpha(1f);
			}
		});
	}

	private void OnClicked(GameObject go)
	{
		if (onClick != null)
		{
			// Sends the id currently stored, which can be an empty string after ClearUnitData.
			onClick(m_ID, base.gameObject);
		}
	}
}

/// <summary>
/// 頭像框顯示星級與品質
/// </summary>
public interface IStarQuality
{
	void SetAdditionalInfo();

	void SetAdditionalInfo(int star_lv, int quality_lv);
}

/// <summary>
/// 頭像框顯示等級與稀有度 (含星級與品質)
/// </summary>
public interface ILevelRarity
{
	void SetAdditionalInfo();

	void SetAdditionalInfo(int level, int star_lv, int quality_lv);
}

/// <summary>
/// 頭像框顯示稀有度與魂 (含星級與品質)
/// </summary>
public interface ISoulRarity
{
	void SetAdditionalInfo();
}

/// <summary>
/// 戰鬥中的角色頭像框
/// </summary>
public interface IBattle
{
	void SetAdditionalInfo();
}

/// <summary>
/// 戰鬥中的支援角色頭像框
/// </summary>
public interface ISupport
{
	void SetAdditionalInfo();
}
