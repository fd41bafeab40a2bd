/*
 * Collect takes a pooled coin particle and places it at the coin's position shifted by
 * pivotOffset.
 */
using RopeSwinger.Stage.Particles;
using RopeSwinger.Utils;
using UnityEngine;

namespace RopeSwinger.Stage
{
    public class Coin : MonoBehaviour
    {
        [SerializeField] private Vector2 pivotOffset;

        public void Collect()
        {
            var particle = ObjectPool.GetInstance(HFramework.Utils.HSingleton<PrefabFactory>.Instance.CoinParticle);
            particle.transform.position = transform.position + (Vector3)pivotOffset;
        }
    }
}
