/*
 * Base for stage objects that exposes world position in 2D; setting it zeroes Z.
 */
using UnityEngine;

namespace RopeSwinger.Entities
{
    public abstract class StageEntity : MonoBehaviour
    {
        public void SetPos(Vector2 position) => transform.position = position;

        public Vector2 GetPos() => transform.position;
    }
}
