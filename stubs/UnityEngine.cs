// Stand-in for the Unity engine (UnityEngine and UnityEngine.UI), which no registry serves:
// only the members that the plugin, the example and the tests call, each doing its plain work.
// There is no renderer: every object's transform is a RectTransform holding a world position.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // The live components whose GameObject is active in the hierarchy, as Unity's does.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return GameObject.Live.Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components).OfType<T>().ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> Live = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<RectTransform>();
            Live.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) { active = value; }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        // The nearest component of type T on this object or up its parents.
        internal T InParents<T>() where T : Component
        {
            var c = components.OfType<T>().FirstOrDefault();
            return c != null || transform.parent == null ? c : transform.parent.gameObject.InParents<T>();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        // Calls the named method on every component of this object, as the engine calls Awake and LateUpdate.
        public void SendMessage(string methodName)
        {
            foreach (var c in gameObject.components.ToArray())
                c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, null);
        }
    }

    public class Behaviour : Component { }
    public class MonoBehaviour : Behaviour { }
    public class Camera : Behaviour { }
    public class Font : Object
    {
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) { return new Font { name = fontname }; }
    }

    public class Transform : Component
    {
        public Transform parent { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 position { get; set; }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 pivot { get; set; }
        public Vector2 sizeDelta { get; set; }
    }

    public enum RenderMode { ScreenSpaceOverlay }

    public class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }

        // The topmost canvas up the parents.
        public Canvas rootCanvas
        {
            get
            {
                var up = transform.parent != null ? transform.parent.gameObject.InParents<Canvas>() : null;
                return up != null ? up.rootCanvas : this;
            }
        }
    }

    public static class RectTransformUtility
    {
        // Maps the screen point onto the rect's plane, one world unit a screen pixel as on an overlay
        // canvas; the stand-in's cameras have no projection of their own, so cam does not change it.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            return true;
        }
    }

    public record struct Vector2(float x, float y);
    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 one => new Vector3(1f, 1f, 1f);
    }
    public record struct Vector4(float x, float y, float z, float w)
    {
        public static Vector4 zero => default;
    }
    public record struct Color(float r, float g, float b, float a)
    {
        public static Color black => new Color(0f, 0f, 0f, 1f);
    }

    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
    }

    // Set by the host each frame.
    public static class Time
    {
        public static float unscaledDeltaTime { get; set; }
    }

    // Set by the host to pick the screen.
    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        // The nearest canvas up the parents, or null when there is none.
        public Canvas canvas => gameObject.InParents<Canvas>();
        public RectTransform rectTransform => (RectTransform)transform;
    }
}
