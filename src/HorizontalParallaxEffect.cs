/*
 * Scrolls background sprites opposite to this object's motion and recycles them into an endless
 * strip. Start measures one background width and lays out three backgrounds side by side. Each
 * physics step first wraps the trailing sprite to the right end once the middle one has slid a
 * full width left, then shifts all of them by the object's movement times horizontalSpeed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RopeSwinger
{
    public class HorizontalParallaxEffect : MonoBehaviour
    {
        [SerializeField] private float horizontalSpeed;
        [SerializeField] private float scaleExtension;
        [SerializeField] private List<SpriteRenderer> backgrounds;

        private Vector3 lastCameraPosition;
        private Vector2 backgroundSize;
        private int currentMiddle;
        private Vector3 originalScale;
        
        private void Awake()
        {
            originalScale = backgrounds[0].transform.localScale;
        }

        private void Start()
        {
            var main = backgrounds[0];
            if (main.drawMode == SpriteDrawMode.Simple) //simple use only one image, non-simple is for abusing the 9 sliced and creating a background
            {
                // Vector2 times Vector2 multiplies per axis, so bounds 10 wide at scale 2 give a
                // width of 20. This uses the scale from before ResetLocalScale applies
                // scaleExtension.
                backgroundSize = (Vector2) main.sprite.bounds.size * (Vector2) main.transform.localScale;
            }
            else
            {
                backgroundSize = main.size * (Vector2) main.transform.localScale;
            }

            backgrounds.ForEach(ResetLocalScale);
            OnNewLevelStarted(Vector2.zero);
        }

        private void FixedUpdate()
        {
            // Moving right by 1 gives delta.x of -1, so the backgrounds shift left by
            // horizontalSpeed.
            var delta = lastCameraPosition - transform.position;
            var leftIndex = (currentMiddle + 2) % backgrounds.Count;
            var rightIndex = (currentMiddle + 1) % backgrounds.Count;
            // With width 20 and the middle at -20.5, the left one moves to -0.5 + 20 = 19.5 and
            // the right one becomes the middle. Only leftward drift wraps.
            if (backgrounds[currentMiddle].transform.localPosition.x < -backgroundSize.x)
            {
                var backgroundPos = backgrounds[rightIndex].transform.localPosition;
                backgroundPos.x += backgroundSize.x;
                backgrounds[leftIndex].transform.localPosition = backgroundPos;
                currentMiddle = (currentMiddle + 1) % backgrounds.Count;
            }

            foreach (var background in backgrounds)
            {
                var position = background.transform.localPosition;
                position += new Vector3(delta.x * horizontalSpeed, 0, 0);
                background.transform.localPosition = position;
            }

            lastCameraPosition = transform.position;
        }

        private void OnEnable()
        {
            GameEvents.NewLevelStartSignal.AddListener(OnNewLevelStarted);
        }

        private void OnDisable()
        {
            GameEvents.NewLevelStartSignal.RemoveListener(OnNewLevelStarted);
        }

        private void OnNewLevelStarted(Vector2 pos)
        {
            transform.position = Vector2.zero;
            ResetPosition();
            transform.localPosition = Vector3.forward * 10;
            // Recording the position after the move stops the next step from reading the jump as
            // motion. currentMiddle 1 matches the layout that ResetPosition builds.
            lastCameraPosition = transform.position;
            currentMiddle = 1;
        }

        private void ResetPosition()
        {
            //this resets the positions of the backgrounds
            backgrounds[0].transform.localPosition = new Vector2(-backgroundSize.x, 0);
            backgrounds[1].transform.localPosition = Vector2.zero;
            backgrounds[2].transform.localPosition = new Vector2(backgroundSize.x, 0);
        }

        private void ResetLocalScale(SpriteRenderer r)
        {
            r.transform.localScale = originalScale * scaleExtension;
        }
    }
}
