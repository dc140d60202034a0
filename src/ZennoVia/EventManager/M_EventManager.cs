/*
 * Routes game events by EVENT_TYPE. Scripts add handlers per type, and PostNotification calls
 * those handlers with a sender and an optional parameter. The first instance becomes Instance in
 * Awake, and others remove themselves. RemoveAllExceptEvent clears every type but one, whose
 * handlers stay registered.
 */
using System.Collections.Generic;
using UnityEngine;
using ZennoVia.EnumList;

namespace ZennoVia.EventManager
{
    /// <summary>
    /// The shape of every script's OnEvent method.
    /// </summary>
    public delegate void OnEventHandler(EVENT_TYPE eventType, Component sender, object param = null);

    public class M_EventManager : MonoBehaviour
    {
        private static M_EventManager instance = null;

        public static M_EventManager Instance
        {
            get { return instance; }
            set { }
        }

        private Dictionary<EVENT_TYPE, List<OnEventHandler>> listeners = new Dictionary<EVENT_TYPE, List<OnEventHandler>>();

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                DestroyImmediate(this);
            }
        }

        public void AddListener(EVENT_TYPE eventType, OnEventHandler listener)
        {
            List<OnEventHandler> list;
            // The first listener for a type creates its list, and later ones append to it.
            if (!listeners.TryGetValue(eventType, out list))
            {
                list = new List<OnEventHandler>();
                listeners.Add(eventType, list);
            }
            // No duplicate check: a handler added twice is called twice per post.
            list.Add(listener);
        }

        /// <summary>
        /// Calls the listeners registered when the post starts, in the order they were added; a
        /// listener whose object has been destroyed by then is skipped.
        /// </summary>
        public void PostNotification(EVENT_TYPE eventType, Component sender, object param = null)
        {
            List<OnEventHandler> list;
            if (!listeners.TryGetValue(eventType, out list))
            {
                return;
            }
            // The snapshot lets handlers add or remove listeners mid-post without breaking the
            // loop. Ones added now wait for the next post.
            foreach (OnEventHandler listener in list.ToArray())
            {
                UnityEngine.Object target = listener.Target as UnityEngine.Object;
                // Unity's == treats a destroyed object as null. A handler on a plain C# object, or
                // a static method whose Target is null, is still called.
                if (listener.Target is UnityEngine.Object && target == null)
                {
                    continue;
                }
                listener(eventType, sender, param);
            }
        }

        public void RemoveAllExceptEvent(EVENT_TYPE eventType)
        {
            List<OnEventHandler> kept;
            bool hasKept = listeners.TryGetValue(eventType, out kept);
            listeners.Clear();
            if (hasKept)
            {
                // The same list object is put back, so its handlers survive unchanged.
                listeners.Add(eventType, kept);
            }
        }
    }
}
