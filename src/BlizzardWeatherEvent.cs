/*
 * A weather event that shows a blizzard camera filter, plays its audio and makes the enemy spawner
 * apply an angle deviation while it is on. StartEvent turns all three on and returns a duration
 * drawn at random from the level config, and StopEvent turns them off again.
 */
using UnityEngine;


namespace NordeNex
{
    public class BlizzardWeatherEvent : WeatherEvent
    {
        public AudioSource blizzardAudioSource;
        public CameraFilterPack_Blizzard blizzardVisualEffect;

        [Header("Runtime")]
        public bool isOn;

        public override string GetEventName()
        {
            return "BlizzardWeatherEvent";
        }

        public override float StartEvent()
        {
            blizzardVisualEffect.enabled = true;
            blizzardAudioSource.Play();

            ApplyBlizzardEffect();
            isOn = true;
            // The returned value is the event's length, drawn from the configured duration range.
            return VectorHelper.Random(levelConfig.blizzardDuration);
        }

        public override void StopEvent(bool hardStop)
        {
            isOn = false;

            blizzardVisualEffect.enabled = false;
            blizzardAudioSource.Stop();

            RemoveBlizzardEffect();
        }

        private void Update()
        {
            if (isOn)
            {
            }
        }

        private void ApplyBlizzardEffect()
        {
            Vector2 angleDeviation = levelConfig.blizzardDeviationAngle;

            // change from a range, to a fixed value
            if (!levelConfig.blizzardAllowMultipleDirs)
            {
                // When multiple directions are not allowed, one angle is drawn and used as both
                // ends of the range, so every enemy gets the same deviation. For example, a range
                // of (10,30) might become (17,17).
                float angle = VectorHelper.Random(angleDeviation);
                angleDeviation = new Vector2(angle, angle);
            }

            EnemySpawnerBehavior.Instance.SetBlizzardAngleDeviation(true, angleDeviation, true);
        }

        private void RemoveBlizzardEffect()
        {
            // Passing false with a zero range clears the deviation that ApplyBlizzardEffect set.
            EnemySpawnerBehavior.Instance.SetBlizzardAngleDeviation(false, Vector2.zero, true);
        }
    }
}
