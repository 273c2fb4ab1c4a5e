/*
 * Forwards a GameEvent to an inspector-set UnityEvent, staying registered only while the component
 * is enabled and invoking response each time the event is raised.
 */
using UnityEngine;
using UnityEngine.Events;
using TaldeTec;
public class GameEventToUnityEvent : MonoBehaviour, IGameEventListener
{

        public GameEvent gameEvent;
        public UnityEvent response;
        private void OnEnable()
        {
                gameEvent.RegisterListener(this);
        }

        private void OnDisable()
        {
                gameEvent.UnregisterListener(this);
        }

        public void OnEventRaised()
        {
                response.Invoke();
        }
}
