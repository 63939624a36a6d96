using System.Collections;
using UnityEngine;
using Toolkit;
using Xunit;

public class BattleTests
{
    /// <summary>A scene with a leader at the origin that does not fight by itself, and a monster beside it.</summary>
    public static CLRole leaderAndMonster(out CLRole monster, int monsterGid = 2001, float monsterDistance = 1.5f)
    {
        Scene.build();
        SCfg.self.mode = SCfg.GameMode.battlePVE;
        CLRole leader = Scene.unit("leader", Vector3.zero);
        SCfg.self.player = leader;
        leader.init(1, 0, 1, true, true);
        CLBattle.self.offense.Add(leader);
        monster = Scene.unit("monster", new Vector3(monsterDistance, 0, 0));
        monster.init(monsterGid, 0, 1, false, false);
        CLBattle.self.defense.Add(monster);
        return leader;
    }

    static int hp(CLRole role)
    {
        return MapEx.getBytes2Int(role.finalData, "mCurrHP");
    }

    [Fact]
    public void Job06_DoAttackPlaysTheScriptedAttackWhoseHitPointHurtsTheTarget()
    {
        CLRole monster;
        CLRole leader = leaderAndMonster(out monster);
        FrameLoop.run(0.05f);
        monster.doAttack();
        Assert.Equal(SRoleAction.Action.attack, monster.roleAction.currAction);
        Assert.Equal(hp(leader), MapEx.getBytes2Int(leader.finalData, "mHP"));
        FrameLoop.run(SRoleAction.clipLength * 0.75f);
        Assert.InRange(hp(leader), 1, MapEx.getBytes2Int(leader.finalData, "mHP") - 1);
    }
}
