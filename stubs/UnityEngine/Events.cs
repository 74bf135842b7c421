// Stand-in for the Unity engine's UnityEngine.Events (not the engine): UnityEvent and UnityAction; listeners bound to a copied object follow it on Instantiate.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal List<Delegate> listeners = new List<Delegate>();

        protected void Add(Delegate d)
        {
            if (d != null)
            {
                listeners.Add(d);
            }
        }

        protected Delegate[] Snapshot() => listeners.ToArray();

        // Instantiate: a listener whose target is a copied object is bound to the copy instead
        // (as the inspector's persistent listeners are); other listeners are kept as they are.
        internal UnityEventBase CloneFor(Dictionary<object, object> map)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.listeners = new List<Delegate>();
            foreach (Delegate d in listeners)
            {
                if (d.Target != null && map.TryGetValue(d.Target, out object target))
                {
                    copy.listeners.Add(Delegate.CreateDelegate(d.GetType(), target, d.Method));
                }
                else
                {
                    copy.listeners.Add(d);
                }
            }
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);

        public void Invoke()
        {
            foreach (Delegate d in Snapshot())
            {
                ((UnityAction)d)();
            }
        }
    }
}
