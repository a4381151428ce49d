// Stand-in for Unity's UnityEngine.Events: UnityAction and UnityEvent (persistent listeners and the inspector are left out).
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        // Listeners added from code are not copied by Instantiate (as in Unity), so they live outside the event's fields.
        private static readonly ConditionalWeakTable<UnityEvent, List<UnityAction>> runtimeCalls = new ConditionalWeakTable<UnityEvent, List<UnityAction>>();
        private List<UnityAction> listeners { get { return runtimeCalls.GetOrCreateValue(this); } }

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
                call();
        }
    }
}
