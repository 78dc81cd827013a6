/*
 * Holds receive_list as an array of the shared Reward_List type.
 */
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_Buy_Iap_Receive
    {
        public  Reward_List[] receive_list
        {
            get;
            set;
        }
    }
}
