/*
 * Holds one stage's receiving_status, finish_values and now_values counters, and its rewards as an
 * array of the shared Reward_List type.
 */
using Newtonsoft.Json;
namespace APIClass
{
    public class Stage_Reward
    {
        public  int receiving_status
        {
            get;
            set;
        }
        public  int finish_values
        {
            get;
            set;
        }
        public  int now_values
        {
            get;
            set;
        }
        public  Reward_List[] reward_list
        {
            get;
            set;
        }
    }
}
