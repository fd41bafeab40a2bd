/*
 * Builds scene objects in code the way the editor would. Node and UiNode make GameObjects at local
 * positions under a parent. Text and Image put UI components on such objects. Add, Set and Asset
 * fill components or ScriptableObjects through reflection from alternating name and value pairs.
 * Set tries a public property of that name first, then a field that Field finds on the type or any
 * base class, private ones included. Image gives each image a blank placeholder sprite named after
 * its object.
 */
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RopeSwinger.Example
{
    /// <summary>
    /// What the editor does for a scene: makes objects, adds components and fills their serialized
    /// fields, and gives placeholder art.
    /// </summary>
    public static class SceneKit
    {
        public static GameObject Node(string name, Transform parent, Vector3 position = default, string tag = null)
        {
            var node = new GameObject(name);
            node.transform.SetParent(parent, false);
            node.transform.localPosition = position;
            if (tag != null)
            {
                node.tag = tag;
            }

            return node;
        }

        /// <summary>
        /// A UI object; its position is in screen pixels.
        /// </summary>
        public static GameObject UiNode(string name, Transform parent, Vector2 position, Vector2 size)
        {
            var node = new GameObject(name, typeof(RectTransform));
            node.transform.SetParent(parent, false);
            node.transform.localPosition = position;
            ((RectTransform)node.transform).sizeDelta = size;
            return node;
        }

        public static TextMeshProUGUI Text(string name, Transform parent, Vector2 position, string text = "")
        {
            // Every label gets a fixed 600 by 80 box. Raycast targeting is turned off so labels
            // never take clicks meant for buttons.
            var label = Add<TextMeshProUGUI>(UiNode(name, parent, position, new Vector2(600, 80)));
            label.text = text;
            label.raycastTarget = false;
            return label;
        }

        public static Image Image(string name, Transform parent, Vector2 position, Vector2 size, bool raycastTarget = false)
        {
            var image = Add<Image>(UiNode(name, parent, position, size));
            image.sprite = Art(name);
            image.raycastTarget = raycastTarget;
            return image;
        }

        /// <summary>
        /// Adds the component and fills its fields (or the engine's properties): pairs of name and
        /// value.
        /// </summary>
        public static T Add<T>(GameObject target, params object[] fields) where T : Component
        {
            var component = target.AddComponent<T>();
            Set(component, fields);
            return component;
        }

        public static void Set(object target, params object[] fields)
        {
            // Arguments go in pairs of name and value. An odd count throws
            // IndexOutOfRangeException on the last name, and a name that is not a string throws
            // InvalidCastException.
            for (int i = 0; i < fields.Length; i += 2)
            {
                var value = fields[i + 1];
                var property = target.GetType().GetProperty((string)fields[i]);
                if (property != null)
                {
                    // A property takes the value as given, without the primitive conversion
                    // applied to fields below.
                    property.SetValue(target, value);
                    continue;
                }

                var field = Field(target.GetType(), (string)fields[i]);
                // Converts between primitive types: an int 3 fills a float field as 3f, and a
                // double 2.7 fills an int field as 3. Convert.ChangeType throws for values it
                // cannot convert.
                if (field.FieldType.IsPrimitive && value != null && value.GetType() != field.FieldType)
                {
                    value = Convert.ChangeType(value, field.FieldType);
                }

                field.SetValue(target, value);
            }
        }

        /// <summary>
        /// Reads fields only, never properties, and throws ArgumentException through Field when no
        /// field has that name.
        /// </summary>
        public static object Get(object target, string field) => Field(target.GetType(), field).GetValue(target);

        public static T Asset<T>(params object[] fields) where T : ScriptableObject =>
            EngineHost.CreateAsset<T>(asset => Set(asset, fields));

        /// <summary>
        /// A blank placeholder sprite of the given size in world units.
        /// </summary>
        public static Sprite Art(string name, float width = 1f, float height = 1f) => new Sprite
        {
            name = name,
            texture = new Texture { name = name },
            bounds = new Bounds(Vector3.zero, new Vector3(width, height, 0f))
        };

        private static FieldInfo Field(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                       BindingFlags.DeclaredOnly;
            // DeclaredOnly combined with walking up BaseType finds private fields declared on base
            // classes, which a single GetField on the derived type would not return.
            for (var t = type; t != null; t = t.BaseType)
            {
                var field = t.GetField(name, flags);
                if (field != null)
                {
                    return field;
                }
            }

            throw new ArgumentException($"{type.Name} has no field {name}");
        }
    }
}
