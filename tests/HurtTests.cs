/*
 * Checks the damage path through onHurt between a leader and a monster. Each hit reads the
 * target's HP before and after the hit and returns the difference. xUnit creates a new instance
 * for each test, so the constructor gives every test a fresh scene. In that scene the leader has
 * no crit chance and the monster can take many hits. Combo and hurt counters are read from
 * CLBattle.self.result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Toolkit;
using Xunit;
using static Units;

public class HurtTests
{
    /// <summary>
    /// Set for each test instance by the constructor.
    /// </summary>
    CLRole monster;
    CLRole leader;

    /// <summary>A leader that never crits against a monster with room for many hits.</summary>
    public HurtTests()
    {
        leader = leaderAndMonster(out monster);
        // With crit at zero, damage varies only by the random roll.
        MapEx.setInt2Bytes(leader.finalData, "mCrit", 0);
        // 100000 HP, both maximum and current, so repeated hits never kill the monster.
        MapEx.setInt2Bytes(monster.finalData, "mHP", 100000);
        MapEx.setInt2Bytes(monster.finalData, "mCurrHP", 100000);
    }

    /// <summary>
    /// Returns the HP the target lost; fall and knockback stay off.
    /// </summary>
    int hit(CLRole target, Hashtable skill, int subIndex, CLRole attacker)
    {
        int before = hp(target);
        target.onHurt(skill, subIndex, false, false, attacker);
        return before - hp(target);
    }

    /// <summary>
    /// By default the leader hits the monster with a normal attack.
    /// </summary>
    int hit(Hashtable skill = null, int subIndex = 0)
    {
        return hit(monster, skill, subIndex, leader);
    }

    static int result(string key)
    {
        return MapEx.getBytes2Int(CLBattle.self.result, key);
    }

    [Fact]
    public void Job08_HitDealsDamageShowsItAndCountsCombosAndHurts()
    {
        int dealt = 0;
        string log = Units.log(() => dealt = hit());
        // 132 attack - 20 defence, rolled down to 95% at the most
        Assert.InRange(dealt, 106, 112);
        Assert.Contains("monster -" + dealt, log);
        Assert.Contains("effect effect_hit2", log);
        // The monster records who hit it last, and its own hurt count goes up.
        Assert.Same(leader, monster.mAttacker);
        Assert.Equal(1, monster.hurtTimes);
        hit();
        // Two leader hits make a combo of 2, which is also the best so far, and the leader has not
        // been hurt.
        Assert.Equal(new[] { 2, 2, 0 }, new[] { result("currAttackTimes"), result("maxAttackTimes"), result("hurtTimes") });
        // a hit on the leader ends the combo and counts as hurt; the best combo stays
        hit(leader, null, 0, monster);
        Assert.Equal(new[] { 0, 2, 1 }, new[] { result("currAttackTimes"), result("maxAttackTimes"), result("hurtTimes") });
    }

    [Fact]
    public void Job08_DamageFormulaWithDefReduceSkillRatesAndSubStages()
    {
        MapEx.setInt2Bytes(monster.finalData, "mDefReduce", 5000);
        // 132 - 20 - 5000 / 1000
        Assert.InRange(hit(), 101, 107);
        MapEx.setInt2Bytes(leader.finalData, "mSkillAttAdd", 20000);
        // skill1: 107 * (150 + 20) / 100
        Assert.InRange(hit(leader.skill1, 0), 172, 182);
        // sub stages: skill1 * 2 + Lev / 5 * 0.08, skill2 (130 + 20)% * 2.1, skill3 (140 + 20)% * 2.1, skill4 (200 + 20)% * 2.2
        Assert.InRange(hit(leader.skill1, 1), 345, 364);
        Assert.InRange(hit(leader.skill2, 1), 321, 338);
        Assert.InRange(hit(leader.skill3, 1), 342, 360);
        Assert.InRange(hit(leader.skill4, 1), 492, 518);
        // a defender's skill takes DamageRate2: (90 - 30) * 120%
        Assert.InRange(hit(leader, monster.skill1, 0, monster), 68, 72);
    }

    [Fact]
    public void Job08_CritAgainstResistCritAndTheRollRange()
    {
        MapEx.setInt2Bytes(leader.finalData, "mCrit", 100000);
        // A guaranteed crit scales the normal 106–112 by 1.5 to about 159–168.
        string log = Units.log(() => Assert.InRange(hit(), 159, 168));
        Assert.Contains("(crit)", log);
        // ResistCrit as high as the crit chance cancels the crit, so damage returns to the normal
        // range.
        monster.attrBase["ResistCrit"] = NumEx.int2Bio(100000);
        HashSet<int> rolls = new HashSet<int>();
        for (int i = 0; i < 30; i++)
        {
            rolls.Add(hit());
        }
        Assert.All(rolls, dealt => Assert.InRange(dealt, 106, 112));
        // More than one distinct value in 30 hits shows that the roll varies.
        Assert.True(rolls.Count > 1);
        // a result below zero becomes 1 before the roll: never a heal
        MapEx.setInt2Bytes(monster.finalData, "mDefense", 1000);
        Assert.Equal(1, hit());
    }

    [Fact]
    public void Job08_GuideModeKeepsTheLeaderAliveAndDeathRunsOnce()
    {
        // With 1 HP left, any hit brings the leader to zero.
        MapEx.setInt2Bytes(leader.finalData, "mCurrHP", 1);
        SCfg.self.isGuidMode = true;
        // In guide mode the hit takes HP to zero but the leader does not die.
        Assert.True(leader.onHurt(null, 0, false, false, monster));
        Assert.Equal(0, hp(leader));
        Assert.False(leader.isDead);
        SCfg.self.isGuidMode = false;
        string log = Units.log(() =>
        {
            Assert.True(leader.onHurt(null, 0, false, false, monster));
            // A second hit on the dead leader returns false, and a later onDead call does not play
            // the death sound again: splitting on it gives 2 parts, so it occurred exactly once.
            Assert.False(leader.onHurt(null, 0, false, false, monster));
            leader.onDead();
        });
        Assert.True(leader.isDead);
        Assert.Equal(2, log.Split("sound hero_dead").Length);
    }

    [Fact]
    public void Job08_InvincibilityAndDamageOverTime()
    {
        leader.setInvincible(0.1f);
        Assert.False(leader.onHurt(null, 0, false, false, monster));
        // During the invincibility, damage over time also leaves HP at 2200.
        leader.onHurtHP(50, null);
        Assert.Equal(2200, hp(leader));
        // 0.2 s outlasts the 0.1 s invincibility.
        FrameLoop.run(0.2f);
        string log = Units.log(() => leader.onHurtHP(50, null));
        Assert.Equal(2150, hp(leader));
        Assert.Contains("leader -50", log);
    }

    [Fact]
    public void Job08_HitKnockbackKnockdownAndStun()
    {
        // a monster whose rigidity is below the hero's stiffness always staggers
        monster.attrBase["Rigidity"] = NumEx.int2Bio(0);
        // Knockback without a fall plays the hit action and pushes the monster from x = 1.5 past
        // 1.7.
        monster.onHurt(null, 0, false, true, leader);
        Assert.Equal(SRoleAction.Action.hit, monster.roleAction.currAction);
        FrameLoop.run(0.3f);
        Assert.True(monster.transform.position.x > 1.7f);

        // A fall plays drop and sets the fall state; after the clip ends, doGetUp is scheduled.
        monster.onHurt(null, 0, true, false, leader);
        Assert.Equal(SRoleAction.Action.drop, monster.roleAction.currAction);
        Assert.Equal(CLRole.State.fall, monster.mState);
        FrameLoop.run(SRoleAction.clipLength + 0.1f);
        Assert.True(monster.IsInvoking("doGetUp"));

        // The monster's skill1 stuns the leader, shows the dizzy effect and schedules its release.
        string log = Units.log(() => leader.onHurt(monster.skill1, 0, false, false, monster));
        Assert.Equal(SRoleAction.Action.dizzy, leader.roleAction.currAction);
        Assert.Contains("effect effect_dizzy", log);
        Assert.True(leader.IsInvoking("releaseDizzy"));
    }
}
