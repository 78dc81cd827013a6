/*
 * Maps string keys to Activity_Data entries, each an int activity_type with two string arrays,
 * activity_name and activity_id.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_Get_Activity_List
    {
        public  class Activity_Data
        {
            public  int activity_type
            {
                get;
                set;
            }
            /// <summary>
            /// Nothing here ties this array's length to activity_id's, so check both lengths before
            /// indexing by position.
            /// </summary>
            public  string[] activity_name
            {
                get;
                set;
            }
            public  string[] activity_id
            {
                get;
                set;
            }
        }
        public  Dictionary<string, Event_Get_Activity_List.Activity_Data> activity_data
        {
            get;
            set;
        }
    }
}
