/*
 * Holds the room scene's references: its sorter, draggable root, and parents for placed and
 * unplaced objects.
 */
using UnityEngine;

namespace Room
{
	/// <summary>
	/// 房間場景("Room"物件)上的參照: 排序器、可拖曳的根、已擺放與未擺放物件的父物件
	/// </summary>
	public class RoomReference : MonoBehaviour
	{
		public Sorter sorter;

		public Transform anchorTransform;

		public Transform placedTransform;

		public Transform unplacedTransform;
	}
}
