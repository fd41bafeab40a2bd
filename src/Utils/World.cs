/*
 * Singleton holding the world area the main camera sees, computed once on Awake.
 */
using HFramework.Utils;
using UnityEngine;

namespace RopeSwinger.Utils
{
    public class World : HSingleton<World>
    {
        [SerializeField] private Camera mainCamera;

        public Bounds Bounds { get; private set; }

        private void Awake()
        {
            var bottomLeft = mainCamera.ViewportToWorldPoint(Vector3.zero);
            var topRight = mainCamera.ViewportToWorldPoint(Vector3.one);
            // The bounds are centred on the camera, with their size taken from the two viewport
            // corners.
            Bounds = new Bounds(mainCamera.transform.position, topRight - bottomLeft);
        }
    }
}
