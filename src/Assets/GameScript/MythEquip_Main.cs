/*
 * Drives the panel that shows four myth equipment entries on an elliptical selector, with their
 * level, experience and effect values. In first requests the myth list, then selects the first key
 * and builds the selector and board, then loads the background before base.In runs. Each selection
 * on the selector stores targetMythEquipKey and refreshes the board, and every refresh reads that
 * entry from GameAPI's cached list through mythListData. The donate button unlocks, donates or
 * points to a source for the token, depending on state. Before a donation, previousLv records the
 * level, and CheckPlayLvUpAnimation compares it with the new level to pick an animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using ElneRo;

public class MythEquip_Main : GamePanel
{
    // 神裝的等級要大於 6 以後才是神裝
    private const int LOWER_GRADE_EQUIP_HIGHEST_LV = 6;

    /// <summary>
    /// Holds the fixed per-key lookup tables used by every refresh in this panel.
    /// </summary>
    private MYTH_EQUIP_DATA mythEquipData = new MYTH_EQUIP_DATA();

    /// <summary>
    /// Maps each of the four keys to localization keys, a title sprite and a pair of equipment
    /// sprites. Every lookup uses the dictionary indexer, so any key outside the four throws
    /// KeyNotFoundException.
    /// </summary>
    public class MYTH_EQUIP_DATA
    {
        private Dictionary<string, string> equipName;
        private Dictionary<string, string> titleSpriteName;

        /// <summary>
        /// equipSpriteName[0] = 一般
        /// equipSpriteName[1] = 神裝
        /// </summary>
        private Dictionary<string, string[]> equipSpriteName;

        private Dictionary<string, string> additionTitleDic;

        public MYTH_EQUIP_DATA()
        {
            additionTitleDic = new Dictionary<string, string>()
            {
                { "Myth001", "024000161" },
                { "Myth002", "024000159" },
                { "Myth003", "024000160" },
                { "Myth004", "024000162" }
            };

            equipName = new Dictionary<string, string>()
            {
                { "Myth001", "024000158" },
                { "Myth002", "024000155" },
                { "Myth003", "024000156" },
                { "Myth004", "024000157" }
            };

            titleSpriteName = new Dictionary<string, string>()
            {
                { "Myth001", "Guild_obj_01dtw" },
                { "Myth002", "Guild_obj_02dtw" },
                { "Myth003", "Guild_obj_03dtw" },
                { "Myth004", "Guild_obj_04dtw" },
            };

            equipSpriteName = new Dictionary<string, string[]>()
            {
                { "Myth001", new string[] { "Guild_obj_01a", "Guild_obj_01b" } },
                { "Myth002", new string[] { "Guild_obj_02a", "Guild_obj_02b" } },
                { "Myth003", new string[] { "Guild_obj_03a", "Guild_obj_03b" } },
                { "Myth004", new string[] { "Guild_obj_04a", "Guild_obj_04b" } },
            };
        }

        public string GetTitleSpriteName(string myth_equip_key)
        {
            return titleSpriteName[myth_equip_key];
        }

        public string GetEquipSpriteName(string myth_equip_key)
        {
            // Reads the live level from GameAPI on each call; for example, a level of 7 gives
            // index 1 and a level of 6 gives index 0.
            return (GameAPI.Instance.GetSystem_Myth_List().myth_list[myth_equip_key].lv > LOWER_GRADE_EQUIP_HIGHEST_LV) ? equipSpriteName[myth_equip_key][1] : equipSpriteName[myth_equip_key][0];
        }

        public string GetEquipSpriteName(string myth_equip_key, bool before_upgrade)
        {
            // Ignores the current level: true always gives index 0 and false gives index 1. The
            // upgrade popup uses this to show the sprites before and after the change.
            return before_upgrade ? equipSpriteName[myth_equip_key][0] : equipSpriteName[myth_equip_key][1];
        }

        public string[] GetEquipSpriteNameArray()
        {
            // Sprite i matches key i because both arrays follow the same key order, and they are
            // passed together to the selector. All four keys must exist in the server myth list.
            string[] keys = GetKeyArray();

            return new string[] { GetEquipSpriteName(keys[0]),
                                  GetEquipSpriteName(keys[1]),
                                  GetEquipSpriteName(keys[2]),
                                  GetEquipSpriteName(keys[3]) };
        }

        public string[] GetKeyArray()
        {
            // Builds a new array on each call. Index 0 is the default selection in In, and index 2
            // is the entry whose effect is shown as a percentage.
            return new string[] { "Myth001", "Myth002", "Myth003", "Myth004" };
        }

        public string GetEquipName(string myth_equip_key)
        {
            return Localization.GetString(equipName[myth_equip_key]);
        }

        public string GetAdditionTitlteString(string myth_equip_key)
        {
            return Localization.GetString(additionTitleDic[myth_equip_key]);
        }
    }

    // UI 相關變數宣告
    // 下面圖示
    public GameObject backBtnObj;
    public RawImage bgRawImage;
    public GameObject donateBtnObj;
    public GameObject donateTransferBtnObj;
    public GameObject helpBtnObj;
    public Item_OneSlot tokenItemScript;
    public Text notUnlockYetText;
    public Text selectDonateHintText;
    public Text mythEquipDonateText;
    public Text donateTransferBtnText;
    public Text playerHaveText;

    // 上面圖示
    public Text additionTitleText;
    public Text additionNowValueText;
    public Text additionNextValueText;
    public GameObject additionArrowObj;
    public GameObject additionNextObj;
    public Text donateBtnText;
    public Text equipLvText;
    public Text equipTitleText;
    public Text expText;
    public Image expImage;
    public Image mythEquipImage;
    public RawImage mythEquipTitleRawImage;

    // 中間旋轉轉盤
    public EllipseMove ellipseMoveScript;
    public GameObject ellipseCenterObj;
    public ParticleSystem highGradeParticle;
    public ParticleSystem donateParticle;
    public ParticleSystem lvUpParticle;

    // 持有資訊
    private string targetMythEquipKey;
    /// <summary>
    /// Set to int.MaxValue in In so the threshold-crossing checks (previousLv &lt;= 6) stay false
    /// until a donation records a real level.
    /// </summary>
    private int previousLv;
    /// <summary>
    /// Collects the master-data entries loaded in SetMasterData, so Out can release the same set.
    /// </summary>
    private List<ENUM.MasterData> masterDataList = new List<ENUM.MasterData>();
    private MasterClass.Game_Settings_Table_Data game_settings_table_data;
    private Dictionary<string, MasterClass.Rule_Description_Setting_Data> rule_description_setting;

    /// <summary>
    /// Looked up again on every access, so it reflects the current cached list, including an unlock
    /// flag set locally. A null targetMythEquipKey makes the dictionary indexer throw.
    /// </summary>
    private APIClass.System_Myth_List.Myth_List mythListData
    {
        get
        {
            return GameAPI.Instance.GetSystem_Myth_List().myth_list[targetMythEquipKey];
        }
    }

    /// <summary>
    /// Wires the selector callbacks and buttons once, before any In call, so selection events can
    /// reach this panel.
    /// </summary>
    private void Awake()
    {
        // 設定功能
        ellipseMoveScript.startMove = StartMove;
        ellipseMoveScript.onMoved = OnSelectedMythEquipMoved;

        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    /// <summary>
    /// Hides the per-entry hints and the upgraded-tier particle while the selector rotates;
    /// OnSelectedMythEquipMoved shows them again for the entry that ends up selected.
    /// </summary>
    private void StartMove()
    {
        selectDonateHintText.transform.parent.gameObject.SetActive(false);
        notUnlockYetText.transform.parent.gameObject.SetActive(false);
        highGradeParticle.gameObject.SetActive(false);
    }

    private void SetUILocalizationLabel()
    {
        notUnlockYetText.text = Localization.GetString("3303");
        selectDonateHintText.text = Localization.GetString("024000163");
        mythEquipDonateText.text = Localization.GetString("024000153");
        donateTransferBtnText.text = Localization.GetString("024000154");
        playerHaveText.text = Localization.GetString("020000019");
    }

    /// <summary>
    /// 轉盤 Callback，選中神裝時刷新資訊
    /// </summary>
    private void OnSelectedMythEquipMoved(string mythEquipKey)
    {
        // Must be assigned before the refreshes below, because every one of them reads
        // mythListData through this key.
        targetMythEquipKey = mythEquipKey;
        selectDonateHintText.transform.parent.gameObject.SetActive(true);
        CheckMythEquipStatus();
        RefreshMythEquipBoard();
    }

    /// <summary>
    /// Each refresh reads mythListData on its own, so none of them depends on another having run
    /// first.
    /// </summary>
    private void RefreshMythEquipBoard()
    {
        RefreshTokenItem();
        RefreshDonateButtonText();
        RefreshAdditionText();
        RefreshEquipImage();
        RefreshEquipLv();
        RefreshEquipTitleText();
        RefreshExp();
    }

    private void CheckMythEquipStatus()
    {
        CheckRefreshMythEquipSprite();
        ChangeEquipTitle();
        CheckLockStatus();
        CheckPlayHighLvParticle();
    }

    private void CheckRefreshMythEquipSprite()
    {
        // Swaps the selector sprite only when a donation crosses the threshold, for example
        // previousLv 6 to level 7. After In, previousLv is int.MaxValue, so this does not fire.
        if (previousLv <= LOWER_GRADE_EQUIP_HIGHEST_LV && mythListData.lv > LOWER_GRADE_EQUIP_HIGHEST_LV)
            ellipseMoveScript.CheckRefreshSprite(mythEquipData.GetEquipSpriteName(targetMythEquipKey));
    }

    private void CheckPlayHighLvParticle()
    {
        highGradeParticle.gameObject.SetActive(mythListData.lv > LOWER_GRADE_EQUIP_HIGHEST_LV);
    }

    // 檢查是否顯示 "尚未解鎖" 的紅圖示
    private void CheckLockStatus()
    {
        notUnlockYetText.transform.parent.gameObject.SetActive(!mythListData.unlock);
    }

    private void ChangeEquipTitle()
    {
        // The load is asynchronous: native size and full alpha are applied only once the texture
        // has arrived in the callback.
        AssetBundleManager.Instance.LoadUI(mythEquipData.GetTitleSpriteName(targetMythEquipKey), mythEquipTitleRawImage, () =>
        {
            mythEquipTitleRawImage.SetNativeSize();
            Utility.SetAlpha(mythEquipTitleRawImage.transform, 1.0f);
        });
    }

    private void RegisterBtnsEvent()
    {
        // All four buttons share one handler, which decides what to do by comparing the clicked
        // object.
        EventListener.Get(backBtnObj).onClick = OnClickFunction;
        EventListener.Get(donateBtnObj).onClick = OnClickFunction;
        EventListener.Get(donateTransferBtnObj).onClick = OnClickFunction;
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        string clip_name = backBtnObj == clickedObj ? CONST.SE_Close : CONST.SE_Common;
        AudioManager.Instance.PlayEffect(clip_name);

        if (clickedObj == donateBtnObj)
        {
            if (mythListData.unlock)
            {
                // game_settings_table_data.myth_lv acts as the level cap; RefreshExp and
                // RefreshAdditionText use the same cap.
                if (mythListData.lv >= game_settings_table_data.myth_lv)
                {
                    PanelManager.Instance.ShowToastMessage(Localization.GetString("024000172"), 1f);
                }
                else
                {
                    if (DataManager.Instance.GetPlayerItem(mythListData.token_id) > 0)
                    {
                        // Records the level before the donate popup opens, so
                        // CheckPlayLvUpAnimation can later tell whether the level changed or
                        // crossed the threshold.
                        previousLv = mythListData.lv;

                        PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.MythEquipDonate, mythListData.token_id, targetMythEquipKey);
                        PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.MythEquipDonate);
                    }
                    else
                    {
                        PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemGetWay, mythListData.token_id);
                        PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ItemGetWay);
                    }
                }
            }
            else
            {
                // Unlocking is allowed only while the list's position flag is true; otherwise only
                // a toast is shown.
                if (GameAPI.Instance.GetSystem_Myth_List().position == true)
                {
                    // Counts unlocked entries across the whole list. For example, 2 unlocked
                    // entries with max_myth_count 2 gives a toast and sends no request.
                    int unlockCount = 0;

                    foreach (string key in GameAPI.Instance.GetSystem_Myth_List().myth_list.Keys)
                    {
                        unlockCount += (GameAPI.Instance.GetSystem_Myth_List().myth_list[key].unlock) ? 1 : 0;
                    }

                    bool isMaxUnlockCount = (unlockCount >= GameAPI.Instance.GetSystem_Myth_List().max_myth_count);

                    if (isMaxUnlockCount)
                    {
                        PanelManager.Instance.ShowToastMessage(Localization.GetString("024000167"), 1f);
                    }
                    else
                    {
                        // The unlock request runs only if the confirm message calls this action.
                        // On success, the cached entry's unlock flag is set locally instead of
                        // refetching the list, and then the board is refreshed.
                        UnityAction checkAction = () =>
                        {
                            GameAPI.Instance.System_Myth_Unlock(targetMythEquipKey, (isSuccess, errorCode, userData) =>
                            {
                                if (isSuccess)
                                {
                                    GameAPI.Instance.GetSystem_Myth_List().myth_list[targetMythEquipKey].unlock = true;
                                    RefreshTargetEquipUI();
                                }
                            }, true);
                        };

                        // The unlocked count and the maximum are passed as format arguments to the
                        // confirmation text.
                        PanelManager.Instance.ShowCommonMessage(Localization.GetString("024000152"), Localization.GetString("024000165", unlockCount, GameAPI.Instance.GetSystem_Myth_List().max_myth_count), checkAction, null);
                    }
                }
                else
                {
                    PanelManager.Instance.ShowToastMessage(Localization.GetString("024000168"), 1f);
                }
            }
        }
        else if (clickedObj == donateTransferBtnObj)
        {
            // The transfer popup opens only when at least one token is held; otherwise the
            // item-source popup opens for that token.
            if (DataManager.Instance.GetPlayerItem(mythListData.token_id) > 0)
            {
                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.MythEquipDonateTransfer, mythListData.token_id);
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.MythEquipDonateTransfer);
            }
            else
            {
                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemGetWay, mythListData.token_id);
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ItemGetWay);
            }
        }
        else if (clickedObj == helpBtnObj)
        {
            // The tutorial opens only if the rule descriptions have an entry keyed by this panel
            // type's name; otherwise a fixed information popup opens.
            if (rule_description_setting.ContainsKey(ENUM.GamePanelType.MythEquip.ToString()))
            {
                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Tutorials, ENUM.GamePanelType.MythEquip);
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Tutorials);
            }
            else
            {
                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, "024000166");
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
            }
        }
        else if (clickedObj == backBtnObj)
        {
            PanelManager.Instance.ShowPreviousPanel();
        }
    }

    protected override void OnOut()
    {
        Reset();
    }

    public override void Out(UnityAction action)
    {
        // Releases the master data loaded in SetMasterData before the base exit runs.
        MasterDataManager.Instance.ResetMasterData(masterDataList);
        base.Out(action);
    }

    /// <summary>
    /// Takes no input; the selected entry always comes from GetKeyArray and the selector.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
    }

    private void SetMasterData()
    {
        game_settings_table_data = MasterDataManager.Instance.GetMaster_Data<MasterClass.Game_Settings_Table_Data>(ENUM.MasterData.game_settings_table_data, masterDataList);
        rule_description_setting = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Rule_Description_Setting_Data>>(ENUM.MasterData.rule_description_setting_data, masterDataList);
    }

    public override void In()
    {
        // Resets the threshold baseline so that reopening the panel does not replay an earlier
        // crossing.
        previousLv = int.MaxValue;

        // Must run before the list request, because RefreshUI reads game_settings_table_data.
        SetMasterData();

        GameAPI.Instance.System_Myth_List((isSuccess, errorCode, userData) =>
        {
            // base.In is reached only after a successful request and a loaded background; if the
            // request fails, nothing further runs here.
            if (isSuccess)
            {
                targetMythEquipKey = mythEquipData.GetKeyArray()[0];
                RefreshUI();

                AssetBundleManager.Instance.LoadBackground("myth_bg", bgRawImage, () =>
                {
                    base.In();
                });
            }
        }, true);
    }

    private void Reset()
    {
        // Clears the background texture; In loads it again on the next entry.
        bgRawImage.texture = null;

        ellipseMoveScript.Reset();
    }

    protected override void OnIn()
    {
    }

    private void RefreshUI()
    {
        // Passes the keys and sprite names in matching order, so selector item i reports key i
        // back through onMoved.
        ellipseMoveScript.Setting(ellipseCenterObj, mythEquipData.GetKeyArray(), mythEquipData.GetEquipSpriteNameArray(), 150, 297, 0.8f, 0.3f, 0.3f);

        CheckMythEquipStatus();
        RefreshMythEquipBoard();
    }

    private void RefreshExp()
    {
        // At or above the cap, the bar is full and shows MAX. Below it, exp 30 with token_values
        // 120 gives "30/120" and a fill of 0.25.
        if (mythListData.lv >= game_settings_table_data.myth_lv)
        {
            expImage.fillAmount = 1.0f;
            expText.text = "MAX";
        }
        else
        {
            expText.text = mythListData.exp + "/" + mythListData.token_values;
            expImage.fillAmount = (float)mythListData.exp / (float)mythListData.token_values;
        }
    }

    private void RefreshEquipTitleText()
    {
        // Above the threshold a fixed hex color is used; otherwise white.
        Color gradientColor = mythListData.lv > LOWER_GRADE_EQUIP_HIGHEST_LV ? Utility.HexToColor("FFD735FF") : Color.white;

        // 重刷 textGradient 顏色
        equipTitleText.gameObject.SetActive(false);
        equipTitleText.GetComponent<TextGradient>().bottomColor = gradientColor;

        equipTitleText.text = mythEquipData.GetEquipName(targetMythEquipKey);
        equipTitleText.gameObject.SetActive(true);
    }

    private void RefreshEquipLv()
    {
        Color gradientColor = mythListData.lv > LOWER_GRADE_EQUIP_HIGHEST_LV ? Utility.HexToColor("FFD735FF") : Color.white;

        // 重刷 textGradient 顏色
        equipLvText.gameObject.SetActive(false);
        equipLvText.GetComponent<TextGradient>().bottomColor = gradientColor;

        equipLvText.text = "Lv." + mythListData.lv.ToString();
        equipLvText.gameObject.SetActive(true);
    }

    private void RefreshEquipImage()
    {
        mythEquipImage.sprite = SpriteManager.Instance.LoadSprite(mythEquipData.GetEquipSpriteName(targetMythEquipKey));
    }

    private void RefreshAdditionText()
    {
        // The arrow and next value appear only when the entry is unlocked and still below the
        // level cap.
        bool show = mythListData.unlock && mythListData.lv < game_settings_table_data.myth_lv;
        additionNextValueText.gameObject.SetActive(show);
        additionArrowObj.gameObject.SetActive(show);
        additionNextObj.gameObject.SetActive(show);

        additionTitleText.text = mythEquipData.GetAdditionTitlteString(targetMythEquipKey);
        // Only the key at index 2 is shown as a percentage, so an effect value of 0.15 displays as
        // "15%". The other keys go through Utility.LoadInt with 0.
        additionNowValueText.text = (targetMythEquipKey == mythEquipData.GetKeyArray()[2]) ? (mythListData.effect_values * 100).ToString() + "%" : Utility.LoadInt(mythListData.effect_values, 0).ToString();

        if (show)
        {
            additionNextValueText.text = (targetMythEquipKey == mythEquipData.GetKeyArray()[2]) ? (mythListData.next_effect_values * 100).ToString() + "%" : Utility.LoadInt(mythListData.next_effect_values, 0).ToString();
        }
    }

    private void RefreshDonateButtonText()
    {
        donateBtnText.text = mythListData.unlock ? Localization.GetString("024000149") : Localization.GetString("024000151");
    }

    public void RefreshTokenItem()
    {
        string itemID = mythListData.token_id;
        // Configures the slot, then shows the token with the player's current count of it.
        tokenItemScript.DisableSkipSetCountTextAlignment().DisableSkipSetCountTextSize().SetInfo(itemID, DataManager.Instance.GetPlayerItem(itemID), ENUM.ItemOneSlotType.Item).EnableLongPressShowItemDetail();
    }

    /// <summary>
    /// Compares previousLv with the current level when building the tween. With no level change,
    /// the particle plays at 0.4s and the board refreshes 1.0s later. On a threshold crossing, for
    /// example 6 to 7, the particle plays and then the upgrade popup opens; this path does not call
    /// RefreshTargetEquipUI. Any other level change pulses the level and effect text to 1.3 scale
    /// over 0.25s, recolors them, scales them back, applies final colors, plays the level-up
    /// particle and refreshes.
    /// </summary>
    public void CheckPlayLvUpAnimation()
    {
        Sequence s = DOTween.Sequence();

        if (previousLv != mythListData.lv)
        {
            if (previousLv <= LOWER_GRADE_EQUIP_HIGHEST_LV && mythListData.lv > LOWER_GRADE_EQUIP_HIGHEST_LV)
            {
                s.AppendInterval(0.4f).AppendCallback(() =>
                {
                    donateParticle.Play();
                })
                .AppendInterval(1.0f).AppendCallback(() =>
                {
                    PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.MythEquipUpgrade, mythEquipData.GetEquipSpriteName(targetMythEquipKey, true), mythEquipData.GetEquipSpriteName(targetMythEquipKey, false), mythEquipData.GetEquipName(targetMythEquipKey));
                    PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.MythEquipUpgrade);
                });
            }
            // 未神裝升級
            else
            {
                s.AppendInterval(0.4f).AppendCallback(() =>
                {
                    donateParticle.Play();
                })
                .Append(equipLvText.transform.DOScale(new Vector3(1.3f, 1.3f, 1), 0.25f))
                .Join(additionNowValueText.transform.DOScale(new Vector3(1.3f, 1.3f, 1), 0.25f)).AppendCallback(() =>
                {
                    Color greenColor = Utility.HexToColor("F7FF7BFF");    // F7FF7B
                    Color yellowColor = Utility.HexToColor("866800FF");   // 866800

                    StartCoroutine(SetGradientBottomColor(equipLvText, greenColor));
                    additionNowValueText.color = greenColor;
                    StartCoroutine(SetOutlineColor(additionNowValueText, yellowColor));
                })
                .Append(equipLvText.transform.DOScale(Vector3.one, 0.25f))
                .Join(additionNowValueText.transform.DOScale(Vector3.one, 0.25f)).AppendCallback(() =>
                {
                    // Recomputed from the current level, so the text settles on the same color
                    // that RefreshEquipLv would apply.
                    Color gradientFinalColor = mythListData.lv > LOWER_GRADE_EQUIP_HIGHEST_LV ? Utility.HexToColor("FFD735FF") : Color.white;    // 如果此神裝已達神裝門檻，則字體為金色
                    StartCoroutine(SetGradientBottomColor(equipLvText, gradientFinalColor));
                    additionNowValueText.color = Utility.HexToColor("1F8443ff");
                    StartCoroutine(SetOutlineColor(additionNowValueText, Color.white));
                    lvUpParticle.Play();
                    RefreshTargetEquipUI();
                });
            }
        }
        else
        {
            s.AppendInterval(0.4f).AppendCallback(() =>
            {
                donateParticle.Play();
            })
            .AppendInterval(1.0f).AppendCallback(() =>
            {
                RefreshTargetEquipUI();
            });
        }
    }

    /// <summary>
    /// Disables the text, sets the gradient color, waits one frame, then re-enables it, so the new
    /// color shows when the text reappears.
    /// </summary>
    private IEnumerator SetGradientBottomColor(Text objText, Color color)
    {
        objText.gameObject.SetActive(false);
        objText.GetComponent<TextGradient>().bottomColor = color;
        yield return null;
        objText.gameObject.SetActive(true);
    }

    /// <summary>
    /// Same one-frame disable and re-enable pattern as SetGradientBottomColor, applied to the
    /// outline color.
    /// </summary>
    private IEnumerator SetOutlineColor(Text objText, Color color)
    {
        objText.gameObject.SetActive(false);
        objText.GetComponent<BetterOutline>().effectColor = color;
        yield return null;
        objText.gameObject.SetActive(true);
    }

    /// <summary>
    /// Runs the same status check and board refresh as a selection change, for the current target
    /// key.
    /// </summary>
    public void RefreshTargetEquipUI()
    {
        CheckMythEquipStatus();
        RefreshMythEquipBoard();
    }
}
