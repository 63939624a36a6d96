/*
 * Passes a unit's trigger contacts to the callbacks given to init, and lets the sphere's radius
 * change and later return. Contacts that arrive before init are dropped.
 */
using UnityEngine;
using Toolkit;

/// <summary>
/// The unit's alert range: a trigger SphereCollider on the same object, whose enter, stay and exit
/// go to the callbacks given to init.
/// </summary>
public class SRoleTrigger : MonoBehaviour
{
    Callback onEnter;
    Callback onStay;
    Callback onExit;
    /// <summary>
    /// -1 means unrecorded. Only the first init that finds a sphere stores the radius, so a later
    /// init after setColliderSize keeps the original.
    /// </summary>
    float defaultRadius = -1;

    public SphereCollider sphere
    {
        get { return GetComponent<SphereCollider>(); }
    }

    public void init(Callback onEnter, Callback onStay, Callback onExit)
    {
        this.onEnter = onEnter;
        this.onStay = onStay;
        this.onExit = onExit;
        if (defaultRadius < 0 && sphere != null)
        {
            defaultRadius = sphere.radius;
        }
    }

    public void setColliderSize(int radius)
    {
        sphere.radius = radius;
    }

    public void resetCooliderSize()
    {
        // Without a recorded radius, the sphere stays as it is.
        if (defaultRadius >= 0)
        {
            sphere.radius = defaultRadius;
        }
    }

    /// <summary>
    /// Virtual so SRoleForward can count obstacles and then call this.
    /// </summary>
    public virtual void OnTriggerEnter(Collider collider)
    {
        if (onEnter != null)
        {
            onEnter(collider);
        }
    }

    public void OnTriggerStay(Collider collider)
    {
        if (onStay != null)
        {
            onStay(collider);
        }
    }

    public virtual void OnTriggerExit(Collider collider)
    {
        if (onExit != null)
        {
            onExit(collider);
        }
    }
}
