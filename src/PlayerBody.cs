/*
 * Wraps the player's Rigidbody2D and transform. It applies an impulse at launch, gravity and
 * clamped velocity while flying, and limits that bound swing speed, and it turns tagged collisions
 * and triggers into game events. Awake derives the minimum speed vector and the maximum speed from
 * the per-axis limits.
 */
using UnityEngine;
using RopeSwinger.Models;
using HFramework.Utils.MinMaxRange;
using RopeSwinger.Stage;
using RopeSwinger.Utils;

namespace RopeSwinger
{
    [RequireComponent(typeof(Rigidbody2D))]
    public class PlayerBody : MonoBehaviour
    {
        [SerializeField] private float gravitationStrength;
        [SerializeField] private float horizontalStrength;
        [SerializeField] private float launchStrength;
        [SerializeField] private float maxAngularVelocity;
        [SerializeField] private MinMaxFloat horizontalVelocityLimits;
        [SerializeField] private MinMaxFloat verticalVelocityLimits;
        [SerializeField] private Vector2 releaseVelocityAdjustment;
        [SerializeField] private Vector3 originalScale;
        /// <summary>
        /// Share of MaxVelocityMagnitude above which IsCloseToMaxVelocity returns true.
        /// </summary>
        [SerializeField] [Range(0f, 1f)] private float percentOfMaxVelocity;


        private Rigidbody2D body;
        private Transform bodyTransform;
        /// <summary>
        /// The per-axis lower velocity limits, used as the slowest swing speed.
        /// </summary>
        private Vector2 minSpeed;

        public Vector2 Position
        {
            get => bodyTransform.position;
            set => bodyTransform.position = value;
        }

        public Vector3 Scale
        {
            get => bodyTransform.localScale;
            set => bodyTransform.localScale = value;
        }

        public Vector2 Velocity
        {
            get => body.velocity;
            set => body.velocity = value;
        }

        public float MaxVelocityMagnitude { get; private set; }

        /// <summary>
        /// The setter writes both the rigidbody angle and the transform, so the transform matches
        /// before the next physics step.
        /// </summary>
        public float Rotation
        {
            get => body.rotation;
            set
            {
                body.rotation = value;
                bodyTransform.localRotation = Quaternion.Euler(Vector3.forward * value);
            }
        }

        public Vector2 ReleaseVelocityAdjustment => releaseVelocityAdjustment;

        /// <summary>
        /// Filled while swinging, when Velocity is held at zero.
        /// </summary>
        public Vector2 FakedVelocity { get; set; }

        public bool IsKinematic
        {
            set => body.isKinematic = value;
        }

        public void Launch()
        {
            body.AddForce(Vector2.right * launchStrength, ForceMode2D.Impulse);
        }

        public void UpdateGravity()
        {
            // The force is also scaled by the step length, so changing the fixed timestep changes
            // the pull.
            body.AddForce(Vector2.down * gravitationStrength * Time.deltaTime, ForceMode2D.Force);
        }

        public void AddVelocity(float strengthMultiplier)
        {
            Velocity += Vector2.right * Time.deltaTime * strengthMultiplier * horizontalStrength;
        }

        public void AdjustVelocity()
        {
            // Each axis is clamped on its own, so the speed can exceed either limit alone; at both
            // maxima it equals MaxVelocityMagnitude.
            Velocity = new Vector2
            {
                x = Mathf.Clamp(Velocity.x, horizontalVelocityLimits.min, horizontalVelocityLimits.max),
                y = Mathf.Clamp(Velocity.y, verticalVelocityLimits.min, verticalVelocityLimits.max)
            };
        }

        /// <summary>
        /// Converts the minimum speed vector to an angular speed at this radius and caps it at
        /// maxAngularVelocity, so min never exceeds max even when the converted value is larger.
        /// </summary>
        public MinMaxFloat GetAngularVelocityRange(float radius)
        {
            var min = Math.LinearVelocityToAngularVelocity(radius, minSpeed);
            return new MinMaxFloat(Mathf.Min(min, maxAngularVelocity), maxAngularVelocity);
        }

        public void ResetScale() => Scale = originalScale;

        /// <summary>
        /// For example, limits of 3 and 4 give a maximum of 5; with 0.8 the check passes above a
        /// speed of 4.
        /// </summary>
        public bool IsCloseToMaxVelocity() => Velocity.magnitude > MaxVelocityMagnitude * percentOfMaxVelocity;

        private void Awake()
        {
            body = GetComponent<Rigidbody2D>();
            bodyTransform = transform;
            minSpeed = new Vector2(horizontalVelocityLimits.min, verticalVelocityLimits.min);
            MaxVelocityMagnitude = Mathf.Sqrt(horizontalVelocityLimits.max * horizontalVelocityLimits.max +
                                              verticalVelocityLimits.max * verticalVelocityLimits.max);
        }

        private void OnCollisionEnter2D(Collision2D other)
        {
            if (other.collider.CompareTag("Obstacle"))
                GameEvents.ObstacleCollision.Invoke();
        }

        /// <summary>
        /// A collected coin is deactivated straight after Collect so it drops out of play before
        /// its event is raised.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.tag.Equals("Coin"))
            {
                other.GetComponent<Coin>().Collect();
                other.gameObject.SetActive(false);
                GameEvents.CoinCollision.Invoke();
            }
            else if (other.tag.Equals("SuperCoin"))
            {
                other.GetComponent<SuperCoin>().Collect();
                other.gameObject.SetActive(false);
                GameEvents.SuperCoinCollision.Invoke();
            }
            else if (other.tag.Equals("FinishLine"))
            {
                GameEvents.FinishLineCrossed.Invoke();
            }
        }
    }
}
