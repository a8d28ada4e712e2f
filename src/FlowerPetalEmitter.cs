/*
 * Launches petal prefabs from this object's position in directions spread evenly between two arc
 * points. It either fires once and then destroys itself, or fires repeatedly through
 * Util.TriggerOnInterval with launchRate and a key built from the object's name. Each burst picks
 * a count between the min and max and gets each petal's direction from GetLaunchDir. It then sets
 * that petal's rigidbody velocity to launchPower times the direction.
 */
using UnityEngine;

namespace NordeNex
{
    public class FlowerPetalEmitter : MonoBehaviour
    {
        //
        // Public parameters
        //
        public GameObject petalPrefab;
        public Transform leftArcPos;
        public Transform rightArcPos;
        public float launchPower = 5f;
        public float launchRate = 0.7f;
        public bool executeOnce;
        public int minNumberToSpawn = 4;
        public int maxNumberToSpawn = 4;

        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            // With executeOnce the emitter fires a single burst on its first Update and removes
            // its own GameObject.
            if (executeOnce)
            {
                LaunchPetals();
                Destroy(gameObject);
            }
            else if (Util.TriggerOnInterval("FlowerPetalEmitter-" + name, launchRate))
            {
                LaunchPetals();
            }
        }

        void LaunchPetals()
        {
            int numberToSpawn = Random.Range(minNumberToSpawn, maxNumberToSpawn + 1); // Max should be exclusive so add 1 to it
            for (int i = 0; i < numberToSpawn; i++)
            {
                FirePetal(i, numberToSpawn);
            }
        }

        void FirePetal(int curNumber, int totalNumber)
        {
            Vector3 launchDir = GetLaunchDir(curNumber, totalNumber);

            GameObject petal = Instantiate(petalPrefab);
            petal.transform.position = transform.position;

            Rigidbody2D petalRigidBody2D = petal.GetSafeComponent<Rigidbody2D>();
            petalRigidBody2D.velocity = launchPower * launchDir;
        }

        Vector3 GetLaunchDir(int curNumber, int totalNumber)
        {
            // Dividing by count plus one keeps petals off the endpoints: with 4 petals the
            // fractions are 0.2, 0.4, 0.6 and 0.8 of the way from leftArcPos to rightArcPos.
            float denominator = 1.0f / (totalNumber + 1);
            float startingPercent = (1 + curNumber) * denominator;

            // Will range in space arc from leftArcPos to rightArcPos
            Vector3 targetPos = new Vector3(
                Mathf.Lerp(leftArcPos.position.x, rightArcPos.position.x, startingPercent),
                Mathf.Lerp(leftArcPos.position.y, rightArcPos.position.y, startingPercent),
                Mathf.Lerp(leftArcPos.position.z, rightArcPos.position.z, startingPercent)
            );

            return (targetPos - transform.position).normalized;
        }
    }
}
