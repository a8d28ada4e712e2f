using UnityEngine;

namespace NordeNex
{
    /// <summary>
    /// Spawns raindrops along a line above the screen at random intervals while the event is on.
    /// The spawn rate drops once the player is large enough.
    /// </summary>
    public class RainWeatherEvent : WeatherEvent
    {
        public AudioSource rainAudioSource;
        public CameraFilterPack_Atmosphere_Rain rainVisualEffect;
        public GameObject raindropPrefab;
        public Transform leftSpawnPoint;
        public Transform rightSpawnPoint;

        [Header("Runtime")]
        public bool isOn;

        private float nextRaindropTime = 0;

        public override string GetEventName()
        {
            return "RainWeatherEvent";
        }

        private void Start()
        {
            // make sure the rain visual effect starts disabled
            rainVisualEffect.enabled = false;
        }

        public override float StartEvent()
        {
            rainVisualEffect.enabled = true;
            // The filter intensity is drawn once per event, not per drop.
            rainVisualEffect.Intensity = VectorHelper.Random(levelConfig.rainVisualIntensity);
            rainAudioSource.Play();

            CalculateNextRaindropTime();

            isOn = true;
            return VectorHelper.Random(levelConfig.rainDuration);
        }
        public override void StopEvent(bool hardStop)
        {
            isOn = false;
            rainAudioSource.Stop();
            rainVisualEffect.enabled = false;

            // if hard stop is true then delete all raindrops or else let them fall
            if (hardStop == true)
            {
                // On a soft stop the drops already falling finish on their own and destroy
                // themselves through their lifetime timer.
                Util.DeleteObjectsOfType<Raindrop>();
            }
        }

        private void Update()
        {
            // At most one drop spawns per frame, so intervals shorter than a frame still give one
            // drop per frame.
            if (isOn && Time.time >= nextRaindropTime)
            {
                SpawnRaindrop();
                CalculateNextRaindropTime();
            }
        }

        private void SpawnRaindrop()
        {
            GameObject raindropObj = GameObject.Instantiate(raindropPrefab);
            Raindrop raindrop = raindropObj.GetSafeComponent<Raindrop>();

            // random x between the spawn points
            float randomX = Random.Range(leftSpawnPoint.position.x, rightSpawnPoint.position.x);

            // y will be the same for any raindrop (just off the top of the screen)
            float spawnY = leftSpawnPoint.position.y; // or use the right side, as long as both sides are the same value

            raindropObj.transform.position = new Vector3(randomX, spawnY, raindropObj.transform.position.z);

            // variables to adjust if the raindrop grows over a certain scale be assigned to the spawned Raindrop
            raindrop.growthFactor = levelConfig.raindropGrowthFactor;
            raindrop.speed = VectorHelper.Random(levelConfig.raindropSpeed);
        }

        private void CalculateNextRaindropTime()
        {
            float percentFullSize = GhostGameManager.Instance.GetPlayerFullSizeRatio();

            // The size check runs each time a delay is picked, so the rate changes as soon as the
            // player crosses the threshold.
            if (percentFullSize >= Config.game.sizeToReduceRaindropFrequency)
            {
                nextRaindropTime = Time.time + VectorHelper.Random(Config.game.reducedRaindropFrequency);
                return;
            }

            nextRaindropTime = Time.time + VectorHelper.Random(levelConfig.raindropFrequency);
        }
    }
}
