/*
 * Describes an activity with id, type, texts, image, end and receiving-end times, product ids, and
 * two dictionaries: stage_reward of Stage_Reward progress entries and activity_reward_list of
 * Activity_Reward_List groups.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_Get_Activity_Return_List
    {
        public  int activity_id
        {
            get;
            set;
        }
        public  int activity_type
        {
            get;
            set;
        }
        public  string banner_title
        {
            get;
            set;
        }
        public  string help
        {
            get;
            set;
        }
        public  string name
        {
            get;
            set;
        }
        public  string img_url
        {
            get;
            set;
        }
        public  int activity_end_at
        {
            get;
            set;
        }
        public  int activity_receiving_end_at
        {
            get;
            set;
        }
        public  string[] product_id_list
        {
            get;
            set;
        }
        public  Dictionary<string, Stage_Reward> stage_reward
        {
            get;
            set;
        }
        /// <summary>
        /// Each value is an APIClass.Activity_Reward_List, so reaching a Type_List takes three
        /// lookups, activity_reward_list[a].type_list[b][c], and any absent key throws.
        /// </summary>
        public  Dictionary<string, Activity_Reward_List> activity_reward_list
        {
            get;
            set;
        }
    }
}
