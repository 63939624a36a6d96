/*
 * Drives a leader unit through player controls, regeneration, pause, shaders, dressing and
 * cleanup, then checks its action, state, position, stats and pending timers. Each test builds a
 * new scene with Units.leaderAlone or Units.leaderAndMonster. FrameLoop.run advances simulated
 * time so that action clips, paths and timed invokes can finish. Units.log captures console output
 * so that logged effects and sounds can be checked.
 */
using System;
using System.Collections;
using UnityEngine;
using Toolkit;
using Xunit;
using static Units;

public class ControlTests
{
    [Fact]
    public void Job12_DodgeHandsTheSlideItsHitPointAndEnd()
    {
        CLRole role = leaderAlone();
        role.dodge(new Vector3(1, 0, 0));
        Assert.Equal(SRoleAction.Action.slide, role.roleAction.currAction);
        // One full clip plus a margin, so both the slide's hit point and its end event have passed
        // before the checks.
        FrameLoop.run(SRoleAction.clipLength + 0.2f);
        // the hit point (70) stops the slide's flight early; its end (100) brings the unit back to idle
        Assert.InRange(role.transform.position.x, 0.2f, 1.2f);
        Assert.Equal(SRoleAction.Action.idel, role.roleAction.currAction);
    }

    [Fact]
    public void Job12_JoystickWalksStraightOrPathsPastAnObstacleAndMoveToCallsBack()
    {
        CLRole role = leaderAlone();
        role.moveForward(new Vector3(1, 0, 0));
        Assert.Equal(SRoleAction.Action.run, role.roleAction.currAction);
        FrameLoop.run(0.2f);
        // With nothing in the way, the stick moves the unit directly: after 0.2 s it is past 0.3
        // on x and aiPath holds no pending target.
        Assert.True(role.transform.position.x > 0.3f && role.aiPath.targetReached);

        // A new scene, so the rock added next is the only obstacle.
        role = leaderAlone();
        GameObject rock = new GameObject("rock");
        rock.layer = Scene.obstacleLayer;
        rock.AddComponent<SphereCollider>().radius = 0.5f;
        rock.transform.position = new Vector3(-1.5f, 0, 0);
        // One short step lets the rock's collider take effect; the unit still faces away from it,
        // so its probe reports no obstruction.
        FrameLoop.run(0.05f);
        Assert.False(role.forward.isEnterObstruct);
        // the unit turns to the stick, and its forward probe with it, into the rock
        role.moveForward(new Vector3(-1, 0, 0));
        FrameLoop.run(0.05f);
        Assert.True(role.forward.isEnterObstruct);
        // A second push toward the rock, now that the probe reports an obstruction, switches the
        // unit to path-finding instead of a direct walk.
        role.moveForward(new Vector3(-1, 0, 0));
        Assert.Equal(CLRole.State.pathFinding, role.mState);
        Assert.False(role.aiPath.targetReached);
        // path-finding goes to the point 3 ahead in the stick's direction (and the path's offset)
        FrameLoop.run(0.2f);
        // From the origin, the point 3 ahead along -x is near x = -3, so after 0.2 s the unit is
        // past -0.5 and has not drifted far on z.
        Assert.True(role.transform.position.x < -0.5f && role.transform.position.z < 0.5f);

        // Counting the callbacks shows that moveTo calls back exactly once when the unit arrives.
        int arrivals = 0;
        role.moveTo(new Vector3(-2, 0, 0), new Callback(args => arrivals++));
        FrameLoop.run(1f);
        Assert.Equal(1, arrivals);
        // The range around -2 allows for where the path stops short of or beyond the exact point.
        Assert.InRange(role.transform.position.x, -2.5f, -0.5f);
    }

