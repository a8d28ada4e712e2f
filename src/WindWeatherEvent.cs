/*
 * A weather event that pushes the player every frame while it is on. StartEvent picks a direction
 * from the configured direction type and a strength from the configured range, starts the audio,
 * rotates, scrolls and shows the wind visuals, and returns a random duration. Update then calls
 * ApplyWind until StopEvent clears isOn and hides the visuals; hardStop makes no difference here.
 */
using UnityEngine;

namespace NordeNex
{
    public class WindWeatherEvent : WeatherEvent
    {
        public AudioSource windAudioSource;
        public ScrollingOffset windVisuals;

        [Header("Runtime")]
		public bool isOn;

        /// <summary>
        /// Both values are set once per StartEvent and reused every frame until the next start.
        /// </summary>
        private Vector2 windDirection;
        private float curWindStrength;

		// not saved in config
		public float windSpeed = 1;

        public override string GetEventName()
        {
            return "WindWeatherEvent";
        }

        private void Start()
        {
            windVisuals.gameObject.SetActive(false);
        }


        public override float StartEvent()
        {
            Debug.Log(enableLogging, "WindWeatherEvent: StartEvent()");

            windDirection = GetWindDirection(levelConfig.windDirection);
            curWindStrength = VectorHelper.Random(levelConfig.windStrength);
            windAudioSource.Play();

			// apply windSpeed
	        windVisuals.scrollSpeed = new Vector2(-1 * windSpeed, 0);

	        // calculate new angle based on windDirection and rotate wind visuals
	        float angle = Util.GetAngle(windDirection);
	        // Only z is replaced, so any x and y rotation the visuals already have is kept.
	        Vector3 localEulerAngles = windVisuals.gameObject.transform.localEulerAngles;
	        localEulerAngles.z = angle;
	        windVisuals.gameObject.transform.localEulerAngles = localEulerAngles;

            windVisuals.gameObject.SetActive(true);
            isOn = true;

            return VectorHelper.Random(levelConfig.windDuration);
        }

        public override void StopEvent(bool hardStop)
        {
            Debug.Log(enableLogging, "WindWeatherEvent: StopEvent()");

            isOn = false;
            windAudioSource.Stop();
            windVisuals.gameObject.SetActive(false);
        }

        private void Update()
        {
            if (isOn)
            {
                ApplyWind();
            }
        }

        private void ApplyWind()
        {
            // Scaling by Time.deltaTime keeps the push per second independent of frame rate. For
            // example, a strength of 4 to the right at 50 frames per second gives (0.08, 0) per
            // frame.
            Vector2 forceVector = windDirection * curWindStrength * Time.deltaTime;

            Debug.Log(enableLogging, "WindWeatherEvent: ApplyWind-Force: {0}", forceVector);

            // apply to player
            if (PlayerBehavior.Instance != null)
            {
                PlayerBehavior.Instance.ApplyForceToPlayer(forceVector);
            }
        }

        private static Vector2 GetWindDirection(WindDirectionType type)
        {
            if (type == WindDirectionType.Horizontal)
            {
                // Random.Range with int arguments excludes the upper bound, so r is 0 or 1 and
                // each side has even odds.
                int r = Random.Range(0, 2);
                if (r == 0)
                {
                    return Vector2.right;
                }
                else
                {
                    return Vector2.left;
                }
            }
            else if (type == WindDirectionType.HorizVert)
            {
                // r is 0 to 3, so the four axis directions have equal odds and one of the branches
                // below always returns.
                int r = Random.Range(0, 4);
                if (r == 0)
                {
                    return Vector2.up;
                }
                else if (r == 1)
                {
                    return Vector2.down;
                }
                else if (r == 2)
                {
                    return Vector2.left;
                }
                else if (r == 3)
                {
                    return Vector2.right;
                }
            }
            else if (type == WindDirectionType.Random)
            {
                // The angle covers the full circle. Using sin for x and cos for y means angle 0
                // points up and pi/2 points right. The vector already has unit length, so
                // normalized changes it only by rounding.
                float r = Random.Range(0, 2.0f * Mathf.PI);
                float x = Mathf.Sin(r);
                float y = Mathf.Cos(r);
                return new Vector2(x, y).normalized;
            }

            // Reached only for a type not matched above, with left returned as the default.
            Debug.LogError("WindWeatherEvent: WindDirectionType not recognized: {0}", type);
            return Vector2.left;
        }
    }
}
