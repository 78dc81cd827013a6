/*
 * Returns the two daily fight counters in its own Boss_Data type, which has the same fields as
 * Event_Boss_Fight_Start.Boss_Data but is not interchangeable with it.
 */
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_Buy_Boss_Fight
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
        public  Event_Buy_Boss_Fight.Boss_Data boss_data
        {
            get;
            set;
        }
    }
}
