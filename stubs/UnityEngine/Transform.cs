// Stand-in for the Unity engine's Transform and RectTransform: the parent/child tree with local and
// world position, rotation and scale. Not the engine itself. A RectTransform's anchored position is
// its local x and y, and its rect comes from sizeDelta around a centred pivot.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private Transform parentTransform;
        private readonly List<Transform> children = new List<Transform>();
        private Vector3 localPositionValue;
        private Quaternion localRotationValue = Quaternion.identity;
        private Vector3 localScaleValue = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var worldPosition = position;
            var worldRotation = rotation;
            var worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;

            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);

            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                var parentScale = newParent is null ? Vector3.one : newParent.lossyScale;
                localScaleValue = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y),
                                              Divide(worldScale.z, parentScale.z));
            }

            EngineHost.OnHierarchyActivityChanged(gameObject, wasActive);
        }

        public Vector3 localPosition
        {
            get => localPositionValue;
            set => localPositionValue = value;
        }

        public Quaternion localRotation
        {
            get => localRotationValue;
            set => localRotationValue = value;
        }

        public Vector3 localScale
        {
            get => localScaleValue;
            set => localScaleValue = value;
        }

        public Vector3 position
        {
            get => parentTransform is null ? localPositionValue : parentTransform.TransformPoint(localPositionValue);
            set => localPositionValue = parentTransform is null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform is null ? localRotationValue : parentTransform.rotation * localRotationValue;
            set => localRotationValue = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        /// <summary>
        /// The scale of the parents times the own, ignoring their rotation.
        /// </summary>
        public Vector3 lossyScale
        {
            get
            {
                if (parentTransform is null)
                {
                    return localScaleValue;
                }

                var p = parentTransform.lossyScale;
                return new Vector3(p.x * localScaleValue.x, p.y * localScaleValue.y, p.z * localScaleValue.z);
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }

        public void Rotate(Vector3 eulers) => localRotationValue = localRotationValue * Quaternion.Euler(eulers);

        /// <summary>
        /// Moves along the object's own axes.
        /// </summary>
        public void Translate(Vector3 translation) => position += rotation * translation;

        internal Vector3 TransformPoint(Vector3 point)
        {
            var scale = lossyScale;
            return position + rotation * new Vector3(point.x * scale.x, point.y * scale.y, point.z * scale.z);
        }

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            var scale = lossyScale;
            var local = Quaternion.Inverse(rotation) * (point - position);
            return new Vector3(Divide(local.x, scale.x), Divide(local.y, scale.y), Divide(local.z, scale.z));
        }

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (var child in children.ToArray())
            {
                foreach (var t in child.SelfAndDescendants())
                {
                    yield return t;
                }
            }
        }

        internal IEnumerable<Transform> SelfAndAncestors()
        {
            for (var t = this; !(t is null); t = t.parentTransform)
            {
                yield return t;
            }
        }

        private static float Divide(float value, float by) => by == 0f ? 0f : value / by;
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        /// <summary>
        /// The rect is sized by sizeDelta alone; in Unity that holds only when the anchors meet at
        /// one point, since stretched anchors add the parent's size.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y);
    }
}
