/*
 * On each enable, grows the stain from zero to the scale it had over appearanceTime and adds a
 * random turn about Z.
 */
using DG.Tweening;
using UnityEngine;

namespace RopeSwinger
{
    public class PlayerDeathStain : MonoBehaviour
    {
        [SerializeField] private float appearanceTime;

        private void OnEnable()
        {
            var scale = transform.localScale;
            transform.localScale = Vector3.zero;
            transform.DOScale(scale, appearanceTime);
            transform.Rotate(Vector3.forward * Random.Range(0f, 360f));
        }
    }
}
