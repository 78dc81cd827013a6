/*
 * A looping carousel built from three physical children of scrollView_grid: left, centre and
 * right. A move steps gridIndex to a neighbouring slot, and Update slides the grid toward that
 * slot position. On arrival, CheckLastItem moves the far child to the other end and snaps the grid
 * back to the centre slot, so the grid can keep moving in one direction forever. UpdateItem then
 * renames the children with their data indices and raises myEvent so listeners can fill them.
 * viewIndex is the data index shown in the middle. Moves come from drags, the left and right
 * buttons, or a 5-second timer that is skipped while the user is dragging.
 */
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

/// <summary>
/// 無線滑動功能
/// 佈局元件如下：viewPoint_grid是點選的物件, scrollView_grid是滑動的物件, 兩個都是GridLayoutGroup
/// scrollView_grid 的 ChildCount 必須是 3 這樣才能正常滑動
/// </summary>
public class MyEvent : UnityEvent<int>
{

}
public class InfiniteScroll : MonoBehaviour
{
    /// <summary>
    /// 紀錄點擊的物件對象
    /// </summary>
    public GameObject pointSlot_obj;
    /// <summary>
    /// 點擊左移按鈕
    /// </summary>
    public GameObject left_btn;
    /// <summary>
    /// 點擊右移按鈕
    /// </summary>
    public GameObject right_btn;
    /// <summary>
    /// 滑動顯示Grid物件
    /// </summary>
    public GameObject scrollView_grid;
    /// <summary>
    /// 顯示點擊Grid物件
    /// </summary>
    public GameObject viewPoint_grid;
    /// <summary>
    /// 滑動元件
    /// </summary>
    public ScrollRect scrollview;
    /// <summary>
    /// 開始滑動座標
    /// </summary>
    private Vector3 startScrollPos;
    /// <summary>
    /// 結束滑動座標
    /// </summary>
    private Vector3 endScrollPos;
    /// <summary>
    /// 紀錄滑動的方向
    /// </summary>
    private moveDir _movetype;
    /// <summary>
    /// NULL means no move is pending; Update resets to it after each arrival, so ChackViewPoint
    /// changes viewIndex only after a real move.
    /// </summary>
    public enum moveDir
    {
        NULL,
        LEFT,
        RIGHT
    }
    /// <summary>
    /// Grid中的每個物件寬度
    /// </summary>
    public float item_width;
    /// <summary>
    /// Grid中的每個物件高度
    /// </summary>
    public float item_height;
    /// <summary>
    /// 紀錄目前滑動到的位置
    /// </summary>
    public int viewIndex;
    /// <summary>
    /// 滑動GridLayout的子項目數目
    /// </summary>
    private int scrollviewItemCount;
    /// <summary>
    /// viewPoint_grid的子項目數目
    /// </summary>
    private int viewPointItemCount;
    /// <summary>
    /// 總共有幾個物件需要顯示
    /// </summary>
    private int viewCount;
    /// <summary>
    /// 是否正在移動中
    /// </summary>
    private bool isLerp;
    /// <summary>
    /// 是否需要顯示點擊元件
    /// </summary>
    public bool haveViewPoint;
    /// <summary>
    /// 是否需要左右兩邊按鈕
    /// </summary>
    public bool haveLRButton;
    /// <summary>
    /// 是否允許滑動
    /// </summary>
    public bool isCanScrol = false;

    /// <summary>
    /// 是否使用者輕觸
    /// </summary>
    private bool isTouch = false;

    /// <summary>
    /// 自動滑動時間
    /// </summary>
    public float autoScrolTime;
    /// <summary>
    /// 顯示的物件
    /// </summary>
    private readonly string ITEM_OBJ_TAG = "POINT_OBJ";
    /// <summary>
    /// 紀錄顯示的物件List
    /// </summary>
    private List<GameObject> m_ItemObjList = new List<GameObject>();

    /// <summary>
    /// 滑動位置鎖定
    /// </summary>
    private List<Vector3> gridList = new List<Vector3>();
    /// <summary>
    /// 用Lerp移動在GridLayout內的速度
    /// </summary>
    private float duration = 50f;
    /// <summary>
    /// 紀錄Grid顯示中的位置
    /// </summary>
    private int gridIndex = 1;

