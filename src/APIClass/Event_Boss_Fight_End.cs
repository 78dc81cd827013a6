/*
 * Wraps one Boss_Data that holds int score parts (base, time bonus, difficulty bonus), ulong
 * totals score and max_score, and an int max_score_difficult.
 */
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_Boss_Fight_End
    {
        public  class Boss_Data
        {
            public  int score_base
            {
                get;
                set;
            }
            public  int score_time_bonus
            {
                get;
                set;
            }
            public  int score_difficult_bonus
            {
                get;
                set;
            }
            /// <summary>
            /// score and max_score are ulong, so they accept values above int.MaxValue
            /// (2,147,483,647) but no negatives.
            /// </summary>
            public  ulong score
            {
                get;
                set;
            }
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
        }

        /// <summary>
        /// Null when boss_data is missing from the input.
        /// </summary>
        public  Event_Boss_Fight_End.Boss_Data boss_data
        {
            get;
            set;
        }
    }
}
