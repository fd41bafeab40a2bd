/*
 * Each frame, moves every listed transform along its own right axis at speed units per second
 * times direction. Direction is -1, 0 or 1, so 0 halts them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RopeSwinger
{
    public class HorizontalScroll : MonoBehaviour
    {
        [SerializeField] private float speed;
        [Range(-1, 1)] [SerializeField] private int direction;
        [SerializeField] private List<Transform> instances;

        private void Update()
        {
            instances.ForEach(Scroll);
        }

        private void Scroll(Transform t)
        {
            t.Translate(Vector3.right * direction * speed * Time.deltaTime);
        }
    }
}
