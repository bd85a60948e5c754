// Stand-in helper for UnityEngine's 2D physics: the registry of colliders and bodies, the fixed physics step and contact messages, headless.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// A collider with its world shape and attached body, taken at one moment.
    /// </summary>
    internal struct ColliderShape
    {
        public Collider2D Collider;
        public Shape2D Shape;
        public Rigidbody2D Body;
    }

    /// <summary>
    /// Runs on EngineLoop.FixedStep: integrates the bodies, then finds touching collider pairs
    /// where one side has a body and sends OnTrigger*2D / OnCollision*2D Enter, Stay and Exit to
    /// both sides' objects (and to a body's object when the collider sits on a child).
    /// Trigger pairs need a body on either side; collision pairs need a dynamic body on either
    /// side (as in Unity, kinematic and static solids do not report contacts to each other).
    /// Colliders and bodies register themselves when constructed; destroyed ones are dropped.
    /// </summary>
    internal static class Physics2DWorld
    {
        private sealed class Pair
        {
            public Collider2D A, B;
            public Rigidbody2D BodyA, BodyB;
            public bool Trigger;

            public (int, int, bool) Key
            {
                get { return (A.physicsId, B.physicsId, Trigger); }
            }
        }

        public static Vector2 Gravity = new Vector2(0, -9.81f);
        public static bool QueriesHitTriggers = true;

        private static readonly List<Collider2D> colliders = new List<Collider2D>();
        private static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        private static int nextId;
        private static List<Pair> contacts = new List<Pair>();
        private static HashSet<(int, int, bool)> contactKeys = new HashSet<(int, int, bool)>();
        // Solid pairs where a dynamic body was stopped against a static solid this step: they touch
        // without sharing area.
        private static readonly HashSet<(int, int)> blocked = new HashSet<(int, int)>();
        private static List<ColliderShape> staticSolids = new List<ColliderShape>();
        private static readonly Dictionary<(Type, string, Type), MethodInfo> messageCache = new Dictionary<(Type, string, Type), MethodInfo>();

        static Physics2DWorld()
        {
            EngineLoop.FixedStep += Step;
            EngineLoop.Resetting += Clear;
        }

        public static int Register(Collider2D collider)
        {
            colliders.Add(collider);
            return nextId++;
        }

        public static void Register(Rigidbody2D body)
        {
            bodies.Add(body);
        }

        private static void Clear()
        {
            colliders.Clear();
            bodies.Clear();
            contacts = new List<Pair>();
            contactKeys = new HashSet<(int, int, bool)>();
            blocked.Clear();
            staticSolids = new List<ColliderShape>();
            Gravity = new Vector2(0, -9.81f);
            QueriesHitTriggers = true;
        }

        // ---------- queries ----------

        /// <summary>
        /// Live colliders in the mask (triggers only while QueriesHitTriggers), with their shapes.
        /// </summary>
        public static List<ColliderShape> QueryShapes(int layerMask)
        {
            List<ColliderShape> result = new List<ColliderShape>();
            foreach (Collider2D c in colliders.ToArray())
            {
                if (!c.IsLive || (layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !QueriesHitTriggers))
                {
                    continue;
                }
                Shape2D shape = c.GetWorldShape();
                if (shape != null)
                {
                    result.Add(new ColliderShape { Collider = c, Shape = shape });
                }
            }
            return result;
        }

        public static List<Collider2D> AttachedColliders(Rigidbody2D body, bool solidOnly)
        {
            List<Collider2D> result = new List<Collider2D>();
            foreach (Collider2D c in colliders.ToArray())
            {
                if (c.IsLive && (!solidOnly || !c.isTrigger) && c.attachedRigidbody == body)
                {
                    result.Add(c);
                }
            }
            return result;
        }

        // ---------- the step ----------

        private static void Step()
        {
            colliders.RemoveAll(c => c == null);
            bodies.RemoveAll(b => b == null);
            blocked.Clear();
            staticSolids = new List<ColliderShape>();
            foreach (Collider2D c in colliders)
            {
                if (!c.IsLive || c.isTrigger)
                {
                    continue;
                }
                Rigidbody2D body = c.attachedRigidbody;
                Shape2D shape = c.GetWorldShape();
                if (shape != null && (body == null || body.bodyType == RigidbodyType2D.Static))
                {
                    staticSolids.Add(new ColliderShape { Collider = c, Shape = shape });
                }
            }
            float dt = Time.fixedDeltaTime;
            foreach (Rigidbody2D body in bodies.ToArray())
            {
                if (body.IsLive)
                {
                    body.Simulate(dt);
                }
            }
            UpdateContacts();
        }

        /// <summary>
        /// Moves a dynamic body to its new pose unless that makes one of its solid colliders
        /// overlap a static solid it did not overlap before, or brings it nearer the centre of one
        /// it already overlaps (it may leave that one, never go deeper). Then the body goes as far
        /// as it can along the move (bisection, rotation kept), slides along x and/or y with the
        /// rest, and loses the velocity along each blocked axis. No bounce and no push-out; other
        /// bodies are passed through.
        /// </summary>
        public static void MoveDynamic(Rigidbody2D body, Vector2 fromPosition, float fromRotation, Vector2 toPosition, float toRotation)
        {
            List<Collider2D> own = AttachedColliders(body, true);
            if (own.Count == 0 || staticSolids.Count == 0)
            {
                body.SetPose(toPosition, toRotation);
                return;
            }
            Dictionary<(Collider2D, Collider2D), float> before = new Dictionary<(Collider2D, Collider2D), float>();
            foreach (var hit in Overlapping(own))
            {
                before[(hit.Item1, hit.Item2)] = hit.Item3;
            }
            body.SetPose(toPosition, toRotation);
            var hits = Overlapping(own, before);
            if (hits.Count == 0)
            {
                return;
            }
            foreach (var hit in hits)
            {
                blocked.Add(OrderedIds(hit.Item1, hit.Item2));
            }
            float free = 0, stuck = 1;
            for (int i = 0; i < 8; i++)
            {
                float mid = (free + stuck) * 0.5f;
                body.SetPose(Lerp(fromPosition, toPosition, mid), fromRotation);
                if (Overlapping(own, before).Count > 0)
                {
                    stuck = mid;
                }
                else
                {
                    free = mid;
                }
            }
            Vector2 at = Lerp(fromPosition, toPosition, free);
            Vector2 rest = Shape2D.Sub(toPosition, at);
            Vector2 tryX = new Vector2(at.x + rest.x, at.y);
            body.SetPose(tryX, fromRotation);
            bool stopX = Overlapping(own, before).Count > 0;
            if (!stopX)
            {
                at = tryX;
            }
            Vector2 tryY = new Vector2(at.x, at.y + rest.y);
            body.SetPose(tryY, fromRotation);
            bool stopY = Overlapping(own, before).Count > 0;
            if (!stopY)
            {
                at = tryY;
            }
            body.SetPose(at, fromRotation);
            body.StopAxes(stopX, stopY);
        }

        // Each overlapping pair with the squared distance between the shapes' centres; a pair in
        // before counts only when that distance has shrunk.
        private static List<(Collider2D, Collider2D, float)> Overlapping(List<Collider2D> own, Dictionary<(Collider2D, Collider2D), float> before = null)
        {
            List<(Collider2D, Collider2D, float)> result = new List<(Collider2D, Collider2D, float)>();
            foreach (Collider2D c in own)
            {
                Shape2D shape = c.GetWorldShape();
                if (shape == null)
                {
                    continue;
                }
                foreach (ColliderShape solid in staticSolids)
                {
                    float gap = Shape2D.SqrDistance(shape.Center, solid.Shape.Center), was;
                    if (shape.Overlaps(solid.Shape) && (before == null || !before.TryGetValue((c, solid.Collider), out was) || gap < was))
                    {
                        result.Add((c, solid.Collider, gap));
                    }
                }
            }
            return result;
        }

        private static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        private static (int, int) OrderedIds(Collider2D a, Collider2D b)
        {
            return a.physicsId < b.physicsId ? (a.physicsId, b.physicsId) : (b.physicsId, a.physicsId);
        }

        // ---------- contacts ----------

        private static void UpdateContacts()
        {
            List<ColliderShape> live = new List<ColliderShape>();
            foreach (Collider2D c in colliders.ToArray())
            {
                if (!c.IsLive)
                {
                    continue;
                }
                Shape2D shape = c.GetWorldShape();
                if (shape != null)
                {
                    live.Add(new ColliderShape { Collider = c, Shape = shape, Body = c.attachedRigidbody });
                }
            }
            List<Pair> now = new List<Pair>();
            HashSet<(int, int, bool)> nowKeys = new HashSet<(int, int, bool)>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    ColliderShape a = live[i], b = live[j];
                    if (a.Body == null && b.Body == null || a.Body == b.Body)
                    {
                        continue;
                    }
                    bool trigger = a.Collider.isTrigger || b.Collider.isTrigger;
                    if (!trigger && !IsDynamic(a.Body) && !IsDynamic(b.Body))
                    {
                        continue;
                    }
                    bool touching = a.Shape.Overlaps(b.Shape)
                        || !trigger && blocked.Contains(OrderedIds(a.Collider, b.Collider));
                    if (!touching)
                    {
                        continue;
                    }
                    Pair pair = a.Collider.physicsId < b.Collider.physicsId
                        ? new Pair { A = a.Collider, B = b.Collider, BodyA = a.Body, BodyB = b.Body, Trigger = trigger }
                        : new Pair { A = b.Collider, B = a.Collider, BodyA = b.Body, BodyB = a.Body, Trigger = trigger };
                    now.Add(pair);
                    nowKeys.Add(pair.Key);
                }
            }
            List<Pair> before = contacts;
            HashSet<(int, int, bool)> beforeKeys = contactKeys;
            contacts = new List<Pair>(now);
            contactKeys = new HashSet<(int, int, bool)>(nowKeys);
            foreach (Pair pair in before)
            {
                if (!nowKeys.Contains(pair.Key))
                {
                    Send(pair, "Exit");
                }
            }
            foreach (Pair pair in now)
            {
                // A pair ended by a callback (a collider disabled meanwhile) gets nothing more.
                if (!contactKeys.Contains(pair.Key) || !pair.A.IsLive || !pair.B.IsLive)
                {
                    continue;
                }
                Send(pair, beforeKeys.Contains(pair.Key) ? "Stay" : "Enter");
            }
        }

        /// <summary>
        /// Called when a collider is disabled, deactivated or destroyed: its contacts end now.
        /// </summary>
        public static void EndContactsOf(Collider2D collider)
        {
            foreach (Pair pair in contacts.ToArray())
            {
                if ((object)pair.A == collider || (object)pair.B == collider)
                {
                    contacts.Remove(pair);
                    contactKeys.Remove(pair.Key);
                    Send(pair, "Exit");
                }
            }
        }

        private static bool IsDynamic(Rigidbody2D body)
        {
            return body != null && body.bodyType == RigidbodyType2D.Dynamic;
        }

        private static void Send(Pair pair, string phase)
        {
            string name = (pair.Trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            SendToSide(name, pair.Trigger, pair.A, pair.BodyA, pair.B, pair.BodyB);
            SendToSide(name, pair.Trigger, pair.B, pair.BodyB, pair.A, pair.BodyA);
        }

        private static void SendToSide(string name, bool trigger, Collider2D self, Rigidbody2D selfBody, Collider2D other, Rigidbody2D otherBody)
        {
            if (self == null)
            {
                return;
            }
            object arg = trigger ? (object)other : new Collision2D(other, self, otherBody, selfBody);
            GameObject target = self.gameObject;
            CallOn(target, name, arg);
            if (selfBody != null && selfBody.gameObject != target)
            {
                CallOn(selfBody.gameObject, name, arg);
            }
        }

        /// <summary>
        /// Calls the named message on every MonoBehaviour of the object, private and disabled ones
        /// too (Unity sends contact messages to disabled behaviours).
        /// </summary>
        private static void CallOn(GameObject target, string name, object arg)
        {
            if (target == null)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>())
            {
                if (behaviour == null)
                {
                    continue;
                }
                MethodInfo method = FindMessage(behaviour.GetType(), name, arg.GetType());
                if (method == null)
                {
                    continue;
                }
                try
                {
                    method.Invoke(behaviour, method.GetParameters().Length == 1 ? new[] { arg } : null);
                }
                catch (TargetInvocationException e)
                {
                    EngineLoop.Report(e.InnerException ?? e, behaviour, name);
                }
            }
        }

        /// <summary>
        /// The most derived method of that name taking the argument (or nothing), searched up to
        /// MonoBehaviour.
        /// </summary>
        private static MethodInfo FindMessage(Type type, string name, Type argType)
        {
            var key = (type, name, argType);
            MethodInfo found;
            if (messageCache.TryGetValue(key, out found))
            {
                return found;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                MethodInfo bare = null;
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name != name)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(argType))
                    {
                        found = m;
                        break;
                    }
                    if (ps.Length == 0)
                    {
                        bare = m;
                    }
                }
                if (found == null)
                {
                    found = bare;
                }
            }
            messageCache[key] = found;
            return found;
        }
    }
}
