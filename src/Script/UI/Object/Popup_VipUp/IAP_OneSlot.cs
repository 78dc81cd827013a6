/*
 * Fills one in-app purchase slot from a Buy_Quartz_List entry and keeps its countdown current.
 * SetInfo stores the entry and product ids, picks the frame and mask by purchase type, and starts
 * a looping light sweep for monthly items. It then writes the store price from the API product
 * list, fills the localized name and description, and sets the type badge through CheckType and
 * the timer row through CheckLimitTime. While a timer is registered for the product, Update calls
 * CheckLimitTime again every frame. Reset clears the icon and stops the light tween when the slot
 * is recycled.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ElneRo;
using CLASS;
using APIClass;

public class IAP_OneSlot : MonoBehaviour, IReset
{
    //===========================================================
    [SerializeField]
    public GameObject time_Obj, type_Obj, mask_Obj;
    [SerializeField]
    public Text price_Text, name_Text, des_Text, limitTime_Text;
    [SerializeField]
    public Image icon_Image, timeIcon_Image, frame_Image, topLight_Image, BottomLight_Image;

    //===========================================================
    Sequence lightSequence;
    string m_ProductID;
    string m_ID;
    int m_Index;
    /// <summary>
    /// Prefix for the per-product timer key; Update appends the product id to it.
    /// </summary>
    readonly string TIME_KEY = "TimeCountDown";
    /// <summary>
    /// Passed to DOLocalMoveX as the duration in seconds of one light pass, not as a speed.
    /// </summary>
    public float lightMoveSpeed;
    //===========================================================
    APIClass.Player_Buy_Quartz_List.Buy_Quartz_List iap_data;
    //===========================================================
    #region Properity
    public string ProductID
    {
        get { return m_ProductID; }
    }
    public string ID
    {
        get { return m_ID; }
    }
    public int Index
    {
        get { return m_Index; }
    }
    #endregion
    private void Update()
    {
        // Polls only while the timer lookup for this product returns something other than -1, so
        // slots without a registered timer do no per-frame work.
        if(iap_data != null && Utility.GetTimerInterval(TIME_KEY + iap_data.product_id) != -1)
        {
            CheckLimitTime(iap_data);
        }
    }

    /// <summary>
    /// The id argument is resolved through LoadString with an empty-string fallback, and index is
    /// stored unchanged.
    /// </summary>
    public void SetInfo(string id, int index, APIClass.Player_Buy_Quartz_List.Buy_Quartz_List data)
    {
        //-----------------------------------------------------------
        ENUM.IAP_TYPE type = (ENUM.IAP_TYPE)data.type;        
        iap_data = data;
        m_ProductID = data.product_id;
        m_ID = ElneRo.Utility.LoadString(id, string.Empty);
        m_Index = index;
        icon_Image.sprite = SpriteManager.Instance.LoadSprite(data.image);

        //-----------------------------------------------------------
        if (type == ENUM.IAP_TYPE.Month)
        {
            frame_Image.sprite = SpriteManager.Instance.LoadSprite("VIP_bg_itemframe_2");
            mask_Obj.SetActive(false);
            // Only the monthly branch starts the light sweep; other types leave any earlier
            // sequence alone.
            MonthLightEffect();
        }
        else
        {
            frame_Image.sprite = SpriteManager.Instance.LoadSprite("shop_bg_itemframe");
            mask_Obj.SetActive(true);
        }

        // Scans every store product for the matching id, so if several match the last one wins. If
        // none match, price_Text keeps whatever text it already had.
        for (int i = 0; i < ElneRo.MonoBehaviourSingleton<ElneRo.API>.Instance.GetProductInfo().products.Length; i++)
        {            
            if (ElneRo.MonoBehaviourSingleton<ElneRo.API>.Instance.GetProductInfo().products[i].id == data.product_id)
            {
                string[] arr = ElneRo.MonoBehaviourSingleton<ElneRo.API>.Instance.GetProductInfo().products[i].price.Split('.');
                // For TWD only the part before the first '.' is shown, so "30.00" becomes "30";
                // other currencies show the raw price string.
                string priceResult = ElneRo.MonoBehaviourSingleton<ElneRo.API>.Instance.GetProductInfo().products[i].currencyCode == "TWD" ? arr[0] : ElneRo.MonoBehaviourSingleton<ElneRo.API>.Instance.GetProductInfo().products[i].price;

                price_Text.text = ElneRo.MonoBehaviourSingleton<ElneRo.API>.Instance.GetProductInfo().products[i].currencyCode + ": " + priceResult;
            }
        }

            name_Text.text = ElneRo.Localization.GetString(data.name);
        // An empty description is shown as an empty string rather than being passed to
        // Localization.
        des_Text.text = Utility.StringCheck(data.description) ? ElneRo.Localization.GetString(data.description) : string.Empty;

        CheckType(type);
        CheckLimitTime(data);
    }
    //=============================================================================
    void CheckLimitTime(APIClass.Player_Buy_Quartz_List.Buy_Quartz_List data)
    {
        // A nonzero use_end_time takes precedence over end_time. When end_time expires the whole
        // slot is hidden, but when use_end_time expires only the timer row is hidden.
        if(data.use_end_time == 0)
        {
            if(data.end_time == 0)
            {
                time_Obj.SetActive(false);
            }
            else
            {
                TimeLeftInfo info = ElneRo.MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(data.end_time, true);
                //--------------------------------
                if (info.timeOut == false)
                {
                    // An end date in year 2099 or later counts as having no limit, so no countdown
                    // is shown.
                    if(info.dateTime.Year >= 2099)
                    {
                        time_Obj.SetActive(false);
                    }
                    else
                    {
                        time_Obj.SetActive(true);
                        timeIcon_Image.sprite = SpriteManager.Instance.LoadSprite("vip_icon_important2");
                        limitTime_Text.text = ElneRo.Localization.GetString("001000043") + " " + info.displayString;
                    }                    
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
        }
        else
        {
            TimeLeftInfo info = ElneRo.MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(data.use_end_time, true);
            if (info.timeOut == false)
            {
                time_Obj.SetActive(true);
                limitTime_Text.text = ElneRo.Localization.GetString("001000043") + " " + info.displayString;
                timeIcon_Image.sprite = SpriteManager.Instance.LoadSprite("vip_icon_important3");
            }
            else
            {
                time_Obj.SetActive(false);
            }            
        }
    }    
    //=============================================================================
    void CheckType(ENUM.IAP_TYPE _type)
    {
        // The badge is shown for every type except Normal; only Sales and Month rewrite its label
        // and icon, so other types keep the previous badge contents.
        type_Obj.SetActive(_type != ENUM.IAP_TYPE.Normal);
        switch(_type)
        {
            case ENUM.IAP_TYPE.Sales:
                ElneRo.Utility.GetComponent<Text>(type_Obj, "Type_Text").text = ElneRo.Localization.GetString( "001000024");
                ElneRo.Utility.GetComponent<Image>(type_Obj, "Icon_Image").sprite = SpriteManager.Instance.LoadSprite("shop_icon_fan02");

                ElneRo.Utility.GetComponent<Text>(type_Obj, "Type_Text").GetComponent<GradientColor>().enabled = false;
                break;
            case ENUM.IAP_TYPE.Month:
                ElneRo.Utility.GetComponent<Text>(type_Obj, "Type_Text").text = ElneRo.Localization.GetString("001000023");
                ElneRo.Utility.GetComponent<Image>(type_Obj, "Icon_Image").sprite = SpriteManager.Instance.LoadSprite("shop_icon_fan_03");

                ElneRo.Utility.GetComponent<Text>(type_Obj, "Type_Text").GetComponent<GradientColor>().enabled = true;
                break;
        }
    }
    void MonthLightEffect()
    {
        // Kills any running sweep first, completing it, so repeated SetInfo calls on a pooled slot
        // don't stack looping tweens.
        lightSequence.Kill(true);
        lightSequence = DOTween.Sequence();
        // The callback resets both lights at the start of every loop. The top light then moves
        // from x 364.5 to -364.5 while the bottom light moves the other way, then pauses 2 s
        // before repeating forever.
        lightSequence.PrependCallback(() =>
        {
            topLight_Image.transform.localPosition = new Vector3(364.5f, 132, 0);
            BottomLight_Image.transform.localPosition = new Vector3(-364.5f, -130, 0);
        })
        .Append(topLight_Image.transform.DOLocalMoveX(-364.5f, lightMoveSpeed).SetEase(Ease.Linear))
        .Join(BottomLight_Image.transform.DOLocalMoveX(364.5f, lightMoveSpeed).SetEase(Ease.Linear))
        .AppendInterval(2).SetLoops(-1);
    }

    //===========================================================
    #region RESET
    public void Reset()
    {
        // Called when the slot is recycled; the looping sweep must be killed here or it keeps
        // running on the pooled object.
        icon_Image.sprite = null;        

        lightSequence.Kill(true);
    }
    #endregion
}
