/*
 * Holds a unit string, a title, an end time and a dictionary of Event_Mission_Data entries, each
 * with condition, mission_value and status ints.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_Get_Unit_Mission_List
    {
        public  class Event_Mission_Data
        {
            public  int condition
            {
                get;
                set;
            }
            /// <summary>
            /// int here, while Event_Boss_Mission_List.Mission_Data uses ulong for mission_value,
            /// so values above 2,147,483,647 fail to convert.
            /// </summary>
            public  int mission_value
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
        public  string unit
        {
            get;
            set;
        }
        public  string title
        {
            get;
            set;
        }
        public  int activity_end_at
        {
            get;
            set;
        }
        public  Dictionary<string, Event_Get_Unit_Mission_List.Event_Mission_Data> mission_data
        {
            get;
            set;
        }
    }
}
