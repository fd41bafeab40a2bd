/*
 * Adds nothing to StageEntity and exists as a distinct component type.
 */
using RopeSwinger.Entities;
using UnityEngine;
using UnityEngine.Events;

namespace RopeSwinger.Stage
{
    public class FinishVortex : StageEntity
    {
    }
}
