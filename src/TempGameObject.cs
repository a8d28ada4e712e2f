/*
 * On Awake, destroys its GameObject when shouldDestroy is set, and otherwise only deactivates it.
 */
using UnityEngine;

namespace NordeNex
{
    public class TempGameObject : MonoBehaviour
    {
        public bool shouldDestroy = true;

        void Awake()
        {
            if (shouldDestroy)
            {
                Destroy(gameObject);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
