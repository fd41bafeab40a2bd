/*
 * Moves background sprites vertically in proportion to how far this object moved since the last
 * physics step, and resets them when a new level starts.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RopeSwinger
{
    public class VerticalParallaxEffect : MonoBehaviour
    {
        [SerializeField] private float verticalSpeed;
        [SerializeField] private List<Transform> sprites;

        private Vector3 lastCameraPosition;

        private void Start()
        {
            lastCameraPosition = transform.position;
            GameEvents.NewLevelStartSignal.AddListener(OnNewLevelStarted);
        }

        private void FixedUpdate()
        {
            // The offset is previous minus current, so the sprites move opposite to this object:
            // rising by 2 with speed 0.5 moves each sprite down by 1.
            var cameraOffset = lastCameraPosition - transform.position;

            sprites.ForEach(sprite =>
            {
                var spritePosition = sprite.position;
                spritePosition += new Vector3(0f, cameraOffset.y * verticalSpeed, 0f);

                sprite.position = spritePosition;
            });

            lastCameraPosition = transform.position;
        }

        private void OnNewLevelStarted(Vector2 pos)
        {
            // The baseline is reset first so the next step sees no movement, then each sprite goes
            // back to local y zero.
            lastCameraPosition = transform.position;
            sprites.ForEach(ResetLocalPosition);
        }

        private void ResetLocalPosition(Transform t)
        {
            var localPosition = t.transform.localPosition;
            localPosition.y = 0f;
            t.transform.localPosition = localPosition;
        }
    }
}
