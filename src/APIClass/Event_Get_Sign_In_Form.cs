/*
 * Wraps one Daily_Reward_Data with now_day, month_sign_in_count, a today_sign_in flag and a count
 * spelled buy_sign_in_conut.
 */
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_Get_Sign_In_Form
    {
        public  class Daily_Reward_Data
        {
            public  int now_day
            {
                get;
                set;
            }
            public  int month_sign_in_count
            {
                get;
                set;
            }
            public  bool today_sign_in
            {
                get;
                set;
            }
            /// <summary>
            /// The key must use this exact spelling, buy_sign_in_conut; a differently spelled key
            /// is ignored and the value stays 0.
            /// </summary>
            public  int buy_sign_in_conut
            {
                get;
                set;
            }
        }
        public  Event_Get_Sign_In_Form.Daily_Reward_Data daily_reward_data
        {
            get;
            set;
        }
    }
}
