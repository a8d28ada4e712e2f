/*
 * Holds the active GameConfigSO and exposes this component statically. Awake sets Instance, so if
 * several exist, the last one to wake is kept.
 */
using UnityEngine;

namespace NordeNex {
    public class ConfigManager : MonoBehaviour
    {
        public static ConfigManager Instance;
        public GameConfigSO config;

        void Awake()
        {
            Instance = this;
        }
    }
}
