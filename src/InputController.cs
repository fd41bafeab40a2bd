/*
 * Static input checks. The down query uses a touch in its Began phase, the up query uses mouse
 * button 0 being released, and IsTouch uses the touch count. Every query is false when the mouse
 * position is outside Screen.safeArea or over anything the EventSystem raycasts hit, so presses on
 * UI do not reach gameplay.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RopeSwinger
{
    public static class InputController
    {
        public static bool IsTouch => Input.touchCount > 0 && IsTouchEnabled;
        /// <summary>
        /// Reads the mouse API even on touch screens, where Unity emulates mouse button 0 from
        /// touches by default.
        /// </summary>
        public static bool IsTouchUp => Input.GetMouseButtonUp(0) && IsTouchEnabled;
        public static bool IsTouchDown => Input.touches.Any(touch => touch.phase == TouchPhase.Began) &&
                                          IsTouchEnabled;

        /// <summary>
        /// Both checks use Input.mousePosition, not the touch position.
        /// </summary>
        private static bool IsTouchEnabled => IsMouseInSafeArea && !IsMouseOverUi;

        private static bool IsMouseOverUi
        {
            get
            {
                if (EventSystem.current == null)
                {
                    return false;
                }

                PointerEventData pointerEventData = new PointerEventData(EventSystem.current)
                {
                    position = Input.mousePosition
                };

                List<RaycastResult> results = new List<RaycastResult>();
                EventSystem.current.RaycastAll(pointerEventData, results);
                // Any raycast hit at all counts as being over UI.
                return results.Count > 0;
            }
        }

        private static bool IsMouseInSafeArea => Screen.safeArea.Contains(Input.mousePosition);
    }
}
