/*
 * Holds a string array, declared as a public field rather than a property, which the constructor
 * starts as empty.
 */
namespace APIClass
{
	public class Player_Stage_Treasure_Info {
		public Player_Stage_Treasure_Info(){
			treasure_data = new string[0];
		}
		public string[] treasure_data;
	}
}
