// Stand-in for Unity's built-in components (UnityEngine, UnityEngine.UI): camera, renderers,
// assets, sound (a speaker stand-in that prints), animator, 2D physics and UI. Not Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>The enabled cameras on active objects, in the order they were made.</summary>
        public static Camera[] allCameras
        {
            get
            {
                List<Camera> cameras = Engine.FindAll<Camera>().FindAll(c => c.enabled);
                cameras.Sort((a, b) => a.order.CompareTo(b.order));
                return cameras.ToArray();
            }
        }

        private float Width { get { return 2 * orthographicSize * Screen.width / Screen.height; } }

        /// <summary>
        /// Only an orthographic camera facing along +z is modelled; rotation, the viewport rect and
        /// perspective are ignored, though Unity applies them.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * Width, c.y + (p.y / Screen.height - 0.5f) * 2 * orthographicSize, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(((p.x - c.x) / Width + 0.5f) * Screen.width, ((p.y - c.y) / (2 * orthographicSize) + 0.5f) * Screen.height, p.z - c.z);
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class AudioClip : Object { }

    /// <summary>Speaker stand-in: playing a clip prints its name.</summary>
    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip)
        {
            Console.WriteLine("sound: " + (clip == null ? "(none)" : clip.name));
        }
    }

    public class Animator : Behaviour
    {
        public string currentState { get; private set; }

        public void Play(string stateName) { currentState = stateName; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        /// <summary>World units around the object's position.</summary>
        public Vector2 size = new Vector2(1, 1);

        internal bool Contains(Vector2 p)
        {
            Vector3 c = transform.position;
            // The box ignores rotation, scale and offset, all of which Unity applies to a
            // BoxCollider2D.
            return Math.Abs(p.x - c.x) <= size.x / 2 && Math.Abs(p.y - c.y) <= size.y / 2;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        /// <summary>The active collider that holds the point, the last added first.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            // The direction is ignored and only BoxCollider2D is checked, while Unity casts along
            // the direction against every 2D collider.
            RaycastHit2D hit = new RaycastHit2D();
            foreach (BoxCollider2D box in Engine.FindAll<BoxCollider2D>())
            {
                if (box.enabled && box.Contains(origin) && (hit.collider == null || box.order > hit.collider.order)) hit.collider = box;
            }
            return hit;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text { get; set; } = string.Empty;
    }

    public class Toggle : MonoBehaviour
    {
        public bool isOn { get; set; }
    }
}
