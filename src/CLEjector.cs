using System.Collections;
using UnityEngine;
using Toolkit;

/// <summary>Fires the unit's bullets from where it stands.</summary>
public class CLEjector : MonoBehaviour
{
    /// <summary>Fires one bullet at the target; onHit gets the bullet when it reaches it.</summary>
    public void fire(int num, int times, int angle, SUnit4Lua attacker, SUnit target, Hashtable bulletAttr, Hashtable data, Callback onHit)
    {
        if (target == null)
        {
            return;
        }
        CLBullet bullet = new GameObject("bullet").AddComponent<CLBullet>();
        bullet.transform.position = transform.position;
        bullet.attr = bulletAttr;
        bullet.data = data;
        bullet.target = target;
        bullet.onHit = onHit;
    }
}
