/*
 * Runs the top bar of the game screens. It shows gold, quartz, stamina and guild coin counts, plus
 * a title sprite picked from the current game panel type, and it handles a back button and the buy
 * buttons. Awake wires every button click once to a single handler, which works out which button
 * was pressed. In subscribes to GameManager refresh events and fills the labels before calling
 * base.In. OnOut later unsubscribes those events and restores the default gem/back-button state.
 * OnUpdated re-picks the title and swaps the gem counter for the guild coin counter on the
 * MythMonster panel.
 */
using DG.Tweening;
using ElneRo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Member_Top : GamePanel
{
	public Image title_Image;
	public GameObject Back_Btn;
	public GameObject TitleFrame_obj;
	public Image TitleText_Image;
	public Image TitleFrame_Image;
	public Text GoldAmount_Text;
	public GameObject GetGold_Button;
	public Text GemAmount_Text;
	public GameObject GetGem_Button;
	public Text SushiAmount_Text;
	public Text SushiMax_Text;
	public GameObject GetSushi_Button;
	public Text GuildCoin_Text;
	public GameObject GuildCoin_Obj;
	public GameObject Gem_Obj;
	public Text reChargeTime_Text;
	/// <summary>
	/// When false, pressing the back button only plays the common sound and does not navigate.
	/// </summary>
	public bool CanBack = true;

	private void Awake()
	{
		// Click handlers are added here, once per object lifetime, while the GameManager callbacks
		// are added and removed on each In/OnOut cycle.
		RegisterBtnEvent();
	}

	private void RegisterCallBack()
	{
		GameManager.Instance.onQuartzRefresh += RefreshQuartzLabel;
		GameManager.Instance.onGoldRefresh += RefreshGoldLabel;
		GameManager.Instance.onApRefresh += RefreshStaminaLabel;
		GameManager.Instance.onStamina += OnStamina;
	}

	private void UnRegisterCallBack()
	{
		GameManager.Instance.onQuartzRefresh -= RefreshQuartzLabel;
		GameManager.Instance.onGoldRefresh -= RefreshGoldLabel;
		GameManager.Instance.onApRefresh -= RefreshStaminaLabel;
		GameManager.Instance.onStamina -= OnStamina;
	}

	private void RegisterBtnEvent()
	{
		EventListener.Get(Back_Btn).onClick += OnClickFunction;
		EventListener.Get(GetGold_Button).onClick += OnClickFunction;
		EventListener.Get(GetGem_Button).onClick += OnClickFunction;
		EventListener.Get(GetSushi_Button).onClick += OnClickFunction;
		// The "PlusBtn_Image" child of each buy button gets its own listener because clicks on it
		// arrive with the child as the sender. OnClickFunction compares against both the button
		// and this child.
		EventListener.Get(Utility.GetGameObject(GetGold_Button, "PlusBtn_Image")).onClick += OnClickFunction;
		EventListener.Get(Utility.GetGameObject(GetGem_Button, "PlusBtn_Image")).onClick += OnClickFunction;
		EventListener.Get(Utility.GetGameObject(GetSushi_Button, "PlusBtn_Image")).onClick += OnClickFunction;
	}

	public override void In()
	{
		// This must be balanced by UnRegisterCallBack in OnOut. Each extra In without an OnOut
		// adds another subscription, so each refresh would then run more than once.
		RegisterCallBack();
		RefreshAllLabel();
		// The guild coin count has no refresh event, so it is only read here when the panel comes
		// in.
		SetGuildGold();
		// Called with the default type 1, so a Stage panel shows the easy-story title.
		CheckTitleWrod();
		base.In();
	}

	private void SetGuildGold()
	{
		if (GameAPI.Instance.GetPlayer_Me() != null)
		{
			RefreshGuildCoin(GameAPI.Instance.GetPlayer_Me().user_data.guild_gold);
		}
	}

	protected override void OnOut()
	{
		// Puts the bar back to its default look (gem counter visible, guild coin and back button
		// hidden) so OnUpdated can adjust it for the next panel.
		GuildCoin_Obj.SetActive(false);
		Gem_Obj.SetActive(true);
		Back_Btn.SetActive(false);
		UnRegisterCallBack();
	}

	protected override void OnIn()
	{
		// The tween drives this captured local from 0 to 1 over 0.25 seconds through the
		// getter/setter closures. OnUpdate copies it onto the title frame every frame, fading it
		// in.
		float alpha = 0f;
		DOTween.To(delegate
		{
			return alpha;
		}, delegate(float x)
		{
			alpha = x;
		}, 1f, 0.25f).OnUpdate(delegate
		{
			TitleFrame_obj.transform.SetAlpha(alpha);
		});
		Back_Btn.SetActive(true);
	}

	public override void OnUpdated()
	{
		CheckTitleWrod();
		// These two lines are complementary, so exactly one of the guild coin and gem counters is
		// visible: guild coin on MythMonster, gem everywhere else.
		GuildCoin_Obj.SetActive(GamePanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.MythMonster);
		Gem_Obj.SetActive(GamePanelManager.Instance.CurrentPanel.type != ENUM.GamePanelType.MythMonster);
	}

	public override void Out(UnityAction action = null)
	{
		float alpha = 0f;
		DOTween.To(delegate
		{
			return alpha;
		}, delegate(float x)
		{
			alpha = x;
		}, 0f, 0.25f).OnUpdate(delegate
		{
			TitleFrame_obj.transform.SetAlpha(alpha);
		});
		// The counters are reset right away rather than after the tween, and base.Out receives the
		// caller's action.
		GuildCoin_Obj.SetActive(false);
		Gem_Obj.SetActive(true);
		base.Out(action);
	}

	private void OnClickFunction(GameObject btn)
	{
		// The close sound plays only when the back button is pressed and CanBack is true. Every
		// other click, including a back press with CanBack false, plays the common sound.
		string soundIndex = ((!(btn == Back_Btn) || !CanBack) ? CONST.SE_Common : CONST.SE_Close);
		AudioManager.Instance.PlayEffect(soundIndex);
		if (btn == Back_Btn && CanBack)
		{
			// BackButton always runs first. A subscriber on onBack then replaces the default
			// ShowPreviousPanel navigation instead of adding to it.
			GameManager.Instance.BackButton();
			if (GameManager.Instance.onBack != null)
			{
				GameManager.Instance.onBack();
			}
			else
			{
				PanelManager.Instance.ShowPreviousPanel();
			}
		}
		else if (btn == GetGold_Button || btn == Utility.GetGameObject(GetGold_Button, "PlusBtn_Image"))
		{
			PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.BuyGold);
		}
		else if (btn == GetGem_Button || btn == Utility.GetGameObject(GetGem_Button, "PlusBtn_Image"))
		{
			// The panel info is set before ShowPanel so the IAP panel opens on its IAP section.
			PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, IAP_Main.Type.IAP);
			PanelManager.Instance.ShowPanel(ENUM.GamePanelType.IAP);
		}
		else if (btn == GetSushi_Button || btn == Utility.GetGameObject(GetSushi_Button, "PlusBtn_Image"))
		{
			PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.BuyAp);
		}
	}

	private void RefreshAllLabel()
	{
		RefreshQuartzLabel();
		RefreshGoldLabel();
		RefreshStaminaLabel();
	}

	public void RefreshQuartzLabel()
	{
		if (GemAmount_Text != null)
		{
			// With "N0" the value is grouped with no decimals in the current culture, for example
			// 12345 becomes "12,345" under comma grouping. Zero is written directly as "0".
			GemAmount_Text.text = ((DataManager.Instance.GetPlayerTotalQuartz() == 0) ? "0" : DataManager.Instance.GetPlayerTotalQuartz().ToString("N0"));
		}
	}

	public void RefreshGoldLabel()
	{
		if (GoldAmount_Text != null)
		{
			// With no player loaded, gold shows "0".
			GoldAmount_Text.text = ((GameAPI.Instance.GetPlayer_Me() != null) ? GameAPI.Instance.GetPlayer_Me().user_data.gold.ToString("N0") : "0");
		}
	}

	public void RefreshStaminaLabel()
	{
		if (SushiAmount_Text != null)
		{
			// Without player data, stamina shows "?" and the maximum falls back to " / 100".
			SushiAmount_Text.text = ((GameAPI.Instance.GetPlayer_Me() != null) ? GameAPI.Instance.GetPlayer_Me().user_data.ap.ToString("N0") : "?");
		}
		if (SushiMax_Text != null)
		{
			SushiMax_Text.text = " / " + ((GameAPI.Instance.GetPlayer_Me() != null) ? GameAPI.Instance.GetPlayer_Me().user_data.ap_max.ToString("N0") : "100");
		}
		if (reChargeTime_Text != null)
		{
			// The recharge timer's parent is shown only while stamina is below its maximum. For
			// example, 40 of 100 shows it and 100 of 100 hides it; it is also hidden when there is
			// no player.
			reChargeTime_Text.transform.parent.gameObject.SetActive(GameAPI.Instance.GetPlayer_Me() != null && GameAPI.Instance.GetPlayer_Me().user_data.ap < GameAPI.Instance.GetPlayer_Me().user_data.ap_max);
		}
	}

	private void RefreshGuildCoin(int guild_coin)
	{
		if (GuildCoin_Text != null)
		{
			// Unlike the other counters, the guild coin count is written without group separators.
			GuildCoin_Text.text = guild_coin.ToString();
		}
	}

	private void OnStamina(string text)
	{
		if (reChargeTime_Text != null)
		{
			// onStamina supplies already formatted recharge text, which is shown unchanged.
			reChargeTime_Text.text = text;
		}
	}

	public void CheckTitleWrod(int type = 1)
	{
		// The title sprite is chosen by the current panel type. A type with no case here keeps
		// whatever sprite was set before, but SetNativeSize still runs.
		switch (GamePanelManager.Instance.CurrentPanel.type)
		{
		case ENUM.GamePanelType.DailyStage:
			title_Image.sprite = SpriteManager.Instance.LoadSprite("title_abyss");
			break;
		case ENUM.GamePanelType.MythMonster:
			title_Image.sprite = SpriteManager.Instance.LoadSprite("title_myth_creature");
			break;
		case ENUM.GamePanelType.Arena:
			title_Image.sprite = SpriteManager.Instance.LoadSprite("title_battle");
			break;
		case ENUM.GamePanelType.Bag:
			title_Image.sprite = SpriteManager.Instance.LoadSprite("title_bag");
			break;
		case ENUM.GamePanelType.Cave:
			title_Image.sprite = SpriteManager.Instance.LoadSprite("title_cave");
			break;
		case ENUM.GamePanelType.Equip:
			title_Image.sprite = SpriteManager.Instance.LoadSprite("title_equip");
			break;
		case ENUM.GamePanelType.Event:
		case ENUM.GamePanelType.SignIn:
		case ENUM.GamePanelType.FirstPurchase:
		case ENUM.GamePanelType.EventIAP:
		case ENUM.GamePanelType.EventStage:
		case ENUM.GamePanelType.EventPvp:
		case ENUM.GamePanelType.EventBoss:
			title_Image.sprite = SpriteManager.Instance.LoadSprite("title_event");
			break;
		case ENUM.GamePanelType.FieldExploration:
		case ENUM.GamePanelType.ExploreChoiceDifficulty:
			title_Image.sprite = SpriteManager.Instance.LoadSprite("title_explore");
			break;
		case ENUM.GamePanelType.Forging:
			title_Image.sprite = SpriteManager.Instance.LoadSprite("title_strengthen");
			break;
		case ENUM.GamePanelType.GachaInfo:
			title_Image.sprite = SpriteManager.Instance.LoadSprite("title_gacha");
			break;
		case ENUM.GamePanelType.Guardian:
			title_Image.sprite = SpriteManager.Instance.LoadSprite("title_guardian");
			break;
		case ENUM.GamePanelType.Guild:
			title_Image.sprite = SpriteManager.Instance.LoadSprite("title_guild");
			break;
		case ENUM.GamePanelType.IAP:
			title_Image.sprite = SpriteManager.Instance.LoadSprite("title_purchase");
			break;
		case ENUM.GamePanelType.SPStage:
		case ENUM.GamePanelType.Improve:
			title_Image.sprite = SpriteManager.Instance.LoadSprite("title_challenge");
			break;
		case ENUM.GamePanelType.Leaderboard:
			title_Image.sprite = SpriteManager.Instance.LoadSprite("title_setting");
			break;
		case ENUM.GamePanelType.Mail:
			title_Image.sprite = SpriteManager.Instance.LoadSprite("title_friend");
			break;
		case ENUM.GamePanelType.Mission:
			title_Image.sprite = SpriteManager.Instance.LoadSprite("title_mission");
			break;
		case ENUM.GamePanelType.Party:
			title_Image.sprite = SpriteManager.Instance.LoadSprite("title_team");
			break;
		case ENUM.GamePanelType.PartyUnitInfo:
		case ENUM.GamePanelType.PartyUnitSelect:
			title_Image.sprite = SpriteManager.Instance.LoadSprite("title_member");
			break;
		case ENUM.GamePanelType.PracticeMenu:
		case ENUM.GamePanelType.Practice:
			title_Image.sprite = SpriteManager.Instance.LoadSprite("title_practice");
			break;
		case ENUM.GamePanelType.Shop:
			title_Image.sprite = SpriteManager.Instance.LoadSprite("title_shop");
			break;
		case ENUM.GamePanelType.Soul:
			title_Image.sprite = SpriteManager.Instance.LoadSprite("title_soul_elc");
			break;
		case ENUM.GamePanelType.SoulWeapon:
			title_Image.sprite = SpriteManager.Instance.LoadSprite("title_soul_weapon");
			break;
		case ENUM.GamePanelType.Stage:
			// Only type 1 gives the easy title; any other value shows the normal-story title.
			if (type == 1)
			{
				title_Image.sprite = SpriteManager.Instance.LoadSprite("title_story_easy");
			}
			else
			{
				title_Image.sprite = SpriteManager.Instance.LoadSprite("title_story_normal");
			}
			break;
		case ENUM.GamePanelType.TravelShop:
			title_Image.sprite = SpriteManager.Instance.LoadSprite("title_travel_shop");
			break;
		case ENUM.GamePanelType.CharStage:
			title_Image.sprite = SpriteManager.Instance.LoadSprite("title_charstory");
			break;
		}
		// Resizes the image to the loaded sprite's pixel size, since title sprites differ in size.
		title_Image.SetNativeSize();
	}
}
