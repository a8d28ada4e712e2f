// Stands in for the Rewired input plugin: the players (GetPlayer serves any id) read their actions from the keyboard stand-in (UnityEngine.Input).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        public static readonly PlayerHelper players = new PlayerHelper();

        public sealed class PlayerHelper
        {
            readonly Dictionary<int, Player> byId = new Dictionary<int, Player>();

            public Player GetPlayer(int playerId)
            {
                if (!byId.TryGetValue(playerId, out Player player))
                {
                    player = new Player();
                    byId[playerId] = player;
                }
                return player;
            }
        }
    }

    /// <summary>
    /// Buttons: Confirm (Return, Space, Z), Cancel (Escape, Backspace, X), Pause (P).
    /// Axes: Horizontal and Vertical from Input.GetAxisRaw.
    /// </summary>
    public class Player
    {
        /// <summary>
        /// The key bindings are fixed in code here, whereas Rewired reads actions from its
        /// configurable controller maps, so remapping has no effect in this stub.
        /// </summary>
        static readonly Dictionary<string, KeyCode[]> buttons = new Dictionary<string, KeyCode[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "Confirm", new[] { KeyCode.Return, KeyCode.Space, KeyCode.Z } },
            { "Cancel", new[] { KeyCode.Escape, KeyCode.Backspace, KeyCode.X } },
            { "Pause", new[] { KeyCode.P } },
        };

        public bool GetButtonDown(string actionName) => AnyKey(actionName, Input.GetKeyDown);
        public bool GetButtonUp(string actionName) => AnyKey(actionName, Input.GetKeyUp);

        public float GetAxis(string actionName)
        {
            if (string.Equals(actionName, "Horizontal", StringComparison.OrdinalIgnoreCase)) return Input.GetAxisRaw("Horizontal");
            if (string.Equals(actionName, "Vertical", StringComparison.OrdinalIgnoreCase)) return Input.GetAxisRaw("Vertical");
            return 0f;
        }

        static bool AnyKey(string actionName, Func<KeyCode, bool> test)
        {
            if (buttons.TryGetValue(actionName, out KeyCode[] keys))
            {
                foreach (KeyCode key in keys)
                {
                    if (test(key)) return true;
                }
            }
            return false;
        }
    }
}
