using UnityEngine;
using UnityEngine.Events;

namespace NordeNex
{
    /// <summary>
    /// Runs its response each time its GameEvent is raised, while enabled.
    /// </summary>
    public class GameEventListener : MonoBehaviour
    {
        public GameEvent gameEvent;
        public UnityEvent response;

        void OnEnable()
        {
            gameEvent.RegisterListener(this);
        }

        void OnDisable()
        {
            gameEvent.UnregisterListener(this);
        }

        public void OnEventRaised()
        {
            response.Invoke();
        }
    }
}