    /// <summary>
    /// 自動切換方向
    /// </summary>
    private moveDir autoScrolDir = moveDir.RIGHT;
    /// <summary>
    /// Raised with a data index each time a child is given a new index; SetInfo adds updateAction
    /// as a listener and Reset removes all listeners.
    /// </summary>
    public MyEvent myEvent = new MyEvent();

    /// <summary>
    /// 更新的事件
    /// </summary>
    public UnityAction<int> updateAction;

    void Start()
    {
        // 設定水平滑動位置
        for (int i = 1; i > -2; i--)
        {
            // The loop runs for i = 1, 0, -1, so gridList holds slot positions 0, 1 and 2. With
            // item_width 600 their x values are 600, 0 and -600. Slot 1 centres the middle child;
            // moving to slot 2 shifts the grid left by one width and brings the right child into
            // view.
            gridList.Add(new Vector3(item_width * i, item_height, 0));
        }

        // Counts only active children; this count is the wrap limit for gridIndex and decides
        // which slot triggers a child move in CheckLastItem.
        for (int i = 0; i < scrollView_grid.transform.childCount; i++)
        {
            if (scrollView_grid.transform.GetChild(i).gameObject.activeSelf)
            {
                scrollviewItemCount++;
            }
        }

        // Drag handlers are added rather than assigned, so they run alongside any others on the
        // ScrollRect object.
        EventListener.Get(scrollview.gameObject).onDragBegin += OnDragBeginFunction;
        EventListener.Get(scrollview.gameObject).onDragEnd += OnDragEndFunction;

        if (haveLRButton)
        {
            EventListener.Get(left_btn).onClick += OnClickFunction;
            EventListener.Get(right_btn).onClick += OnClickFunction;
        }
    }

