/*
 * Holds only a bool, shop_mystic_is_active.
 */
namespace APIClass
{
	public class Player_Stage_Victory {
		public bool shop_mystic_is_active  {get; set;}
	}
}
