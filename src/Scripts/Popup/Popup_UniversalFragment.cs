/*
 * Popup that turns universal fragments into the current character's fragments. In() finds the
 * forging panel, reads the character's fragment item and the fragment cost of the next star level,
 * reads both owned amounts, and draws them. A conversion changes the local item counts and redraws
 * before the request is sent; the callback does nothing further. Closing refreshes the star-up
 * panel's fragment info.
 */
using System.Collections.Generic;
using UnityEngine;
using ElneRo;
using UnityEngine.UI;

public class Popup_UniversalFragment : GamePanel
{
    /// <summary>
    /// Found lazily in In() the first time the popup opens, then reused.
    /// </summary>
    Forging_Main main;

    [Header("動畫組件")]
    public Animation pop_animation;
    [Header("通用碎片圖示")]
    public Image universalFragment_image;
    [Header("角色碎片圖示")]
    public Image charFragment_image;
    [Header("數量槽量條")]
    public Image amountBar_image;

    [Space]
    [Header("數量字樣")]
    public Text amount_text;
    [Header("通用碎片字樣")]
    public Text universalFragment_text;
    [Header("角色碎片字樣")]
    public Text charFragment_text;
    [Header("兌換按鈕字樣")]
    public Text universalBtn_text;

    [Space]
    [Header("關閉按鈕")]
    public GameObject close_btn;
    [Header("兌換1個按鈕")]
    public GameObject change1_btn;
    [Header("兌換10個按鈕")]
    public GameObject change10_btn;

    /// <summary>
    /// Item key of the universal fragment; the sprite name is built as "img_" plus this key.
    /// </summary>
    private readonly string universalFragment_name = "universal";
    int frag_cost;
    int charFragment_amount;
    int universalFragment_amount;

    string charFragment_name;

    private void Start()
    {
        EventListener.Get(close_btn).onClick += OnClickFunction;
        EventListener.Get(change1_btn).onClick += OnClickFunction;
        EventListener.Get(change10_btn).onClick += OnClickFunction;
    }

    public override void In()
    {
        if (main == null)
        {
            main = PanelManager.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main);
        }

        charFragment_name = main.master_Character[main.char_id.ToString()].frag;
        // Uses the requirement of the next star level, for example a unit at star 3 reads row "4".
        frag_cost = main.master_CharRarity[(GameAPI.Instance.GetPlayer_Unit().unit_data[main.char_id].star_lv + 1).ToString()].frag_cost;
        charFragment_amount = DataManager.Instance.GetPlayerItem(charFragment_name);
        universalFragment_amount = DataManager.Instance.GetPlayerItem(universalFragment_name);
        SetInfo();
        base.In();
    }

    private void SetInfo()
    {
        universalFragment_image.sprite = SpriteManager.Instance.LoadSprite("img_" + universalFragment_name);
        charFragment_image.sprite = SpriteManager.Instance.LoadSprite("img_" + charFragment_name);

        amount_text.text = charFragment_amount + "/" + frag_cost;

        // The label shows at most 10: owning 25 shows 10, and owning 4 shows 4.
        var count = universalFragment_amount < 10 ? universalFragment_amount : 10;

        universalBtn_text.text = $"轉化{count}次";

        // Pads to at least two digits, so 7 shows as "07" and 123 as "123".
        universalFragment_text.text = $"{universalFragment_amount:00}";
        charFragment_text.text = $"{charFragment_amount:00}";

        // Fill is owned over required, for example 30/50 gives 0.6; owning none gives 0 without
        // dividing.
        amountBar_image.fillAmount = charFragment_amount != 0 ? (float)charFragment_amount / (float)frag_cost : 0;
    }

    // 檢查是否有足夠的數量讓我1次或10次用於轉換
    void ChangePiece(int count)
    {
        // Rejects only when none are owned; the ten-button's count is already capped by the
        // caller.
        if (universalFragment_amount <= 0)
        {
            PanelManager.Instance.ShowToastMessage(Localization.GetString("030000036"), 1.0f);
            return;
        }

        // Local item counts change before the request is sent, and the cached amounts are reread
        // from them.
        GameAPI.Instance.GetPlayer_Item().item_data[this.universalFragment_name] -= count;
        GameAPI.Instance.GetPlayer_Item().item_data[this.charFragment_name] += count;
        universalFragment_amount = GameAPI.Instance.GetPlayer_Item().item_data[this.universalFragment_name];
        charFragment_amount =  GameAPI.Instance.GetPlayer_Item().item_data[this.charFragment_name];
            
        SetInfo();

        Dictionary<string, int> request_body = new Dictionary<string, int>();
        // The body maps the character ID to the number converted.
        request_body.Add(main.char_id.ToString(), count);
        GameAPI.Instance.Player_Universal_Fragment(request_body, OnPlayerUniversalFragment);
    }

    private void OnClickFunction(GameObject btn)
    {
        // Re-enables the animation component on any click.
        if (pop_animation.enabled == false)
        {
            pop_animation.enabled = true;
        }

        string audioName = btn == close_btn ? CONST.SE_Close : CONST.SE_Common;
        AudioManager.Instance.PlayEffect(audioName);

        if (btn == change1_btn)
        {
            ChangePiece(1);
        }
        else if (btn == change10_btn)
        {
            // Converts up to 10, or fewer if fewer universal fragments are owned.
            int count = universalFragment_amount < 10 ? universalFragment_amount : 10;
            ChangePiece(count);
        }
        else if(btn == close_btn)
        {
            // Refreshes the star-up panel's fragment display before closing.
            main.charStarUp.SetFragmentInfo();
            GamePanelManager.Instance.ClosePopup(ENUM.PopPanelType.UniversalExchange);
        }
    }

    /// <summary>
    /// Only the success case has a branch, and it returns at once, so no response is handled.
    /// </summary>
    private void OnPlayerUniversalFragment(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            return;
        }
    }
}
