/*
 * Holds one bool, is_ban, which reads false until set.
 */
namespace APIClass
{
	public class Player_Chatroom_Ban {
		public bool is_ban  {get; set;}
	}
}
