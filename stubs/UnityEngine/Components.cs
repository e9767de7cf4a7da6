// A stand-in for the Unity engine (not Unity itself): renderers, camera, audio, particles and colliders as the data
// they hold, with the collider geometry that the game's scripts query. Nothing is drawn and no sound is heard.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        public Material[] sharedMaterials = new Material[0];
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;

        // Like Unity, reading material gives this renderer its own copy.
        public Material material
        {
            get
            {
                if (sharedMaterial != null && !instanced)
                {
                    sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                    instanced = true;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; instanced = false; }
        }

        // Like material, the renderer's own copies.
        public Material[] materials
        {
            get
            {
                if (!instancedAll)
                {
                    sharedMaterials = Array.ConvertAll(sharedMaterials, m => m == null ? null : new Material(m) { name = m.name + " (Instance)" });
                    instancedAll = true;
                }
                return sharedMaterials;
            }
            set { sharedMaterials = value; instancedAll = false; }
        }

        [NonSerialized] bool instanced, instancedAll;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class SkinnedMeshRenderer : Renderer { }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                foreach (Object o in Engine.FindObjects(typeof(Camera)))
                {
                    var c = (Camera)o;
                    if (c.enabled && c.tag == "MainCamera")
                        return c;
                }
                return null;
            }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>
        /// Only an unrotated orthographic camera looking along +z is modelled here, while Unity
        /// also takes rotation, perspective and the viewport rect into account.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - 0.5f) * 2f * orthographicSize * aspect, c.y + (p.y - 0.5f) * 2f * orthographicSize, c.z + p.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }

        public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(((p.x - c.x) / (2f * orthographicSize * aspect) + 0.5f) * Screen.width,
                ((p.y - c.y) / (2f * orthographicSize) + 0.5f) * Screen.height, p.z - c.z);
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 origin = ScreenToWorldPoint(p);
            return new Ray(new Vector3(origin.x, origin.y, transform.position.z), Vector3.forward);
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
        [NonSerialized] bool playing, paused;
        [NonSerialized] public float time;

        public bool isPlaying { get { return playing && !paused; } }

        public void Play()
        {
            playing = true;
            paused = false;
            time = 0f;
        }

        public void Stop() { playing = paused = false; time = 0f; }
        public void Pause() { paused = true; }
        public void UnPause() { paused = false; }

        internal override void EngineEnable()
        {
            if (playOnAwake && clip != null)
                Play();
        }

        internal override void EngineDisable() { Stop(); }

        internal override void EngineUpdate()
        {
            if (!isPlaying || clip == null)
                return;
            time += Time.deltaTime;
            if (time >= clip.length)
            {
                if (loop && clip.length > 0f)
                    time %= clip.length;
                else
                    Stop();
            }
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    /// <summary>A box around the object's position; the shape a scene gives an object's zone.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// Rotation is left out of the size, so for a rotated box these bounds are smaller than
        /// Unity's, which enclose the rotated box.
        /// </summary>
        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, Abs(transform.lossyScale))); } }

        static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
    }

    public struct ContactFilter2D { }

    public struct RaycastHit2D
    {
        public Vector2 point;
        public Collider2D collider;
        public float distance;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;

        internal Vector2 Center { get { return transform.TransformPoint(offset); } }
        float Scale { get { Vector3 s = transform.lossyScale; return Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
        internal virtual Vector2 HalfSize { get { return Vector2.zero; } }
        internal virtual float Radius { get { return 0f; } }

        public Bounds bounds
        {
            get
            {
                Vector2 half = HalfSize * Scale + Vector2.one * (Radius * Scale);
                return new Bounds(Center, new Vector3(half.x * 2f, half.y * 2f, 0f));
            }
        }

        /// <summary>
        /// Shapes never rotate here, and a box is scaled on both axes by the larger of its x and y
        /// scales, whereas Unity rotates the box and scales each axis separately.
        /// </summary>
        public bool OverlapPoint(Vector2 point)
        {
            if (!isActiveAndEnabled)
                return false;
            Vector2 d = point - Center;
            if (Radius > 0f)
                return d.magnitude <= Radius * Scale;
            Vector2 half = HalfSize * Scale;
            return Math.Abs(d.x) <= half.x && Math.Abs(d.y) <= half.y;
        }

        /// <summary>
        /// The contact filter is ignored and only the two colliders' bounding boxes are compared,
        /// so a circle counts as the square around it; Unity tests the real shapes and applies the
        /// filter.
        /// </summary>
        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results)
        {
            int n = 0;
            Bounds mine = bounds;
            foreach (Object o in Engine.FindObjects(typeof(Collider2D)))
            {
                var other = (Collider2D)o;
                if (other == this || !other.enabled || n >= results.Length)
                    continue;
                Bounds b = other.bounds;
                bool overlap = Math.Abs(mine.center.x - b.center.x) <= mine.extents.x + b.extents.x
                    && Math.Abs(mine.center.y - b.center.y) <= mine.extents.y + b.extents.y;
                if (overlap)
                    results[n++] = other;
            }
            return n;
        }

        // The parameter along a->b where the segment enters this collider, or -1.
        internal float Enter(Vector2 a, Vector2 b)
        {
            const int steps = 200;
            for (int i = 0; i <= steps; i++)
                if (OverlapPoint(Vector2.Lerp(a, b, (float)i / steps)))
                    return (float)i / steps;
            return -1f;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override float Radius { get { return radius; } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 HalfSize { get { return size * 0.5f; } }
    }

    public static class Physics2D
    {
        /// <summary>
        /// The segment is sampled at 201 evenly spaced points, so a reported point is accurate only
        /// to a two-hundredth of the segment's length and a collider thinner than one step can be
        /// missed, unlike Unity's exact linecast.
        /// </summary>
        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end)
        {
            var hits = new List<RaycastHit2D>();
            foreach (Object o in Engine.FindObjects(typeof(Collider2D)))
            {
                var c = (Collider2D)o;
                float t = c.enabled ? c.Enter(start, end) : -1f;
                if (t >= 0f)
                {
                    Vector2 p = Vector2.Lerp(start, end, t);
                    hits.Add(new RaycastHit2D { point = p, collider = c, distance = (p - start).magnitude });
                }
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }
    }

    public class GUILayoutOption { }

    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}
