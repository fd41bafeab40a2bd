/*
 * Stage entity whose BoxCollider2D size is set at runtime through SetSize.
 */
using RopeSwinger.Entities;
using UnityEngine;
using UnityEngine.Events;

namespace RopeSwinger.Stage
{
    [RequireComponent(typeof(BoxCollider2D))]
    public class FinishLine : StageEntity
    {
        [SerializeField] private BoxCollider2D boxCollider;

        public void SetSize(Vector2 size)
        {
            boxCollider.size = size;
        }
    }
}
