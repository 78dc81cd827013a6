/*
 * Holds the outcome of one draw: a card image and talk string id, the next cost as amount and
 * currency_type, and a Recieved_Reward array that the constructor starts out empty.
 */
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_Draw_Flowercard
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
        public  class Next_Cost
        {
            public  int amount
            {
                get;
                set;
            }
            public  int currency_type
            {
                get;
                set;
            }
        }
        public  string card_img
        {
            get;
            set;
        }
        public  string talk_string_id
        {
            get;
            set;
        }
        public  Event_Draw_Flowercard.Next_Cost next_cost
        {
            get;
            set;
        }
        public  Event_Draw_Flowercard.Recieved_Reward[] recieved_reward
        {
            get;
            set;
        }

        /// <summary>
        /// Starting with a zero-length array lets callers loop over recieved_reward without a null
        /// check when the key is absent. A present key replaces the array, and an explicit JSON
        /// null still sets it to null.
        /// </summary>
        public  Event_Draw_Flowercard()
        {
            this.recieved_reward = new Event_Draw_Flowercard.Recieved_Reward[0];
        }
    }
}
