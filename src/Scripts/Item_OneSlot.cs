/*
 * Draws one slot for an Item, Currency, Exp, RoomExp or Ap entry, and can open a detail panel when
 * the slot is held down. Every SetInfo overload funnels into the seven-argument version. That
 * version stores the values, looks up Item_Data from master data for Item slots, and calls
 * RefreshUI. RefreshUI runs a fixed chain of setters for visibility, layout, frame, icon, count
 * text, detail panel, fragment badge, stars, mask and name. The chaining methods set flags that
 * RefreshUI or the input handlers read, and Reset clears sprites and flags so the slot can be
 * filled again.
 */
using ElneRo;
using MasterClass;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Gradient = UnityEngine.UI.Extensions.Gradient;

//%已將功能寫成block
public class Item_OneSlot : MonoBehaviour, IReset
{
    //%Object
    public Image frameImage;
    public RawImage itemRawImage;
    public Image currencyImage;
    public Image fragmentImage;
    public Image rarityImage;
    public Text countText;
    // 對應 Prefab/Item/OneSlot 上的那個 Exp_Text Gameobject
    public Text expText;
    public Text nameText;
    /// <summary>
    /// Opened together with BackgroundMaskObj on a long press and closed together with it on any
    /// mouse-down or press release.
    /// </summary>
    public GameObject detailDescriptionObj;
    public GameObject BackgroundMaskObj;
    public GameObject starControl;
    public Text plusValue_Text;

    //%Value    
    [HideInInspector]
    public Item_Data itemData;
    [HideInInspector]
    public int count;

    private string id;
    /// <summary>
    /// Compared against count only in the Cost display situation.
    /// </summary>
    private int cost;
    /// <summary>
    /// For weapons this drives the frame rarity and the "+N" label; for pet fragments it is the
    /// star amount.
    /// </summary>
    private int star;
    private ENUM.ItemOneSlotType itemOneSlotType;
    private ENUM.ItemDisplaySituation itemDisplaySituation;
    /// <summary>
    /// When null, OnClick does nothing, and an OnPress release only closes an open panel.
    /// </summary>
    private UnityAction itemClickedAction;

    private const int COUNT_TEXT_FONT_SIZE_SMALL = 33;
    private const int COUNT_TEXT_FONT_SIZE_BIG = 40;
    /// <summary>
    /// Seconds the slot must be held before CheckLongPressShowItemDetail opens the panel.
    /// </summary>
    private const float SHOW_ITEM_DETAIL_TIME = 0.5f;
    private Item_OneSlot newItemOneSlotScript;
    private DateTime lastTimePressDown;
    private bool enableCheckLongPressShowItemDetail;
    private bool hideCountText;
    /// <summary>
    /// True from a press-down until either the release or the moment the panel opens.
    /// </summary>
    private bool needCheck;
    private bool setAlphaInAwake = true;
    private bool skipSetCountTextAlignment;
    private bool skipSetCountTextSize;
    /// <summary>
    /// Supplies the bottom gradient colour of the count text; a currency missing from this map
    /// throws KeyNotFoundException in SetCountAndCostAndExpText.
    /// </summary>
    private Dictionary<ENUM.Currency, Color> currencyGradientColorMapDic = new Dictionary<ENUM.Currency, Color>()
    {
        { ENUM.Currency.gold, new Color32(255, 255, 94, 255) },
        { ENUM.Currency.quartz, new Color32(96, 253, 251, 255) },
        { ENUM.Currency.honor_gold, new Color32(255, 200, 79, 255)},
        { ENUM.Currency.honor_silver, new Color32(177, 169, 143, 255) },
        { ENUM.Currency.equip_frag_gold, new Color32(44, 173, 240, 255) },
        { ENUM.Currency.guild_gold, new Color32(255, 106, 81, 255) },
        { ENUM.Currency.friend_point, new Color32(255, 128, 147, 255) },
        { ENUM.Currency.wood_point, new Color32(255, 255, 255, 255) },
        { ENUM.Currency.stone_point, new Color32(255, 255, 255, 255) },
        { ENUM.Currency.exp_point, new Color32(162, 255, 117, 255) },
        { ENUM.Currency.room_exp_point, new Color32(162, 255, 117, 255) },
    };
    /// <summary>
    /// Keyed by itemData.quality; a quality outside 1 to 7 throws KeyNotFoundException in SetName.
    /// </summary>
    private Dictionary<int, Color> itemNameQualityColorMapDic = new Dictionary<int, Color>()
    {
        {1, new Color32(255, 255, 255, 255)},
        {2, new Color32(145, 255, 93, 255) },
        {3, new Color32(102, 224, 255, 255) },
        {4, new Color32(245, 142, 255, 255) },
        {5, new Color32(255, 181, 93, 255) },
        {6, new Color32(255, 106, 106, 255) },
        {7, new Color32(255, 232, 84, 255) },
    };
    /// <summary>
    /// Prefix joined in front of the child path strings used inside detailDescriptionObj; Reset
    /// returns it to empty.
    /// </summary>
    private string InfoPath = string.Empty;

