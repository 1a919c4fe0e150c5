// Stand-in for the framework's MonoSingleton<T>: one behaviour per type, found in the scene or created on first use.
using UnityEngine;

namespace Core.Utils
{
    public abstract class MonoSingleton<T> : BaseBehaviour where T : MonoSingleton<T>
    {
        private static T s_instance;

        public static T Instance
        {
            get { return GetTypedInstance<T>(); }
        }

        /// <summary>
        /// A subclass asks for its own type, so the object found or created is the most-derived one and
        /// T.Instance then hands back that same object.
        /// </summary>
        protected static TT GetTypedInstance<TT>() where TT : T
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<TT>();
                if (s_instance == null)
                {
                    s_instance = new GameObject(typeof(TT).Name).AddComponent<TT>();
                }
            }
            return s_instance as TT;
        }

        /// <summary>
        /// Does nothing: reading Instance to call it is what brings the singleton into existence.
        /// </summary>
        public void Touch()
        {
        }

        protected override void Awake()
        {
            base.Awake();
            if (s_instance == null)
            {
                s_instance = (T)this;
            }
            if (s_instance == this)
            {
                Init();
            }
        }

        protected virtual void Init()
        {
        }
    }
}