    [Fact]
    public void Job12_PlayAttackPlayActionAutoFightAndActionWithMap()
    {
        CLRole role = leaderAlone();
        role.playAttack();
        Assert.Equal(SRoleAction.Action.attack, role.roleAction.currAction);
        Assert.Equal(CLRole.State.attack, role.mState);
        // setAutoFight is expected to drop the attack and return both the action and the state to
        // idle.
        role.setAutoFight();
        Assert.Equal(SRoleAction.Action.idel, role.roleAction.currAction);
        Assert.Equal(CLRole.State.idel, role.mState);

        ArrayList ended = new ArrayList();
        // Action number 10 plays skill2 and makes skill2 the current skill; the callback records
        // the action that is current when it fires.
        string log = Units.log(() => role.playAction(10, new Callback(args => ended.Add(((SRoleAction)args[0]).currAction))));
        Assert.Equal(SRoleAction.Action.skill2, role.roleAction.currAction);
        Assert.Same(role.skill2, role.currSkill);
        Assert.Contains("effect effect_skill2", log);
        // A clip plus a margin ends skill2, so its callback runs before the hit action replaces
        // it.
        FrameLoop.run(SRoleAction.clipLength + 0.1f);
        role.playAction((int)SRoleAction.Action.hit, new Callback(args => ended.Add(((SRoleAction)args[0]).currAction)));
        Assert.Equal(SRoleAction.Action.hit, role.roleAction.currAction);
        FrameLoop.run(SRoleAction.clipLength + 0.1f);
        // Each callback ran once and in order, so the list holds exactly skill2 then hit.
        Assert.Equal(new object[] { SRoleAction.Action.skill2, SRoleAction.Action.hit }, ended.ToArray());

        Hashtable map = new Hashtable();
        // Key 100 is the action's end point, the same as the end of the slide in the first test.
        map[100] = new Callback(args => ended.Add("dizzy end"));
        role.setActionWithMap("dizzy", map);
        FrameLoop.run(SRoleAction.clipLength + 0.1f);
        Assert.Equal("dizzy end", ended[2]);
        // Once the unit is dead, setActionWithMap is ignored and dizzy stays the current action.
        role.isDead = true;
        role.setActionWithMap("run", map);
        Assert.Equal(SRoleAction.Action.dizzy, role.roleAction.currAction);
    }

    [Fact]
    public void Job13_RegenerationEveryFiveSecondsAndHealing()
    {
        CLRole role = leaderAlone();
        // Current HP 1000 against a maximum of 2200 leaves room for regeneration to show.
        MapEx.setInt2Bytes(role.finalData, "mCurrHP", 1000);
        MapEx.setInt2Bytes(role.finalData, "mCurrLan", 100);
        // At time scale 20, 0.3 s of loop time is about 6 s of game time: one five-second tick,
        // not two.
        Time.timeScale = 20;
        FrameLoop.run(0.3f);
        // 5% of BackHitpoints 200 and of BackBlue 100
        Assert.Equal(1010, hp(role));
        Assert.Equal(105, stat(role, "mCurrLan"));
        Assert.True(role.IsInvoking("enrichBlood") && role.IsInvoking("enrichLan"));
        string log = Units.log(() => role.addHP(5000));
        // Healing 5000 stops at the leader's maximum HP of 2200, while the log still shows the
        // full +5000.
        Assert.Equal(2200, hp(role));
        Assert.Contains("leader +5000", log);
        role.addLan(1000);
        // Mana stops at its maximum of 200 in the same way.
        Assert.Equal(200, stat(role, "mCurrLan"));
    }

    [Fact]
    public void Job14_PauseFreezesActionPathTweenEffectAndTimersUntilRegain()
    {
        CLRole role = leaderAlone();
        role.playSkill(1);
        // The effect is kept before pausing, so the test can see it stay active and then end after
        // regain.
        SEffect effect = role.attackEffectObj;
        role.aiPath.moveLine(new Vector3(0, 0, 10));
        // doAttack is scheduled 0.1 s ahead so the test can see pause cancel it.
        role.doAttackInvoke(0.1f);
        role.pause();
        Assert.False(role.IsInvoking("doAttack"));
        Vector3 at = role.transform.position;
        // This runs longer than the effect, so without the pause the skill, the effect and the
        // path would all have moved on.
        FrameLoop.run(SEffect.effectLength + 0.1f);
        Assert.Equal(at, role.transform.position);
        Assert.True(role.isPlayingSkill && effect.gameObject.activeSelf);
        role.regain();
        FrameLoop.run(SEffect.effectLength + 0.1f);
        // After regain the path continues toward z = 10, and the skill and its effect finish.
        Assert.True(role.transform.position.z > at.z);
        Assert.False(role.isPlayingSkill || effect.gameObject.activeSelf);
    }

