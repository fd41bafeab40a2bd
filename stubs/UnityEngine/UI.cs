// Stand-in for Unity's UI, events and event system (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.EventSystems) and the UnityEngine.PlayerLoop namespace. Not the engine itself:
// nothing is drawn; a UI object's position is in screen pixels, and the event system's raycast
// reports the raycast-target graphics under the pointer.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>
    /// Listeners are copied before they are called, since a listener may add or remove others.
    /// </summary>
    public abstract class UnityEventBase<TAction> where TAction : Delegate
    {
        protected readonly List<TAction> listeners = new List<TAction>();

        public void AddListener(TAction call) => listeners.Add(call);

        public void RemoveListener(TAction call) => listeners.Remove(call);

        protected TAction[] Snapshot() => listeners.ToArray();
    }

    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke()
        {
            foreach (var call in Snapshot())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0)
        {
            foreach (var call in Snapshot())
            {
                call(arg0);
            }
        }
    }

    public class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>>
    {
        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (var call in Snapshot())
            {
                call(arg0, arg1);
            }
        }
    }

    public class UnityEvent<T0, T1, T2> : UnityEventBase<UnityAction<T0, T1, T2>>
    {
        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (var call in Snapshot())
            {
                call(arg0, arg1, arg2);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public bool raycastTarget
        {
            get => m_RaycastTarget;
            set => m_RaycastTarget = value;
        }

        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>
        /// The rectangle the graphic covers on the screen, in pixels.
        /// </summary>
        internal Rect ScreenRect
        {
            get
            {
                var size = rectTransform.sizeDelta;
                var scale = transform.lossyScale;
                var position = transform.position;
                float width = size.x * scale.x;
                float height = size.y * scale.y;
                return new Rect(position.x - width / 2f, position.y - height / 2f, width, height);
            }
        }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }
    }

    /// <summary>
    /// No pointer handling here: onClick runs only when code invokes it, unlike Unity's Button,
    /// which invokes it itself on a click while it is interactable.
    /// </summary>
    public class Button : MonoBehaviour
    {
        private readonly ButtonClickedEvent clicked = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => clicked;

        public class ButtonClickedEvent : Events.UnityEvent
        {
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        /// <summary>
        /// Every active raycast-target graphic whose rectangle holds the pointer.
        /// </summary>
        public void RaycastAll(PointerEventData eventDataPointer, List<RaycastResult> raycastResults)
        {
            // Hits come back in the order the components are listed, unsorted, unlike Unity, which
            // sorts raycast results by depth and distance before returning them.
            foreach (var graphic in EngineHost.Components.OfType<UI.Graphic>())
            {
                if (graphic && graphic.isActiveAndEnabled && graphic.raycastTarget &&
                    graphic.ScreenRect.Contains(eventDataPointer.position))
                {
                    raycastResults.Add(new RaycastResult { gameObject = graphic.gameObject });
                }
            }
        }

        private void OnEnable() => current = this;

        private void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }
    }

    public class PointerEventData
    {
        /// <summary>
        /// The event system argument is ignored here, unlike Unity, which keeps it on the event
        /// data.
        /// </summary>
        public PointerEventData(EventSystem eventSystem)
        {
        }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }
}

namespace UnityEngine.PlayerLoop
{
    /// <summary>
    /// Only here so that the namespace a script names exists.
    /// </summary>
    public struct Initialization
    {
    }
}
