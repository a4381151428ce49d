// Stand-in for Unity's UnityEngine.EventSystems: EventSystem.current (pointer over UI only while the host clicks a UI button) and UIBehaviour.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        static EventSystem fallback;
        public static EventSystem current
        {
            get
            {
                var es = Object.FindObjectOfType<EventSystem>();
                if (es != null) return es;
                if (fallback == null) fallback = Engine.Prefab("EventSystem").AddComponent<EventSystem>();
                return fallback;
            }
            set { }
        }
        public bool IsPointerOverGameObject() => Engine.ClickingUI;
        public bool IsPointerOverGameObject(int pointerId) => Engine.ClickingUI;
    }
}
