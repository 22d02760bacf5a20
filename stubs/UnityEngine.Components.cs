// Part of the stand-in for the Unity engine (UnityEngine): built-in components as plain state,
// box colliders with ray casts and trigger messages, an animator with placeholder clips, a walking nav agent.
// No rendering, no sound, no real physics.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // An axis-aligned box at transform.position + center, size wide (rotation and scale are ignored).
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal Vector3 Min
        {
            get { return transform.position + center - size / 2f; }
        }

        internal Vector3 Max
        {
            get { return transform.position + center + size / 2f; }
        }
    }

    public class BoxCollider : Collider
    {
    }

    public class CharacterController : Collider
    {
        public CharacterController()
        {
            size = new Vector3(1f, 2f, 1f);
        }

        public void Move(Vector3 motion)
        {
            transform.position = transform.position + motion;
        }
    }

    public static class Physics
    {
        // Unity's default ray mask: every layer but 2 ("Ignore Raycast").
        const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        // The nearest box the ray enters within maxDistance; a box holding the origin is not hit (as in Unity).
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            float best = maxDistance;
            foreach (Collider c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                float t;
                if (Enters(ray, c.Min, c.Max, out t) && t <= best)
                {
                    best = t;
                    found = true;
                    hitInfo.collider = c;
                    hitInfo.distance = t;
                    hitInfo.point = ray.GetPoint(t);
                }
            }
            return found;
        }

        static bool Enters(Ray ray, Vector3 min, Vector3 max, out float t)
        {
            float tmin = float.NegativeInfinity;
            float tmax = float.PositiveInfinity;
            t = 0f;
            if (!Slab(ray.origin.x, ray.direction.x, min.x, max.x, ref tmin, ref tmax)
                || !Slab(ray.origin.y, ray.direction.y, min.y, max.y, ref tmin, ref tmax)
                || !Slab(ray.origin.z, ray.direction.z, min.z, max.z, ref tmin, ref tmax))
            {
                return false;
            }
            if (tmin < 0f || tmin > tmax)
            {
                return false;
            }
            t = tmin;
            return true;
        }

        static bool Slab(float o, float d, float lo, float hi, ref float tmin, ref float tmax)
        {
            if (d == 0f)
            {
                return o >= lo && o <= hi;
            }
            float t1 = (lo - o) / d;
            float t2 = (hi - o) / d;
            if (t1 > t2)
            {
                float s = t1;
                t1 = t2;
                t2 = s;
            }
            tmin = Math.Max(tmin, t1);
            tmax = Math.Min(tmax, t2);
            return true;
        }

        // Enabled colliders of active-in-hierarchy objects, in object creation order.
        static List<Collider> LiveColliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject go in EngineHost.Objects)
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component component in go.components)
                {
                    if (component is Collider c && c.enabled)
                    {
                        list.Add(c);
                    }
                }
            }
            return list;
        }

        static bool Overlap(Collider a, Collider b)
        {
            Vector3 amin = a.Min, amax = a.Max, bmin = b.Min, bmax = b.Max;
            return amin.x <= bmax.x && bmin.x <= amax.x
                && amin.y <= bmax.y && bmin.y <= amax.y
                && amin.z <= bmax.z && bmin.z <= amax.z;
        }

        // (trigger, other) pairs that overlapped at the last step.
        static List<KeyValuePair<Collider, Collider>> touching = new List<KeyValuePair<Collider, Collider>>();

        // Called once a frame by the engine: OnTriggerEnter / OnTriggerExit(Collider other) to the trigger's
        // object. A pair whose collider was disabled, deactivated or destroyed is dropped without a message
        // (Unity sends none then either).
        internal static void StepTriggers()
        {
            List<Collider> live = LiveColliders();
            HashSet<Collider> liveSet = new HashSet<Collider>(live);
            List<KeyValuePair<Collider, Collider>> now = new List<KeyValuePair<Collider, Collider>>();
            foreach (Collider trigger in live)
            {
                if (!trigger.isTrigger)
                {
                    continue;
                }
                foreach (Collider other in live)
                {
                    if (other.gameObject != trigger.gameObject && Overlap(trigger, other))
                    {
                        now.Add(new KeyValuePair<Collider, Collider>(trigger, other));
                    }
                }
            }
            List<KeyValuePair<Collider, Collider>> before = touching;
            touching = now;
            HashSet<KeyValuePair<Collider, Collider>> nowSet = new HashSet<KeyValuePair<Collider, Collider>>(now);
            HashSet<KeyValuePair<Collider, Collider>> beforeSet = new HashSet<KeyValuePair<Collider, Collider>>(before);
            foreach (KeyValuePair<Collider, Collider> p in before)
            {
                if (!nowSet.Contains(p) && liveSet.Contains(p.Key) && liveSet.Contains(p.Value)
                    && p.Key.isTrigger && p.Key.gameObject.activeInHierarchy)
                {
                    EngineHost.SendMessage(p.Key.gameObject, "OnTriggerExit", p.Value);
                }
            }
            foreach (KeyValuePair<Collider, Collider> p in now)
            {
                if (!beforeSet.Contains(p) && p.Key.enabled && p.Key.gameObject.activeInHierarchy)
                {
                    EngineHost.SendMessage(p.Key.gameObject, "OnTriggerEnter", p.Value);
                }
            }
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float farClipPlane = 1000f;

        // A ray from the camera's position moved by the screen point, along the camera's forward.
        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(transform.position + new Vector3(position.x, position.y, 0f), transform.forward);
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public static class RenderSettings
    {
        public static float ambientIntensity = 1f;
        public static float reflectionIntensity = 1f;
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<string, Color> colors = new Dictionary<string, Color>();
        internal Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        internal void CopyTo(MaterialPropertyBlock dest)
        {
            dest.colors = new Dictionary<string, Color>(colors);
            dest.floats = new Dictionary<string, float>(floats);
        }
    }

    public class SkinnedMeshRenderer : Component
    {
        MaterialPropertyBlock block = new MaterialPropertyBlock();

        // Keeps a copy, as Unity does.
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.CopyTo(block);
        }
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
    }

    // Parameters as a plain dictionary (unset reads false / 0). Placeholder clips (AddClip) stand for the
    // animations that carry events: while the clip's bool parameter is true the clip plays, looping from 0,
    // and sends each event it passes, with its intParameter, to the scripts on the Animator's object.
    public class Animator : MonoBehaviour
    {
        class Clip
        {
            public string parameter;
            public float length;
            public AnimationEvent[] events;
            public float time;
        }

        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        Dictionary<string, int> ints = new Dictionary<string, int>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        List<Clip> clips = new List<Clip>();

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
            if (!value)
            {
                foreach (Clip c in clips)
                {
                    if (c.parameter == name)
                    {
                        c.time = 0f;
                    }
                }
            }
        }

        public bool GetBool(string name)
        {
            bool b;
            return bools.TryGetValue(name, out b) && b;
        }

        public void SetInteger(string name, int value)
        {
            ints[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        // Host surface (not Unity's): a placeholder clip played while boolParameter is true.
        public void AddClip(string boolParameter, float length, params AnimationEvent[] events)
        {
            clips.Add(new Clip { parameter = boolParameter, length = length, events = events });
        }

        void Update()
        {
            foreach (Clip c in clips.ToArray())
            {
                if (GetBool(c.parameter))
                {
                    Advance(c, Time.deltaTime);
                }
            }
        }

        // Sends the events in [time, time + dt); at the clip's end it loops from 0.
        void Advance(Clip c, float dt)
        {
            float start = c.time;
            float end = c.time + dt;
            while (c.length > 0f && end >= c.length)
            {
                Fire(c, start, float.PositiveInfinity);
                start = 0f;
                end -= c.length;
                if (!GetBool(c.parameter))
                {
                    return;
                }
            }
            Fire(c, start, end);
            if (GetBool(c.parameter))
            {
                c.time = end;
            }
        }

        void Fire(Clip c, float from, float to)
        {
            foreach (AnimationEvent e in c.events)
            {
                if (e.time >= from && e.time < to && GetBool(c.parameter) && gameObject.activeInHierarchy)
                {
                    EngineHost.SendMessage(gameObject, e.functionName, e.intParameter);
                }
            }
        }
    }
}

namespace UnityEngine.AI
{
    // Walks its transform straight toward destination at speed while enabled (no mesh, no obstacles).
    public class NavMeshAgent : MonoBehaviour
    {
        Vector3 target;
        bool hasTarget;

        public float speed = 3.5f;

        public Vector3 destination
        {
            get { return hasTarget ? target : transform.position; }
            set
            {
                target = value;
                hasTarget = true;
            }
        }

        void Update()
        {
            if (!hasTarget)
            {
                return;
            }
            transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
        }
    }
}

namespace UnityEngine.UI
{
    // Keeps the namespace in existence for `using UnityEngine.UI;` (no uGUI type is used).
    internal class Placeholder
    {
    }
}
