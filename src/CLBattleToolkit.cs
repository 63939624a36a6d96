using System.Collections;
using UnityEngine;

/// <summary>
/// Target choice in the battle. A unit's enemies are the living units of the other side:
/// CLBattle's defense for an attacker, its offense for a defender.
/// </summary>
public static class CLBattleToolkit
{
    static ArrayList enemies(bool isOffense)
    {
        ArrayList list = new ArrayList();
        foreach (SUnit unit in isOffense ? CLBattle.self.defense : CLBattle.self.offense)
        {
            if (!unit.isDead)
            {
                list.Add(unit);
            }
        }
        return list;
    }

    /// <summary>The nearest enemy within radius, that is also within maxDisOfLeader of the leader when that is above 0.</summary>
    static SUnit nearest(SUnit unit, float radius, float maxDisOfLeader)
    {
        SUnit target = null;
        float min = radius;
        foreach (SUnit one in enemies(unit.isOffense))
        {
            float dis = Vector3.Distance(unit.transform.position, one.transform.position);
            if (dis <= min && (maxDisOfLeader <= 0 || Vector3.Distance(SCfg.self.player.transform.position, one.transform.position) <= maxDisOfLeader))
            {
                min = dis;
                target = one;
            }
        }
        return target;
    }

    public static SUnit getNearestTarget(SUnit unit, float radius)
    {
        return nearest(unit, radius, 0);
    }

    public static SUnit getTarget4Leader(SUnit unit, float radius)
    {
        return nearest(unit, radius, 0);
    }

    public static SUnit getTarget4Defense(SUnit unit, float radius)
    {
        return nearest(unit, radius, 0);
    }

    public static SUnit getNearestTarget4Follower(SUnit unit, float radius, float maxDisOfLeader)
    {
        return nearest(unit, radius, maxDisOfLeader);
    }

    /// <summary>All enemies of the given side within radius of the point.</summary>
    public static ArrayList getTargets(Transform tr, float radius, bool isOffense)
    {
        ArrayList list = new ArrayList();
        foreach (SUnit one in enemies(isOffense))
        {
            if (Vector3.Distance(tr.position, one.transform.position) <= radius)
            {
                list.Add(one);
            }
        }
        return list;
    }
}
