/*
 * Base class for unit-selection controllers. It counts the filled slots in a party, exposes a
 * static flag for whether the party is shown, and offers empty virtual hooks for subclasses to
 * override.
 */
using ElneRo;
using UnityEngine;

public class ISelectUnitType
{
	public static bool isShowParty;
	/// <summary>
	/// Counts the nonzero entries, so {3, 0, 7} gives 2.
	/// </summary>
	public int GetUseCount(int[] _party)
	{
		int count = 0;
		for (int i = 0; i < _party.Length; i++)
		{
			if (_party[i] != 0)
				count += 1;
		}

		return count;
	}
	public bool IsShowParty()
	{
		return isShowParty;
	}

	public virtual void RegisterBtnEvent() { }
	public virtual void SetBtnDefaultStatus() { }
	public virtual void UpdateSelectStatus(string _id) { }
	public virtual void CheckIsHaveUpdate() { }
	public virtual void OnOneSlotClick(string id) { }
	public virtual void OnClick(GameObject btn) { }
	public virtual void Reset() { }
}
