/*
 * Carries one int fight_times, 0 when the key is absent.
 */
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_Buy_Pvp_Fight
    {
        public  int fight_times
        {
            get;
            set;
        }
    }
}
