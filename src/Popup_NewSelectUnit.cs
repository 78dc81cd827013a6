/*
 * Runs a unit-selection popup. SetInfo reads the selection type and the optional party arguments,
 * then builds the matching controller. In fetches the player's units and only then sets up and
 * shows the view. OnIn builds the unit list with each slot click wired to the controller. Out
 * resets both the view and the controller and drops the controller.
 */
using ENUM;
using ElneRo;
using UnityEngine;
using UnityEngine.Events;

public class Popup_NewSelectUnit : GamePanel
{
	public SelectUnitView view;

	private ISelectUnitType _nowSelectControl;

	private SelectType nowType;
	private bool isShowUseingCount;
	private bool isCanChangeParty;
	private string targetPartyIndex;
	private int[] nowParty;

	public override void SetInfo(params object[] _data)
	{
		// When there is more than one argument, indices 1 to 4 are all read, so a caller passing
		// party data must supply five entries.
		if (_data.Length > 1)
		{
			targetPartyIndex = Utility.LoadString(_data[1], string.Empty);
			nowParty = (int[])_data[2];
			isShowUseingCount = Utility.LoadBool(_data[3], false);
			isCanChangeParty = Utility.LoadBool(_data[4], false);
		}

		nowType = (SelectType)_data[0];
		switch ((SelectType)_data[0])
		{
			case SelectType.Leader:
				_nowSelectControl = new SelectLeader(view, false);
				view.UpdateUseingUnitCount(isShowUseingCount, 0);
				break;
			case SelectType.Explore:
				_nowSelectControl = new SelectExploreUnit(view, nowParty, false);
				// The count shown is the number of nonzero unit ids in the party passed in.
				view.UpdateUseingUnitCount(isShowUseingCount, _nowSelectControl.GetUseCount(nowParty));
				break;
			case SelectType.Unit:
				break;
		}
	}

	private int[] GetParty(string _partyKey)
	{
		return GameAPI.Instance.GetPlayer_Party().party_data[_partyKey];
	}

	protected override void OnIn()
	{
		view.CreateUnitList(_nowSelectControl.OnOneSlotClick);
		_nowSelectControl.SetBtnDefaultStatus();
	}

	public override void In()
	{
		// base.In runs only when the unit fetch succeeds; on failure the popup is never shown.
		GameAPI.Instance.Player_Unit((isSuccess, errorCode, userData) =>
		{
			if (isSuccess)
			{
				view.SetUI(nowType, _nowSelectControl.IsShowParty());
				base.In();
			}
		}, true, null);
	}	

	protected override void OnOut()
	{

	}

	public override void Out(UnityAction action)
	{
		view.Reset();
		_nowSelectControl.Reset();
		_nowSelectControl = null;
		base.Out(action);
	}
}