    [Fact]
    public void Job15_ShadersBodyMaterialShadowFadeDressAndAvatar()
    {
        CLRole role = leaderAlone();
        Material m = role.materials;
        Assert.Equal(Color.white, m.GetColor("_Color"));
        // The outline width the body material starts with.
        Assert.Equal(0.004f, m.GetFloat("_Outline"));
        role.setUnitTrans(Color.red);
        Assert.Equal("Unlit/Transparent Colored", m.shader.name);
        Assert.Equal(Color.red, m.GetColor("_Color"));
        role.setOutlineShader(Color.white, Color.green);
        Assert.Equal("Outlined/Silhouetted Diffuse", m.shader.name);
        Assert.Equal(Color.green, m.GetColor("_OutlineColor"));
        role.setGrayShader();
        Assert.Equal("Unlit/Transparent Colore Gray", m.shader.name);
        role.setShaderShadow();
        // ColorEx.getColor takes 0–255 components; the shadow also sets the outline to black.
        Assert.Equal(ColorEx.getColor(2, 62, 144, 255), m.GetColor("_Color"));
        Assert.Equal(Color.black, m.GetColor("_OutlineColor"));

        Texture skin = new Texture();
        GameObject body = new GameObject("body");
        body.transform.parent = role.transform;
        // The body's material shares the skin texture with newSkin, while the cloak child has a
        // texture of its own.
        body.AddComponent<SkinnedMeshRenderer>().material = new Material { mainTexture = skin };
        GameObject cloak = new GameObject("cloak");
        cloak.transform.parent = body.transform;
        Material cloakMat = cloak.AddComponent<Renderer>().material = new Material { mainTexture = new Texture() };
        Material newSkin = new Material { mainTexture = skin };
        role.setBodyMat(role.transform, newSkin);
        // setBodyMat replaces the body's material with newSkin and leaves the cloak's material
        // untouched.
        Assert.Same(newSkin, body.renderer.material);
        Assert.Same(cloakMat, cloak.renderer.material);

        role.hideShadow();
        Assert.False(role.shadow.activeSelf);
        role.showShadow();
        Assert.True(role.shadow.activeSelf);

        role.fadeColor();
        // fadeColor first sets a grey colour on the toon outline shader.
        Assert.Equal(ColorEx.getColor(128, 128, 128, 255), m.GetColor("_Color"));
        Assert.Equal("Toon/Basic Outline", m.shader.name);
        // At time scale 10, 0.4 s is about 4 s of game time, enough for the fade to return to
        // white and stop its doFadeColor invoke.
        Time.timeScale = 10;
        FrameLoop.run(0.4f);
        Assert.Equal(Color.white, m.GetColor("_Color"));
        Assert.False(role.IsInvoking("doFadeColor"));

        // the role script dresses the body through the avatar on the action's object
        role.dress("robe");
        // The first dress call runs with no avatar component on the action's object; the second
        // runs after SRoleAvata is added and records the robe under the body cell.
        role.roleAction.gameObject.AddComponent<SRoleAvata>();
        role.dress("robe");
        Assert.Equal("robe", role.avata.cells["body"]);
    }

    [Fact]
    public void Job17_CleanResetsAUnitForReuseAndOnDestroyClosesItsLua()
    {
        CLRole monster;
        CLRole leader = leaderAndMonster(out monster);
        FrameLoop.run(0.05f);
        // One hit before clean, so the hurt count and the target state have something to reset.
        monster.onHurt(null, 0, false, false, leader);
        // Ten seconds of invincibility would make onHurt return false, so the later true result
        // shows that clean lifted it.
        monster.setInvincible(10);
        monster.isDead = true;
        monster.isPlayingSkill = true;
        monster.m_target = leader;
        monster.pause();
        monster.clean();
        Assert.False(monster.isDead || monster.isPlayingSkill || monster.isPause);
        Assert.Null(monster.m_target);
        Assert.Empty(monster.mTargets);
        Assert.Equal(0, monster.hurtTimes);
        Assert.True(monster.onHurt(null, 0, false, false, leader));

        // The camera's look-at target is placed under the leader so the test can see clean move it
        // back under Main.
        SCfg.self.mLookatTarget.parent = leader.transform;
        leader.clean();
        Assert.False(leader.isLeader);
        Assert.Same(Main.self.transform, SCfg.self.mLookatTarget.parent);

        // The Lua state is kept before OnDestroy so the test can show that it is closed
        // afterwards: any later use throws.
        NLua.Lua state = monster.lua;
        monster.OnDestroy();
        Assert.ThrowsAny<Exception>(() => { state.DoString("return 1"); });
    }
}
