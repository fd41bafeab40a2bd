/*
 * Setup aims the star at the angle Math.GetAngleForRopeGun returns, jittered by up to 15 either
 * way. Each physics step then moves it that way at speed; before Setup runs, it does not move.
 */
using RopeSwinger.Utils;
using UnityEngine;

namespace RopeSwinger.Stage.Particles
{
    public class StarParticle : Particle
    {
        [SerializeField] private float speed;
        private Vector2 direction;

        public void Setup()
        {
            var angle = Math.GetAngleForRopeGun(transform.position, Camera.main.transform.position) +
                        Random.Range(-15f, 15f);
            direction = angle.GetVec2FromAngle();
        }

        private void FixedUpdate()
        {
            transform.Translate(direction * Time.deltaTime * speed);
        }
    }
}
