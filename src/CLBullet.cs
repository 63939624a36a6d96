/*
 * Bullet fired by CLEjector.fire. Each frame it chases its target's current position. Once it is
 * within one step, it lands on the target, records it as hitTarget, hides itself and passes itself
 * to onHit.
 */
using System.Collections;
using UnityEngine;
using Toolkit;

/// <summary>A bullet that flies to its target, hits it and hides.</summary>
public class CLBullet : MonoBehaviour
{
    public const float speed = 10f;
    public Hashtable attr;
    public Hashtable data;
    public SUnit4Lua hitTarget;
    public SUnit target;
    public Callback onHit;

    void Update()
    {
        Vector3 dir = target.transform.position - transform.position;
        float step = speed * Time.deltaTime;
        // At speed 10 with 0.1 s frames, a step is 1 unit, and a target nearer than that is
        // reached this frame.
        if (dir.magnitude > step)
        {
            transform.position = transform.position + dir.normalized * step;
            return;
        }
        transform.position = target.transform.position;
        hitTarget = (SUnit4Lua)target;
        gameObject.SetActive(false);
        if (onHit != null)
        {
            onHit(this);
        }
    }
}
