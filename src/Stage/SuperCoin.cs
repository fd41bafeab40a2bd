/*
 * Cycles a set of arrow sprites one at a time. On enable every arrow is faded out instantly and
 * the first is shown. A coroutine then fades the current arrow out and the next one in every
 * toggleTime seconds, wrapping at the end. Collect sets the flag that ends the loop after its
 * current wait and spawns a pooled coin particle at the offset position.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using RopeSwinger.Stage.Particles;
using UnityEngine;

namespace RopeSwinger.Stage
{
    public class SuperCoin : MonoBehaviour
    {
        [SerializeField] private List<SpriteRenderer> arrows;
        [SerializeField] private Vector2 pivotOffset;

        [SerializeField] private float fadeInTime;
        [SerializeField] private float fadeOutTime;

        [SerializeField] private float toggleTime;

        private int currentArrow = 0;
        private bool collected = false;

        public void Collect()
        {
            collected = true;
            var particle = RopeSwinger.Utils.ObjectPool
                .GetInstance(HFramework.Utils.HSingleton<PrefabFactory>.Instance.CoinParticle);
            particle.transform.position = transform.position + (Vector3)pivotOffset;
        }

        private void OnEnable()
        {
            // Reset on every enable so that a reused object animates again; Unity stops a
            // GameObject's coroutines when it is deactivated.
            collected = false;
            currentArrow = 0;
            arrows.ForEach(arrow => arrow.DOFade(0, 0));
            // Requires at least one arrow in the list.
            arrows[currentArrow].DOFade(1, 0);
            StartCoroutine(AnimateArrows());
        }

        private IEnumerator AnimateArrows()
        {
            while (!collected)
            {
                arrows[currentArrow].DOFade(0, fadeOutTime);
                // With 3 arrows the index runs 0, 1, 2 and then wraps back to 0.
                currentArrow = (currentArrow + 1) % arrows.Count;
                arrows[currentArrow].DOFade(1, fadeInTime);
                yield return new WaitForSeconds(toggleTime);
            }
        }
    }
}
