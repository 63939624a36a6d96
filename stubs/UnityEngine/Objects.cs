// Stand-in for the Unity engine (namespace UnityEngine): objects, components, behaviours and the
// transform, with only the members that the project's code calls (Unity 4 names). Unity does not
// run here; the frame loop in FrameLoop.cs drives these objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId = 0;
        int id = ++nextId;
        string _name = "";

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int GetInstanceID()
        {
            return id;
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public readonly Transform transform;
        public int layer;
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            FrameLoop.objects.Add(this);
        }

        public bool activeSelf
        {
            get { return active; }
        }

        internal bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Only the flag changes: unlike Unity, no OnEnable or OnDisable is sent.
            active = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            // Only Awake runs, and it runs at once even on an inactive object; Unity waits until
            // the object is active and also calls OnEnable and, before the first Update, Start,
            // which never run in this stub.
            MethodInfo awake = FrameLoop.method(typeof(T), "Awake");
            if (awake != null)
            {
                awake.Invoke(c, null);
            }
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components)
            {
                if (c is T)
                {
                    return c as T;
                }
            }
            return null;
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public Rigidbody rigidbody
        {
            get { return GetComponent<Rigidbody>(); }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInParent<T>() where T : class
        {
            for (Transform tr = transform; tr != null; tr = tr.parent)
            {
                T c = tr.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public Renderer renderer
        {
            get { return gameObject.renderer; }
        }

        public Rigidbody rigidbody
        {
            get { return gameObject.rigidbody; }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    /// <summary>A delayed call or a running coroutine, fired by the frame loop.</summary>
    internal class Scheduled
    {
        public MonoBehaviour owner;
        public string invokeName;
        public IEnumerator routine;
        public float dueTime;
        public int dueFrame;
    }

    public class Coroutine
    {
        internal Scheduled entry;
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Calls the named parameterless method of this component after sec of engine time.</summary>
        public void Invoke(string methodName, float sec)
        {
            FrameLoop.scheduled.Add(new Scheduled { owner = this, invokeName = methodName, dueTime = Time.time + sec });
        }

        public bool IsInvoking(string methodName)
        {
            return FrameLoop.scheduled.Exists(s => s.owner == this && s.invokeName == methodName);
        }

        public void CancelInvoke(string methodName)
        {
            FrameLoop.scheduled.RemoveAll(s => s.owner == this && s.invokeName == methodName);
        }

        /// <summary>Runs to the first yield at once; resumes after a WaitForSeconds, else next frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // A yielded Coroutine is not waited for in this stub, unlike Unity, which resumes the
            // caller only once that coroutine has finished.
            Scheduled entry = new Scheduled { owner = this, routine = routine };
            Coroutine co = new Coroutine { entry = entry };
            FrameLoop.step(entry);
            return co;
        }

        public void StopCoroutine(Coroutine co)
        {
            if (co != null)
            {
                FrameLoop.scheduled.Remove(co.entry);
            }
        }

        /// <summary>Stops coroutines started under that name: none is, here.</summary>
        public void StopCoroutine(string methodName)
        {
        }
    }

    public class Transform : Component
    {
        Vector3 _position;
        Transform _parent;
        readonly List<Transform> children = new List<Transform>();
        Vector3 facing = new Vector3(0, 0, 1);
        public Vector3 localScale = Vector3.one;

        /// <summary>World position; the children follow its moves (translation only).</summary>
        public Vector3 position
        {
            get { return _position; }
            set
            {
                Vector3 delta = value - _position;
                _position = value;
                foreach (Transform child in children)
                {
                    child.position = child.position + delta;
                }
            }
        }

        /// <summary>Setting it keeps the world position.</summary>
        public Transform parent
        {
            get { return _parent; }
            set
            {
                if (_parent != null)
                {
                    _parent.children.Remove(this);
                }
                _parent = value;
                if (value != null)
                {
                    value.children.Add(this);
                }
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>The unit facing on the ground plane; each child's offset turns with it.</summary>
        public Vector3 forward
        {
            get { return facing; }
            set
            {
                // Unlike Unity, which points the transform along the full vector, this stub drops
                // the vertical part, and a value with no ground-plane part leaves the facing as it
                // was.
                Vector3 dir = new Vector3(value.x, 0, value.z);
                if (dir.magnitude > 0)
                {
                    Vector3 old = facing;
                    facing = dir.normalized;
                    foreach (Transform child in children)
                    {
                        Vector3 o = child.position - _position;
                        child.position = _position + TransformDirection(new Vector3(o.x * old.z - o.z * old.x, o.y, o.z * old.z + o.x * old.x));
                    }
                }
            }
        }

        /// <summary>Turns a direction from local to world space by the facing.</summary>
        public Vector3 TransformDirection(Vector3 dir)
        {
            return new Vector3(dir.x * facing.z + dir.z * facing.x, dir.y, dir.z * facing.z - dir.x * facing.x);
        }
    }
}
