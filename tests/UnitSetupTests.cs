using System.Collections;
using UnityEngine;
using Toolkit;
using Xunit;

public class UnitSetupTests
{
    static int stat(CLRole role, string key)
    {
        return MapEx.getBytes2Int(role.finalData, key);
    }

    [Fact]
    public void Job01_UnitFromConfigHoldsItsSideStatsAndTimers()
    {
        Scene.build();
        SCfg.self.mode = SCfg.GameMode.battlePVE;
        CLRole hero = Scene.unit("hero", Vector3.zero);
        hero.init(1, 0, 5, true, true);
        CLRole monster = Scene.unit("monster", new Vector3(5, 0, 0));
        monster.init(2001, 0, 3, false, false);

        // the leader's fight buff adds 10% attack and HP
        Assert.Equal(new[] { 132, 30, 2200, 2200, 200, 10000 }, new[] { stat(hero, "mDamage"), stat(hero, "mDefense"), stat(hero, "mHP"), stat(hero, "mCurrHP"), stat(hero, "mLan"), stat(hero, "mCrit") });
        Assert.Equal(new[] { 90, 20, 1200 }, new[] { stat(monster, "mDamage"), stat(monster, "mDefense"), stat(monster, "mHP") });
        Assert.IsType<byte[]>(monster.finalData["mHP"]);
        Assert.Equal(1200, monster.lifeBar.maxHP);
        Assert.Equal("Lv3", monster.lifeBar.text);
        Assert.False(monster.isTower);
        Assert.Equal(2f, monster.aiPath.speed);
        Assert.NotNull(monster.skill1);
        Assert.True(monster.IsInvoking("doSearchTarget") && monster.IsInvoking("resetCanPlaySkill"));
        Assert.True(hero.IsInvoking("enrichBlood") && !hero.IsInvoking("doSearchTarget"));
    }
}
