/*
 * Moves a unit in two ways that can run in the same frame: a steady walk along its facing at
 * forwardSpeed, and a horizontal flight of a set distance whose height follows a parabola. During
 * a flight, onMoving is called every frame and onFinish once at the end.
 */
using UnityEngine;
using Toolkit;

/// <summary>Moves the unit along its facing, or flies it out a distance with a hop.</summary>
public class MyTween : MonoBehaviour
{
    float forwardSpeed = 0;
    Vector3 flyDir;
    float flyDis;
    float flySpeed;
    float flyHeight;
    float flown;
    float baseY;
    Callback onMoving;
    Callback onFinish;
    bool isFlying = false;

    public void moveForward(float speed)
    {
        forwardSpeed = speed;
    }

    public void stopMoveForward()
    {
        forwardSpeed = 0;
    }

    public void flyout(Vector3 dir, float dis, float speed, float height, Callback onMoving, Callback onFinish, bool isWorldSpace)
    {
        // Stopping first drops any flight in progress back to its base height, so the baseY read
        // below is the ground level rather than a mid-hop height.
        stop();
        dir.y = 0;
        flyDir = dir.normalized;
        flyDis = dis;
        flySpeed = speed;
        flyHeight = height;
        flown = 0;
        baseY = transform.position.y;
        this.onMoving = onMoving;
        this.onFinish = onFinish;
        // A zero or negative distance or speed makes no flight and calls onFinish at once.
        isFlying = dis > 0 && speed > 0;
        if (!isFlying && onFinish != null)
        {
            onFinish(this);
        }
    }

    public void flyout(Vector3 from, Vector3 to, float dis, float speed, float height, Callback onMoving, Callback onFinish, bool isWorldSpace)
    {
        flyout(to - from, dis, speed, height, onMoving, onFinish, isWorldSpace);
    }

    /// <summary>Ends a flyout with no callback.</summary>
    public void stop()
    {
        if (isFlying)
        {
            isFlying = false;
            transform.position = new Vector3(transform.position.x, baseY, transform.position.z);
        }
    }

    void Update()
    {
        if (forwardSpeed > 0)
        {
            transform.position = transform.position + transform.forward * (forwardSpeed * Time.deltaTime);
        }
        if (!isFlying)
        {
            return;
        }
        float step = flySpeed * Time.deltaTime;
        // Clamps the last step so that flown lands exactly on flyDis: with 0.5 left, a 1.0 step
        // becomes 0.5.
        step = flown + step > flyDis ? flyDis - flown : step;
        flown += step;
        float t = flown / flyDis;
        Vector3 pos = transform.position + flyDir * step;
        // The hop peaks at t 0.5, where 4·t·(1-t) is 1, so the unit rises by flyHeight; at t 0 and
        // t 1 it is on baseY.
        pos.y = baseY + flyHeight * 4 * t * (1 - t);
        transform.position = pos;
        if (onMoving != null)
        {
            onMoving(this);
        }
        if (flown >= flyDis)
        {
            isFlying = false;
            if (onFinish != null)
            {
                onFinish(this);
            }
        }
    }
}
