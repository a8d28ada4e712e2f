using UnityEngine;

namespace NordeNex
{
    /// <summary>
    /// Marks the laser beam object, so it can be found and removed.
    /// </summary>
    public class Laser : MonoBehaviour
    {
    }
}
