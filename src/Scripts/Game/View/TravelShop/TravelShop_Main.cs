/*
 * Shows the travel shop. On entry it loads master tables, a character image and the lobby
 * background, then requests shop info and lays the travel items out in groups of six, one group
 * per ScrollSnap page. While the panel is shown, Update checks the shop's expiry every frame and
 * shows the time left. When time runs out it returns to the previous panel. The countdown only
 * starts after a successful shop-info response, so nothing is read before data exists.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.UI.Extensions;
using System.Collections.Generic;
using CLASS;
using ENUM;
using ElneRo;
using MasterClass;

public class TravelShop_Main : GamePanel {

    public Text titleText = null;

    public RawImage characterRawImage = null;
    public RawImage background_RawImage = null;
    public GameObject shopItemLayoutObj = null;
    public GameObject shopItemObj = null;
    public ScrollSnap shopItemSnap = null;
    public ScrollRect shopItemScrollRect = null;
    public GameObject leftArrowBtnObj = null;
    public GameObject rightArrowBtnObj = null;
    public Text timeLeftTitleText = null;
    public Text timeLeftText = null;

    //Master base
    public Game_Settings_Table_Data master_GameSettingTable = null;
    public Dictionary<string, Vip_Data> master_VipData = null;
    public Dictionary<string, Item_Data> master_ItemData = null;
    public Dictionary<string, Character_Data> master_CharacterData = null;
    public Dictionary<string, string> master_ShopDiscountData = null;
    /// <summary>
    /// Collects the tables loaded in In so Out can release them together.
    /// </summary>
    private List<MasterData> resetList = new List<MasterData>();

    // Pool
    private List<GameObject> m_ShopItemObjList = new List<GameObject>();
    private List<GameObject> m_ShopItemLayOutObjList = new List<GameObject>();
    /// <summary>
    /// Items per layout group, so per snap page: 13 items fill three groups of 6, 6 and 1.
    /// </summary>
    private readonly int MAX_SHOP_ITEM_AMOUNT_IN_ONE_GROUP = 6;
    private readonly string SHOP_ITEM_OBJ_TAG = "SHOP_ITEM_OBJ";
    private readonly string SHOP_ITEM_LAYOUT_OBJ_TAG = "SHOP_ITEM_LAYOUT_OBJ_TAG";

    /// <summary>
    /// Gates the per-frame expiry check; it is true only between a successful shop-info response
    /// and timeout or the next request.
    /// </summary>
    private bool startCheckRefreshTime;

    #region MonoBehaviour functions
    private void Awake() {
        RegisterBtnEvent();
        SetUILocalizationLabel();
    }

    // Use this for initialization
    void Start() {
        startCheckRefreshTime = false;
    }

    // Update is called once per frame
    void Update() {
        CheckGetTravelShopOpenStatus();
    }
    #endregion

    #region Panel operation
    public override void In() {
        master_GameSettingTable = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Game_Settings_Table_Data>(MasterData.game_settings_table_data, resetList);
        master_VipData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Vip_Data>>(MasterData.vip_data, resetList);
        master_ItemData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Item_Data>>(MasterData.item_data, resetList);
        master_CharacterData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Character_Data>>(MasterData.character_data, resetList);
        master_ShopDiscountData = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, string>>(MasterData.shop_discount_data, resetList);

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter("116", characterRawImage, () => {
            Utility.SetAlpha(characterRawImage.transform, 1f);
        });

        string bgName = MonoBehaviourSingleton<WeatherManager>.Instance.GetBgNameByWeather("lobby_bg");
        // Shop info is requested and base.In is called only after the background has loaded.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground(bgName, background_RawImage, () => {
            Utility.SetAlpha(background_RawImage.transform, 1f);
            GetShopInfo(new int[] { (int)SHOP_STORE_TYPE.Travel });
            base.In();
        });
    }

    protected override void OnOut() {
        Reset();
    }

    public override void Out(UnityAction action) {
        MonoBehaviourSingleton<MasterDataManager>.Instance.ResetMasterData(resetList);
        // Also clears the master data held by CharacterStatManager.
        MonoBehaviourSingleton<CharacterStatManager>.Instance.ResetMasterData();
        base.Out(action);
    }

    private void Reset() {
        MonoBehaviourSingleton<GameManager>.Instance.SetTextureNull(true, background_RawImage, characterRawImage);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SHOP_ITEM_OBJ_TAG, m_ShopItemObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SHOP_ITEM_LAYOUT_OBJ_TAG, m_ShopItemLayOutObjList);
    }
    #endregion

    #region Register/Set Btn Event
    private void RegisterBtnEvent() {
        shopItemSnap.onPageChange += OnPageChange;
    }
    #endregion

    #region OnBtnClickFunction

    /// <summary>
    /// Arrows show whether more pages lie on either side, e.g. with MaxPage 3, page 0 hides the
    /// left arrow and page 2 hides the right.
    /// </summary>
    private void OnPageChange(int page) {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
        leftArrowBtnObj.SetActive(page != 0);
        rightArrowBtnObj.SetActive(page != shopItemSnap.MaxPage - 1);
    }
    #endregion

    #region Private function
    private void SetUILocalizationLabel() {
        titleText.text = Localization.GetString("001000057");
        timeLeftTitleText.text = Localization.GetString("001000058");
    }

    private void GetShopInfo(int[] shopType) {
        // The countdown stops until the new response arrives; a failed request leaves it off.
        startCheckRefreshTime = false;
        MonoBehaviourSingleton<DataManager>.Instance.Player_Shop_Info(shopType, OnGetShopInfo);
    }

    private void OnGetShopInfo(bool isSuccess, int errorCode, object userData) {
        if (isSuccess) {
            startCheckRefreshTime = true;
            CreateShopItemsAndSetInfo();
        }
    }

    private void CreateShopItemsAndSetInfo() {
        // Old items and groups go back to the pool first, so each response rebuilds the list
        // instead of appending to it.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SHOP_ITEM_OBJ_TAG, m_ShopItemObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SHOP_ITEM_LAYOUT_OBJ_TAG, m_ShopItemLayOutObjList);
        APIClass.Player_Shop_Info.Shop_Type shopType = MonoBehaviourSingleton<DataManager>.Instance.GetPlayer_Shop_Infos()[SHOP_STORE_TYPE.Travel];
        if (shopType.item_list != null && shopType.item_list.Length > 0) {
            // Shadows the template field: this.shopItemLayoutObj is the template, and the local
            // variable is the group being filled.
            GameObject shopItemLayoutObj = null;
            for (int i = 0; i < shopType.item_list.Length; i++) {
                // A new group starts at indices 0, 6, 12 and so on, and is placed under the
                // template's parent.
                if ((i % MAX_SHOP_ITEM_AMOUNT_IN_ONE_GROUP) == 0) {
                    shopItemLayoutObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(SHOP_ITEM_LAYOUT_OBJ_TAG, this.shopItemLayoutObj, m_ShopItemLayOutObjList);
                    shopItemLayoutObj.transform.SetParent(this.shopItemLayoutObj.transform.parent);
                    shopItemLayoutObj.SetActive(true);
                }

                GameObject oneShopItemObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(SHOP_ITEM_OBJ_TAG, this.shopItemObj, m_ShopItemObjList);
                oneShopItemObj.transform.SetParent(shopItemLayoutObj.transform);
                // Scale is reset after reparenting so the item keeps unit size inside its group.
                oneShopItemObj.transform.localScale = Vector3.one;
                oneShopItemObj.GetComponent<ShopItem_OneSlot>().SetInfo(shopType.item_list[i], false, i, SHOP_STORE_TYPE.Travel);
                oneShopItemObj.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Runs every frame from Update.
    /// </summary>
    private void CheckGetTravelShopOpenStatus() {
        if (!startCheckRefreshTime) {
            return;
        }

        TimeLeftInfo timeLeftInfo = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Shop_Info().shop_mystic_expired_at, true);
        // On expiry the panel leaves and the countdown stops, so ShowPreviousPanel is called only
        // once.
        if (timeLeftInfo.timeOut) {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPreviousPanel();
            startCheckRefreshTime = false;
        } else {
            timeLeftText.text = timeLeftInfo.displayString;
        }
    }
    #endregion
}
