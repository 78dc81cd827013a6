/*
 * Describes a draw activity with int start, end and reset times, name, image and help text, draw
 * and reset point and count fields, free counts and a daily_reset flag. It also holds two
 * dictionaries: one of Stage_Reward entries and one of Reward_List_Data entries, both ending in
 * arrays of the nested Reward_List.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_Get_Activity_Draw_List
    {
        /// <summary>
        /// This nested Stage_Reward is not APIClass.Stage_Reward: it lacks now_values, and within
        /// this class the short name means the nested type.
        /// </summary>
        public  class Stage_Reward
        {
            public  int finish_values
            {
                get;
                set;
            }
            public  int receiving_status
            {
                get;
                set;
            }
            /// <summary>
            /// Refers to the nested Reward_List with reward_sp, not the Reward_List type that
            /// APIClass.Stage_Reward uses.
            /// </summary>
            public  Event_Get_Activity_Draw_List.Reward_List[] reward_list
            {
                get;
                set;
            }
        }

        public  class Reward_List_Data
        {
            public  int type
            {
                get;
                set;
            }
            public  int receiving_status
            {
                get;
                set;
            }
            public  Event_Get_Activity_Draw_List.Reward_List[] reward_list
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Declared after the two classes that use it; C# does not require a type to be declared
        /// before use.
        /// </summary>
        public  class Reward_List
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
            public  bool reward_sp
            {
                get;
                set;
            }
        }
        public  int activity_start_at
        {
            get;
            set;
        }
        public  int activity_end_at
        {
            get;
            set;
        }
        public  int activity_reset_at
        {
            get;
            set;
        }
        public  string activity_name
        {
            get;
            set;
        }
        public  string img_url
        {
            get;
            set;
        }
        public  string help
        {
            get;
            set;
        }
        public  int draw_status
        {
            get;
            set;
        }
        public  bool daily_reset
        {
            get;
            set;
        }
        public  int draw_point_type
        {
            get;
            set;
        }
        public  int draw_point
        {
            get;
            set;
        }
        public  int reset_point
        {
            get;
            set;
        }
        public  int total_draw_count
        {
            get;
            set;
        }
        public  int reset_count
        {
            get;
            set;
        }
        public  int free_draw_count
        {
            get;
            set;
        }
        public  int free_reset_count
        {
            get;
            set;
        }
        public  Dictionary<string, Event_Get_Activity_Draw_List.Stage_Reward> stage_reward
        {
            get;
            set;
        }
        /// <summary>
        /// Has the same JSON name, reward_list, as the arrays inside the nested types, but at this
        /// level it is a dictionary of Reward_List_Data. The input must therefore give an object
        /// here and arrays below.
        /// </summary>
        public  Dictionary<string, Event_Get_Activity_Draw_List.Reward_List_Data> reward_list
        {
            get;
            set;
        }
    }
}
