/*
 * Sets the sorting order of every BaseUnit under this object from its grid origin. Tiles with a
 * larger x+y get lower orders and draw behind, and units with no origin draw in front at 10000.
 */
using UnityEngine;

namespace Room
{
	/// <summary>
	/// 依格子座標排序房間物件的前後 (越靠後的格子越先畫, 未擺放的物件在最前)
	/// </summary>
	public class Sorter : MonoBehaviour
	{
		private const int ORDER_STEP = 10;

		private const int UNPLACED_ORDER = 10000;

		public void SortAll()
		{
			BaseUnit[] units = GetComponentsInChildren<BaseUnit>();

			foreach (BaseUnit unit in units)
			{
				SortUnit(unit);
			}
		}

		public void SortUnit(BaseUnit unit)
		{
			int order = UNPLACED_ORDER;

			if (unit.origin != null)
			{
				// 家具疊在父家具上時, 畫在父家具之前
				Furniture furniture = unit as Furniture;
				int lift = (furniture != null && !string.IsNullOrEmpty(furniture.ParentID)) ? ORDER_STEP / 2 : 0;
				// Example: origin (2,3) gives -(2+3)*10 = -50, or -45 for a piece stacked on a
				// parent. Its child renderers then get -50, -49 and so on, in hierarchy order.
				order = -(unit.origin.x + unit.origin.y) * ORDER_STEP + lift;
			}

			Renderer[] renderers = unit.GetComponentsInChildren<Renderer>(true);

			for (int i = 0; i < renderers.Length; i++)
			{
				renderers[i].sortingOrder = order + i;
			}
		}
	}
}