    private void Awake()
    {
        RegisterBtnsEvent();
    }
    private void RegisterBtnsEvent()
    {
        // Both callbacks can see the same gesture; when long press is enabled, OnClick ignores it
        // and the OnPress release runs the action instead, so the action runs once.
        EventListenerScroll.Get(this.gameObject).onClick = OnClick;
        EventListenerScroll.Get(this.gameObject).onPress = OnPress;
    }

    void Update()
    {
        CheckMouseClick();
        CheckLongPressShowItemDetail();
    }
    //點下滑鼠
    private void CheckMouseClick()
    {
        //點某地後，如果上一個還留著，自動關閉
        if (Input.GetMouseButtonDown(0) && BackgroundMaskObj.activeSelf == true)
        {
            // Any left-button press anywhere closes this slot's open panel, so a second tap
            // elsewhere dismisses it.
            detailDescriptionObj.SetActive(false);
            BackgroundMaskObj.SetActive(false);
        }
    }
    #region 設定物件基本資料
    //可選不送cost(預設type1)
    public Item_OneSlot SetInfo(string _id, int _count, UnityAction _itemClickedAction = null)
    {
        // Item slot in the Use situation: the count is shown in a single colour and expText shows
        // itemData.exp.
        return SetInfo(_id, _count, ENUM.ItemOneSlotType.Item, ENUM.ItemDisplaySituation.Use, 0, 0, _itemClickedAction);
    }
    //可選不送cost(預設type1)
    public Item_OneSlot SetInfo(string _id, int _count, int _cost, UnityAction _itemClickedAction = null)
    {
        // Item slot in the Cost situation, rendered as "count/cost".
        return SetInfo(_id, _count, ENUM.ItemOneSlotType.Item, ENUM.ItemDisplaySituation.Cost, _cost, 0, _itemClickedAction);
    }
    //type2
    public Item_OneSlot SetInfo(string _id, ENUM.ItemOneSlotType _itemOneSlotType, int _count, int _cost, UnityAction _itemClickedAction = null)
    {
        return SetInfo(_id, _count, _itemOneSlotType, ENUM.ItemDisplaySituation.Cost, _cost, 0, _itemClickedAction);
    }
    //type3
    public Item_OneSlot SetInfo(string _id, int _count, ENUM.ItemOneSlotType _itemOneSlotType, UnityAction _itemClickedAction = null)
    {
        // Normal situation, where the count colour depends on the slot type.
        return SetInfo(_id, _count, _itemOneSlotType, ENUM.ItemDisplaySituation.Normal, 0, 0, _itemClickedAction);
    }
    //type4
    public Item_OneSlot SetInfo(string _id, int _count, int _star, ENUM.ItemOneSlotType _itemOneSlotType, UnityAction _itemClickedAction = null)
    {
        // Equip situation; the star drives the weapon rarity or the pet fragment stars.
        return SetInfo(_id, _count, _itemOneSlotType, ENUM.ItemDisplaySituation.Equip, 0, _star, _itemClickedAction);
    }

