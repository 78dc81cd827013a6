/*
 * Carries one is_display flag, false when the key is absent.
 */
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_Check_Activity_Event
    {
        public  bool is_display
        {
            get;
            set;
        }
    }
}
