/*
 * Keeps death marks as children of this object; clearing destroys each child, and the count is the
 * number of children.
 */
using UnityEngine;

namespace RopeSwinger.Scripts.Entities
{
    public class PlayerDeathStrains : MonoBehaviour
    {
        public void RemoveAllStrainsFromMap()
        {
            // Destroy is deferred to the end of the frame, so childCount stays fixed during the
            // loop and every child is visited.
            for (int i = 0; i < transform.childCount; i++)
                Destroy(transform.GetChild(i).gameObject);
        }

        public int GetDeathCount()
        {
            return transform.childCount;
        }
    }
}
