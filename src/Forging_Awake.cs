/*
 * Runs the star-up screen for the selected character: it shows the fragment and gold cost of the
 * next star level, a fill bar, and, from star 5 up, a chapter of ten runes. Start routes three
 * buttons to OnClickFunction. SetFragmentInfo caches rarity_data, fragment_name and
 * fragment_amount, and the click handler and server callback read these fields, so SetFragmentInfo
 * must run before the star-up button is used. A valid click sends one star-up request and locks
 * the button until the callback path unlocks it. On success the local unit data is updated, either
 * behind a StarUp popup or after a rune break animation, and OnStarUpShowEnd then redraws
 * everything.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using Newtonsoft.Json;
using CodeStage.AntiCheat.ObscuredTypes;
using ElneRo;

public class Forging_Awake : MonoBehaviour
{
    /// <summary>
    /// Supplies char_id, the master tables and the main forging panel that this component reads and
    /// refreshes.
    /// </summary>
    public Forging_Main main;
    
    public GameObject charFragment_btn;
    public GameObject multiFragment_btn;

    public GameObject fiveStarNode;
    public GameObject fiveStarCostNode;

    public Image bar_Image;
    public GameObject fragItem_Obj;
    public GameObject goldicon_obj;

    public Text fragmentAmount_text;
    public Text goldCost_text;

    public GameObject sixStarNode;
    
    public GameObject sixStarHelpBtnObj;

    public GameObject sixStarFragObj;
    public GameObject sixStarDiamondImageObj;

    public Text sixStarhintText;

    public Image sixStarBarImage;
    public Image sixStarLightRuneImage;

    public GameObject sixStarGoldImageObj;
    public Text sixStarGoldCostText;
    public Text sixStarFragmentAmountText;

    /// <summary>
    /// Cached by SetFragmentInfo and used later when deducting; fragment_amount is a snapshot and
    /// is not re-read on each click.
    /// </summary>
    string fragment_name;
    int fragment_amount;
    public ParticleSystem six_star_break_particle;
    public ParticleSystem six_star_full_particle;
    /// <summary>
    /// Master row for the next star level, clamped to char_rarity_max; it supplies frag_cost,
    /// gold_cost and quality_limit to every check and deduction.
    /// </summary>
    MasterClass.Char_Rarity_Data rarity_data;
    public Text sixStarHintTitle;

    /// <summary>
    /// Cleared just before a star-up request is sent and set back on failure, by the popup's close
    /// action, after the unit refetch, or by Reset, so that only one request is in flight.
    /// </summary>
    bool can_click_starup_btn = true;

    /// <summary>
    /// One local position per rune in a ten-level chapter; RuneAnimation indexes it with (star_lv -
    /// 5) % 10, which stays within 0..9 for star_lv of 5 or more.
    /// </summary>
    Vector2[] breakParticlePostionArray = new Vector2[]
    {
        new Vector2(72f, 161f),
        new Vector2(138f,99f),
        new Vector2(182f,0f),
        new Vector2(147f,-102),
        new Vector2(51f,-176f),
        new Vector2(-61f,-170f),
        new Vector2(-149f,-106f),
        new Vector2(-179f,0f),
        new Vector2(-148f,103f),
        new Vector2(-65f,167f),
    };
    // Use this for initialization
    void Start()
    {
        // Both fragment buttons share one handler, which tells them apart by reference.
        EventListener.Get(charFragment_btn).onClick += OnClickFunction;
        EventListener.Get(multiFragment_btn).onClick += OnClickFunction;

        Utility.GetComponent<Text>(multiFragment_btn, "Btn_Text").text = Localization.GetString("036000054");

        EventListener.Get(sixStarHelpBtnObj).onClick += OnClickFunction;
        sixStarHintTitle.text = Localization.GetString("036000055");
    }

    void OpenGetWay()
    {
        // A tap does nothing when the fragment name has no entry in the item master table.
        if (main.master_Item.ContainsKey(fragment_name))
        {
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemGetWay, fragment_name);
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ItemGetWay);
        }
    }

    /// <summary>
    /// 设置进阶按钮字段
    /// </summary>
    public void SetStarUpBtnStr()
    {
        int current_star_lv = GameAPI.Instance.GetPlayer_Unit().unit_data[main.char_id].star_lv;

        string btn_str = string.Empty;
        // Below star 5 one label is used; from 5 up, levels form chapters of ten starting at 5,
        // and the last step of a chapter gets its own label, e.g. star 14 gives (14 - 5) % 10 = 9.
        if(current_star_lv < 5)
        {
            btn_str = Localization.GetString("036000051");
        }
        else if((current_star_lv - 5) % 10 == 9)
        {
            btn_str = Localization.GetString("809000543");
        }
        else
        {
            btn_str = Localization.GetString("036000157");
        }
        Utility.GetComponent<Text>(charFragment_btn, "Btn_Text").text = btn_str;
        
    }

    /// <summary>
    /// Set Fragment Information
    /// </summary>
    public void SetFragmentInfo()
    {
        int current_star_lv = GameAPI.Instance.GetPlayer_Unit().unit_data[main.char_id].star_lv;
        // The +1 selects the next level's row, and Min keeps it on the max row once the character
        // is at max, so the lookup key always exists.
        rarity_data = main.master_CharRarity[Mathf.Min(GameAPI.Instance.GetPlayer_Unit().unit_data[main.char_id].star_lv + 1, main.master_GameSettingTable.char_rarity_max).ToString()];
        fragment_name = main.master_Character[main.char_id.ToString()].frag;
        fragment_amount = DataManager.Instance.GetPlayerItem(fragment_name);

        fiveStarNode.SetActive(current_star_lv < 5);
        fiveStarCostNode.SetActive(current_star_lv < 5);
        sixStarNode.SetActive(current_star_lv >= 5);
        
        // Red when fragments fall short of the next cost, white otherwise; both branches below use
        // it.
        string color_str = fragment_amount < rarity_data.frag_cost ? "<color=#FF0000FF>" : "<color=#FFFFFFFF>";
        if(current_star_lv < 5)
        {
            fragItem_Obj.GetComponent<Item_OneSlot>().SetInfo(fragment_name, fragment_amount,rarity_data.frag_cost, OpenGetWay).EnableLongPressShowItemDetail().HideCountText();
            fragmentAmount_text.text = color_str + fragment_amount + "</color>/" + rarity_data.frag_cost.ToString();
            goldCost_text.text = (rarity_data.gold_cost).ToString();
            goldCost_text.gameObject.transform.localPosition = new Vector3(429f, -90f, 0f);
            goldicon_obj.SetActive(true);

            // Ratio of owned to required fragments, e.g. 30 of 50 gives 0.6.
            bar_Image.fillAmount = (float)fragment_amount / (float)rarity_data.frag_cost;

        }
        else
        {
            // The Chinese comment below notes that the six-star section differs: past star 5 it
            // shows costs until max level, then a MAX label and the diamond image.
            sixStarFragObj.GetComponent<Item_OneSlot>().SetInfo(fragment_name, fragment_amount, rarity_data.frag_cost, OpenGetWay).EnableLongPressShowItemDetail().HideCountText();

            //六星的部分要有點不太一樣
            if(GameAPI.Instance.GetPlayer_Unit().unit_data[main.char_id].star_lv < main.master_GameSettingTable.char_rarity_max)
            {
                sixStarFragmentAmountText.text = color_str + fragment_amount + "</color>/" + rarity_data.frag_cost.ToString();
                sixStarGoldCostText.text = (rarity_data.gold_cost).ToString();
                sixStarGoldImageObj.SetActive(true);
                sixStarDiamondImageObj.SetActive(false);
            }
            else
            {
                sixStarFragmentAmountText.text = string.Empty;
                sixStarGoldCostText.text = Localization.GetString("016000086") /*MAX*/;
                sixStarGoldImageObj.SetActive(false);
                sixStarDiamondImageObj.SetActive(true);
            }

            // The field is passed by value, so the decrements inside SetSixStarBarImage leave
            // fragment_amount untouched.
            SetSixStarBarImage(fragment_amount);
        }
        // Redraws the character info on the main forging panel after the costs change.
        PanelManager.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main).SetCharactertInfo(main.char_id);

    }
    /// <summary>
    /// Each level in the current chapter is worth 0.1: reached levels add to the lit amount, and
    /// owned fragments are spent level by level to add a preview amount. For example, at star 17
    /// with 150 fragments and costs of 100 for levels 18 and 19: levels 15 and 16 give lit 0.2,
    /// level 18 adds 0.1 leaving 50, and level 19 adds 0.05, so the bar shows 0.35.
    /// </summary>
    private void SetSixStarBarImage(int fragment_amount)
    {
       
        float light_rune_amount = 0f;
        float show_rune_amount = 0f;

        int current_char_star_lv = GameAPI.Instance.GetPlayer_Unit().unit_data[main.char_id].star_lv;
        // Integer division gives the chapter: stars 5..14 are chapter 0 and 15..24 are chapter 1.
        int current_chapter_index = (current_char_star_lv - 5) / 10;
        
        int chapter_start_star_lv = 5 + current_chapter_index * 10;
        int chapter_end_star_lv = chapter_start_star_lv + 10;

        for (int rune_chapter_index = chapter_start_star_lv; rune_chapter_index < chapter_end_star_lv; rune_chapter_index++)
        {
            // Once the loop reaches the max level, the lit amount is replaced by 1 and the loop
            // stops, so a chapter that holds the max level draws as full.
            if (rune_chapter_index >= main.master_GameSettingTable.char_rarity_max)
            {
                light_rune_amount = 1f;
                break;
            }
            
            if (rune_chapter_index < current_char_star_lv)
            {
                light_rune_amount += 0.1f;
            }
            else
            {
                if (fragment_amount == 0)
                {
                    // With no fragments left, the remaining runes stay empty.
                    break;
                }
                else
                {
                    // Rune index i is paid for with the cost of reaching star i + 1.
                    MasterClass.Char_Rarity_Data current_char_rarity_data = main.master_CharRarity[(rune_chapter_index + 1).ToString()];
                    if (fragment_amount >= current_char_rarity_data.frag_cost)
                    {
                        show_rune_amount += 0.1f;
                        fragment_amount -= current_char_rarity_data.frag_cost;
                    }
                    else
                    {
                        // A partial rune, e.g. 50 of 100 fragments adds 0.05.
                        show_rune_amount += 0.1f * ((float)fragment_amount / current_char_rarity_data.frag_cost);
                        fragment_amount = 0;
                    }
                }
            }
        }


        // A full chapter, whether lit or affordable, triggers the full-rune effect, but only once
        // for each character and chapter start.
        if((light_rune_amount + show_rune_amount) >= 1f)
        {
            // The key includes the player uid; its value is JSON mapping char_id to the chapter
            // start levels whose effect has already played.
            string perfsKey = CONST.Player_Perfs_Key_Six_Star_Full_Particle + CONST.Player_Uid;
            // After 0.8 s this plays the full particle, and 0.2 s later it reveals the diamond
            // image.
            UnityEngine.Events.UnityAction action = () =>
             {
                 //六星符文滿時
                 Sequence sequence = DOTween.Sequence();

                 sequence.AppendInterval(0.8f)
                 .AppendCallback(() =>
                 {
                     six_star_full_particle.Play();
                 })
                 .AppendInterval(0.2f)
                 .AppendCallback(() =>
                 {
                     sixStarDiamondImageObj.SetActive(true);
                 });
             };

            if(ObscuredPrefs.HasKey(perfsKey))
            {
                //若下次使用六星強化材料補滿符文後,會出現的粒子特效和鑽石符文增加
                Dictionary<string, List<int>> hasPlayPerfsParticleKeyDic = JsonConvert.DeserializeObject<Dictionary<string, List<int>>>(ObscuredPrefs.GetString(perfsKey));
                if (hasPlayPerfsParticleKeyDic.ContainsKey(main.char_id))
                {
                    // Already played for this chapter, so the diamond is shown at once without
                    // animation.
                    if (hasPlayPerfsParticleKeyDic[main.char_id].Contains(chapter_start_star_lv))
                    {
                        sixStarDiamondImageObj.SetActive(true);
                    }
                    else
                    {
                        // Records this chapter before animating so the effect does not repeat on
                        // later refreshes.
                        hasPlayPerfsParticleKeyDic[main.char_id].Add(chapter_start_star_lv);
                        string writeString = JsonConvert.SerializeObject(hasPlayPerfsParticleKeyDic);
                        ObscuredPrefs.SetString(perfsKey, writeString);
                        action();
                    }
                }
                else
                {
                    hasPlayPerfsParticleKeyDic.Add(main.char_id, new List<int> { chapter_start_star_lv });
                    string writeString = JsonConvert.SerializeObject(hasPlayPerfsParticleKeyDic);
                    ObscuredPrefs.SetString(perfsKey, writeString);
                    action();
                }
            }
            else
            {
                // No record exists yet for this player, so a new map is started with this
                // character and chapter.
                Dictionary<string, List<int>> hasPlayPerfsParticleKeyDic = new Dictionary<string, List<int>>
                {
                    { main.char_id, new List<int> { chapter_start_star_lv } }
                };
                string writeString = JsonConvert.SerializeObject(hasPlayPerfsParticleKeyDic);
                ObscuredPrefs.SetString(perfsKey, writeString);
                action();

            }
         
        }
        else
        {
            sixStarDiamondImageObj.SetActive(false);
        }
        // The outer bar shows lit plus preview, and the inner image shows only the lit part.
        sixStarBarImage.fillAmount = show_rune_amount + light_rune_amount;
        sixStarLightRuneImage.fillAmount = light_rune_amount;
    }

    /// <summary>
    /// Check Star Up
    /// </summary>
    private bool CheckStarUp()
    {
        // Applies the same three checks as the click handler and in the same order, with no
        // max-level check or messages; it returns true only when all pass.
        if (GameAPI.Instance.GetPlayer_Unit().unit_data[main.char_id].quality_lv < rarity_data.quality_limit)
            return false;

        if (GameAPI.Instance.GetPlayer_Me().user_data.gold < rarity_data.gold_cost)
            return false;

        if (fragment_amount < rarity_data.frag_cost)
            return false;

        return true;
    }

    void OnClickFunction(GameObject btn)
    {
        // The click sound plays for every button, even when the star-up button is locked.
        AudioManager.Instance.PlayEffect(CONST.SE_Common);
        if (btn == charFragment_btn)
        {
            // Ignores clicks while a star-up request is in flight.
            if (!can_click_starup_btn)
                return;
            //Check Quality lv
            if (GameAPI.Instance.GetPlayer_Unit().unit_data[main.char_id].quality_lv < rarity_data.quality_limit)
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("015000026", rarity_data.quality_limit), 1f);
            }
            //Check Gold
            else if (GameAPI.Instance.GetPlayer_Me().user_data.gold < rarity_data.gold_cost)
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("810000001"), 1f);
            }
            //Check Fragment
            else if (fragment_amount < rarity_data.frag_cost)
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("030000036"), 1f);
            }
            else if (main.master_GameSettingTable.char_rarity_max < GameAPI.Instance.GetPlayer_Unit().unit_data[main.char_id].star_lv + 1)
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("015000029"), 1f);
            }
            else
            {
                // Maps the character id to a single star step.
                Dictionary<string, int> player_unit_star_up_param = new Dictionary<string, int>();
                player_unit_star_up_param.Add(main.char_id.ToString(), 1);
                can_click_starup_btn = false;
                GameAPI.Instance.Player_Unit_Star_Up(player_unit_star_up_param, OnPlayerUnitStarUp, true);
            }
        }
        else if (btn == multiFragment_btn)
        {
            // Passes the fragment's item data, the player's count of the "universal" item, that
            // item key and the fragment name to the exchange popup.
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ItemExchange);
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemExchange,
                DataManager.Instance.GetItemData(main.master_Character[main.char_id.ToString()].frag),
                DataManager.Instance.GetPlayerItem("universal"),
                "universal",
                main.master_Character[main.char_id.ToString()].frag);
        }
        else if (btn == sixStarHelpBtnObj)
        {
            // Opens the information popup with the text key for the six-star help.
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, "041000127");
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }
    }

    /// <summary>
    /// On success the local unit data is brought into line with the request: fragments are deducted
    /// and star_lv is incremented. beforepower is read first so the power gain can be shown
    /// afterwards, and on failure only the button is unlocked.
    /// </summary>
    void OnPlayerUnitStarUp(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
          int beforepower  = CharacterStatManager.Instance.GetPower(main.char_id);
            CharacterStatManager.Instance.ShouldCheckPower(main.char_id);
            // star_lv still holds the level from before the increment here.
            if (GameAPI.Instance.GetPlayer_Unit().unit_data[main.char_id].star_lv < 5)
            {
                UnityEngine.Events.UnityAction action = () =>
                {
                    can_click_starup_btn = true;
                };

                // rarity_data already describes the new level, so its frag_cost is the amount this
                // step used.
                DataManager.Instance.DeductPlayerItem(fragment_name, rarity_data.frag_cost);
                GameAPI.Instance.GetPlayer_Unit().unit_data[main.char_id].star_lv = GameAPI.Instance.GetPlayer_Unit().unit_data[main.char_id].star_lv + 1;

                // Reaching stars 2, 3 and 4 raises skill_info at index 1, 3 and 4 respectively;
                // other levels leave the skills unchanged.
                switch (GameAPI.Instance.GetPlayer_Unit().unit_data[main.char_id].star_lv)
                {
                    case 2:
                        GameAPI.Instance.GetPlayer_Unit().unit_data[main.char_id].skill_info[1]++;
                        break;
                    case 3:
                        GameAPI.Instance.GetPlayer_Unit().unit_data[main.char_id].skill_info[3]++;
                        break;
                    case 4:
                        GameAPI.Instance.GetPlayer_Unit().unit_data[main.char_id].skill_info[4]++;
                        break;
                }
                PanelManager.Instance.GetPanelScript<Member_Bot>(ENUM.GamePanelType.Forging, ENUM.PanelType.Bottom).ResetUnitData(main.char_id);
                // The popup receives the unlock action, so the button stays locked until the popup
                // invokes it.
                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.StarUp, main.char_id, action,beforepower);
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.StarUp);
            }
            else
            {
                // The step that completes a chapter, e.g. 14 to 15, ends with the StarUp popup;
                // other steps show a power-up and then refetch the unit.
                if((GameAPI.Instance.GetPlayer_Unit().unit_data[main.char_id].star_lv - 5) % 10 == 9)
                {
                    UnityEngine.Events.UnityAction burstAction = () =>
                    {
                        UnityEngine.Events.UnityAction action = () =>
                        {
                            can_click_starup_btn = true;
                        };

                        DataManager.Instance.DeductPlayerItem(fragment_name, rarity_data.frag_cost);
                        GameAPI.Instance.GetPlayer_Unit().unit_data[main.char_id].star_lv = GameAPI.Instance.GetPlayer_Unit().unit_data[main.char_id].star_lv + 1;
                        PanelManager.Instance.GetPanelScript<Member_Bot>(ENUM.GamePanelType.Forging, ENUM.PanelType.Bottom).ResetUnitData(main.char_id);
                        PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.StarUp, main.char_id, action,beforepower);
                        PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.StarUp);
                        sixStarGoldCostText.transform.parent.gameObject.SetActive(true);
                        sixStarFragmentAmountText.gameObject.SetActive(true);
                    };
                    // The local update waits until the break particle has played and the rune has
                    // been filled.
                    RuneAnimation(burstAction);
                }
                else
                {
               
                    UnityEngine.Events.UnityAction burstAction = () =>
                    {
                        DataManager.Instance.DeductPlayerItem(fragment_name, rarity_data.frag_cost);
                        GameAPI.Instance.GetPlayer_Unit().unit_data[main.char_id].star_lv = GameAPI.Instance.GetPlayer_Unit().unit_data[main.char_id].star_lv + 1;
                        PanelManager.Instance.GetPanelScript<Member_Bot>(ENUM.GamePanelType.Forging, ENUM.PanelType.Bottom).ResetUnitData(main.char_id);
                        // Shows the power before the step and its gain, and the gain is read after
                        // the star_lv increment.
                        PanelManager.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main).ShowPowerUpShow(beforepower, CharacterStatManager.Instance.GetPower(main.char_id) - beforepower, 1);
                        GameAPI.OnCallback power_action = (bool _is_success, int _error_code, object _user_data) =>
                        {
                            if (_is_success)
                            {
                                main.ShowLevelUp();
                                OnStarUpShowEnd();
                                sixStarGoldCostText.transform.parent.gameObject.SetActive(true);
                                sixStarFragmentAmountText.gameObject.SetActive(true);
                            }
                            can_click_starup_btn = true;
                        };
                        // The screen is refreshed only if the refetch succeeds, but the button is
                        // unlocked in either case.
                        GameAPI.Instance.Player_Unit(power_action, true);
                    };
                    RuneAnimation(burstAction);

                }
            }
        }
        else
        {
            can_click_starup_btn = true;
        }
    }
    public void OnStarUpShowEnd()
    {
        // Must run first so that rarity_data and fragment_amount describe the new level before the
        // label and the main panel are rebuilt.
        SetFragmentInfo();
        SetStarUpBtnStr();
        main.charInfo.SetCharInfo();
        main.RefreshStarUpTab();
    }
    void RuneAnimation(UnityEngine.Events.UnityAction completeAction = null)
    {
        // The prepended callback hides the cost display and plays the break particle at the rune
        // being filled; 0.2 s later the lit fill grows by one rune (0.1), and then completeAction
        // runs.
        Sequence sequence = DOTween.Sequence();
        sequence.PrependCallback(() =>
        {
            sixStarGoldCostText.transform.parent.gameObject.SetActive(false);
            sixStarFragmentAmountText.gameObject.SetActive(false);
            // Shows the pre-deduction amount without colour while the text is hidden.
            sixStarFragmentAmountText.text = fragment_amount + "/" + rarity_data.frag_cost.ToString();

            int current_star_lv = GameAPI.Instance.GetPlayer_Unit().unit_data[main.char_id].star_lv;
            // Uses the pre-increment level, e.g. star 17 gives index 2 and places the particle at
            // (182, 0).
            int current_chapter_index = (current_star_lv - 5) % 10;
            six_star_break_particle.transform.localPosition = breakParticlePostionArray[current_chapter_index];
            six_star_break_particle.Play();
        })
        .AppendInterval(0.2f)
        .AppendCallback(() =>
        {
            sixStarLightRuneImage.fillAmount = sixStarLightRuneImage.fillAmount + 0.1f;
            
            if (completeAction != null)
            {
                completeAction();
            }
        });
    }

    public void Reset()
    {
        // Only unlocks the star-up button; cached costs and amounts are kept.
        can_click_starup_btn = true;
    }
}
