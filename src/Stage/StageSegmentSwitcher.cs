/*
 * Trigger that switches off the parent of any collider entering it, with the trigger shifted left
 * by one and a half times the widest preset width.
 */
using System.Linq;
using UnityEngine;

namespace RopeSwinger.Stage
{
    [RequireComponent(typeof(BoxCollider2D))]
    public class StageSegmentSwitcher : MonoBehaviour
    {
        [SerializeField] private PresetRepository presetRepository;
        
        private void Awake()
        {
            int maxWidth = presetRepository.PresetViews.Max(preset => preset.Size.x);
            var boxCollider2D = GetComponent<BoxCollider2D>();
            // Example: a widest preset of 20 gives an offset of (-30, 0), in local units, not
            // scaled by wall size.
            boxCollider2D.offset = Vector2.left * maxWidth * 1.5f;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Only parented colliders count, and the whole parent object is turned off.
            if (other.transform.parent)
                other.transform.parent.gameObject.SetActive(false);
        }
    }
}
