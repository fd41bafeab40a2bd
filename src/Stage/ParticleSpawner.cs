/*
 * Spawns pooled background stars in a coroutine. Each star starts at spawnReference's position, is
 * shifted by a random x within half the world width and by half the world height up or down, with
 * both shifts scaled by offset. It is then moved 10 units forward and set up, and the loop waits a
 * random interval. StartAllParticles starts a loop, and each call starts another one. Start only
 * sets the flag and starts no loop.
 */
using System.Collections;
using RopeSwinger.Configs.Templates;
using RopeSwinger.Stage.Particles;
using RopeSwinger.Utils;
using UnityEngine;
using HFramework.Utils.MinMaxRange;
using HFramework.Utils;

namespace RopeSwinger.Stage
{
    public class ParticleSpawner : MonoBehaviour
    {
        [SerializeField] private Transform spawnReference;
        [SerializeField] private StarParticle backgroundStar;

        [SerializeField] private MinMaxFloat backgroundStarTimeSpan;

        [SerializeField] private float offset;

        /// <summary>
        /// Set true in Start and StartAllParticles; once StopAllParticles clears it, the loop ends.
        /// </summary>
        private bool running;

        public void StartAllParticles()
        {
            running = true;
            StartCoroutine(SpawnBackgroundStar());
        }

        public void StopAllParticles()
        {
            // Clearing the flag lets the loop end after its current wait rather than at once.
            running = false;
        }

        private void Start()
        {
            running = true;
        }

        private IEnumerator SpawnBackgroundStar()
        {
            while (running)
            {
                var star = ObjectPool.GetInstance(backgroundStar);

                var pos = spawnReference.position;

                float signY = 1;

                // A 50 percent chance puts the star below the reference instead of above it.
                if (Random.Range(0f, 1f) < 0.5f)
                {
                    signY *= -1;
                }

                // With a world width of 20 and an offset of 0.5, the x shift falls between -5 and
                // 5.
                float xRand = Random.Range(-World.Instance.Bounds.size.x / 2, World.Instance.Bounds.size.x / 2);

                pos.x += xRand * offset;
                // With a world height of 12 and an offset of 0.5, the star sits 3 units above or
                // below the reference.
                pos.y += World.Instance.Bounds.size.y / 2 * signY * offset;
                star.transform.position = pos;

                // Translate uses the star's local space by default, so this moves it 10 units
                // along its own forward axis.
                star.transform.Translate(Vector3.forward * 10);

                star.Setup();

                yield return new WaitForSeconds(backgroundStarTimeSpan.GetRandomValue());
            }
            yield return null;
        }
    }
}
