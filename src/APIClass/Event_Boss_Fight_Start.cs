/*
 * Wraps one Boss_Data with two daily fight counters. Event_Buy_Boss_Fight and Event_Boss_Info
 * carry the same two fields in their own separate types.
 */
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_Boss_Fight_Start
    {
        public  class Boss_Data
        {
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

        public  Event_Boss_Fight_Start.Boss_Data boss_data
        {
            get;
            set;
        }
    }
}
