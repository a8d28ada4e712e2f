/*
 * Declares a MonoBehaviour with no members, so it adds no behavior of its own.
 */
using UnityEngine;
using Rewired;

namespace NordeNex {
    public class LaserWarningZone : MonoBehaviour {

    }

}
