/*
 * Gives the unit vector pointing from this object toward the petalEmitterDirection transform's
 * position.
 */
using UnityEngine;

namespace NordeNex
{
    public class Flower : MonoBehaviour
    {
        //
        // Public parameters
        //
        public Transform petalEmitterDirection;

        public Vector3 GetEmitterDir()
        {
            return (petalEmitterDirection.position - transform.position).normalized;
        }
    }
}
