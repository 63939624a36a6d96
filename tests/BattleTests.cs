using System.Collections;
using UnityEngine;
using Toolkit;
using Xunit;

public class BattleTests
{
    [Fact]
    public void Job06_DoAttackPlaysTheScriptedAttackWhoseHitPointHurtsTheTarget()
    {
        CLRole monster;
        CLRole leader = Units.leaderAndMonster(out monster);
        FrameLoop.run(0.05f);
        monster.doAttack();
        Assert.Equal(SRoleAction.Action.attack, monster.roleAction.currAction);
        Assert.Equal(Units.hp(leader), MapEx.getBytes2Int(leader.finalData, "mHP"));
        FrameLoop.run(SRoleAction.clipLength * 0.75f);
        Assert.InRange(Units.hp(leader), 1, MapEx.getBytes2Int(leader.finalData, "mHP") - 1);
    }
}
