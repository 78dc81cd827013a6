/*
 * Wraps one Boss_Data with a group_id, three int time values, the best score with its difficulty,
 * a rank, and the same two daily fight counters that the fight-start and buy-fight classes hold.
 */
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_Boss_Info
    {
        public  class Boss_Data
        {
            public  string group_id
            {
                get;
                set;
            }
            /// <summary>
            /// start_time, end_time and close_time are int, so any value above 2,147,483,647 fails
            /// to convert.
            /// </summary>
            public  int start_time
            {
                get;
                set;
            }
            public  int end_time
            {
                get;
                set;
            }
            public  int close_time
            {
                get;
                set;
            }
            /// <summary>
            /// Same ulong type as max_score in Event_Boss_Fight_End, so the two can be compared
            /// without conversion.
            /// </summary>
            public  ulong max_score
            {
                get;
                set;
            }
            public  int max_score_difficult
            {
                get;
                set;
            }
            public  int rank
            {
                get;
                set;
            }
            public  int daily_last_fight_count
            {
                get;
                set;
            }
            public  int daily_max_fight_count
            {
                get;
                set;
            }
        }

        public  Event_Boss_Info.Boss_Data boss_data
        {
            get;
            set;
        }
    }
}
