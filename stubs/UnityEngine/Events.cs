// Stand-in for Unity's UnityEvent and pointer event interfaces; UnityEngine.SceneManagement is only a namespace here.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    [Serializable]
    class PersistentCall
    {
        public Object target;
        public string methodName;
    }

    // Persistent listeners (wired as in a scene) are copied and remapped by Instantiate.
    [Serializable]
    public class UnityEvent
    {
        List<PersistentCall> m_calls = new List<PersistentCall>();

        internal void AddPersistentListener(Object target, string methodName) => m_calls.Add(new PersistentCall { target = target, methodName = methodName });

        public void Invoke()
        {
            foreach (PersistentCall c in m_calls.ToArray())
            {
                if (c.target == null) continue;
                MethodInfo m = c.target.GetType().GetMethod(c.methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
                m.CreateDelegate<Action>(c.target)();
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
    }

    public class PointerEventData
    {
        /// <summary>
        /// The event system passed in is ignored and nothing is stored, whereas Unity's event data
        /// keeps it and also carries pointer position and button data.
        /// </summary>
        public PointerEventData(EventSystem eventSystem)
        {
        }
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}

namespace UnityEngine.SceneManagement
{
}