    public void Reset()
    {
        myEvent.RemoveAllListeners();
        // The method name must match the text used by InvokeRepeating in AutoScroll, or the timer
        // keeps firing.
        CancelInvoke("AutoScrolBanner");
        for (int i = 0; i < scrollView_grid.transform.childCount; i++)
        {
            Utility.GetComponent<Image>(scrollView_grid.transform.GetChild(i).gameObject, "Banner_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("common_bg_textframe");
        }
    }

    public void SetInfo(UnityAction<int> _updateAction, params object[] _data)
    {
        // _data[0] is the starting data index and _data[1] is the number of items; LoadInt falls
        // back to 0.
        viewIndex = Utility.LoadInt(_data[0], 0);
        updateAction = _updateAction;
        // The listener is added before UpdateItem, so the first labelling of the three children
        // already reaches it.
        myEvent.AddListener(updateAction);
        viewCount = Utility.LoadInt(_data[1], 0);
        UpdateItem();
        if (haveViewPoint)
        {
            // The direct (int) cast requires _data[1] to be a boxed int, unlike the LoadInt call
            // above.
            CreateItems((int)_data[1]);
            // Dots, buttons and scrolling are enabled only when there is more than one item, so a
            // single item stays still.
            SetViewControl(((int)_data[1] > 1));
            // _movetype is NULL here, so this call only marks the dot for the starting index.
            ChackViewPoint();
        }
    }
    /// <summary>
    /// 開始自動移動
    /// </summary>
    public void AutoScroll()
    {
        // banner5秒自動輪播
        InvokeRepeating("AutoScrolBanner", 5, 5);
    }

    void Update()
    {
        if (isCanScrol)
        {
            if (isLerp)
            {
                // MoveTowards covers at most duration (50) units per frame regardless of frame
                // time; a 600-unit step takes 12 frames.
                scrollView_grid.GetComponent<RectTransform>().localPosition = Vector3.MoveTowards(scrollView_grid.GetComponent<RectTransform>().localPosition, gridList[gridIndex], duration);
                if (Vector3.Distance(scrollView_grid.GetComponent<RectTransform>().localPosition, gridList[gridIndex]) < 0.1f)
                {
                    scrollView_grid.GetComponent<RectTransform>().localPosition = gridList[gridIndex];
                    isLerp = false;
                    // Stops any leftover ScrollRect inertia so it does not drift the grid away
                    // from the snapped slot.
                    scrollview.StopMovement();
                    if (haveViewPoint)
                    {
                        ChackViewPoint();
                    }
                    else
                    {
                        if (_movetype == moveDir.LEFT)
                        {
                            // Without dots the data index wraps on viewCount; for example, with 4
                            // items, moving left from 0 gives 3.
                            viewIndex = (viewIndex - 1) < 0 ? (viewCount - 1) : (viewIndex - 1);
                        }
                        else if (_movetype == moveDir.RIGHT)
                        {
                            viewIndex = (viewIndex + 1) >= viewCount ? 0 : (viewIndex + 1);
                        }
                    }
                    // Runs after viewIndex is updated, so UpdateItem relabels the children from
                    // the new index.
                    CheckLastItem();
                    _movetype = moveDir.NULL;
                }
            }
        }
    }
    /// <summary>
    /// 自動輪播banner
    /// </summary>
    private void AutoScrolBanner()
    {
        // No timed move while the user is dragging; OnDragEndFunction clears isTouch.
        if (!isTouch)
        {
            if (autoScrolDir == moveDir.LEFT)
            {
                OnMove(moveDir.LEFT);
            }
            else if (autoScrolDir == moveDir.RIGHT)
            {
                OnMove(moveDir.RIGHT);
            }
        }
    }
    /// <summary>
    /// 設定是否顯示控制物件
    /// </summary>
    /// <param name="flag"></param>
    private void SetViewControl(bool flag)
    {
        viewPoint_grid.SetActive(flag);
        if (haveLRButton)
        {
            left_btn.SetActive(flag);
            right_btn.SetActive(flag);
        }
        isCanScrol = flag;
        // Enables or disables the ScrollRect on this same GameObject, so manual dragging follows
        // the same flag.
        GetComponent<ScrollRect>().enabled = flag;
    }
    /// <summary>
    /// 依照次數顯示對應的物件
    /// </summary>
    /// <param name="count"></param>
    private void CreateItems(int count)
    {
        // Returns the old dots to the pool before spawning, so repeated SetInfo calls keep exactly
        // count dots.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);

        for (int i = 0; i < count; i++)
        {
            var _obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ITEM_OBJ_TAG, pointSlot_obj, m_ItemObjList);
            _obj.SetActive(true);
        }
        viewPointItemCount = count;
    }
    /// <summary>
    /// 取得ViewPoint的總數
    /// </summary>
    /// <returns></returns>
    private int GetViewPointCount()
    {
        return viewPointItemCount;
    }
    /// <summary>
    /// 取得需要顯示的物件個數
    /// </summary>
    /// <returns></returns>
    private int GetBannerCount()
    {
        return scrollviewItemCount;
    }
    /// <summary>
    /// 檢查是否可以顯示ViewPoint
    /// </summary>
    private void ChackViewPoint()
    {
        if (_movetype == moveDir.LEFT)
        {
            // Wraps on the dot count; for example, with 3 dots, moving left from 0 gives 2.
            viewIndex = (viewIndex - 1) < 0 ? GetViewPointCount() - 1 : (viewIndex - 1);
        }
        else if (_movetype == moveDir.RIGHT)
        {
            viewIndex = (viewIndex + 1) >= GetViewPointCount() ? 0 : (viewIndex + 1);
        }

        for (int i = 0; i < GetViewPointCount(); i++)
        {
            string spriteStr = i == viewIndex ? "gacha_icon_point01" : "gacha_icon_point02";
            // Dots are read from child 1 onward, so the dot for index i is child i+1 and child 0
            // is skipped.
            viewPoint_grid.transform.GetChild(i + 1).GetComponent<Image>().sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(spriteStr);
        }
    }
    /// <summary>
    /// 更新GridLayout裡要顯示的物件
    /// </summary>
    private void UpdateItem()
    {
        // Neighbours wrap around; with 5 items and viewIndex 0, the left child gets index 4 and
        // the right child gets index 1.
        int leftIndex = (viewIndex - 1) < 0 ? (viewCount - 1) : (viewIndex - 1);
        int rightIndex = (viewIndex + 1) > (viewCount - 1) ? 0 : (viewIndex + 1);
        scrollView_grid.transform.GetChild(1).name = viewIndex.ToString();
        myEvent.Invoke(viewIndex);
        // With a single item only the centre child is labelled and reported.
        if (viewCount > 1)
        {
            scrollView_grid.transform.GetChild(0).name = leftIndex.ToString();
            scrollView_grid.transform.GetChild(2).name = rightIndex.ToString();
            myEvent.Invoke(leftIndex);
            myEvent.Invoke(rightIndex);
        }
    }
    /// <summary>
    /// 更新Scrollview的子物件
    /// </summary>
    /// <param name="targetIndex"></param>
    /// <param name="newIndex"></param>
    private void UpdateScrollView(int targetIndex, int newIndex)
    {
        gridIndex = 1;
        // Snaps the grid to the centre slot (x 0) in the same step as moving a child to the other
        // end, so the visible item stays where it is.
        scrollView_grid.GetComponent<RectTransform>().localPosition = new Vector3(0, item_height, 0);
        // The GridLayoutGroup places children in sibling order, so changing the sibling index
        // changes which side a child sits on.
        scrollView_grid.transform.GetChild(targetIndex).transform.SetSiblingIndex(newIndex);
        UpdateItem();
    }
    /// <summary>
    /// 檢查Scrollview最後位置的物件
    /// </summary>
    private void CheckLastItem()
    {
        // After a left move the grid rests on slot 0 showing child 0; putting the last child first
        // makes that child the centre again. A right move to the last slot does the opposite with
        // the first child.
        if (gridIndex == 0)
        {
            UpdateScrollView(GetBannerCount() - 1, 0);
        }
        else if (gridIndex == GetBannerCount() - 1)
        {
            UpdateScrollView(0, GetBannerCount() - 1);
        }
    }
    /// <summary>
    /// 按下按鈕左右移動
    /// </summary>
    /// <param name="dir"></param>
    private void OnMove(moveDir dir)
    {
        isLerp = true;
        _movetype = dir;

        if (dir == moveDir.LEFT)
        {
            // Starting from the centre slot 1 this gives 0 or 2; the wrap branches apply only when
            // gridIndex is already at an end.
            gridIndex = (gridIndex - 1) >= 0 ? gridIndex - 1 : (GetBannerCount() - 1);
        }
        else if (dir == moveDir.RIGHT)
        {
            gridIndex = (gridIndex + 1) < GetBannerCount() ? gridIndex + 1 : 0;
        }
    }

