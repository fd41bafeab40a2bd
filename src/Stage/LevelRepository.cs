/*
 * Holds a list of LevelView assets assigned in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RopeSwinger.Stage
{
    public class LevelRepository : MonoBehaviour
    {
        public List<LevelView> LevelViews;
    }
}
