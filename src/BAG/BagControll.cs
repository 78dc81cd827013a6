/*
 * Keeps the bag view's item slots and tab selection in step with item changes. The constructor
 * binds tab clicks and forwards scroll and slider movement to the view so the two positions stay
 * in sync. nowType holds the current tab. Both UpdateItemCount overloads change slots through the
 * view, and ChangeTab swaps the tab sprites before filtering slots by the new tab.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using ElneRo;


//背包控制器
public class BagControll
{
    /// <summary>
    /// 背包View
    /// </summary>
    private BagView view;

    /// <summary>
    /// 目前選擇的tab
    /// </summary>
    private ENUM.BAG_TAB_TYPE nowType = ENUM.BAG_TAB_TYPE.All;

    /// <summary>
    /// The view must already hold its tab objects, scroll rect and slider, since registration reads
    /// them right away.
    /// </summary>
    public BagControll(BagView _view)
    {
        view = _view;
        RegisterBtnEvent();
    }

    private void RegisterBtnEvent()
    {
        foreach (GameObject t in view.tab_objs)
        {
            EventListener.Get(t).onClick = OnClick;
        }

        view.itemScrollRect.onValueChanged.AddListener((Vector2 a) =>
        {
            //將 Scroll 的位置告訴 UI
            view.ChangeScrollPos();
        });

        view.slider.onValueChanged.AddListener((float a) =>
        {
            //將 Slider 的位置告訴 UI
            view.ChangeSliderPos();
        });

    }

    /// <summary>
    /// 取得物品與數量，並增加到背包中
    /// </summary>
    /// <param name="addItemArray"></param>
    public void UpdateItemCount(CLASS.ItemInfo[] addItemArray)
    {
        Dictionary<string, MasterClass.Item_Data> item_data
            = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data);

        //更新背包道具數量
        for (int i = 0; i < addItemArray.Length; i++)
        {
            if (addItemArray[i].type == ENUM.ItemOneSlotType.Item)
            {
                // An item already in the bag only gains count. Only positive counts are added;
                // zero or negative ones are logged and skipped.
                if (view.m_inBagItemList.Contains(addItemArray[i].id))
                {
                    GameObject item = view.FindItem(addItemArray[i].id);
                    int getCount = addItemArray[i].count;
                    if (getCount > 0)
                    {
                        item.GetComponent<Item_OneSlot>().count += getCount;
                        item.GetComponent<Item_OneSlot>().SetCountAndCostAndExpText();
                    }
                    else
                    {
                        Debug.LogError("禮包開啟後贈送的道具(" + addItemArray[i].id + ")的數量是負數的");
                    }
                }
                else
                {
                    if (item_data.ContainsKey(addItemArray[i].id))
                    {
                        // Master types above 3 never get a slot, and a new slot is placed after
                        // the current last one.
                        if (item_data[addItemArray[i].id].type <= 3)
                            view.CreateItem(addItemArray[i].id, view.GetItemListCount());
                    }
                    else
                    {
                        Debug.LogError(addItemArray[i].id + " 不在 Item_Data 中");
                    }
                }
            }
        }
        // Runs once after the whole batch so that new slots follow the current tab's filter.
        view.OpenItemsWithTargetTab(nowType);
    }
    /// <summary>
    /// 增加或刪除物品的某個數量
    /// </summary>
    /// <param name="id"></param>
    /// <param name="count"></param>
    public void UpdateItemCount(string id, int count)
    {
        Dictionary<string, MasterClass.Item_Data> item_data
            = MonoBehaviourSingleton<MasterDataManager>.Instance.GetMaster_Data<Dictionary<string, MasterClass.Item_Data>>(ENUM.MasterData.item_data);

        //設定參數的id是否存在
        GameObject item = view.FindItem(id);
        if (item != null)
        {
            // count is a delta, so a slot holding 3 with a count of -3 reaches 0 and is removed
            // rather than shown as empty.
            if (item.GetComponent<Item_OneSlot>().count + count <= 0)
            {
                view.RemoveItem(item);
            }
            else
            {
                item.GetComponent<Item_OneSlot>().count += count;
                item.GetComponent<Item_OneSlot>().SetCountAndCostAndExpText();
            }
        }
        else if (id == CONST.EQUIP_FRAGMENT_KEY)
        {
            MasterClass.Item_Data itemData = item_data[CONST.EQUIP_FRAGMENT_KEY];

            view.CreateItem(id, view.GetItemListCount());
            GameObject item1 = view.FindItem(id);
            // The new fragment slot is visible only on the All tab (0) or on the tab whose number
            // equals the fragment's item type.
            item1.SetActive((int)nowType == 0 || (int)nowType == item_data[CONST.EQUIP_FRAGMENT_KEY].type);
        }
        else
        {
            // Any other unknown id only produces a toast with the id appended, and no slot is
            // created.
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000055") + id, 1f);
        }

        view.Update_ScrollRect();
    }

    /// <summary>
    /// 切換分頁
    /// </summary>
    /// <param name="targetTab"></param>
    private void ChangeTab(ENUM.BAG_TAB_TYPE targetTab)
    {
        // The old tab's sprite is turned off before nowType is overwritten, since the view is told
        // by index which tab to update.
        view.UpdateTabSprite((int)nowType, false);
        view.UpdateTabSprite((int)targetTab, true);
        nowType = targetTab;
        view.OpenItemsWithTargetTab(nowType);
    }


    #region 按鈕控制
    private void OnClick(GameObject btn)
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(CONST.SE_Tab);

        // Tab objects are matched by position: 0 is All, 1 is Item, 2 is Material and 3 is
        // Fragment. Any other object is ignored.
        if (btn == view.tab_objs[0])
        {
            ChangeTab(ENUM.BAG_TAB_TYPE.All);
        }
        else if (btn == view.tab_objs[1])
        {
            ChangeTab(ENUM.BAG_TAB_TYPE.Item);
        }
        else if (btn == view.tab_objs[2])
        {
            ChangeTab(ENUM.BAG_TAB_TYPE.Material);
        }
        else if (btn == view.tab_objs[3])
        {
            ChangeTab(ENUM.BAG_TAB_TYPE.Fragment);
        }
    }
    #endregion



}
