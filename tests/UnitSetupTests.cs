/*
 * Checks how units are set up: from config ids through Units.leaderAndMonster, from server data
 * built by serverData, and for the UI through init4UI. Each test then checks finalData stats,
 * flags, scale, skills and which timers run. serverData adds equipment, seven passive skills and
 * fashion to Program.leaderData; these let the leader test trace each stat back to its sources.
 */
using System.Collections;
using UnityEngine;
using Toolkit;
using Xunit;
using static Units;

public class UnitSetupTests
{
    [Fact]
    public void Job01_UnitFromConfigHoldsItsSideStatsAndTimers()
    {
        CLRole monster;
        // Monster config 2001, placed 5 away from the leader.
        CLRole hero = leaderAndMonster(out monster, 2001, 5);

        // the leader's fight buff adds 10% attack and HP
        Assert.Equal(new[] { 132, 30, 2200, 2200, 200, 10000 }, new[] { stat(hero, "mDamage"), stat(hero, "mDefense"), stat(hero, "mHP"), stat(hero, "mCurrHP"), stat(hero, "mLan"), stat(hero, "mCrit") });
        Assert.Equal(new[] { 90, 20, 1200 }, new[] { stat(monster, "mDamage"), stat(monster, "mDefense"), stat(monster, "mHP") });
        // Here stats are stored as byte arrays, unlike the plain ints seen once useBio4Battle is
        // false.
        Assert.IsType<byte[]>(monster.finalData["mHP"]);
        Assert.Equal(1200, monster.lifeBar.maxHP);
        Assert.Equal("Lv1", monster.lifeBar.text);
        Assert.False(monster.isTower);
        Assert.Equal(2f, monster.aiPath.speed);
        Assert.NotNull(monster.skill1);
        // The monster searches for targets on a timer; the leader, set up not to fight by itself,
        // only regenerates.
        Assert.True(monster.IsInvoking("doSearchTarget") && monster.IsInvoking("resetCanPlaySkill"));
        Assert.True(hero.IsInvoking("enrichBlood") && hero.IsInvoking("enrichLan") && !hero.IsInvoking("doSearchTarget"));
    }

    /// <summary>
    /// pairs alternates key and int value, so it must have an even length; each value is stored
    /// through NumEx.int2Bio.
    /// </summary>
    static Hashtable bytes(params object[] pairs)
    {
        Hashtable map = new Hashtable();
        for (int i = 0; i < pairs.Length; i += 2)
        {
            map[pairs[i]] = NumEx.int2Bio((int)pairs[i + 1]);
        }
        return map;
    }

    static Hashtable serverData()
    {
        Hashtable data = Program.leaderData(1, 5);
        ((Hashtable)data["equip1"])["vals"] = bytes("Att", 30, "Def", 10, "Hp", 300, "Mp", 50, "BHp", 20, "BMp", 10, "Avo", 5, "Cri", 1000, "SkillAtt", 20000, "DefReduce", 5000);
        for (int type = 1; type <= 7; type++)
        {
            // Type 1 writes skill5 with VType 1 and Value 10, up to type 7 writing skill11 with
            // Value 70.
            data["skill" + (type + 4)] = bytes("VType", type, "Value", 10 * type);
        }
        data["fashion"] = bytes("Att", 10, "Def", 5, "Hp", 100);
        return data;
    }

    [Fact]
    public void Job02_LeaderFromServerDataAddsEquipmentPassivesFashionAndBuff()
    {
        CLRole leader = leaderUnit();
        leader.init(serverData(), true, true);

        // damage (120 + 30 + 10 + 10) * 1.1; defence 30 + 10 + 20 + 5; HP (2000 + 300 + 30 + 100) * 1.1;
        // mana 200 + 50 + 40; dodge 5 + 50; crit 10000 + 1000 + 60; the seventh VType adds nothing
        Assert.Equal(new[] { 187, 187, 65, 2673, 2673, 290, 290, 220, 110, 55, 11060, 20000, 5000 },
            new[] { stat(leader, "mDamage"), stat(leader, "mCachDamage"), stat(leader, "mDefense"), stat(leader, "mHP"), stat(leader, "mCurrHP"), stat(leader, "mLan"), stat(leader, "mCurrLan"),
                stat(leader, "mBackHP"), stat(leader, "mBackLan"), stat(leader, "mDodge"), stat(leader, "mCrit"), stat(leader, "mSkillAttAdd"), stat(leader, "mDefReduce") });
        Assert.IsType<byte[]>(leader.finalData["mDamage"]);
        Assert.Equal(Vector3.one, leader.transform.localScale);
    }

    [Fact]
    public void Job02_PlainValuesBossScaleTowersAndFollowersWithoutGear()
    {
        CLRole leader = leaderUnit();
        // With useBio4Battle off, finalData holds plain ints, which the boxed comparisons below
        // rely on.
        SCfg.self.useBio4Battle = false;
        Hashtable data = serverData();
        // The boss flag scales the unit to 1.5.
        data["isBoss"] = true;
        leader.init(data, true, true);
        Assert.Equal(187, leader.finalData["mDamage"]);
        Assert.Equal(2673, leader.finalData["mCurrHP"]);
        Assert.Equal(new Vector3(1.5f, 1.5f, 1.5f), leader.transform.localScale);

        CLRole tower = Scene.unit("tower", new Vector3(1, 0, 0));
        Hashtable towerData = serverData();
        // Move speed 0 in the base attributes makes the unit a tower.
        MapEx.setInt2Bytes(MapEx.getMap((Hashtable)towerData["attr"], "base"), "MoveSpeed", 0);
        tower.init(towerData, true, false);
        Assert.True(tower.isTower);
        // only the leader takes gear, passives, fashion and buff
        Assert.Equal(120, tower.finalData["mDamage"]);
        // towerData is a fresh serverData without the boss flag, so the tower is not a boss.
        Assert.False(tower.isBoss);
    }

    [Fact]
    public void Job03_RoleForTheUiReadsItsConfigAndScriptOnly()
    {
        Scene.build();
        CLRole role = Scene.unit("portrait", Vector3.zero);
        role.init4UI(1, 5);
        // role.attr is the same table object as data["attr"], not a copy.
        Assert.Same(role.attr, role.data["attr"]);
        // a role outside the battle is a defender: it reads vals2
        Assert.Equal(100, MapEx.getBytes2Int(role.attrVals, "Damage"));
        Assert.Equal(40, MapEx.getBytes2Int(MapEx.getMap(role.skill3, "vals"), "CostLan"));
        Assert.NotNull(role.lfSpeciInit);
        // No battle stats are built for a UI role, and no target-search timer starts.
        Assert.Empty(role.finalData);
        Assert.False(role.IsInvoking("doSearchTarget"));
    }
}
