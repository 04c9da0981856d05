/*
 * Creates scene objects from code: GameObjects, overlay canvases, UI rects anchored at their
 * parent's centre or stretched over it, image buttons and cameras. Rect is the base that Stretch
 * and Button build on. Fill walks a component's serialized reference fields by reflection and
 * hands each unset one to Placeholder. Placeholder may create a child object whose component is
 * filled in turn through Fill with one less depth, so the two methods recurse until depth reaches
 * zero. The concrete map picks a type AddComponent can create when a field is declared as one of
 * the listed base types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    // Short-hands the scene builders use to create what the inspector held: objects, UI rects, buttons,
    // and blank placeholders for references that no job reads.
    public static class Build
    {
        /// <summary>
        /// The components are added at creation, and SetParent with worldPositionStays false keeps
        /// the new object's local position at zero under the parent instead of compensating for the
        /// parent's transform; with no parent the object stays at the scene root.
        /// </summary>
        public static GameObject Go(string name, Transform parent = null, params Type[] components)
        {
            var go = new GameObject(name, components);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            return go;
        }

        /// <summary>
        /// Always creates a fresh object, so two calls with the same name give two separate
        /// objects.
        /// </summary>
        public static T Add<T>(string name, Transform parent = null) where T : Component
        {
            return Go(name, parent).AddComponent<T>();
        }

        /// <summary>
        /// Reuses a T the object already has and adds one only when none is found, so calling it
        /// twice never stacks two copies.
        /// </summary>
        public static T Add<T>(this GameObject go) where T : Component
        {
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        public static Canvas Canvas(string name, Transform parent = null, int sortingOrder = 0)
        {
            // The RectTransform is passed at creation so the canvas object has one from the start;
            // a higher sortingOrder draws this overlay above others.
            GameObject go = Go(name, parent, typeof(RectTransform));
            var canvas = go.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = sortingOrder;
            return canvas;
        }

        // A rect anchored at its parent's centre: pos is the offset of its centre, size its width and height.
        public static RectTransform Rect(string name, Transform parent, Vector2 pos, Vector2 size, params Type[] components)
        {
            // RectTransform is appended to the caller's types so the object always gets one, which
            // the cast on the next line needs.
            var list = new List<Type>(components) { typeof(RectTransform) };
            var rect = (RectTransform)Go(name, parent, list.ToArray()).transform;
            // With anchors and pivot all at the centre, pos (100, 0) puts the rect's centre 100
            // units right of its parent's centre.
            rect.anchorMin = rect.anchorMax = rect.pivot = new Vector2(0.5f, 0.5f);
            rect.sizeDelta = size;
            rect.anchoredPosition = pos;
            return rect;
        }

        // A rect that fills its parent.
        public static RectTransform Stretch(string name, Transform parent, params Type[] components)
        {
            // Anchors at 0 and 1 with a zero sizeDelta put each edge on the parent's edge, so
            // under a 1920 x 1080 parent the rect is 1920 x 1080 whatever Rect set before.
            RectTransform rect = Rect(name, parent, Vector2.zero, Vector2.zero, components);
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
            rect.anchoredPosition = Vector2.zero;
            return rect;
        }

        public static Button Button(string name, Transform parent, Vector2 pos, UnityAction onClick, float width = 200f, float height = 100f)
        {
            // The Image added through Rect becomes the button's target graphic, which receives its
            // colour transitions; a null onClick leaves the button with no listener.
            RectTransform rect = Rect(name, parent, pos, new Vector2(width, height), typeof(Image));
            var button = rect.gameObject.AddComponent<Button>();
            button.targetGraphic = rect.GetComponent<Image>();
            if (onClick != null)
            {
                button.onClick.AddListener(onClick);
            }
            return button;
        }

        public static Camera Camera(string name, Vector3 position, bool main = false, Transform parent = null)
        {
            // The position is set in world space even when a parent is given; the MainCamera tag
            // is what Camera.main looks up.
            var camera = Add<Camera>(name, parent);
            camera.transform.position = position;
            if (main)
            {
                camera.tag = "MainCamera";
            }
            return camera;
        }

        /// <summary>
        /// Maps a declared field type to the type that gets created: a field typed Collider
        /// receives a BoxCollider, one typed TMP_Text a TextMeshProUGUI; types not listed are used
        /// as they are.
        /// </summary>
        static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type>
        {
            { typeof(Collider), typeof(BoxCollider) },
            { typeof(Renderer), typeof(MeshRenderer) },
            { typeof(Graphic), typeof(Image) },
            { typeof(Selectable), typeof(Button) },
            { typeof(TMPro.TMP_Text), typeof(TMPro.TextMeshProUGUI) },
            { typeof(Behaviour), typeof(MonoBehaviour) },
        };

        // Gives every unset reference field of the component a blank placeholder of the field's type: a child
        // object carrying that component (filled in turn, depth levels down), a child GameObject or Transform,
        // or a blank asset. Unset arrays and lists become empty.
        public static T Fill<T>(T component, int depth = 2) where T : Component
        {
            // Walks from the runtime type up its base classes and stops at the first one in the
            // assembly holding MonoBehaviour, so only fields declared in the game's own classes
            // are visited; DeclaredOnly keeps each field from being seen once per subclass.
            for (Type t = component.GetType(); t != null && t.Assembly != typeof(MonoBehaviour).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Skips readonly fields, non-public fields without [SerializeField], and any
                    // field that already holds a value, so references a builder set before calling
                    // Fill are kept.
                    if (f.IsInitOnly || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.GetValue(component) != null)
                    {
                        continue;
                    }
                    // A null result leaves the field as it was, for example a string or plain
                    // class field.
                    object value = Placeholder(f.FieldType, f.Name, component.transform, depth);
                    if (value != null)
                    {
                        f.SetValue(component, value);
                    }
                }
            }
            return component;
        }

        static object Placeholder(Type type, string name, Transform parent, int depth)
        {
            // Arrays and List<T> are handled first because they are not Unity objects; they become
            // empty, so code iterating them sees zero items.
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            if (!typeof(UnityEngine.Object).IsAssignableFrom(type))
            {
                return null;
            }
            // Under a UI parent every created child also gets a RectTransform so it lives in the
            // same layout.
            bool ui = parent is RectTransform;
            if (type == typeof(GameObject))
            {
                return Go(name, parent, ui ? new[] { typeof(RectTransform) } : new Type[0]);
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                // A field typed RectTransform gets a RectTransform even under a plain parent; the
                // returned transform fits both Transform and RectTransform fields.
                return Go(name, parent, ui || type == typeof(RectTransform) ? new[] { typeof(RectTransform) } : new Type[0]).transform;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                // Fill(c, 2) creates child components filled with depth 1, their children are
                // filled with depth 0, and at that level component fields stay null: two levels of
                // created children below c.
                if (depth <= 0)
                {
                    return null;
                }
                Type made = concrete.TryGetValue(type, out Type c) ? c : type;
                if (made.IsAbstract)
                {
                    return null;
                }
                GameObject go = Go(name, parent, ui ? new[] { typeof(RectTransform) } : new Type[0]);
                var component = go.AddComponent(made);
                return Fill(component, depth - 1);
            }
            // Other Unity object types are made only if concrete and given a parameterless
            // constructor, public or not.
            if (type.IsAbstract || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            {
                return null;
            }
            var asset = (UnityEngine.Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }
    }
}
