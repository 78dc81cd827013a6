/*
 * Carries a single ap count, 0 when the key is absent.
 */
using Newtonsoft.Json;
namespace APIClass
{
    public class Event_Ap_Receive
    {
        public  int ap
        {
            get;
            set;
        }
    }
}
