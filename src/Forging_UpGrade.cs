/*
 * Runs the character experience-feeding panel, where six material slots each feed one item to the
 * selected character and a one-key button spends materials in bulk. A tap goes through
 * Unit_Strengthen, which deducts one item locally, raises exp and level on the cached unit data
 * and queues the item in item_list, then sends the queued counts to GameAPI. Holding a slot makes
 * Update repeat Unit_Strengthen every frame after press_startTime, and the release sends the whole
 * batch in one request. The one-key path collects into oneKeyItem_list and hands before and after
 * values to a popup instead. Successful server replies call SetInfo to redraw slot counts and the
 * button state.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using DG.Tweening;
using ElneRo;

public class Forging_UpGrade : MonoBehaviour {

	public Forging_Main main;

	public Animation forging_animation;

	public Text tip_text;
	public GameObject[] item_Btn;
	public GameObject levelUp_Btn;
	public GameObject matGrid;

	/// <summary>
	/// Level cap read from the game settings in SetInfo. It stays 0 until SetInfo runs, so before
	/// then CheckUnitLevel treats every unit as capped.
	/// </summary>
	private int max_lv = 0;
	private bool isPress = false;
	private float press_time = 0;
	/// <summary>
	/// Items deducted locally but not yet sent to the server, keyed by material name with counts.
	/// TakePendingItems empties it when a strengthen request goes out.
	/// </summary>
	public Dictionary<string,int> item_list = new Dictionary<string, int>();
	/// <summary>
	/// Counts consumed by the latest one-key run. It is cleared at the start of each run, and the
	/// same instance is passed to the popup.
	/// </summary>
	public Dictionary<string,int> oneKeyItem_list = new Dictionary<string, int>();
	private int materialsCount = 0;
	/// <summary>
	/// Slot index that Update keeps feeding while a press lasts. Both OnPressFunction and slot taps
	/// set it.
	/// </summary>
	private int pressIndex = 0;
	/// <summary>
	/// Filled in SetInfo. Its length of six bounds the loops that index item_Btn, so item_Btn needs
	/// at least six entries.
	/// </summary>
	private string[] materials_name = new string[6];
	/// <summary>
	/// Seconds a slot must be held before Update starts repeating feeds.
	/// </summary>
	private float press_startTime = 1f;

	public Text expValue_Text;

	private bool isLevelUp = false;

	void Start(){
		forging_animation.enabled = true;
	}

	/// <summary>
	/// Hooks slot clicks, slot presses and the one-key button click to shared handlers, which tell
	/// the buttons apart by reference.
	/// </summary>
	void Awake () {
		tip_text.text = Localization.GetString ("036000048");
        item_list.Clear();
        for (int i = 0; i < item_Btn.Length; i++) {
			EventListener.Get(item_Btn [i]).onClick += OnClickFunction;
			EventListener.Get(item_Btn [i]).onPress += OnPressFunction;
		}
		EventListener.Get(levelUp_Btn).onClick = OnClickFunction;
	}

	void Update(){

		// press_time only grows while a slot is held; OnPressFunction resets it on release.
		if (isPress) {
			press_time += Time.deltaTime;
		}

		// Once the hold passes press_startTime, this runs every frame and feeds one item per
		// frame. At 60 fps a further half second spends about 30 items, and each frame with no
		// stock left shows the out-of-items toast instead.
		if(press_time > press_startTime){
			expValue_Text.color = new Color (166/255f, 1f, 100f/255f);
			item_Btn[pressIndex].GetComponent<Item_OneSlot>().expText.color = new Color (166/255f, 1f, 100f/255f);
			item_Btn[pressIndex].GetComponent<Item_OneSlot>().expText.gameObject.GetComponent<BetterOutline>().effectColor = new Color(36/255f, 100f/255f, 50f/255f);
			item_Btn[pressIndex].transform.localScale = new Vector3 (1f, 1f, 1f);
			Unit_Strengthen (pressIndex);
		}
	}

	/// <summary>
	/// Rebuilds the six slots from current inventory counts, stores how many materials are in stock
	/// in materialsCount, and locks or unlocks the one-key button. It runs after each local feed
	/// and after each successful server reply.
	/// </summary>
	public void SetInfo(){
		max_lv = main.master_GameSettingTable.char_level_max;
		materialsCount = 0;
		for (int i = 0; i < materials_name.Length; i++) {
			materials_name [i] = "exp_water_0" + (i + 1);
			item_Btn [i].GetComponent<Item_OneSlot> ().SetInfo (materials_name [i], MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(materials_name [i]), null);
			if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem (materials_name [i]) > 0) {
				materialsCount += 1;
			}
		}

		if (CheckOneKeyIsOpen ()) {
			Utility.GetGameObject (levelUp_Btn, "Lock_Image").SetActive (false);
		} else {
			Utility.GetGameObject (levelUp_Btn, "Lock_Image").SetActive (true);
		}

		// The button looks active only when one-key is unlocked and at least one material type is
		// in stock.
		if (CheckOneKeyIsOpen () && materialsCount > 0) {
			Utility.GetComponent<Image> (levelUp_Btn, "Btn_Image").color = Color.white;
			Utility.GetComponent<Text> (levelUp_Btn, "Text").color = Color.white;
		} else {
			Utility.GetComponent<Image> (levelUp_Btn, "Btn_Image").color = Color.gray;
			Utility.GetComponent<Text> (levelUp_Btn, "Text").color = Color.gray;
			Utility.GetComponent<Image> (levelUp_Btn, "Lock_Image").color = Color.gray;
		}

		MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main).SetCharactertInfo (main.char_id);
	}

	/// <summary>
	/// Unlocked when the current VIP tier's entry enables it or the player level reaches the
	/// settings threshold. The VIP level is turned into a string to index master_VipData.
	/// </summary>
	private bool CheckOneKeyIsOpen(){
		if(main.master_VipData [MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me ().user_data.vip_level.ToString ()].char_lv_btn || MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level>= main.master_GameSettingTable.char_lv_btn){
			return true;
		}else{
			return false;
		}
	}

	/// <summary>
	/// Returns the key of the first VIP entry, in the dictionary's enumeration order, that enables
	/// the button; the locked toast shows it. When no entry does, a fixed key is returned.
	/// </summary>
	private string GetOneKeyOpenLv(){
		for(int i = 0 ; i < main.master_VipData.Count ; i++){
			if (main.master_VipData [main.master_VipData.ElementAt (i).Key].char_lv_btn) {
				return main.master_VipData.ElementAt (i).Key;
			}
		}
		return "2";
	}

	private void OnClickFunction(GameObject btn) {
		if (btn == levelUp_Btn) {
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect (CONST.SE_Common);
			if (CheckOneKeyIsOpen ()) {
				// Consumes materials from the highest slot down, one item at a time, changing
				// inventory and unit data locally. It then shows a popup with the level and exp
				// before and after.
				oneKeyItem_list.Clear ();
                int power = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower (main.char_id);
				int origin_lv = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data [main.char_id].lv;
				int origin_exp = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data [main.char_id].exp;
				// Refuses when the next level would pass either the level cap or the player's own
				// level.
				if (origin_lv + 1 > max_lv || origin_lv + 1 > MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level) {
					ShowErrorMessage ();
				} else if (materialsCount == 0) {
					MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage (Localization.GetString("015000043"), 1f);
				} else {
					for (int i = materials_name.Length - 1 ; i >= 0; i--) {
						int count = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem (materials_name [i]);
						for (int j = 0; j < count; j++) {
							// When the unit can no longer level and this item would fill the bar,
							// the inner loop stops. The outer loop then moves on to the next lower
							// slot.
							if (!CheckUnitLevel () && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data [main.char_id].exp + MonoBehaviourSingleton<DataManager>.Instance.GetItemData (materials_name [i]).exp >= main.GetCharNextExp (main.master_Character [main.char_id])) {
								break;
							}
							OneKeySetLevel (i);
						}
					}
					if (oneKeyItem_list.Count > 0) {
						MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo (ENUM.PopPanelType.OneKeyLevelUp, new object[] { main.char_id , origin_lv, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data [main.char_id].lv, origin_exp, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data [main.char_id].exp, main.GetCharNextExp (main.master_Character [main.char_id]), oneKeyItem_list, power });
						MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.OneKeyLevelUp);
					}
				}
			} else {
				MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage (Localization.GetString ("015000118", new object[] { GetOneKeyOpenLv () }), 1f);
			}
		} else {
			// A slot tap plays a grow-and-shrink animation, then feeds one item, or opens the item
			// source popup when the slot is empty.
			for (int i = 0; i < item_Btn.Length; i++) {
				if (item_Btn [i] == btn) {
					int tempIndex = i;
					MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect ("sys_ui_su01");
					Sequence mySeq = DOTween.Sequence ();
					mySeq.Append (item_Btn [tempIndex].transform.DOScale (new Vector3 (1f, 1f, 1f), 0.3f).SetEase (Ease.OutBack));
					// The callback at 0.45 s lands inside the second scale tween, which starts at
					// 0.3 s, and tints the exp text green. The final callback restores yellow text
					// with a black outline.
					mySeq.InsertCallback (0.45f, () => {
						item_Btn [tempIndex].GetComponent<Item_OneSlot>().expText.color = new Color (166f/255f, 1f, 100f/255f);
						item_Btn [tempIndex].GetComponent<Item_OneSlot>().expText.gameObject.GetComponent<BetterOutline>().effectColor = new Color(36/255f, 100f/255f, 50f/255f);
					});
					mySeq.Append (item_Btn [i].transform.DOScale (new Vector3 (0.75f, 0.75f, 0.75f), 0.3f).SetEase (Ease.OutBack));
					mySeq.AppendCallback (() => {
						item_Btn [tempIndex].GetComponent<Item_OneSlot>().expText.color = new Color (1f, 1f, 0f);
						item_Btn [tempIndex].GetComponent<Item_OneSlot>().expText.gameObject.GetComponent<BetterOutline>().effectColor = Color.black;
					});
					if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem (materials_name [i]) <= 0) {
						MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo (ENUM.PopPanelType.ItemGetWay, new object[] { materials_name [i] });
						MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel (ENUM.PopPanelType.ItemGetWay);
					} else {
						// Returns before Unit_Strengthen when the unit is capped and the item
						// would overflow the bar, so nothing is deducted or sent.
						if (!CheckUnitLevel () && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data [main.char_id].exp + main.master_Item [materials_name [i]].exp > main.GetCharNextExp (main.master_Character [main.char_id])) {
							ShowErrorMessage ();
							return;
						}
						Unit_Strengthen (i);
                        UpgradeShow();
						// Sends whatever item_list holds, normally the one item just fed, and
						// empties the list.
						MonoBehaviourSingleton<GameAPI>.Instance.Player_Unit_Strengthen (Utility.LoadInt (main.char_id, 0), TakePendingItems (), OnPlayer_Unit_Strengthen, true, null);
					}
					pressIndex = i;
				}
			}
		}
	}

	/// <summary>
	/// Pressing down starts Update's hold timer for the matching slot. Releasing sends any
	/// collected items in one request if the hold passed press_startTime, then resets the slot's
	/// look and the timer.
	/// </summary>
	private void OnPressFunction(GameObject btn , bool state){
		isPress = state;
        for (int i = 0; i < item_Btn.Length; i++) {
            if (item_Btn[i] == btn)
            {
                pressIndex = i;
            }
       }
		if (!state) {
			if (press_time > press_startTime) {
				// item_list can be empty if every repeated feed was refused.
				if (item_list.Count != 0) {
					MonoBehaviourSingleton<GameAPI>.Instance.Player_Unit_Strengthen (Utility.LoadInt (main.char_id, 0), TakePendingItems (), OnPlayer_Unit_Strengthen, true, null);
				}
			}
			for (int i = 0; i < item_Btn.Length; i++) {
				if (item_Btn [i] == btn) {
					expValue_Text.color = Color.white;
					item_Btn [i].GetComponent<Item_OneSlot> ().expText.color = new Color (1f, 1f, 0f);
					item_Btn [i].GetComponent<Item_OneSlot> ().expText.gameObject.GetComponent<BetterOutline> ().effectColor = Color.black;
					item_Btn [i].transform.localScale = new Vector3 (0.75f, 0.75f, 0.75f);
				}
			}
			press_time = 0f;
		}
	}

	/// <summary>
	/// On success, refreshes the bottom bar's red points and redraws through SetInfo. Nothing
	/// happens on failure.
	/// </summary>
	void OnPlayer_Unit_Strengthen(bool isSuccess, int errorCode , System.Object userData) {

		if (isSuccess) {
			MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Member_Bot>(ENUM.GamePanelType.Forging, ENUM.PanelType.Bottom).RefreshAllCharsRedPoint();
			SetInfo ();
		}
	}

	/// <summary>
	/// Hands over a copy and clears the original, so feeds made while a request is in flight go
	/// into a new batch.
	/// </summary>
	private Dictionary<string,int> TakePendingItems(){
		Dictionary<string,int> pending = new Dictionary<string, int>(item_list);
		item_list.Clear ();
		return pending;
	}

	/// <summary>
	/// True while the unit is below both the player's level and max_lv, so it may still gain a
	/// level. With player level 30 and max_lv 60, unit level 29 gives true and 30 gives false.
	/// </summary>
	private bool CheckUnitLevel(){
		if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data [main.char_id].lv >= MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level || MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data [main.char_id].lv >= max_lv) {
            return false;
		}
		return true;
	}

	/// <summary>
	/// Shows a warning at the level cap but still goes on: if stock remains it feeds through
	/// SetLevel, then redraws the slots and the exp display.
	/// </summary>
	private void Unit_Strengthen(int index){
		if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data [main.char_id].lv >= max_lv) {
			MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage (Localization.GetString("015000027"), 1f);
		}
		if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem (materials_name [index]) > 0) {
			SetLevel (index);
			SetInfo ();
			main.charInfo.SetExp();
		}else {
			MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage (Localization.GetString("016000048"), 1f);
		}
	}

	/// <summary>
	/// Works like SetLevel, but takes exp from DataManager.GetItemData instead of master_Item,
	/// records into oneKeyItem_list, and levels up without power or level-up effects.
	/// </summary>
	private void OneKeySetLevel(int index){
		MonoBehaviourSingleton<DataManager>.Instance.DeductPlayerItem (materials_name [index], 1);
		if (!oneKeyItem_list.ContainsKey (materials_name [index])) {
			oneKeyItem_list.Add (materials_name [index], 1);
		} else {
			oneKeyItem_list [materials_name [index]] += 1;
		}
		MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data [main.char_id].exp += MonoBehaviourSingleton<DataManager>.Instance.GetItemData (materials_name [index]).exp;
		if (CheckUnitLevel()) {
			OneKeyCheckLevel ();
		}
	}

	/// <summary>
	/// Recursively turns exp into levels while the bar is full and the unit may still level. If the
	/// requirement is 100 each time, exp 250 gives two levels and 50 left over.
	/// </summary>
	private void OneKeyCheckLevel(){
		if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data [main.char_id].exp >= main.GetCharNextExp (main.master_Character [main.char_id]) && CheckUnitLevel()) {
			MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data [main.char_id].exp = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data [main.char_id].exp - main.GetCharNextExp (main.master_Character [main.char_id]);
			MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data [main.char_id].lv += 1;
			OneKeyCheckLevel ();
		}
	}
		
	/// <summary>
	/// Refuses when the unit is capped and the item would push exp past the bar. Otherwise it
	/// deducts one item, queues it, adds its exp and levels up only when not capped. At the cap,
	/// exp can still rise to exactly the bar value, because the check uses greater-than.
	/// </summary>
	private void SetLevel(int index){
		if (!CheckUnitLevel () && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data [main.char_id].exp + main.master_Item [materials_name [index]].exp > main.GetCharNextExp (main.master_Character [main.char_id])) {
			ShowErrorMessage ();
			return;
		}
		MonoBehaviourSingleton<DataManager>.Instance.DeductPlayerItem (materials_name [index], 1);
		if (!item_list.ContainsKey (materials_name [index])) {
			item_list.Add (materials_name [index], 1);
		} else {
			item_list [materials_name [index]] += 1;
		}
		MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data [main.char_id].exp += main.master_Item [materials_name [index]].exp;
		if (CheckUnitLevel()) {
			CheckLevel ();
		}
	}
		
	/// <summary>
	/// Each level gained subtracts the bar's exp, raises lv, recomputes power, plays the power-up
	/// effect and refreshes the bottom bar. It recurses until exp is short or the unit is capped,
	/// and that last call refreshes the character info once if any level was gained.
	/// </summary>
	private void CheckLevel(){
		if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data [main.char_id].exp >= main.GetCharNextExp (main.master_Character [main.char_id]) && CheckUnitLevel()) {
			MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data [main.char_id].exp = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data [main.char_id].exp - main.GetCharNextExp (main.master_Character [main.char_id]);
            // Power is read before lv changes, so the gain shown is the difference across this
            // single level.
            int origin_power = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(main.char_id);
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data [main.char_id].lv += 1;
            MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(main.char_id);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Forging_Main> (ENUM.GamePanelType.Forging, ENUM.PanelType.Main).ShowPowerUpShow (origin_power, MonoBehaviourSingleton<CharacterStatManager> .Instance.GetPower (main.char_id) - origin_power, 1);
			isLevelUp = true;
			MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Member_Bot> (ENUM.GamePanelType.Forging, ENUM.PanelType.Bottom).ResetUnitData (main.char_id);
			if (!main.isShow) { 
				MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Forging_Main> (ENUM.GamePanelType.Forging, ENUM.PanelType.Main).ShowLevelUp ();
			}
			CheckLevel ();
		} else {
			if (isLevelUp) {
				main.charInfo.SetCharInfo ();
				isLevelUp = false;
			}
		}
	}

	/// <summary>
	/// The player-level limit is checked first, so when both limits apply only its message shows.
	/// When neither applies, nothing is shown.
	/// </summary>
	private void ShowErrorMessage(){
		if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data [main.char_id].lv >= MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level) {
			MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage (Localization.GetString("1403"), 1f);
		} else if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data [main.char_id].lv >= max_lv) {
			MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage (Localization.GetString("1402"), 1f);
		}
	}

    /// <summary>
    /// Pulses the exp value: it scales up to 1.2 in green, back to 1 over 0.6 s in total, and ends
    /// white.
    /// </summary>
    public void UpgradeShow()
    {
        Sequence mySeq = DOTween.Sequence();
        mySeq.Append(expValue_Text.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.3f).SetEase(Ease.OutBack));
        mySeq.InsertCallback(0, () => {
            expValue_Text.color = new Color(166f / 255f, 1f, 100f / 255f);
        });

        mySeq.Append(expValue_Text.transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f).SetEase(Ease.OutBack));
        mySeq.AppendCallback(() => {
            expValue_Text.color = Color.white;
        });

    }
}