    /// <summary>
    /// 點擊左右按鈕移動
    /// </summary>
    /// <param name="btn"></param>
    private void OnClickFunction(GameObject btn)
    {
        // Clicks are ignored while a move is running or when scrolling is disabled, so moves never
        // overlap.
        if (btn == left_btn && !isLerp && isCanScrol)
        {
            OnMove(moveDir.LEFT);
        }
        else if (btn == right_btn && !isLerp && isCanScrol)
        {
            OnMove(moveDir.RIGHT);
        }
    }
    /// <summary>
    /// 滑動開始
    /// </summary>
    /// <param name="go"></param>
    private void OnDragBeginFunction(GameObject go)
    {
        // Stores the pointer position so OnDragEndFunction can work out the swipe direction;
        // isTouch pauses the auto-scroll.
        startScrollPos = Input.mousePosition;
        isTouch = true;
    }
    /// <summary>
    /// 滑動結束關閉滑動
    /// </summary>
    /// <param name="go"></param>
    private void OnDragEndFunction(GameObject go)
    {
        isTouch = false;
        // A drag that ends mid-move only clears isTouch; the move already running finishes as
        // planned.
        if (!isLerp)
        {
            endScrollPos = Input.mousePosition;
            RectTransform rectSC = scrollView_grid.GetComponent<RectTransform>();
            // Truncates x to a whole number before the move starts from the dragged position.
            scrollView_grid.GetComponent<RectTransform>().localPosition = new Vector3((int)rectSC.localPosition.x, rectSC.localPosition.y, 0);
            // A swipe toward the left (start x greater than end x) moves RIGHT to the next item;
            // equal x values start no move.
            if (startScrollPos.x - endScrollPos.x > 0) //right
            {
                OnMove(moveDir.RIGHT);
            }
            else if ((startScrollPos.x - endScrollPos.x) < 0) //left
            {
                OnMove(moveDir.LEFT);
            }
        }
    }
}
