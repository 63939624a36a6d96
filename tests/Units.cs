using System;
using System.IO;
using UnityEngine;
using Toolkit;

/// <summary>The tests' scenes: units built as the example builds them, and what the battle logs.</summary>
public static class Units
{
    /// <summary>A PVE scene with a leader at the origin that does not fight by itself, and a monster beside it.</summary>
    public static CLRole leaderAndMonster(out CLRole monster, int monsterGid = 2001, float monsterDistance = 1.5f)
    {
        CLRole leader = leaderAlone();
        monster = Scene.unit("monster", new Vector3(monsterDistance, 0, 0));
        monster.init(monsterGid, 0, 1, false, false);
        CLBattle.self.defense.Add(monster);
        return leader;
    }

    /// <summary>A new PVE scene with the leader's unit at the origin, not yet initialised.</summary>
    public static CLRole leaderUnit()
    {
        Scene.build();
        SCfg.self.mode = SCfg.GameMode.battlePVE;
        CLRole leader = Scene.unit("leader", Vector3.zero);
        SCfg.self.player = leader;
        return leader;
    }

    public static CLRole leaderAlone()
    {
        CLRole leader = leaderUnit();
        leader.init(1, 0, 1, true, true);
        CLBattle.self.offense.Add(leader);
        return leader;
    }

    public static int stat(CLRole role, string key)
    {
        return MapEx.getBytes2Int(role.finalData, key);
    }

    public static int hp(CLRole role)
    {
        return stat(role, "mCurrHP");
    }

    /// <summary>What the action logs.</summary>
    public static string log(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter writer = new StringWriter();
        Console.SetOut(writer);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return writer.ToString();
    }
}
