using UnityEngine;

namespace NordeNex
{
	/// <summary>
	/// Enemy that slides in toward a stop point, slows as it nears it, idles there for a random
	/// time, then leaves the way it was going.
	/// </summary>
	public class ShieldPowerup : MonoBehaviour
	{
		public AudioClipSettings spawnNoise;

		public EnemyBaseBehavior enemyBehavior;

		public float distanceOfSlowdown = 0.5f;
		public float minSpeed = 1f;

		private Animator animator;

		public string idleAnimTrigger;

		/* State machine
		 * 0: MoveInward
		 * 1: IdleState
		 * 2: MoveOutward
		 */
		private int state = 0;

		private float idleStartTime;
		private float idleDuration;

		private float stopPositionX;
		private float dirToStoppingPoint;
		private float originalMovementSpeed;

		private LevelConfigSO levelConfig => GhostGameManager.Instance.curGame.levelConfig;

		/// <summary>
		/// Must be called before the first Update, since the sign of the starting offset decides
		/// when the stop point has been crossed.
		/// </summary>
		public void Initialize(float stopPositionX)
		{
			this.stopPositionX = stopPositionX;

			// store direction to stop point
			dirToStoppingPoint = transform.position.x - stopPositionX;
		}

		private void Start()
		{
            idleDuration = Random.Range(levelConfig.shieldGhostIdleDuration.x, levelConfig.shieldGhostIdleDuration.y);
            gameObject.GetSafeComponent<AudioSource>().PlayOneShot(spawnNoise);
			animator = gameObject.GetSafeComponent<Animator>();

			// Store the original movement speed
			originalMovementSpeed = enemyBehavior.xSpeed;
		}

		private void Update()
		{
			if (state == 0)
			{
				// reduce speed the closer we get to the stopping position
				CalculateSpeed();

				// check whether we have passed the intended position - if so we stop ("the trap")
				float dirToStop = transform.position.x - stopPositionX;

				// The product turns negative only once the offset from the stop point changes
				// sign, so overshooting in either direction still stops the enemy.
				if (dirToStoppingPoint * dirToStop < 0)
				{
					state = 1;
					idleStartTime = Time.time;
					animator.SetBool(idleAnimTrigger, true);
					enemyBehavior.xSpeed = 0f;
				}
			}
			else if (state == 1)
			{
				// have the shield be in "idle mode" for a while
				if (Time.time - idleStartTime > idleDuration)
				{
					state = 2;
					animator.SetBool(idleAnimTrigger, false);
					// Leaving starts at the stop point, so the speed comes back from the minimum
					// and grows with distance.
					CalculateSpeed();
				}
			}
			else if (state == 2)
			{
				// move away, and despawn once outside of screen (triggered from the OnBecameInvisible() inside EnemyBase.cs)

				// speed up, the further we move away
				CalculateSpeed();
			}
		}

		/// <summary>
		/// Within distanceOfSlowdown of the stop point the speed is scaled by the cube of the
		/// remaining fraction, with minSpeed as the floor. For example, at distance 0.25 of 0.5, t
		/// is 0.5, the ease is 0.125 and speed 4 becomes 0.5, then 1 after the minSpeed clamp.
		/// </summary>
		private void CalculateSpeed()
		{
			// if this feature has been disabled: fallback to the original movement speed!
			if (0f == distanceOfSlowdown)
			{
				enemyBehavior.xSpeed = originalMovementSpeed;
				return;
			}

			Vector3 pos = transform.position;
			float distToTarget = Mathf.Abs(pos.x-stopPositionX);

			// fallback to original speed if outside
			if (distToTarget >= distanceOfSlowdown)
			{
				enemyBehavior.xSpeed = originalMovementSpeed;
				return;
			}

			// calculate speed reduction, if close to target
			float t = distToTarget/distanceOfSlowdown;
			float easeT = EaseIn(t);

			// convert value 't' [0..1] to speed using 'originalMovementSpeed' as the upper bound
			float targetSpeed = easeT * originalMovementSpeed;
			// Without this floor the speed would reach zero at the stop point, the sign would
			// never flip, and the trap would never close.
			targetSpeed = Mathf.Max(minSpeed, targetSpeed);		// minimum speed while "closing the trap"

			enemyBehavior.xSpeed = targetSpeed;
		}

		private float EaseIn(float t)
		{
			return t * t * t;
		}
	}
}
