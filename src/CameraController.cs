using UnityEngine;

namespace RopeSwinger
{
    /// <summary>
    /// Keeps the camera on the player, at its own depth.
    /// </summary>
    public class CameraController : MonoBehaviour
    {
        [SerializeField] private Transform target;

        public void UpdatePosition(Vector2 position)
        {
            transform.position = new Vector3(position.x, position.y, transform.position.z);
        }

        private void LateUpdate()
        {
            UpdatePosition(target.position);
        }
    }
}
