/*
 * Declares a Reward_List with the same fields as the claim-all variant and exposes it as
 * receive_list. That array stays null, not empty, when the key is missing, so read it with a null
 * check.
 */
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_Boss_Mission_Complete
    {
        public  class Reward_List
        {
            public  int reward_type
            {
                get;
                set;
            }
            public  string reward_id
            {
                get;
                set;
            }
            public  int quantity
            {
                get;
                set;
            }
            public  int reward_lv
            {
                get;
                set;
            }
        }
        public  Event_Boss_Mission_Complete.Reward_List[] receive_list
        {
            get;
            set;
        }
    }
}
