// Stand-in for the Unity engine (namespace UnityEngine): bodies, sphere colliders, the ray cast,
// and the rendering parts (renderer, material, shader, camera) as plain holders of their values:
// nothing is drawn here.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public static class Physics
    {
        /// <summary>
        /// True when the segment from origin along dir passes within the radius of an active
        /// non-trigger SphereCollider whose layer is in the mask.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, int layerMask)
        {
            Vector3 d = dir.normalized;
            foreach (SphereCollider c in FrameLoop.colliders(false))
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                Vector3 to = c.transform.position - origin;
                float along = to.x * d.x + to.y * d.y + to.z * d.z;
                along = along < 0 ? 0 : (along > maxDistance ? maxDistance : along);
                if (Vector3.Distance(origin + d * along, c.transform.position) <= c.radius)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public class Texture : Object
    {
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public Texture mainTexture;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetColor(string propertyName, Color color)
        {
            values[propertyName] = color;
        }

        public Color GetColor(string propertyName)
        {
            return (Color)values[propertyName];
        }

        public void SetFloat(string propertyName, float value)
        {
            values[propertyName] = value;
        }

        public float GetFloat(string propertyName)
        {
            return (float)values[propertyName];
        }
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
    }
}
