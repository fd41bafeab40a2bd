/*
 * Draws the rope with a LineRenderer and reports swing geometry. That geometry is the angle
 * between body and anchor measured against up, plus a flag that Shoot sets and Dismiss clears.
 */
using System.Collections.Generic;
using RopeSwinger.Models;
using UnityEngine;
using Math = RopeSwinger.Utils.Math;

namespace RopeSwinger
{
    public class RopePresenter : MonoBehaviour
    {
        [SerializeField] private LineRenderer lineRenderer;
        private bool reachedDestination;

        public SwingState GetCurrentState(Vector2 origin, Vector2 dest)
        {
            var angle = Math.GetAngleRelativeTo(origin, dest, Vector2.up);

            return new SwingState
            {
                BodyPosition = origin,
                AnchorPosition = dest,
                Angle = angle,
                ReachedTarget = reachedDestination,
            };
        }

        public void Dismiss()
        {
            // With zero vertices the line is hidden.
            lineRenderer.positionCount = 0;
            reachedDestination = false;
        }

        public void DrawLine(Vector2 origin, List<Vector2> contactPoints)
        {
            // One vertex for the body plus one for each anchor.
            lineRenderer.positionCount = contactPoints.Count + 1;

            var index = 0;
            lineRenderer.SetPosition(index++, origin);

            // Anchors are added newest first, so anchors A, B, C give body, C, B, A: the line runs
            // from the body to the current pivot and back through earlier wraps.
            for (var i = contactPoints.Count - 1; i >= 0; i--) lineRenderer.SetPosition(index++, contactPoints[i]);
        }

        public void Shoot() => reachedDestination = true;

        public void SetTexture(Sprite skinRope) => lineRenderer.material.mainTexture = skinRope.texture;

        public void SetWidth(float ropeWidth)
        {
            lineRenderer.startWidth = ropeWidth;
            lineRenderer.endWidth = ropeWidth;
        }
    }
}
