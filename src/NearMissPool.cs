/*
 * Routes each near-miss event to the first view in the list that reports it is done. If every view
 * is still playing, the event is dropped, so the list length caps how many messages show at once.
 */
using System.Collections.Generic;
using System.Linq;
using RopeSwinger.Utils;
using TMPro;
using UnityEngine;

namespace RopeSwinger
{
    public class NearMissPool : MonoBehaviour
    {
        [SerializeField] private RectTransform rectTransform;
        [SerializeField] private List<NearMissView> views;

        private void OnEnable()
        {
            var anchoredPos = rectTransform.anchoredPosition;
            // Shifts by the safe area's bottom offset on every enable; OnDisable takes it back.
            rectTransform.anchoredPosition = new Vector2(anchoredPos.x, anchoredPos.y + Screen.safeArea.y);
            GameEvents.NearMissTrigger.AddListener(LaunchEffect);
        }

        private void OnDisable()
        {
            rectTransform.anchoredPosition -= new Vector2(0, Screen.safeArea.y);
            GameEvents.NearMissTrigger.RemoveListener(LaunchEffect);
        }

        private void LaunchEffect(Color color, Vector3 pos, Vector2 direction)
        {
            // List order sets priority: earlier views are reused first.
            var view = views.FirstOrDefault(v => v.IsDone());
            if (view != null)
            {
                view.Play(color, pos, direction);
            }
        }
    }
}
