/*
 * Holds mission states in two levels: refresh_type maps a key to a Refresh_Type, whose
 * mission_data maps a second key to a Mission_Data with a ulong mission_value and an int status.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_Boss_Mission_List
    {
        public  class Refresh_Type
        {
            public  Dictionary<string, Event_Boss_Mission_List.Mission_Data> mission_data
            {
                get;
                set;
            }
        }

        public  class Mission_Data
        {
            public  ulong mission_value
            {
                get;
                set;
            }
            public  int status
            {
                get;
                set;
            }
        }

        public  Dictionary<string, Event_Boss_Mission_List.Refresh_Type> refresh_type
        {
            get;
            set;
        }
    }
}
