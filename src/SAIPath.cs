/*
 * Walks a unit in a straight horizontal line toward a target point. moveLine or
 * startPathFindingAndMove sets the target, Update advances at speed each frame, and onArrive fires
 * once the unit is within endReachedDistance. Pausing or clearing canMove freezes the walk without
 * ending it, while stopPathFinding ends it with no callback.
 */
using System.Collections;
using UnityEngine;
using Toolkit;

/// <summary>
/// Walks the unit to a point at speed. The stand-in world has no navigation graph, so a path is
/// the straight line to the point.
/// </summary>
public class SAIPath : MonoBehaviour
{
    public float speed = 1f;
    public float endReachedDistance = 0.5f;
    public Vector3 offsetPos = Vector3.zero;
    public bool canMove = true;
    Callback onCompletePath;
    Callback onMove;
    Callback onArrive;
    Vector3 targetPos;
    bool isWalking = false;
    bool isPause = false;

    public bool targetReached
    {
        get { return !isWalking; }
    }

    public void init(Callback onCompletePath, Callback onMove, Callback onArrive)
    {
        this.onCompletePath = onCompletePath;
        this.onMove = onMove;
        this.onArrive = onArrive;
    }

    public void moveLine(Vector3 pos)
    {
        targetPos = pos + offsetPos;
        isWalking = true;
        if (onMove != null)
        {
            onMove(targetPos);
        }
    }

    public void startPathFindingAndMove(Vector3 pos)
    {
        if (onCompletePath != null)
        {
            // Reports a two-point path, from the current position to the offset target.
            onCompletePath(new ArrayList { transform.position, pos + offsetPos });
        }
        moveLine(pos);
    }

    /// <summary>Drops the walk with no callback.</summary>
    public void stopPathFinding()
    {
        isWalking = false;
    }

    public void pause()
    {
        isPause = true;
    }

    public void regain()
    {
        isPause = false;
    }

    void Update()
    {
        if (!isWalking || isPause || !canMove)
        {
            return;
        }
        Vector3 dir = targetPos - transform.position;
        dir.y = 0;
        float step = speed * Time.deltaTime;
        // Within one step the unit moves the whole remaining distance instead of overshooting.
        transform.position = dir.magnitude <= step ? transform.position + dir : transform.position + dir.normalized * step;
        Utl.RotateTowards(transform, dir);
        // Arrival ignores height; with the default 0.5, the unit stops up to half a unit short of
        // the target.
        if (Vector3.Distance(transform.position, new Vector3(targetPos.x, transform.position.y, targetPos.z)) <= endReachedDistance)
        {
            isWalking = false;
            if (onArrive != null)
            {
                onArrive(targetPos);
            }
        }
    }
}
