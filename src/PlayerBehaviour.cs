/*
 * Drives the player through Idle, Flying, Swinging and Animating states, stepped in FixedUpdate
 * while the global game state allows. A touch-down moves the player from the idle hang into
 * flight, and while the touch is held the rope gun is fired. The rope gun's attach and wrap events
 * turn body velocity into angular swing data held by the presenter, which then rotates the body
 * around the pivot. Releasing the touch converts that angular motion back into body velocity.
 * Level setup, death, the finish-vortex animation and coin counting are exposed as public calls.
 */
using System;
using UnityEngine;
using HFramework.Utils;
using RopeSwinger.Scripts.Misc;
using RopeSwinger.Audio;
using RopeSwinger.Stage.Particles;
using RopeSwinger.Utils;
using RopeSwinger.Entities.IdleRope;
using Math = RopeSwinger.Utils.Math;

namespace RopeSwinger
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class PlayerBehaviour : MonoBehaviour
    {
        [SerializeField] private PlayerBody body;
        [SerializeField] private RopeGun ropeGun;
        [SerializeField] private IdleRopeBehaviour idleRope;
        [SerializeField] private PlayerDeathParticles deathParticlesEffect;
        [SerializeField] private PlayerDeathStain deathStainEffect;
        [SerializeField] private PlayerShootParticles shootParticles;
        [SerializeField] private PlayerTrail trail;
        /// <summary>
        /// Degrees per second of spin around the finish vortex while Animating, since RotateAround
        /// takes degrees.
        /// </summary>
        [SerializeField] private float rotationDelta;
        /// <summary>
        /// Seconds that must pass after a successful shot, compared against Time.time.
        /// </summary>
        [SerializeField] private float shootCooldown;
        [SerializeField] private int superCoinValue;

        private PlayerState state;
        private readonly PlayerPresenter presenter = new PlayerPresenter();

        private SpriteRenderer spriteRenderer;
        private float lastShootTime;
        private float finishRotationSign;

        private bool isTouchDown;
        private Vector2 finishPoint;

        private float vortexAnimTime;
        private float currentVortexAnimTime;
        private float lastAngle;
        private bool isDead;
        /// <summary>
        /// Set on each swing frame by the hook-point rotation and read on release, so the release
        /// angle matches the angle last shown.
        /// </summary>
        private bool exceededStraightAngle;

        private int collectedCoins;

        private bool shootRequested;

        public void Initialize()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            // The presenter moves the body's transform, not this object's.
            presenter.Initialize(body.transform, spriteRenderer, trail);
        }

        /// <summary>
        /// Reactivating resubscribes events through OnEnable. A zero-length tween then shows the
        /// sprite and trail, and physics and the rope are reset.
        /// </summary>
        public void PrepareForNextLevel()
        {
            gameObject.SetActive(true);
            presenter.Appear(0f);
            ResetState();
        }

        public void ResetCollectedCoins() => collectedCoins = 0;

        public int GetCollectedCoins() => collectedCoins;

        public void StartGameplay()
        {
            body.IsKinematic = false;
            body.Launch();
        }

        /// <summary>
        /// The isDead guard makes a second call in the same life do nothing; ResetState clears the
        /// flag.
        /// </summary>
        public void GameOver()
        {
            if (isDead) return;

            isDead = true;
            var position = transform.position;

            var deathParticles = ObjectPool.GetInstance(deathParticlesEffect);
            deathParticles.transform.position = position;
            // Flips the particle object to -1 scale on every axis when body rotation is above
            // zero, otherwise keeps unit scale.
            deathParticles.transform.localScale = body.Rotation > 0f ? -Vector3.one : Vector3.one;

            var deathStain = ObjectPool.GetInstance(deathStainEffect);
            deathStain.transform.position = position;

            HSingleton<AudioController>.Instance.PlaySfx(AudioClipEvent.PlayerDeath);

            SaveController.AddPlayerDeathStrain(position);
            SaveController.IncreasePlayerDeathsAtCurrentLevel();

            // Deactivating triggers OnDisable, so touch, rope and coin events stop reaching this
            // object until PrepareForNextLevel reactivates it.
            gameObject.SetActive(false);
        }

        public void SetPosition(Vector2 position) => body.Position = position;

        public void TranslateY(float value)
        {
            var bodyPos = body.Position;
            bodyPos.y += value;
            body.Position = bodyPos;
        }

        public Vector2 GetBodyPosition() => body.Position;

        /// <summary>
        /// Casts a ray from the body at angle 90 with length 100 and hangs the idle rope pivot at
        /// the contact point.
        /// </summary>
        public void SetupIdleSwing()
        {
            var hitInfo = Rays.GetHitPoint(body.Position, 90f, 100f);

            idleRope.transform.position = hitInfo.ContactPoint;
            // The body keeps its world position but becomes a child of the pivot, so
            // IdleRopeBehaviour's rotation swings it; OnTouchDown detaches it again.
            body.transform.SetParent(idleRope.transform, true);
            // Draws the rope to the anchor without arming wrap checks.
            ropeGun.ConnectRopeTo(hitInfo.ContactPoint);
            state = PlayerState.Idle;
        }

        /// <summary>
        /// Hands control to the Animating state. The rope is dropped and physics stops, the
        /// presenter fades and shrinks the body over finishTime, and FixedUpdate drifts and spins
        /// it toward the vortex.
        /// </summary>
        public void FinishLevel(Vector2 finishVortex, float finishTime)
        {
            finishPoint = finishVortex;
            vortexAnimTime = finishTime;
            currentVortexAnimTime = 0f;

            presenter.Disappear(finishTime);

            ropeGun.Release();
            body.IsKinematic = true;
            state = PlayerState.Animating;

            // For example, a vortex at y 2 and a body at y 5 give -1, which reverses the spin in
            // the Animating step.
            finishRotationSign = finishVortex.y < body.Position.y ? -1 : 1f;
        }

        public void ChangeSkin(SkinData skin)
        {
            spriteRenderer.sprite = skin.Character;
            deathParticlesEffect.SetPlayerRenderer(skin.Character.texture);
            ropeGun.ChangeSkin(skin.Rope, skin.RopeWidth);
        }

        /// <summary>
        /// Leaves state unchanged, so the previous state stays in force until something else sets
        /// it, such as SetupIdleSwing.
        /// </summary>
        public void ResetState()
        {
            body.IsKinematic = true;
            body.Velocity = Vector2.zero;
            body.Rotation = 0f;
            isTouchDown = false;
            isDead = false;
            idleRope.Reset();
            ropeGun.Release();
            body.ResetScale();
        }

        /// <summary>
        /// True only while flying and faster than the body's configured share of its maximum speed;
        /// SonicAirEffect polls it.
        /// </summary>
        public bool IsEmittingSonicWave() => state == PlayerState.Flying && body.IsCloseToMaxVelocity();

        /// <summary>
        /// Inside FixedUpdate, Time.deltaTime returns the fixed step. The rope line is redrawn
        /// after the state step so it follows the body that was just moved.
        /// </summary>
        private void FixedUpdate()
        {
            if (!GlobalState.IsPlayerUpdateable(GameController.GameState)) return;

            UpdateBasedOnCurrentState();

            ropeGun.UpdateGun(body.Position);
        }

        private void UpdateBasedOnCurrentState()
        {
            switch (state)
            {
                case PlayerState.Idle:
                    idleRope.UpdateRotation();
                    break;

                // Order: gravity, then the per-axis clamp, then a possible rope shot, then facing
                // along the clamped velocity.
                case PlayerState.Flying:
                    body.UpdateGravity();
                    body.AdjustVelocity();
                    CheckForRopeShoot();
                    UpdateRotationBasedOnVelocity();
                    break;

                // The presenter moves the body around the pivot, UpdateData records the matching
                // linear velocity, and then the sprite is turned toward the hook.
                case PlayerState.Swinging:
                    presenter.UpdateSwing();
                    UpdateData();
                    UpdateRotationRelativeToHookPoint();
                    break;

                // Elapsed time grows on each step, so the drift's interpolation factor climbs to 1
                // at vortexAnimTime.
                case PlayerState.Animating:
                    currentVortexAnimTime += Time.deltaTime;
                    presenter.DriftTowards(finishPoint, currentVortexAnimTime, vortexAnimTime);
                    presenter.RotateAround(finishPoint, rotationDelta * Time.deltaTime * finishRotationSign);
                    break;

                case PlayerState.None:
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The conditions short-circuit, so the ray is cast only while the touch is held and the
        /// cooldown has passed. A failed shot leaves lastShootTime unchanged and is retried on the
        /// next step.
        /// </summary>
        private void CheckForRopeShoot()
        {
            if (isTouchDown &&
                lastShootTime + shootCooldown < Time.time &&
                ropeGun.Fire(body.Position))
            {
                shootParticles.Play();
                state = PlayerState.Swinging;
                lastShootTime = Time.time;
            }
        }

        /// <summary>
        /// Body velocity is zero while swinging, so the swing speed is kept in FakedVelocity by
        /// converting radius, angular velocity and angle into a linear vector.
        /// </summary>
        private void UpdateData()
        {
            var currentSwingState = ropeGun.GetCurrentSwingState(body.Position);
            var linearVelocity = Math.AngularVelocityToLinearVelocity(currentSwingState.GetRadius(),
                                                                      presenter.SwingData.AngularVelocity,
                                                                      currentSwingState.Angle);
            body.FakedVelocity = linearVelocity;
        }

        /// <summary>
        /// Whenever the swing angle falls compared with the last frame, it is mirrored about 180,
        /// which lets the rotation run past 180 degrees; for example, 170 after 175 becomes 190.
        /// </summary>
        private void UpdateRotationRelativeToHookPoint()
        {
            var swingState = ropeGun.GetCurrentSwingState(body.Position);

            float angle;

            if (swingState.Angle < lastAngle)
            {
                angle = 180f + (180f - swingState.Angle);
                exceededStraightAngle = true;
            }
            else
            {
                angle = swingState.Angle;
                exceededStraightAngle = false;
            }

            transform.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);

            lastAngle = swingState.Angle;
        }

        /// <summary>
        /// Faces the sprite along the flight direction; Atan2 gives degrees from +X, so velocity
        /// (1, 1) gives 45.
        /// </summary>
        private void UpdateRotationBasedOnVelocity()
        {
            var currentVelocity = body.Velocity;
            var angle = Mathf.Atan2(currentVelocity.y, currentVelocity.x) * Mathf.Rad2Deg;

            transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        }

        /// <summary>
        /// Repeated touch-downs while the touch is held are ignored. Because isTouchDown stays true
        /// after leaving Idle, the next Flying step can fire the rope at once if the cooldown has
        /// passed.
        /// </summary>
        private void OnTouchDown()
        {
            if (!isTouchDown)
            {
                isTouchDown = true;

                if (state == PlayerState.Idle)
                {
                    body.transform.SetParent(null);
                    ropeGun.Release();
                    state = PlayerState.Flying;
                }
            }
        }

        /// <summary>
        /// Only a release during Swinging turns the swing into flight; releasing before a rope
        /// attaches just clears the flag.
        /// </summary>
        private void OnTouchUp()
        {
            if (!isTouchDown) return;

            isTouchDown = false;

            if (state == PlayerState.Swinging)
                ReleaseRope();
        }

        /// <summary>
        /// SetupSwingData reads body.Velocity, so it must run before SetupBodyToSwing zeroes it;
        /// from then on the presenter moves the body.
        /// </summary>
        private void OnRopeGunReachedPoint(Vector2 pivot)
        {
            SetupSwingData(pivot, body.Velocity);
            SetupBodyToSwing();

            HSingleton<AudioController>.Instance.PlaySfx(AudioClipEvent.RopeAttached);
        }

        /// <summary>
        /// Builds swing properties from the body, the pivot and the incoming velocity, then clamps
        /// the angular speed into the range the body allows at this radius.
        /// </summary>
        private void SetupSwingData(Vector2 pivot, Vector2 velocity)
        {
            var radius = Math.GetRadius(body.Position, pivot);
            var properties = Math.GetSwingProperties(body.Position, pivot, velocity);
            properties.NormalizeVelocity(body.GetAngularVelocityRange(radius));
            presenter.SwingData = properties;
        }

        private void SetupBodyToSwing() => body.Velocity = Vector2.zero;

        /// <summary>
        /// Uses the same mirrored angle as the last displayed rotation, then scales the velocity
        /// per axis; for example, (5, 3) with an adjustment of (1.2, 0.8) becomes (6, 2.4).
        /// </summary>
        private void ReleaseRope()
        {
            var currentSwingState = ropeGun.GetCurrentSwingState(body.Position);
            var angle = exceededStraightAngle ? 180f + (180f - currentSwingState.Angle) : currentSwingState.Angle;
            body.Velocity =
                Math.AngularVelocityToLinearVelocity(currentSwingState.GetRadius(), presenter.SwingData.AngularVelocity,
                                                     angle) *
                body.ReleaseVelocityAdjustment;

            ropeGun.Release();
            state = PlayerState.Flying;
            GameEvents.RopeReleased.Invoke();
        }

        /// <summary>
        /// Event subscriptions follow the enabled state of the object.
        /// </summary>
        private void OnEnable() => SubscribeEvents();

        private void OnDisable() => UnsubscribeEvents();

        private void SubscribeEvents()
        {
            GameEvents.TouchDown.AddListener(OnTouchDown);
            GameEvents.TouchUp.AddListener(OnTouchUp);
            GameEvents.RopeGunReachedPoint.AddListener(OnRopeGunReachedPoint);
            GameEvents.NewContactPoint.AddListener(OnNewContactPoint);
            GameEvents.CoinCollision.AddListener(OnCoinCollision);
            GameEvents.SuperCoinCollision.AddListener(OnSuperCoinCollision);
        }

        private void UnsubscribeEvents()
        {
            GameEvents.TouchDown.RemoveListener(OnTouchDown);
            GameEvents.TouchUp.RemoveListener(OnTouchUp);
            GameEvents.RopeGunReachedPoint.RemoveListener(OnRopeGunReachedPoint);
            GameEvents.NewContactPoint.RemoveListener(OnNewContactPoint);
            GameEvents.CoinCollision.RemoveListener(OnCoinCollision);
            GameEvents.SuperCoinCollision.RemoveListener(OnSuperCoinCollision);
        }

        /// <summary>
        /// RopeGun stores the new point as its last hit before raising this event, so the radius
        /// and angle here are measured from the new pivot. The converted velocity then reseeds the
        /// swing about that pivot.
        /// </summary>
        private void OnNewContactPoint(Vector2 contactPoint)
        {
            var currentSwingState = ropeGun.GetCurrentSwingState(body.Position);
            var currentSwingData = presenter.SwingData;
            var linearVelocity =
                Math.AngularVelocityToLinearVelocity(currentSwingState.GetRadius(), currentSwingData.AngularVelocity,
                                                     currentSwingState.Angle);
            SetupSwingData(contactPoint, linearVelocity);
        }

        private void OnCoinCollision()
        {
            GameController.IncreaseSoftCurrency(1);
            HSingleton<AudioController>.Instance.PlaySfx(AudioClipEvent.CoinCollected);
            collectedCoins++;
        }

        /// <summary>
        /// Currency grows by superCoinValue, but the collected count still rises by one, the same
        /// as for a normal coin.
        /// </summary>
        private void OnSuperCoinCollision()
        {
            GameController.IncreaseSoftCurrency(superCoinValue);
            HSingleton<AudioController>.Instance.PlaySfx(AudioClipEvent.SuperCoinCollected);
            collectedCoins++;
        }
    }
}
