/*
 * Holds received rewards as a Recieved_Reward array of reward_type, reward_id, quantity and
 * reward_lv records.
 */
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_Claim_Flowercard_Cumulate_Reward
    {
        public  class Recieved_Reward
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

        /// <summary>
        /// Keys bind by this exact spelling, recieved_reward; a key spelled otherwise is not
        /// matched and the array stays null.
        /// </summary>
        public  Event_Claim_Flowercard_Cumulate_Reward.Recieved_Reward[] recieved_reward
        {
            get;
            set;
        }
    }

}
