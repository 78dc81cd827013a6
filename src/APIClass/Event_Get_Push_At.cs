/*
 * Holds a long[] time, null when the key is absent.
 */
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_Get_Push_At
    {
        public  long[] time
        {
            get;
            set;
        }
    }
}