    //★★★SetInfo這邊，請傳入ENUM.ItemOneSlotType
    /// <summary>
    /// 設定此Item的資訊
    /// </summary>
    /// <param name="_id">包含妖精之種和普通道具，一般是道具本身id，Currency是ENUM.Currency</param>
    /// <param name="_count">數量</param>
    /// <param name="_cost">花費的金幣</param>
    /// <param name="_itemClickedAction">可以自訂按下的行為，預設不傳時會show出這東西的詳細資訊</param>
    public Item_OneSlot SetInfo(string _id, int _count, ENUM.ItemOneSlotType _itemOneSlotType, ENUM.ItemDisplaySituation _itemDisplaySituation, int _cost, int _star, UnityAction _itemClickedAction)
    {
        // Every value is stored before RefreshUI, because the helpers read fields rather than
        // parameters.
        id = _id;
        count = _count;
        itemOneSlotType = _itemOneSlotType;
        itemDisplaySituation = _itemDisplaySituation;
        cost = _cost;
        star = _star;
        itemClickedAction = _itemClickedAction;
        gameObject.name = id;

        if (itemOneSlotType == ENUM.ItemOneSlotType.Item)
        {
            // The dictionary indexer throws KeyNotFoundException for an unknown id; for Currency
            // slots the id instead holds an ENUM.Currency value that is read with Utility.LoadInt.
            itemData = ElneRo.MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, Item_Data>>(ENUM.MasterData.item_data)[id];
        }

        RefreshUI();

        // Returns this so the flag methods can be chained after it.
        return this;
    }
    public Item_OneSlot DisableSetAlphaInAwake()
    {
        setAlphaInAwake = false;
        return this;
    }
    /// <summary>
    /// Sets skipSetCountTextAlignment, so CheckObjPosition keeps the text's current alignment; the
    /// flag is read only in RefreshUI, so call it before SetInfo or refresh again.
    /// </summary>
    public Item_OneSlot DisableSkipSetCountTextAlignment()
    {
        skipSetCountTextAlignment = true;
        return this;
    }
    /// <summary>
    /// Sets skipSetCountTextSize, so CheckObjSize leaves both the font size and the currency icon
    /// scale alone.
    /// </summary>
    public Item_OneSlot DisableSkipSetCountTextSize()
    {
        skipSetCountTextSize = true;
        return this;
    }
    public Item_OneSlot EnableLongPressShowItemDetail()
    {
        // Switches input handling: OnClick stops running the action, and OnPress plus Update
        // handle taps and long presses.
        enableCheckLongPressShowItemDetail = true;
        return this;
    }
    public Item_OneSlot HideCountText()
    {
        hideCountText = true;
        // Hides the text at once; CheckObjOpenStatus keeps it hidden on later refreshes until
        // Reset clears the flag.
        countText.gameObject.SetActive(!hideCountText);
        return this;
    }
    #endregion

    #region 刷新UI顯示
    /// <summary>
    /// 刷新Item的UI
    /// </summary>
    public void RefreshUI()
    {
        // Order matters: CheckObjOpenStatus first hides the star and plus label so SetStar can
        // turn them back on, and SetDescriptionObj closes any open panel.
        CheckObjOpenStatus();//檢查是否有物件該打開或關閉
        CheckObjPosition();//判斷是否要調位置
        CheckObjSize();//檢查是否有物件要套用特殊大小   
        SetFrameImage();
        SetItemImageOrCurrencyRawImage();
        SetCountAndCostAndExpText();
        SetDescriptionObj();
        SetFragmentImage();
        if (itemOneSlotType == ENUM.ItemOneSlotType.Item)
        {
            // Example: a pet fragment with star 3 reaches SetStar; a weapon with star 0 reaches it
            // too, but its "+0" label stays hidden.
            if (star != 0 || itemData.type == (int)ENUM.CharacterType.weapon)
            {
                SetStar();
            }
        }
        SetBackGroundMask();
        SetName();
    }

    private void SetName()
    {
        // nameText is optional; without it the slot shows no name.
        if (nameText == null)
            return;
        
        nameText.gameObject.SetActive(true);

        if (itemOneSlotType == ENUM.ItemOneSlotType.Item)
        {            
            nameText.text = Localization.GetString(itemData.name);
            nameText.color = itemNameQualityColorMapDic[itemData.quality];            
        }
        else if(itemOneSlotType == ENUM.ItemOneSlotType.Currency)
        {
            // The id is parsed to the integer currency value before the name lookup.
            nameText.text = DataManager.Instance.GetCurrencyName(Utility.LoadInt(id));
            nameText.color = Color.white;
        }
        else if(itemOneSlotType == ENUM.ItemOneSlotType.Exp)
        {            
            nameText.text = Localization.GetString("016000087");
            nameText.color = Color.white;
        }        
        else if(itemOneSlotType == ENUM.ItemOneSlotType.RoomExp)
        {
            nameText.text = Localization.GetString("805020315");
            nameText.color = Color.white;
        }
        else if(itemOneSlotType == ENUM.ItemOneSlotType.Ap)
        {
            nameText.text = Localization.GetString("016000088");
            nameText.color = Color.white;
        }
    }

