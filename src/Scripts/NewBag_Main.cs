/*
 * Drives the bag panel: In creates a BagControll over the serialized view and asks GameAPI for the
 * player's items. Only when that request succeeds does it let the view build its UI and then run
 * the base In. The lifecycle overrides forward to view, and the UpdateItemCount overloads forward
 * to control, which is null before In and after OnOut.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using CLASS;
using ElneRo;

/// <summary>
/// NewBag_Main.
/// Class (Controller, ViewActions)
/// </summary>
public class NewBag_Main : GamePanel {
    public BagView view;
    private BagControll control;

    #region 面板的開關
    public override void In()
    {
        control = new BagControll(view);

        GameAPI.Instance.Player_Item(
            (isSuccess, errorCode, userData)
            => {
                // On failure the view is not built and base.In is never called, so the panel does
                // not open.
                if (isSuccess) {
                    view.SetUI(() => { base.In(); });
                }
            }, true, null);
    }

    protected override void OnIn()
    {
        view.CreateItemList();
    }
    public override void OnFocus()
    {
        view.UpdateRedPoint();

    }
    protected override void OnOut()
    {
        view.ResetUI();
        // Any UpdateItemCount call after this point throws NullReferenceException until In runs
        // again.
        control = null;
    }
    public override void Out(UnityAction action)
    {
        base.Out(action);
    }
    
    #endregion
    //更新道具數量
    public void UpdateItemCount(ItemInfo[] addItemArray)
    {
        control.UpdateItemCount(addItemArray);
    }
    public void UpdateItemCount(string id, int count)
    {
        control.UpdateItemCount(id, count);
    }
}
