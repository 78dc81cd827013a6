/*
 * Shows one gacha entry. SetInfo stores the data and then builds the title with its gradient
 * colors, one pooled pull button per option, the reception-item count, the daily free or limit
 * counter, the banner and the time left. Update redraws the countdown every frame once data is
 * set. Banner sprites are cached by URL in mSpriteDic. alreadyLoad records URLs whose download has
 * started, so switching between entries does not request the same image twice.
 */
using static APIClass.Gacha_List;
using DG.Tweening;
using ENUM;
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GachaView : MonoBehaviour
{
    public GameObject btn_obj;
    public GameObject amount_obj;
    public GameObject itemCount_obj;
    public GameObject rewardList_btn;
    public GameObject help_btn;
    public Image banner_Image;
    public Image loading_Image;
    public Text title_text;
    public Text timeTitle_text;
    public Text time_text;
    /// <summary>
    /// Pool tag under which pull buttons are spawned and returned.
    /// </summary>
    private readonly string BUTTON_ITEM_TAG = "BUTTON_ITEM_TAG";
    /// <summary>
    /// Rich-text tags that SetAmount wraps around the remaining count: white normally, red when
    /// none are left.
    /// </summary>
    private readonly string whiteColor = "<color=#FFFFFFFF>";
    private readonly string redColor = "<color=#FF3000FF>";
    private readonly string endColor = "</color>";
    /// <summary>
    /// Names given to spawned buttons by option position; CreateButton reads entry i for option i.
    /// </summary>
    private string[] btnName = new string[2] { "Gacha_Slot1", "Gacha_Slot10" };
    private Gacha_List_Data gachaData;
    /// <summary>
    /// Banner URLs whose download has already been requested; checked together with mSpriteDic so a
    /// URL still downloading is not requested again.
    /// </summary>
    private List<string> alreadyLoad = new List<string>();
    private List<GameObject> btn_list = new List<GameObject>();

    // 紀錄廣告圖片
    private Dictionary<string, Sprite> mSpriteDic = new Dictionary<string, Sprite>();


    private void Awake()
    {
        RegisterBtnEvent();
        SetUILocalizationLabel();
    }

    void Update()
    {
        // gachaData stays null until the first SetInfo, so no countdown is drawn before then.
        if (gachaData != null)
            CheckLimitTime();
    }

    private void RegisterBtnEvent()
    {
        EventListener.Get(rewardList_btn).onClick = OnClickFunction;
        EventListener.Get(help_btn).onClick = OnClickFunction;
    }

    private void SetUILocalizationLabel()
    {
        timeTitle_text.text = Localization.GetString("023000001");
        Utility.GetComponent<Text>(rewardList_btn, "Btn_Text").text = Localization.GetString("023000005");
    }

    /// <summary>
    /// Restores the placeholder banner, clears the item icon and returns all pull buttons to the
    /// pool; gachaData is kept, so Update keeps refreshing the time.
    /// </summary>
    public void Reset()
    {
        banner_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("common_bg_textframe");
        Utility.GetComponent<RawImage>(itemCount_obj, "Item_RawImage").texture = null;
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(BUTTON_ITEM_TAG, btn_list);
    }

    private void CreateButton()
    {
        // Returns the previous entry's buttons first, so calling SetInfo repeatedly does not stack
        // buttons.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(BUTTON_ITEM_TAG, btn_list);

        for (int i = 0; i < gachaData.gachas.Length; i++)
        {
            var _obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(BUTTON_ITEM_TAG, btn_obj, btn_list);
            _obj.name = btnName[i];
            // Each button gets the whole entry plus its own option index, from which it reads its
            // own cost and label.
            _obj.GetComponent<GachaButton_Slot>().SetInfo(gachaData, i, false);
            _obj.SetActive(true);
        }
    }

    public void SetInfo(Gacha_List_Data data)
    {
        // The help button is shown only when the login flag system_guard is set; OnClickFunction
        // checks the same flag again before acting.
        help_btn.SetActive(MonoBehaviourSingleton<GameAPI>.Instance.GetLogin().system_guard);
        // Stored before the helper calls below, because each of them reads gachaData.
        gachaData = data;
        title_text.text = Localization.GetString(data.title);
        title_text.GetComponent<GradientColor>().firstColor = Utility.HexToColor(data.title_color_1);
        title_text.GetComponent<GradientColor>().m_SecondColor = Utility.HexToColor(data.title_color_2);
        CreateButton();
        CheckItemCount();
        UpdateLimitGachaCount();
        UpdateBanner();
        CheckLimitTime();
    }

    private void CheckItemCount()
    {
        if (gachaData.could_use_reception_item)
        {
            // Shows the player's stock of the reception item as "x N".
            itemCount_obj.GetComponent<Text>().text = "x " + MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(gachaData.reception_item_id);
            var item_rawImage = Utility.GetComponent<RawImage>(itemCount_obj, "Item_RawImage");
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<DataManager>.Instance.GetItemData(gachaData.reception_item_id).icon_resource, item_rawImage, delegate ()
            {
                // The load callback raises only the alpha to 1 and keeps the icon's tint, so the
                // icon becomes visible once its texture is in place.
                var color = item_rawImage.color;
                color.a = 1;
                item_rawImage.color = color;
            });
        }
        // Runs outside the if block, so the row is also hidden when the item cannot be used.
        itemCount_obj.SetActive(gachaData.could_use_reception_item);
    }

    private void CheckLimitTime()
    {
        // An end_time of 0 is treated as having no time limit and shows a fixed localized label
        // instead of a countdown.
        if (gachaData.end_time == 0)
        {
            time_text.text = Localization.GetString("023000031");//無限
            return;
        }
        var timeLeft = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(gachaData.end_time, true);
        // Once the time is up the text is left at its last value rather than being updated.
        if (!timeLeft.timeOut)
            time_text.text = timeLeft.displayString;
    }
    private void UpdateBanner()
    {
        // Sets the placeholder first, so the previous entry's banner does not stay on screen while
        // this entry's image is found or downloaded.
        banner_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("common_bg_textframe");

        if (mSpriteDic.ContainsKey(gachaData.inner_bn))
        {
            banner_Image.sprite = mSpriteDic[gachaData.inner_bn];
        }
        else
        {
            // Spins the loading icon a full turn each second at constant speed, repeating without
            // end (-1 loops).
            loading_Image.transform.DOLocalRotate(new Vector3(0, 0, -360), 1, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
            // Skips the download when it was already requested, or when the URL is the literal
            // text "null".
            if (!alreadyLoad.Contains(gachaData.inner_bn) && gachaData.inner_bn != "null")
            {
                loading_Image.gameObject.SetActive(true);
                //將廣告圖片轉成sprite，先給個預設圖片 
                MonoBehaviourSingleton<DownloadManager>.Instance.DownloadPictureAsSpriteFromUrl(gachaData.inner_bn, banner_Image, OnBannerDownload, mSpriteDic);
                // Recorded right after the request, so a quick switch back to this entry does not
                // start a second download.
                alreadyLoad.Add(gachaData.inner_bn);
            }
        }
    }

    /// <summary>
    /// Hides the spinner when the download finishes; if the view was destroyed before the callback
    /// runs, the failed access is caught and logged.
    /// </summary>
    private void OnBannerDownload()
    {
        try
        {
            loading_Image.gameObject.SetActive(false);
        }
        catch
        {
            Utility.DebugLog("Banner download complete but gameobject is no found.");
        }
    }

    /// <summary>
    /// Picks the first counter that applies. Example: free 2 of 3 left shows "2 / 3" with the free
    /// title. With no free pulls and a limit of 5 and 1 left, it shows "1 / 5". With consumption 8
    /// it shows the player's friend points with no total. A daily_limit_count of -1 hides the row.
    /// </summary>
    private void UpdateLimitGachaCount()
    {
        amount_obj.SetActive(true);
        // The second part also sends an entry with no free pulls and a daily limit of 0 down the
        // free branch, which shows its free count.
        if (gachaData.daily_free_last_count > 0 || (gachaData.daily_free_last_count == 0 && gachaData.daily_limit_count == 0))
        {
            SetAmount(gachaData.daily_free_last_count, gachaData.daily_free_count, Localization.GetString("023000006"));
        }
        else if (gachaData.daily_limit_last_count >= 0 && gachaData.daily_limit_count != -1)
        {
            SetAmount(gachaData.daily_limit_last_count, gachaData.daily_limit_count, Localization.GetString("023000023"));
        }
        else if (gachaData.consumption == 8)
        {
            SetAmount(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.friend_point, 0, Localization.GetString("023000041"));
        }
        else if (gachaData.daily_limit_count == -1)
        {
            amount_obj.SetActive(false);
        }
    }

    private void SetAmount(int last_count, int limit_count, string title)
    {
        string amountText = string.Empty;
        string colorStr = string.Empty;
        // A limit of 0 or less drops the " / total" part. Example: last 0 and limit 10 give
        // "<color=#FF3000FF>0</color> / 10"; last 3 and limit 0 give a white "3" alone.
        string limit_count_text = limit_count > 0 ? " / " + limit_count : string.Empty;
        colorStr = last_count == 0 ? redColor : whiteColor;
        amountText = colorStr + last_count + endColor + limit_count_text;
        MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(amount_obj, title, amountText);
    }

    private void OnClickFunction(GameObject btn)
    {
        // Both buttons play the common click sound, even when the help branch below does nothing.
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Common);
        if (btn == rewardList_btn)
        {
            // Pauses the auto-scroll of the GachaInfo main panel before the reward list pops up
            // over it.
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GachaInfo_Main>(ENUM.GamePanelType.GachaInfo, ENUM.PanelType.Main).PauseAutoScrol();
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.GachaInfo, gachaData.reward_list);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.GachaInfo);
        }
        else if (btn == help_btn && MonoBehaviourSingleton<GameAPI>.Instance.GetLogin().system_guard)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, gachaData.gacha_series_id);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }
    }
}