    private void SetBackGroundMask()
    {
        // The mask is moved to the world origin, then scaled to undo a shrunk parent. For example,
        // a parent scale of 0.5 gives d = 2; a parent scale of 1 or more leaves the mask's scale
        // as it is.
        BackgroundMaskObj.transform.position = Vector3.zero;
        //如果父物件是1.5，算出要幾倍
        if (BackgroundMaskObj.transform.parent.localScale.x < 1f)
        {
            float d = 1f / BackgroundMaskObj.transform.parent.localScale.x;
            BackgroundMaskObj.transform.localScale = new Vector3(d, d, 1f);
        }
    }

    private void SetCountText(Color topColor, Color bottomColor, object text)
    {
        countText.color = topColor;
        // Either gradient component type is supported; CheckObjOpenStatus enables them only for
        // Currency, so other types show just countText.color.
        if (countText.GetComponent<Gradient>() != null)
        {
            countText.GetComponent<Gradient>().vertex1 = topColor;
            countText.GetComponent<Gradient>().vertex2 = bottomColor;

        }
        if (countText.GetComponent<TextGradient>() != null)
        {
            countText.GetComponent<TextGradient>().topColor = topColor;
            countText.GetComponent<TextGradient>().bottomColor = bottomColor;

        }
        countText.text = Utility.LoadString(text, string.Empty);
    }
    /// <summary>
    /// 設定Count和Cost的text
    /// </summary>
    public void SetCountAndCostAndExpText()
    {
        // These are rich-text colour tags, which render as colour only when the Text has rich text
        // enabled.
        string pinkStartText = "<color=" + "#FF3000FF" + ">";
        string blackStartText = "<color=white>";
        string colorEndText = "</color>";

        Color lackOCurrency = Utility.HexToColor("FF3000FF");
        Color have100Equip = Utility.HexToColor("FFED73FF");

        if (itemDisplaySituation == ENUM.ItemDisplaySituation.Normal)
        {
            if (itemOneSlotType == ENUM.ItemOneSlotType.Item)
            {
                // chara_fragment counts always use the have100Equip colour, even at zero; other
                // items use the lack colour only at exactly zero, and negative counts stay white.
                if (itemData.type == (int)ENUM.CharacterType.chara_fragment)//壓041800_shop_namecardof100check
                    SetCountText(have100Equip, have100Equip, count);
                else if (count == 0)
                    SetCountText(lackOCurrency, lackOCurrency, count);
                else
                    SetCountText(Color.white, Color.white, count);
            }
            else if (itemOneSlotType == ENUM.ItemOneSlotType.Currency)
            {
                ENUM.Currency currency = (ENUM.Currency)Utility.LoadInt(id);
                // The top colour is white and the bottom colour comes from the currency map.
                SetCountText(Color.white, currencyGradientColorMapDic[currency], count);
            }
            else if (itemOneSlotType == ENUM.ItemOneSlotType.Exp)
            {
                SetCountText(Color.white, currencyGradientColorMapDic[ENUM.Currency.exp_point], count);
            }
            else if(itemOneSlotType == ENUM.ItemOneSlotType.RoomExp)
            {
                SetCountText(Color.white, currencyGradientColorMapDic[ENUM.Currency.room_exp_point], count);
            }
            else if (itemOneSlotType == ENUM.ItemOneSlotType.Ap)
            {
                SetCountText(Color.white, Color.white, count);
            }
        }
        else if (itemDisplaySituation == ENUM.ItemDisplaySituation.Cost)
        {
            string startColor_0, startColor_1, startColor_2;
            // Example: count 120 and cost 100 put "120", "/" and "100" in one shared colour tag;
            // count 50 and cost 100 put "50" in pinkStartText, with "/" and "100" in white.
            if (count >= cost)
            {
                startColor_0 = startColor_1 = startColor_2 =
                    "<color=" + "#3FFF87FF" + ">";
            }
            else
            {
                startColor_0 = pinkStartText;
                startColor_1 = startColor_2 = blackStartText;
            }
            countText.text =
          startColor_0 +
          count +
          colorEndText +
          startColor_1 +
          "/" +
          colorEndText +
          startColor_2 +
          cost +
          colorEndText;
        }
        else if (itemDisplaySituation == ENUM.ItemDisplaySituation.Use)
        {
            // Zero and negative counts use the pink tag.
            string startColor = count <= 0 ? pinkStartText : blackStartText;
            countText.text = startColor + count + colorEndText;
            // Reads itemData, so this path depends on an Item lookup having been done.
            expText.text = "Exp+" + itemData.exp;
        }
        else if (itemDisplaySituation == ENUM.ItemDisplaySituation.Equip)
        {
            // A zero count leaves the text empty rather than showing "0".
            if (count == 0)
            {
                countText.text = string.Empty;
                return;
            }
            countText.text = count.ToString();
        }
    }
    /// <summary>
    /// 設定道具圖片或者是貨幣圖片
    /// </summary>
    private void SetItemImageOrCurrencyRawImage()
    {
        if (itemOneSlotType == ENUM.ItemOneSlotType.Currency)
        {
            ENUM.Currency currency = (ENUM.Currency)Utility.LoadInt(id);
            currencyImage.sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.currencySpriteMapDic[currency]);
        }
        else if (itemOneSlotType == ENUM.ItemOneSlotType.Item)
        {
            if (itemData.type == (int)ENUM.CharacterType.chara_fragment || itemData.type == (int)ENUM.CharacterType.pet_fragment)
            {
                // Removing the prefix gives the id for both the rarity sprite and the character
                // head, so "icon_frag_abc" becomes "abc".
                string id = itemData.icon_resource.Replace("icon_frag_", string.Empty);
                rarityImage.sprite = SpriteManager.Instance.GetRarityImage(id);
                AssetBundleManager.Instance.LoadCharacterHead(id, itemRawImage, () => {
                    // Alpha is raised to 1 only once the texture has loaded; Reset sets it to 0,
                    // so a reused slot hides its old icon until then.
                    Color temp = itemRawImage.color;
                    temp.a = 1f;
                    itemRawImage.color = temp;
                });
            }
            else
            {
                AssetBundleManager.Instance.LoadUI(itemData.icon_resource, itemRawImage, ()=> 
                {
                    // The load can finish after the slot is destroyed; Unity's overloaded equality
                    // makes a destroyed object compare equal to null, so the colour write is
                    // skipped.
                    if (this != null && gameObject != null){
                        Color temp = itemRawImage.color;
                        temp.a = 1f;
                        itemRawImage.color = temp;
                    }
                });
            }
        }
        else if (itemOneSlotType == ENUM.ItemOneSlotType.Exp)
        {
            currencyImage.sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.currencySpriteMapDic[ENUM.Currency.exp_point]);
        }
        else if (itemOneSlotType == ENUM.ItemOneSlotType.RoomExp)
        {
            currencyImage.sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.currencySpriteMapDic[ENUM.Currency.room_exp_point]);
        }
        else if (itemOneSlotType == ENUM.ItemOneSlotType.Ap)
        {
            // Ap slots use a fixed sprite name instead of the currency map.
            currencyImage.sprite = SpriteManager.Instance.LoadSprite("common_icon_sushi");
        }
    }
    //檢查外框顏色
    private void SetFrameImage()
    {
        // Non-Item slot types keep the rarity-1 frame.
        int rarity = 1;

        if (itemOneSlotType == ENUM.ItemOneSlotType.Item)
        {
            if (itemData.type == (int)ENUM.CharacterType.chara_fragment)
            {
                rarity = 1;//作弊：為了道具100碎片也是白色
            }
            else if (itemData.type == (int)ENUM.CharacterType.weapon)
            {
                // The weapon frame follows the same star-to-rarity mapping as the "+N" label
                // colours.
                rarity = GetchangeRarity(star);
            }
            else
            {
                rarity = itemData.quality;
            }
        }
        frameImage.sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.ITEM_FRAME_BASE_SPRITE_NAME + rarity);
    }

    int GetchangeRarity(int lv)
    {
        if (lv == 0)
            return 1;

        // Stars 1 to 3 give rarity 2, and 4 to 6 give 3; for example, lv 5 gives
        // Math.Ceiling(1.67) = 2, plus 1 = 3.
        return (int)(Math.Ceiling(lv / 3.0) + 1);
    }
    //判斷需不需要將某些物件打開或關閉
    //如果是currency則沒有quality，使用backGroundSprite，外框拿掉
    //如果是type為碎片，則用fragSprite覆蓋掉rarityImage和imageObj的Sprite
    private void CheckObjOpenStatus()
    {
        //先關閉再說
        if (plusValue_Text != null) plusValue_Text.gameObject.SetActive(false);
        if (starControl != null) starControl.gameObject.SetActive(false);
        countText.gameObject.SetActive(true);
        frameImage.gameObject.SetActive(true);
        if (countText.GetComponent<Gradient>() != null)
            countText.GetComponent<Gradient>().enabled = itemOneSlotType == ENUM.ItemOneSlotType.Currency ? true : false;
        if (countText.GetComponent<TextGradient>() != null)
            countText.GetComponent<TextGradient>().enabled = itemOneSlotType == ENUM.ItemOneSlotType.Currency ? true : false;
        // Exactly one of the raw image and the currency image is active.
        itemRawImage.gameObject.SetActive(itemOneSlotType == ENUM.ItemOneSlotType.Item);
        currencyImage.gameObject.SetActive(itemOneSlotType != ENUM.ItemOneSlotType.Item);

        // The fragment badge covers both fragment types and weapons; the rarity image covers only
        // the two fragment types.
        fragmentImage.gameObject.SetActive(itemOneSlotType == ENUM.ItemOneSlotType.Item && (itemData.type == (int)ENUM.CharacterType.chara_fragment || itemData.type == (int)ENUM.CharacterType.pet_fragment || itemData.type == (int)ENUM.CharacterType.weapon));
        rarityImage.gameObject.SetActive(itemOneSlotType == ENUM.ItemOneSlotType.Item && (itemData.type == (int)ENUM.CharacterType.chara_fragment || itemData.type == (int)ENUM.CharacterType.pet_fragment));

        expText.gameObject.SetActive(
            itemDisplaySituation == ENUM.ItemDisplaySituation.Use
        );

        // This overrides the activation made above, so HideCountText survives refreshes.
        countText.gameObject.SetActive(!hideCountText);

    }
    //設定粉紅色方塊和碎片與靈魂武器圖片
    private void SetFragmentImage()
    {
        // Non-Item slots keep their old fragment sprite, but CheckObjOpenStatus has already hidden
        // it.
        if (itemOneSlotType != ENUM.ItemOneSlotType.Item)
            return;

        switch (itemData.type)
        {
            case (int)ENUM.CharacterType.chara_fragment:
                fragmentImage.sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.FRAGMENT);
                break;
            case (int)ENUM.CharacterType.pet_fragment:
                fragmentImage.sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.SOULFRAGMENT);
                break;
            case (int)ENUM.CharacterType.weapon:
                fragmentImage.sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.SOULWEAPON);
                break;

        }
    }
    private void SetStar()
    {
        // Only pet fragments show stars, and only weapons show the plus label.
        if (starControl != null) starControl.SetActive(itemData.type == (int)ENUM.CharacterType.pet_fragment);
        if (plusValue_Text != null) plusValue_Text.gameObject.SetActive(itemData.type == (int)ENUM.CharacterType.weapon);

        switch (itemData.type)
        {
            case (int)ENUM.CharacterType.pet_fragment:
                if (starControl != null) starControl.GetComponent<StarControl>().SetAmount(star);
                break;
            case (int)ENUM.CharacterType.weapon:
                // Example: star 7 gives rarity 4, so the label reads "+7" with the two colours
                // stored for quality 4; star 0 hides the label.
                plusValue_Text.gameObject.SetActive(!star.Equals(0));
                plusValue_Text.gameObject.GetComponent<TextGradient>().topColor = CONST.equipQualityColor[(ENUM.CharacterQuality)GetchangeRarity(star)][0];
                plusValue_Text.gameObject.GetComponent<TextGradient>().bottomColor = CONST.equipQualityColor[(ENUM.CharacterQuality)GetchangeRarity(star)][1];
                plusValue_Text.text = "+" + star;
                break;

        }

    }
    //移動位置，將countText移到給金幣和玉石的物件下方
    private void CheckObjPosition()
    {
        if (!skipSetCountTextAlignment)
        {
            // Cost text "count/cost" is centred; every other situation is right-aligned.
            countText.GetComponent<Text>().alignment = itemDisplaySituation == ENUM.ItemDisplaySituation.Cost ? TextAnchor.MiddleCenter : TextAnchor.MiddleRight;
        }
    }
    //改大小
    private void CheckObjSize()
    {
        if (!skipSetCountTextSize)
        {
            // Only the Use situation gets the small font.
            countText.fontSize = itemDisplaySituation == ENUM.ItemDisplaySituation.Use ? COUNT_TEXT_FONT_SIZE_SMALL : COUNT_TEXT_FONT_SIZE_BIG;
            // Non-Item icons are drawn at 0.8 scale.
            currencyImage.transform.localScale = itemOneSlotType == ENUM.ItemOneSlotType.Item ? Vector3.one : new Vector3(0.8f, 0.8f, 1f);
        }
    }
    #endregion

    void OnClick(GameObject go)//點選
    {
        // Runs only for this object, while the panel is closed and long press mode is off.
        if (go == gameObject && itemClickedAction != null && BackgroundMaskObj.activeSelf == false && !enableCheckLongPressShowItemDetail)
            itemClickedAction();
    }

    /// <summary>
    /// 手指按住物件時的Event，放開的倒數要設置為0.5
    /// </summary>
    void OnPress(GameObject go, bool state)
    {
        if (!enableCheckLongPressShowItemDetail)
            return;
        // A press only starts the timer; Update decides whether it becomes a long press.
        if (state)
        {
            lastTimePressDown = DateTime.Now;
            needCheck = true;
        }
        else
        {
            // A release before the timer fires acts as a tap and runs the action; a release after
            // the panel opened only closes it.
            needCheck = false;
            //如果現在面板存在，代表需要關閉面板
            if (BackgroundMaskObj.activeSelf == true)
            {
                detailDescriptionObj.SetActive(false);
                BackgroundMaskObj.SetActive(false);
            }
            else if (itemClickedAction != null)
            {   
                itemClickedAction();
            }
        }
    }

    /// <summary>
    /// 物件被按下的Update
    /// </summary>
    private void CheckLongPressShowItemDetail()
    {
        if (!enableCheckLongPressShowItemDetail)
            return;
        //物件被按下的update
        if (!needCheck)
            return;
        //距離時間超過規定的話
        if (DateTime.Now.Subtract(lastTimePressDown).TotalSeconds >= SHOW_ITEM_DETAIL_TIME)
        {
            // The owned count is refreshed first, because it may have changed since
            // SetDescriptionObj last filled it.
            UpdateItemCount(id);
            detailDescriptionObj.SetActive(true);
            // detailDescriptionObj must carry a Canvas; overriding sorting on the "UI" layer lets
            // it draw over sibling canvases.
            detailDescriptionObj.GetComponent<Canvas>().overrideSorting = true;
            detailDescriptionObj.GetComponent<Canvas>().sortingLayerName = ("UI");
            BackgroundMaskObj.SetActive(true);
            BackgroundMaskObj.transform.position = new Vector2(0f, 0f);
            // The mask is placed at the world origin and its local z is zeroed, so it sits flat in
            // its canvas.
            BackgroundMaskObj.transform.localPosition = new Vector3(BackgroundMaskObj.transform.localPosition.x, BackgroundMaskObj.transform.localPosition.y, 0f);
            // Clearing the flag makes the panel open only once per press.
            needCheck = false;
        }
    }

    public void SetInfoRoot(string _path)
    {
        // The path is read during RefreshUI, so call this before SetInfo.
        InfoPath = _path;
    }
    //親住開啟detailDescriptionObj
    //詳細資訊的背景和內容也是用共用的
    //20171109 先建四行，各自當Text塞文字
    private void SetDescriptionObj()
    {
        // Every refresh starts with the panel and mask closed.
        detailDescriptionObj.SetActive(false);
        BackgroundMaskObj.SetActive(false);

        if (itemOneSlotType != ENUM.ItemOneSlotType.Item)
            return;

        SetDescriptionObjItemTypeText();
        
        // Shows the player's owned amount from DataManager, not the count field.
        Utility.GetComponent<Text>(detailDescriptionObj, InfoPath + "Count_Text").text
            = string.Format(Localization.GetString("016000017"), DataManager.Instance.GetPlayerItem(id));
        Utility.GetComponent<Text>(detailDescriptionObj, InfoPath + "Name_Text").text
            = Localization.GetString(itemData.name.ToString());
        // The text is description_2, then a blank line, then description_1.
        Utility.GetComponent<Text>(detailDescriptionObj, InfoPath + "ContentTextScrollView/Text").text
            = Localization.GetString(itemData.description_2) + "\n\n" + Localization.GetString(itemData.description_1);
    }

    //更新詳細資訊scroll_view的Item 數量
    public void UpdateItemCount(string item_id)
    {
        Utility.GetComponent<Text>(detailDescriptionObj, InfoPath + "Count_Text").text
            = string.Format(Localization.GetString("016000017"), DataManager.Instance.GetPlayerItem(item_id));
    }
    private void SetDescriptionObjItemTypeText()
    {
        // Only the Item branch can run, because SetDescriptionObj returns early for other types;
        // item types with no case leave Type_Text unchanged.
        switch (itemOneSlotType)
        {
            case ENUM.ItemOneSlotType.Item:
                switch (itemData.type)//一般道具、碎片、道具
                {
                    case (int)ENUM.CharacterType.normal: 
                        Utility.GetComponent<Text>(detailDescriptionObj, InfoPath + "Type_Text").text = Localization.GetString("020000002");
                        break;
                    case (int)ENUM.CharacterType.chara_fragment: 
                        Utility.GetComponent<Text>(detailDescriptionObj, InfoPath + "Type_Text").text = Localization.GetString("020000004");
                        break;
                    case 2: 
                        Utility.GetComponent<Text>(detailDescriptionObj, InfoPath + "Type_Text").text = Localization.GetString("020000003");
                        break;
                }
                break;
            case ENUM.ItemOneSlotType.Currency:
                Utility.GetComponent<Text>(detailDescriptionObj, InfoPath + "Type_Text").text = Localization.GetString("016000018");
                break;
            case ENUM.ItemOneSlotType.Exp:
                Utility.GetComponent<Text>(detailDescriptionObj, InfoPath + "Type_Text").text = Localization.GetString("016000018");
                break;
            case ENUM.ItemOneSlotType.RoomExp:
                Utility.GetComponent<Text>(detailDescriptionObj, InfoPath + "Type_Text").text = Localization.GetString("016000018");
                break;
            case ENUM.ItemOneSlotType.Ap:
                Utility.GetComponent<Text>(detailDescriptionObj, InfoPath + "Type_Text").text = Localization.GetString("016000088");
                break;
        }
    }

    #region 使用Var動態更動
    /// <summary>
    /// 更改數字內容；
    /// forceOverrideCount   強制覆蓋，只用於opendPetitem回傳後Item數量歸0時，使用強制覆蓋
    /// keepCount 保留原本的數值最後reset掉
    /// </summary>     	
    public void UpdateCountText(int _count, bool forceOverrideCount = false, bool keepCount = false)
    {
        // Example: with count 5, UpdateCountText(3) shows 8; forceOverrideCount shows 3; keepCount
        // displays the new value but restores count to 5.
        int tmp = count;
        count = forceOverrideCount == true ? _count : count + _count;
        SetCountAndCostAndExpText();
        if (keepCount) count = tmp;
    }
    #endregion

    #region IReset

    /// <summary>
    /// Unity also calls a MonoBehaviour method named Reset in the editor when the component is
    /// added. id, count, itemData and itemClickedAction are not cleared, so SetInfo must run again.
    /// </summary>
    public void Reset()
    {
        // Zero alpha hides the old icon until the load callback raises it to 1.
        Utility.SetAlpha(itemRawImage.transform, 0f);
        itemRawImage.texture = null;
        frameImage.sprite = null;
        currencyImage.sprite = null;
        rarityImage.sprite = null;
        enableCheckLongPressShowItemDetail = false;
        hideCountText = false;
        needCheck = false;
        setAlphaInAwake = true;
        skipSetCountTextAlignment = false;
        skipSetCountTextSize = false;
        InfoPath = string.Empty;
    }

    #endregion

    public void SetBlackMaskAlpha(float alpha)
    {
        Utility.SetAlpha(BackgroundMaskObj.transform, alpha);
    }
}
