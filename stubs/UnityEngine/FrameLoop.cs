// Stand-in for the Unity engine: the frame loop, the stand-in's one addition of its own (Unity
// runs the frames itself). run(seconds) plays the scene in real time, about 50 frames a second:
// each frame sets Time.deltaTime from the real time passed times Time.timeScale, fires due
// Invokes and coroutines, calls Update() on enabled MonoBehaviours of active GameObjects and sends
// OnTriggerEnter/Stay/Exit(Collider) to the GameObject of each active trigger SphereCollider. As
// in Unity, an exception thrown by any of these is logged and the loop goes on, and a timer that
// falls due on an inactive object is dropped. Real time, because the code paces attacks with the
// wall clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class FrameLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Scheduled> scheduled = new List<Scheduled>();
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static int frame = 0;

        /// <summary>Empties the scene: its objects, timers and trigger contacts.</summary>
        public static void reset()
        {
            objects.Clear();
            scheduled.Clear();
            touching.Clear();
            Time.timeScale = 1f;
        }

        /// <summary>Plays the scene for the given seconds of real time.</summary>
        public static void run(float seconds)
        {
            Stopwatch clock = Stopwatch.StartNew();
            double last = 0;
            while (clock.Elapsed.TotalSeconds < seconds)
            {
                Thread.Sleep(20);
                double now = clock.Elapsed.TotalSeconds;
                Time.deltaTime = (float)(now - last) * Time.timeScale;
                Time.time += Time.deltaTime;
                last = now;
                frame++;
                fireDue();
                foreach (GameObject go in objects.ToArray())
                {
                    foreach (Component c in go.components.ToArray())
                    {
                        MonoBehaviour mb = c as MonoBehaviour;
                        if (mb != null && mb.enabled && go.activeInHierarchy)
                        {
                            send(mb, "Update");
                        }
                    }
                }
                triggers();
            }
        }

        internal static MethodInfo method(Type type, string name, params Type[] args)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
                if (m != null)
                {
                    return m;
                }
            }
            return null;
        }

        static void send(Component c, string name, params object[] args)
        {
            MethodInfo m = method(c.GetType(), name, Array.ConvertAll(args, a => typeof(Collider)));
            if (m == null)
            {
                return;
            }
            try
            {
                m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        static void fireDue()
        {
            foreach (Scheduled s in scheduled.ToArray())
            {
                if (!scheduled.Contains(s) || Time.time < s.dueTime || frame < s.dueFrame)
                {
                    continue;
                }
                scheduled.Remove(s);
                if (!s.owner.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (s.routine != null)
                {
                    step(s);
                }
                else
                {
                    send(s.owner, s.invokeName);
                }
            }
        }

        /// <summary>Runs a coroutine to its next yield and schedules the rest.</summary>
        internal static void step(Scheduled s)
        {
            try
            {
                if (!s.routine.MoveNext())
                {
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return;
            }
            WaitForSeconds wait = s.routine.Current as WaitForSeconds;
            s.dueTime = Time.time + (wait == null ? 0 : wait.seconds);
            s.dueFrame = frame + 1;
            scheduled.Add(s);
        }

        internal static List<SphereCollider> colliders(bool isTrigger)
        {
            List<SphereCollider> list = new List<SphereCollider>();
            foreach (GameObject go in objects)
            {
                SphereCollider c = go.GetComponent<SphereCollider>();
                if (c != null && c.isTrigger == isTrigger && go.activeInHierarchy)
                {
                    list.Add(c);
                }
            }
            return list;
        }

        static void triggers()
        {
            List<SphereCollider> bodies = colliders(false);
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            foreach (SphereCollider trigger in colliders(true))
            {
                Rigidbody own = trigger.GetComponentInParent<Rigidbody>();
                foreach (SphereCollider body in bodies)
                {
                    if (own != null && own == body.GetComponentInParent<Rigidbody>())
                    {
                        continue;
                    }
                    if (Vector3.Distance(trigger.transform.position, body.transform.position) <= trigger.radius + body.radius)
                    {
                        now.Add((trigger, body));
                        sendAll(trigger, touching.Contains((trigger, body)) ? "OnTriggerStay" : "OnTriggerEnter", body);
                    }
                }
            }
            foreach ((Collider, Collider) pair in touching)
            {
                if (!now.Contains(pair) && pair.Item1.gameObject.activeInHierarchy)
                {
                    sendAll(pair.Item1, "OnTriggerExit", pair.Item2);
                }
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        static void sendAll(Collider trigger, string message, Collider other)
        {
            foreach (Component c in trigger.gameObject.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.enabled)
                {
                    send(mb, message, other);
                }
            }
        }
    }
}
