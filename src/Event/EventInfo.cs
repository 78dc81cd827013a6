/*
 * Abstract base for event tabs: subclasses load their own data from the server, while the event
 * type and id are set from outside and kept for that work.
 */
using UnityEngine;
using CLASS;

namespace ElneRo {
    public abstract class EventInfo : MonoBehaviour {

        protected ENUM.EVENT_TYPE event_type;
        protected string event_id;

        public abstract void GetDataFromServer(UnityEngine.Events.UnityAction postCompleteAction, UnityEngine.Events.UnityAction postSuccessAction);

        public virtual bool NeedPostToServerClearRedPoint() {
            return true;
        }

        public void SetEventType(ENUM.EVENT_TYPE _event_type) {
            event_type = _event_type;
        }

        public void SetEventId(string _event_id) {
            event_id = _event_id;
        }
    }
}
