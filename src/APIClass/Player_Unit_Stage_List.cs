/*
 * Holds one int array named unit_id; it is null until set.
 */
namespace APIClass
{
	public class Player_Unit_Stage_List {
		public int[] unit_id  {get; set;}
	}
}
