/*
 * Drives the battle roles end to end in xUnit facts: each builds a leader and a monster through
 * the Units helpers, plays the scene with FrameLoop.run in real seconds, and checks hit points,
 * mana, actions, targets and log text. Time.timeScale is raised where a test needs several seconds
 * of engine time in a short run. Log output, such as the sound names SoundEx writes, is captured
 * with Units.log and matched as text. Several tests begin with a short run so that the trigger
 * contacts and the first Update have happened before the test acts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Toolkit;
using Xunit;
using static Units;

public class BattleTests
{
    [Fact]
    public void Job06_DoAttackPlaysTheScriptedAttackWhoseHitPointHurtsTheTarget()
    {
        CLRole monster;
        CLRole leader = leaderAndMonster(out monster);
        FrameLoop.run(0.05f);
        monster.doAttack();
        Assert.Equal(SRoleAction.Action.attack, monster.roleAction.currAction);
        // The attack does not hurt at once: the leader keeps all 2200 hit points until the clip
        // reaches its hit point.
        Assert.Equal(2200, hp(leader));
        // the next attack waits for AttackSpeed
        monster.doAttack();
        // The second call comes before AttackSpeed has passed, so it is put off as an Invoke of
        // doAttack instead of being played.
        Assert.True(monster.IsInvoking("doAttack"));
        FrameLoop.run(SRoleAction.clipLength * 0.75f);
        // Three quarters of a clip is enough for the hit point to pass, so the leader ends up
        // between 1 and 2199.
        Assert.InRange(hp(leader), 1, 2199);
    }

    [Fact]
    public void Job06_MonsterFindsApproachesAndAttacksTheNearestLivingEnemy()
    {
        CLRole monster;
        CLRole leader = leaderAndMonster(out monster, 2001, 6);
        // A dead enemy nearer the monster and a living one farther off join the offense; neither
        // may draw the monster's attack.
        CLRole dead = Scene.unit("dead", new Vector3(5, 0, 0));
        dead.init(1, 0, 1, true, true);
        dead.isDead = true;
        CLBattle.self.offense.Add(dead);
        CLRole far = Scene.unit("far", new Vector3(13, 0, 0));
        far.init(1, 0, 1, true, true);
        CLBattle.self.offense.Add(far);
        SCfg.self.player = leader;
        // At scale 3, the 1.5 s of real time is about 4.5 s of engine time, enough to close in and
        // strike.
        Time.timeScale = 3;
        FrameLoop.run(1.5f);
        Assert.Null(dead.mAttacker);
        Assert.Null(far.mAttacker);
        Assert.Same(monster, leader.mAttacker);
        Assert.True(hp(leader) < 2200);
    }

    [Fact]
    public void Job06_AutoSkillsPayManaAndPickFarSkills()
    {
        CLRole monster;
        CLRole leader = leaderAndMonster(out monster, 2001, 5);
        CLBattle.self.isAutoBattle = true;
        leader.resetCanPlaySkill();
        // no target in range: skill 3 reaches it from afar and costs 40 mana
        leader.doAttack();
        Assert.Equal(SRoleAction.Action.skill3, leader.roleAction.currAction);
        Assert.Equal(160, stat(leader, "mCurrLan"));
        Assert.Same(leader.skill3, leader.currSkill);

        // clean then init rebuilds the leader before the next case.
        leader.clean();
        leader.init(1, 0, 1, true, true);
        monster.transform.position = new Vector3(1.5f, 0, 0);
        leader.mTargets.Add(monster);
        leader.resetCanPlaySkill();
        // a target at hand: skill 3 is too close, the choice goes on to skill 4
        leader.doAttack();
        Assert.Equal(SRoleAction.Action.skill4, leader.roleAction.currAction);
        Assert.Equal(140, stat(leader, "mCurrLan"));

        leader.clean();
        leader.init(1, 0, 1, true, true);
        // With 10 mana the leader can afford no skill, so the choice falls to a plain attack.
        MapEx.setInt2Bytes(leader.finalData, "mCurrLan", 10);
        leader.mTargets.Add(monster);
        leader.resetCanPlaySkill();
        // without mana the leader attacks
        leader.doAttack();
        Assert.Equal(SRoleAction.Action.attack, leader.roleAction.currAction);
    }

    [Fact]
    public void Job06_InAutoBattleTheLeaderPlaysASkillByItselfOnceDoSkillRateHasPassed()
    {
        CLRole monster;
        CLRole leader = leaderAndMonster(out monster);
        CLBattle.self.isAutoBattle = true;
        // skills unlock at 3 s of engine time, mana comes back at 5 s
        Time.timeScale = 2;
        // At double speed, 1.2 s is about 2.4 s of engine time, short of the 3 s unlock, so no
        // skill sound plays and mana stays 200.
        Assert.DoesNotContain("sound skill", Units.log(() => FrameLoop.run(1.2f)));
        Assert.Equal(200, stat(leader, "mCurrLan"));
        // With 1.1 s more, about 4.6 s have passed, beyond the unlock, so a skill plays and mana
        // drops.
        Assert.Contains("sound skill", Units.log(() => FrameLoop.run(1.1f)));
        Assert.True(stat(leader, "mCurrLan") < 200);
    }

    [Fact]
    public void Job06_OneCallOfTheLeaderTriesEachSkillOnceGoingOnFromTheLastCall()
    {
        CLRole monster;
        CLRole leader = leaderAndMonster(out monster);
        CLBattle.self.isAutoBattle = true;
        leader.resetCanPlaySkill();
        HashSet<int> played = new HashSet<int>();
        for (int i = 0; i < 4; i++)
        {
            // Each call goes on from the skill the last call returned, so four calls with no
            // target give each of the four once.
            played.Add(leader.getCanPlaySkill(null));
        }
        Assert.Equal(new HashSet<int> { 1, 2, 3, 4 }, played);
        // the monster 1.5 away is too close for skill 3: the other three come in turn
        played.Clear();
        for (int i = 0; i < 3; i++)
        {
            played.Add(leader.getCanPlaySkill(monster));
        }
        Assert.Equal(new HashSet<int> { 1, 2, 4 }, played);
        // With skills 1 to 3 unplayable, the search ends on 4 wherever it starts.
        leader.skill1["canPlay"] = leader.skill2["canPlay"] = leader.skill3["canPlay"] = false;
        Assert.Equal(4, leader.getCanPlaySkill(null));
    }

    [Fact]
    public void Job06_FollowersKeepToTheLeaderAndMonstersRoam()
    {
        CLRole monster;
        CLRole leader = leaderAndMonster(out monster, 2001, 20);
        CLBattle.self.isAutoBattle = true;
        CLRole follower = Scene.unit("follower", new Vector3(-10, 0, 0));
        follower.init(1, 0, 1, true, false);
        CLBattle.self.offense.Add(follower);
        Assert.True(follower.isGotoLeader);
        Assert.Equal(8f, follower.aiPath.speed);

        CLRole near = Scene.unit("near", new Vector3(5, 0, 0));
        near.init(1, 0, 1, true, false);
        // the monster is within the follower's trigger radius but too far from the leader
        monster.transform.position = new Vector3(12, 0, 0);
        Assert.Null(near.doSearchTarget());
        monster.transform.position = new Vector3(6, 0, 0);
        // The state is set back to idel so the second search starts like the first.
        near.mState = CLRole.State.idel;
        Assert.Same(monster, near.doSearchTarget());

        // A monster 40 away finds no one and sets off to roam: it is moving and has not reached
        // its path's end.
        monster.transform.position = new Vector3(40, 0, 0);
        monster.mState = CLRole.State.idel;
        Assert.Null(monster.doSearchTarget());
        Assert.True(monster.isMovingSomeWhere);
        Assert.False(monster.aiPath.targetReached);
    }

    [Fact]
    public void Job06_InAutoBattleTheLeaderThatFindsNoMonsterGoesOnToTheNearestAndHurtsIt()
    {
        CLRole monster;
        CLRole leader = leaderAndMonster(out monster, 2001, 14);
        CLBattle.self.isAutoBattle = true;
        // The monster is held in place, so only the leader's own approach can bring it into reach.
        monster.aiPath.canMove = false;
        // At scale 4, 1.5 s of real time is about 6 s of engine time to walk over and strike.
        Time.timeScale = 4;
        leader.doSearchTarget();
        FrameLoop.run(1.5f);
        Assert.True(hp(monster) < 1200);
    }

    [Fact]
    public void Job07_AlertRangeFillsAndEmptiesTheTargetsAndStartsTheAttack()
    {
        CLRole monster;
        CLRole leader = leaderAndMonster(out monster, 2001, 10);
        CLBattle.self.isAutoBattle = true;
        monster.aiPath.canMove = false;
        FrameLoop.run(0.05f);
        // 1.5 is inside the leader's trigger radius of 2, so the next frames send OnTriggerEnter,
        // which adds the target and schedules doAttack.
        monster.transform.position = new Vector3(1.5f, 0, 0);
        FrameLoop.run(0.1f);
        Assert.True(leader.mTargets.Contains(monster));
        Assert.True(leader.IsInvoking("doAttack"));
        // At 10 away the contact ends, and OnTriggerExit removes the monster from the targets.
        monster.transform.position = new Vector3(10, 0, 0);
        FrameLoop.run(0.1f);
        Assert.Empty(leader.mTargets);
    }

    [Fact]
    public void Job09_TheDeadLeaveTheBattleEveryoneIsToldTheLeaderAsksForRelive()
    {
        CLRole monster;
        CLRole leader = leaderAndMonster(out monster);
        CLRole other = Scene.unit("other", new Vector3(-1.5f, 0, 0));
        other.init(2001, 0, 1, false, false);
        CLBattle.self.defense.Add(other);
        // The look-at target is parented to the leader so that the test can see it moved back
        // under Main when the leader dies.
        SCfg.self.mLookatTarget.parent = leader.transform;
        FrameLoop.run(0.05f);
        // With 1 hit point left, this hurt from the leader kills the monster.
        MapEx.setInt2Bytes(monster.finalData, "mCurrHP", 1);
        monster.onHurt(null, 0, false, false, leader);
        Assert.True(monster.isDead);
        Assert.Equal(SRoleAction.Action.dead, monster.roleAction.currAction);
        // At scale 4, the 0.35 s run is about 1.4 s of engine time, so the delayed death handling
        // and pooling happen in time.
        Time.timeScale = 4;
        string log = Units.log(() =>
        {
            leader.onDead();
            FrameLoop.run(0.35f);
        });
        Assert.False(CLBattle.self.defense.Contains(monster));
        Assert.False(CLBattle.self.offense.Contains(leader));
        Assert.False(other.mTargets.Contains(monster));
        Assert.True(RolePool.units.Contains(monster));
        Assert.False(monster.gameObject.activeSelf);
        // pooled units are cleaned to come back alive
        Assert.False(monster.isDead || leader.isLeader);
        Assert.Contains("Relive?", log);
        Assert.Same(Main.self.transform, SCfg.self.mLookatTarget.parent);
    }

    [Fact]
    public void Job09_BossDeathEndsTheBattleKillsTheOthersInSlowMotion()
    {
        CLRole boss;
        leaderAndMonster(out boss);
        boss.isBoss = true;
        CLRole other = Scene.unit("other", new Vector3(0, 0, 5));
        other.init(2002, 0, 1, false, false);
        CLBattle.self.defense.Add(other);
        // The boss's death ends the battle, kills the other defender and slows time to 0.3.
        boss.onDead();
        Assert.True(CLBattle.self.isEndBattle);
        Assert.True(other.isDead);
        Assert.Equal(0.3f, Time.timeScale);
        FrameLoop.run(0.2f);
        // During the slow motion the camera's field of view narrows from its default of 60 to
        // somewhere between 45 and 59.
        Assert.InRange(SCfg.self.mainCamera.fieldOfView, 45, 59);
    }

    [Fact]
    public void Job10_ArcherShootsABulletThatHurtsItsTarget()
    {
        CLRole archer;
        CLRole leader = leaderAndMonster(out archer, 2002);
        FrameLoop.run(0.05f);
        Assert.Same(leader, archer.m_target);
        archer.doAttack();
        // 0.7 s lets the arrow fly, hit and log its hit effect.
        string log = Units.log(() => FrameLoop.run(0.7f));
        Assert.Contains("effect effect_arrow_hit", log);
        Assert.True(hp(leader) < 2200);
    }

    [Fact]
    public void Job10_SkillBulletSpreadsOverItsRadiusUnlessTheScriptTakesTheHit()
    {
        CLRole first;
        CLRole leader = leaderAndMonster(out first, 2001, 3);
        CLRole second = Scene.unit("second", new Vector3(4.5f, 0, 0));
        second.init(2001, 0, 1, false, false);
        CLBattle.self.defense.Add(second);
        // Both shooters fire this same bullet 302 from the config.
        Hashtable blast = (Hashtable)CLDBCfg.getCfgData("getBulletByID", 302);
        leader.m_target = first;
        leader.fireBullet4Skill(leader.skill2, blast);
        FrameLoop.run(0.5f);
        // Only the first monster was the target, but the blast's radius also reaches the second at
        // 4.5, so both fall below 1200.
        Assert.True(hp(first) < 1200 && hp(second) < 1200);

        CLRole shooter = Scene.unit("shooter", new Vector3(0, 0, -1));
        // A script whose onBulletHitTarget only counts the hit takes the hit over: the target
        // keeps its hit points and the count becomes 1.
        shooter.speciProcLua = LuaScriptTests.script("speci_bullet.lua", @"
            clRoleSpeci = { hits = 0 }
            function clRoleSpeci.onBulletHitTarget(bullet) clRoleSpeci.hits = clRoleSpeci.hits + 1 end");
        shooter.init(1, 0, 1, true, true);
        shooter.m_target = first;
        int before = hp(first);
        shooter.fireBullet4Skill(shooter.skill2, blast);
        FrameLoop.run(0.5f);
        Assert.Equal(before, hp(first));
        // NLua returns the Lua integer as a long, hence 1L.
        Assert.Equal(1L, shooter.lua.DoString("return clRoleSpeci.hits")[0]);
    }

    [Fact]
    public void Job11_SkillPlaysWidensTheTriggerHitsEachTargetUpToItsMaxAndEnds()
    {
        CLRole monster;
        CLRole leader = leaderAndMonster(out monster);
        FrameLoop.run(0.05f);
        string log = Units.log(() => leader.playSkill(1));
        Assert.True(leader.isPlayingSkill);
        Assert.Equal(SRoleAction.Action.skill, leader.roleAction.currAction);
        // Playing the skill widens the trigger from 2 to 3.
        Assert.Equal(3f, leader.roleTrigger.sphere.radius);
        Assert.Contains("effect effect_skill1", log);
        Assert.Contains("sound skill1", log);
        // The action completes three times, yet the monster is hurt only twice: its per-target
        // maximum.
        for (int i = 0; i < 3; i++)
        {
            leader.onWillCompleteOneActive(leader.roleAction);
        }
        Assert.Equal(2, monster.hurtTimes);
        // Letting the clip play out adds no third hit, ends the skill and restores radius 2.
        log += Units.log(() => FrameLoop.run(SRoleAction.clipLength + 0.1f));
        Assert.Equal(2, monster.hurtTimes);
        Assert.False(leader.isPlayingSkill);
        Assert.Equal(2f, leader.roleTrigger.sphere.radius);
        // The pattern (.|\n)* allows the start and end messages to lie on different lines, as long
        // as the end comes after the start.
        Assert.Matches("leader plays Knock-down Blow(.|\n)*leader's skill is over", log);
    }
}
