using System;
using System.Collections;
using UnityEngine;
using Toolkit;

/// <summary>
/// The start: does the engine's part of a battle. It builds the scene and three units, the leader
/// from server data and two monsters from config, runs the frames for a while and prints how the
/// battle stands. Once the units are placed, it sets the leader going.
/// </summary>
public static class Program
{
    public const float battleSeconds = 20f;

    /// <summary>The leader as the server sends it: gid and level, its config and one equipment entry.</summary>
    public static Hashtable leaderData(int gid, int lev)
    {
        Hashtable data = new Hashtable();
        data["gid"] = NumEx.int2Bio(gid);
        data["lev"] = NumEx.int2Bio(lev);
        data["attr"] = CLDBCfg.getCfgData("getRoleByGIDAndLev2", gid, lev);
        Hashtable attrBase = MapEx.getMap((Hashtable)data["attr"], "base");
        for (int i = 1; i <= 4; i++)
        {
            data["skill" + i] = CLDBCfg.getCfgData("getSkillByGIDAndLev2", MapEx.getBytes2Int(attrBase, "Skill" + i), 1);
        }
        Hashtable vals = new Hashtable();
        vals["Att"] = NumEx.int2Bio(30);
        vals["Def"] = NumEx.int2Bio(10);
        vals["Hp"] = NumEx.int2Bio(300);
        Hashtable equip = new Hashtable();
        equip["vals"] = vals;
        data["equip1"] = equip;
        return data;
    }

    public static void Main(string[] args)
    {
        Scene.build();
        SCfg.self.mode = SCfg.GameMode.battlePVE;
        CLBattle.self.isAutoBattle = true;

        CLRole leader = Scene.unit("leader", Vector3.zero);
        SCfg.self.player = leader;
        SCfg.self.mLookatTarget.parent = leader.transform;
        leader.init(leaderData(1, 5), true, true);
        CLBattle.self.offense.Add(leader);

        CLRole monster = Scene.unit("monster", new Vector3(4, 0, 3));
        monster.init(2001, 0, 3, false, false);
        CLRole archer = Scene.unit("archer", new Vector3(-4, 0, 3.5f));
        archer.init(2002, 0, 3, false, false);
        CLBattle.self.defense.Add(monster);
        CLBattle.self.defense.Add(archer);
        leader.doSearchTarget();

        FrameLoop.run(battleSeconds);

        foreach (CLRole role in new CLRole[] { leader, monster, archer })
        {
            Console.WriteLine(PStr.b().a(role.name).a(": HP ").a(MapEx.getBytes2Int(role.finalData, "mCurrHP")).a("/").a(MapEx.getBytes2Int(role.finalData, "mHP"))
                .a(RolePool.units.Contains(role) ? ", died and pooled" : (role.isDead ? ", dead" : ", alive")).e());
        }
        Hashtable result = CLBattle.self.result;
        Console.WriteLine(PStr.b().a("combo ").a(MapEx.getBytes2Int(result, "currAttackTimes")).a(", best combo ").a(MapEx.getBytes2Int(result, "maxAttackTimes"))
            .a(", leader hurt ").a(MapEx.getBytes2Int(result, "hurtTimes")).a(" times").e());
    }
}
