/*
 * Has no properties. Its only member is an empty nested class, so an instance holds no data.
 */
namespace APIClass
{
	public class Player_Buy_Ap {
		public class Dict_Data_Class {
		}

	}
}
