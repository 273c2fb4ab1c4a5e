using System.Collections.Generic;
using UnityEngine;

namespace TaldeTec
{
    /// <summary>
    /// Adds Game Event to the Create menu so events can be saved as assets and raised by anything
    /// holding them.
    /// </summary>
    [CreateAssetMenu(menuName = "Game Event")]
    public class GameEvent : ScriptableObject
    {
        private readonly List<IGameEventListener> listeners = new List<IGameEventListener>();

        /// <summary>
        /// Calls every registered listener; one unregistered during the raise is not called after.
        /// </summary>
        public void Raise()
        {
            foreach (IGameEventListener listener in listeners.ToArray())
            {
                if (listeners.Contains(listener))
                {
                    listener.OnEventRaised();
                }
            }
        }

        public void RegisterListener(IGameEventListener listener)
        {
            if (!listeners.Contains(listener))
            {
                listeners.Add(listener);
            }
        }

        public void UnregisterListener(IGameEventListener listener)
        {
            listeners.Remove(listener);
        }
    }
}
