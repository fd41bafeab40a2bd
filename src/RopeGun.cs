/*
 * Fires and maintains the player's rope. Fire casts at a fixed angle and attaches only to
 * obstacle-tagged hits. While fired, each update casts back toward the latest anchor, and any
 * obstacle in between becomes a new anchor so the rope wraps. The contact list feeds the drawn
 * line, the last hit is the pivot for swing measurements, and Release clears both.
 */
using UnityEngine;
using HFramework.Utils.MinMaxRange;
using RopeSwinger.Scripts.Misc;
using System.Collections.Generic;
using RopeSwinger.Models;
using RopeSwinger.Utils;

namespace RopeSwinger
{
    public class RopeGun : MonoBehaviour
    {
        [SerializeField] private float shootAngle;
        private RopePresenter presenter;
        private HitInfo lastHitInfo;
        /// <summary>
        /// Anchors in the order they were attached; the last one is the current pivot.
        /// </summary>
        private readonly List<Vector2> contactPoints = new List<Vector2>();
        private bool isFired;
        /// <summary>
        /// Stops the wrap ray just short of the current anchor so it does not hit the surface the
        /// rope is already on; a distance of 5 casts 4.9.
        /// </summary>
        private const float RAYCAST_EPSILON = 0.1f;

        private void Awake() => presenter = GetComponent<RopePresenter>();

        public void UpdateGun(Vector2 origin)
        {
            RedrawRopeLine(origin);

            // The line is always redrawn, but wrap checks run only with a fired rope during
            // gameplay.
            if (isFired && GameController.GameState == GameState.Gameplay)
                CheckForNewContactPoint(origin);
        }

        public bool Fire(Vector2 origin)
        {
            lastHitInfo = Rays.GetHitPoint(origin, shootAngle, 100f);

            if (lastHitInfo.Target != null)
                if (lastHitInfo.Target.CompareTag("Obstacle"))
                {
                    contactPoints.Add(lastHitInfo.ContactPoint);
                    isFired = true;
                    presenter.Shoot();
                    GameEvents.RopeGunReachedPoint.Invoke(lastHitInfo.ContactPoint);
                    return true;
                }

            return false;
        }

        /// <summary>
        /// Used for the idle hang: it adds the anchor and marks the presenter but leaves isFired
        /// false and lastHitInfo unchanged, so no wrap checks run.
        /// </summary>
        public void ConnectRopeTo(Vector2 destination)
        {
            contactPoints.Add(destination);
            presenter.Shoot();
        }

        private void CheckForNewContactPoint(Vector2 origin)
        {
            var angle = Math.GetAngleForRopeGun(origin, lastHitInfo.ContactPoint);
            var distance = Vector2.Distance(origin, lastHitInfo.ContactPoint);
            var newHitInfo = Rays.GetHitPoint(origin, angle, distance - RAYCAST_EPSILON);

            if (newHitInfo.Target != null)
                if (newHitInfo.Target.CompareTag("Obstacle"))
                {
                    lastHitInfo = newHitInfo;
                    contactPoints.Add(newHitInfo.ContactPoint);
                    GameEvents.NewContactPoint.Invoke(newHitInfo.ContactPoint);
                }
        }

        private void RedrawRopeLine(Vector2 origin) => presenter.DrawLine(origin, contactPoints);

        /// <summary>
        /// Measured against the last hit, which after a wrap is the newest anchor.
        /// </summary>
        public SwingState GetCurrentSwingState(Vector2 origin) => presenter.GetCurrentState(origin, lastHitInfo.ContactPoint);

        public void Release()
        {
            isFired = false;
            contactPoints.Clear();
            presenter.Dismiss();
        }

        public void ChangeSkin(Sprite skinRope, float ropeWidth)
        {
            presenter.SetTexture(skinRope);
            presenter.SetWidth(ropeWidth);
        }
    }
}
