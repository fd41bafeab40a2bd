/*
 * Scene-wide holder of the coin-collected particle prefab, reached through the HSingleton base.
 */
using HFramework.Utils;
using RopeSwinger.Stage;
using RopeSwinger.Stage.Particles;

namespace RopeSwinger
{
    public class PrefabFactory : HSingleton<PrefabFactory>
    {
        public CoinCollectedParticle CoinParticle;
    }
}
