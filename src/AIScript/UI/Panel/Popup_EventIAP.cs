/*
 * Shows a popup of event purchase packs grouped by tab. It fetches the event list from GameAPI
 * only when no copy is cached, then asks GameManager to load store info for every product id
 * before building tabs and calling base.In. Tabs and pack slots are pooled objects, and tabs are
 * keyed in m_TabDic; choosing a tab restyles every tab, rebuilds the slot list, swaps the banner
 * and sends one read request per tab per opening. Banner sprites and requested URLs persist across
 * openings, while closing clears the read list and product info.
 */
using DG.Tweening;
using ElneRo;
using static ElneRo.API;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Popup_EventIAP : GamePanel
{
    /// <summary>
    /// 關閉按鈕
    /// </summary>
    public GameObject closeBtn;

    /// <summary>
    /// tab物件
    /// </summary>
    public GameObject tabObj;

    /// <summary>
    /// 主要iapOneSlot物件
    /// </summary>
    public GameObject iapOneSlotObj;
    /// <summary>
    /// 詳情按鈕 
    /// </summary>
    public GameObject informationBtn;

    /// <summary>
    /// popUP標題文字
    /// </summary>
    public Text titleText;

    /// <summary>
    /// 主要banner圖
    /// </summary>
    public Image bannerImage;

    /// <summary>
    /// 圖片下載時loading圖
    /// </summary>
    public Image loadingImage;

    /// <summary>
    /// tab的scrollRect
    /// </summary>
    public ScrollRect tabsScrollRect;

    /// <summary>
    /// 主要iapSlots的scrollRect
    /// </summary>
    public ScrollRect scrollRect;

    /// <summary>
    /// 目前選擇tab的key
    /// </summary>
    private string m_CurrentTab;

    /// <summary>
    /// 按下每個Tab都會刷新商品，若沒有按過該tab會發request
    /// </summary>
    private List<string> redPointCheckList = new List<string>();

    /// <summary>
    /// 已經下載過的圖片，會用來取代下載圖的動作
    /// </summary>
    private List<string> alreadyLoad = new List<string>();

    /// <summary>
    /// tab的簡稱
    /// </summary>
    private const string TAB_OBJ_NAME = "Popup_EventIAP_TabObj";

    /// <summary>
    /// slot的簡稱
    /// </summary>
    private const string SLOT_OBJ_NAME = "Popup_EventIAP_SlotObj";

    #region gameObjLists
    /// <summary>
    /// tab的物件池
    /// </summary>
    private List<GameObject> m_TabList = new List<GameObject>();

    /// <summary>
    /// iap商品物件池
    /// </summary>
    private List<GameObject> m_SlotList = new List<GameObject>();
    #endregion

    /// <summary>
    /// Maps each product_id to its store Product; entries start as null placeholders and are filled
    /// in SetUI's callback, so ids the store did not return stay null. The whole dictionary is
    /// handed to every slot.
    /// </summary>
    private Dictionary<string, Product> m_ProductInfoDict = new Dictionary<string, Product>();

    /// <summary>
    /// iap按鈕的spriteDic
    /// 我不希望給playerUI
    /// </summary>
    private Dictionary<string, Sprite> m_SpriteDic = new Dictionary<string, Sprite>();

    /// <summary>
    /// tab按鈕字的Dic,將tabKey對應到object
    /// </summary>
    private Dictionary<string, GameObject> m_TabDic = new Dictionary<string, GameObject>();

    /// <summary>
    /// tab選擇與非選擇時的字的顏色
    /// </summary>
    private readonly Color SELECTED_TEXT_COLOR = new Color(0.98039216f, 0.972549f, 0.8509804f);
    private readonly Color UNSELECTED_TEXT_COLOR = new Color(0.74509805f, 0.8f, 0.8509804f);

    /// <summary>
    /// 主要的iap清單，kay是tab的名稱
    /// </summary>
    private Dictionary<string, APIClass.Event_Iap_List.IAP_List_Data> m_iapDic = new Dictionary<string, APIClass.Event_Iap_List.IAP_List_Data>();

    #region 主要初始化方法
    /// <summary>
    /// Both buttons share OnClick, which tells them apart by reference.
    /// </summary>
    private void Start()
    {
        EventListener.Get(closeBtn).onClick = OnClick;
        EventListener.Get(informationBtn).onClick = OnClick;
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public override void In()
    {
        LanguageCheck();
        // If the request fails the callback does nothing, so SetUI never runs and base.In is never
        // reached; the panel is not shown.
        if (GameAPI.Instance.GetEvent_Iap_List() == null)
        {
            GameAPI.Instance.Event_Iap_List((isSuccess, errorCode, user_data) =>
            {
                if (isSuccess && GameAPI.Instance.GetEvent_Iap_List() != null)
                {
                    SetUI();
                }
            });
        }
        else
        {
            SetUI();
        }
    }

    /// <summary>
    /// 設定介面
    /// </summary>
    private void SetUI()
    {

        var evt_Iap_List = GameAPI.Instance.GetEvent_Iap_List();

        // The GameAPI dictionary itself is kept, not a copy, so setting is_spot in ChangeTabImage
        // also changes the cached event list.
        m_iapDic = evt_Iap_List.iap_list;

        /// 剛進來清空目前選到的tab
        m_CurrentTab = string.Empty;

        // Collects each distinct non-empty product_id across all tabs; the ContainsKey check keeps
        // Add from throwing when two packs share an id.
        foreach (var key in m_iapDic.Keys)
        {
            foreach (var item in m_iapDic[key].list)
            {
                if (!string.IsNullOrEmpty(item.product_id) && !m_ProductInfoDict.ContainsKey(item.product_id))
                {
                    m_ProductInfoDict.Add(item.product_id, null);
                }
            }
        }

        // Tabs are built and base.In is called only inside this callback, so the panel appears
        // after store info has loaded. Products whose id was not requested are ignored.
        GameManager.Instance.InitIAPInfo(m_ProductInfoDict.Keys.ToArray(), () =>
        {
            ProductInfo productInfo = API.Instance.GetProductInfo();

            if (productInfo.products != null)
            {
                foreach (var product in productInfo.products)
                {
                    if (m_ProductInfoDict.ContainsKey(product.id))
                    {
                        m_ProductInfoDict[product.id] = product;
                    }
                }
            }

            PopulateTab();
            base.In();
        });
    }

    /// <summary>
    /// 介面打開時的動作
    /// </summary>
    protected override void OnIn()
    {
        // A vertical normalized position of 1 puts the tab list at its top.
        tabsScrollRect.verticalNormalizedPosition = 1;
        ResetScroll();
    }

    /// <summary>
    /// 介面關閉時的動作
    /// </summary>
    protected override void OnOut()
    {
        Reset();
    }
    #endregion

    /// <summary>
    /// 設定標題文字
    /// </summary>
    private void LanguageCheck()
    {
        titleText.text = "禮包";
    }

    #region tab
    /// <summary>
    /// 配置tab
    /// </summary>
    private void PopulateTab()
    {
        // Previously spawned tabs go back to the pool and m_TabDic is cleared, so the Add below
        // does not throw on a later opening.
        PoolManager.Instance.DespawnList(TAB_OBJ_NAME, m_TabList);
        m_TabDic.Clear();

        foreach (string key in m_iapDic.Keys)
        {
            var tabElement = m_iapDic[key];

            var tabObjCopy = PoolManager.Instance.SpawnInList(TAB_OBJ_NAME, tabObj, m_TabList);

            var text = Utility.GetComponent<Text>(tabObjCopy, "Anchor/Text");
            var image = Utility.GetComponent<Image>(tabObjCopy, "Anchor/Image");

            image.sprite = SpriteManager.Instance.LoadSprite(CONST.TAB_HB_OFF_SPRITE_NAME);
            text.color = UNSELECTED_TEXT_COLOR;
            text.text = Localization.GetString(tabElement.name);

            tabObjCopy.SetActive(true);

            m_TabDic.Add(key, tabObjCopy);
            EventListenerScroll.Get(tabObjCopy).onClick = ChangeTabImage;

            /// 剛開始沒有選擇到tab的話，會自動選第一個tab，並且觸發changeTab刷新商品
            if (string.IsNullOrEmpty(m_CurrentTab))
            {
                // Because SetUI emptied m_CurrentTab, the first key in enumeration order is
                // selected. ChangeTabImage runs here while m_TabDic holds only the tabs made so
                // far, which is enough because later tabs are created with the unselected style.
                m_CurrentTab = key;
                ChangeTabImage(tabObjCopy);
            }

            CheckRedPoint(key);
        }
        // ChangeTabImage already updated the banner for this tab; the cache or alreadyLoad keeps
        // this second call from starting another download.
        UpdateBanner(m_CurrentTab);
    }

    /// <summary>
    /// 刷新tab紅點
    /// </summary>
    /// <param name="targetTab"></param>
    private void CheckRedPoint(string targetTab)
    {
        // The red point is visible exactly when is_spot is true.
        bool isRead = m_iapDic[targetTab].is_spot;

        Utility.GetGameObject(m_TabDic[targetTab], $"Anchor/RedPoint_Image").SetActive(isRead);
    }
    #endregion

    #region iapSlot
    /// <summary>
    /// 配置IAPOneSlot
    /// </summary>
    private void PopulateIap()
    {
        // The slot list is rebuilt from scratch on every tab change.
        PoolManager.Instance.DespawnList(SLOT_OBJ_NAME, m_SlotList);

        /// 加载此TAB的所有Iap
        for (int i = 0; i < m_iapDic[m_CurrentTab].list.Length; i++)
        {
            var iap = m_iapDic[m_CurrentTab].list[i];

            // Remaining seconds are end_at minus the current UTC timestamp. For example, end_at
            // 1000 at time 940 gives 60, and at time 1000 gives 0, so that pack is skipped.
            var iapRemainTime = iap.end_at - (int)Utility.GetUtcTimestamp();

            if (iapRemainTime <= 0)
            {
                continue;
            }

            var gameObj = PoolManager.Instance.SpawnInList(SLOT_OBJ_NAME, iapOneSlotObj, m_SlotList);
            var iapOneSlotComponent = gameObj.GetComponent<Event_IAP_OneSlot>();

            iapOneSlotComponent.SetInfo(iap, iapRemainTime, m_ProductInfoDict);
            gameObj.SetActive(true);
        }
    }

    /// <summary>
    /// 切換tab
    /// </summary>
    /// <param name="obj">點到的tab</param>
    private void ChangeTabImage(GameObject obj)
    {
        AudioManager.Instance.PlayEffect(CONST.SE_Tab);
        // Tabs are compared by reference. If obj matches no tab, every tab is styled as unselected
        // and m_CurrentTab keeps its old key.
        foreach (string key in m_TabDic.Keys)
        {
            var tabObj = m_TabDic[key];

            var image = Utility.GetComponent<Image>(tabObj, "Anchor/Image");
            var text = Utility.GetComponent<Text>(tabObj, "Anchor/Text");

            image.sprite = tabObj == obj ? SpriteManager.Instance.LoadSprite(CONST.TAB_H_ON_SPRITE_NAME) : SpriteManager.Instance.LoadSprite(CONST.TAB_HB_OFF_SPRITE_NAME);
            text.color = tabObj == obj ? SELECTED_TEXT_COLOR : UNSELECTED_TEXT_COLOR;

            if (tabObj == obj)
            {
                m_CurrentTab = key;
            }
        }

        PopulateIap();
        UpdateBanner(m_CurrentTab);

        // The read request goes out once per tab per opening; Reset clears this list on close, so
        // reopening sends it again.
        if (!redPointCheckList.Contains(m_CurrentTab))
        {
            redPointCheckList.Add(m_CurrentTab);
            GameAPI.Instance.Event_Iap_Read(m_CurrentTab, null);
        }

        ResetScroll();
        // Clearing is_spot locally hides the dot at once without waiting for the server.
        m_iapDic[m_CurrentTab].is_spot = false;
        CheckRedPoint(m_CurrentTab);
    }
    #endregion

    #region Banner
    /// <summary>
    /// banner初始化
    /// </summary>
    /// <param name="currentTab"></param>
    private void UpdateBanner(string currentTab)
    {
        // Clearing the sprite first keeps the previous tab's banner from showing while this one
        // loads.
        bannerImage.sprite = null;

        if (m_SpriteDic.ContainsKey(m_iapDic[currentTab].banner))
        {
            bannerImage.sprite = m_SpriteDic[m_iapDic[currentTab].banner];
        }
        else
        {
            // The spinner turns -360 degrees per second and loops without end; each uncached call
            // starts another such tween.
            loadingImage.transform.DOLocalRotate(new Vector3(0, 0, -360), 1, DG.Tweening.RotateMode.FastBeyond360).SetEase(DG.Tweening.Ease.Linear).SetLoops(-1);

            // A URL is downloaded only if it was not requested before and is not the literal text
            // "null". If it was requested but is not yet cached, the banner simply stays empty.
            if (!alreadyLoad.Contains(m_iapDic[currentTab].banner) && m_iapDic[currentTab].banner != "null")
            {
                loadingImage.gameObject.SetActive(true);
                DownloadManager.Instance.DownloadPictureAsSpriteFromUrl(m_iapDic[currentTab].banner, bannerImage, OnBannerDownload, m_SpriteDic);
                // The URL is recorded right after the download starts, so switching tabs before it
                // finishes does not start a second download.
                alreadyLoad.Add(m_iapDic[currentTab].banner);
            }
        }
    }

    /// <summary>
    /// banner下載
    /// </summary>
    private void OnBannerDownload()
    {
        // The callback can arrive after the panel is destroyed; reaching loadingImage.gameObject
        // then throws, and the exception is caught and logged.
        try
        {
            loadingImage.gameObject.SetActive(false);
        }
        catch
        {
            Utility.DebugLog("Banner Download Complete But GameObject is Not Found !");
        }
    }
    #endregion

    /// <summary>
    /// reset scroll rect
    /// </summary>
    private void ResetScroll()
    {
        // A horizontal position of 0 is the left edge of the slot list.
        scrollRect.horizontalNormalizedPosition = 0;
    }

    /// <summary>
    /// 重置
    /// </summary>
    private void Reset()
    {
        // Only per-opening state is cleared; m_SpriteDic and alreadyLoad are kept, so banners are
        // not downloaded again.
        bannerImage.sprite = null;
        redPointCheckList.Clear();
        m_ProductInfoDict.Clear();       // 目前玩家商品清空
    }

    #region EventListener
    /// <summary>
    /// 事件處理
    /// </summary>
    /// <param name="obj"></param>
    private void OnClick(GameObject obj)
    {
        // The close sound plays for both buttons.
        AudioManager.Instance.PlayEffect(CONST.SE_Close);
        if (obj == closeBtn)
        {
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.EventIAP);
        }
        else if (obj == informationBtn)
        {
            // The Information popup is given its content key before it is shown.
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, "041000114");
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }
    }
    #endregion
}
