using System.Collections.Generic;
using UnityEngine;

namespace NordeNex
{
    /// <summary>
    /// Each asset created from this menu is a separate event channel shared by everything that
    /// references it.
    /// </summary>
    [CreateAssetMenu (menuName = "NordeNexCommon/GameEvent")]
    public class GameEvent : ScriptableObject
    {
        public bool enableLogging = false;
        public string gameEventName;

        // Instead of an action, we use a list of listeners
        private readonly IList<GameEventListener> listeners = new List<GameEventListener>();

        // It's up to each listener to implement how they respond

        // Called from the Button.OnClick in the Unity Editor
        public void Raise()
        {
            Debug.Log(enableLogging, "Raise - GameEvent: \"{0}\"", gameEventName);

            // Iterate backwards so if a listener removes itself, it's ok
            for (int i = listeners.Count - 1; i >= 0; i--)
            {
                listeners[i].OnEventRaised();
            }
        }

        // Register provides an alternative to inspector assignment.
        public void RegisterListener(GameEventListener listener)
        {
            var objectName = listener.gameObject.GetFullName();
            Debug.Log(enableLogging, "RegisterListener - GameEvent: \"{0}\", Listener: \"{1}\"", gameEventName, objectName);

            // Duplicates are ignored, so a listener is called at most once per Raise.
            if (!listeners.Contains(listener))
            {
                listeners.Add(listener);
            }
        }

        public void UnregisterListener(GameEventListener listener)
        {
            var objectName = listener.gameObject.GetFullName();
            Debug.Log(enableLogging, "UnregisterListener - GameEvent: \"{0}\", Listener: \"{1}\"", gameEventName, objectName);

            // Removing a listener that was never registered does nothing.
            listeners.Remove(listener);
        }
    }
}
