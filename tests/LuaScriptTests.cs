using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LuaScriptTests
{
    /// <summary>Writes a Lua class script beside the program and returns its path under persistentDataPath.</summary>
    public static string script(string name, string code)
    {
        File.WriteAllText(Path.Combine(PathCfg.persistentDataPath, "lua", name), code);
        return "lua/" + name;
    }

    static object run(CLRole unit, string code)
    {
        return unit.lua.DoString(code)[0];
    }

    [Fact]
    public void Job04_ClassScriptGetsEachEventAfterTheHookAndOverridesResults()
    {
        Scene.build();
        SCfg.self.mode = SCfg.GameMode.battlePVE;
        CLRole unit = Scene.unit("scripted", Vector3.zero);
        unit.luaPath = script("class_events.lua", @"
            clHero = { events = {} }
            local function log(name) table.insert(clHero.events, name) end
            function clHero.init(go, gid, star, lev) log('init') end
            function clHero.OnClick(go) log('click ' .. go.name) end
            function clHero.onHurt(skillAttr, sub, fall, back, attacker) log('hurt'); return false end
            function clHero.costLan(skill) log('costLan'); return true end
            function clHero.doSearchTarget() log('search'); return clHero.target end");
        unit.luaClass = "clHero";
        unit.speciProcModule = "";
        unit.init(2001, 0, 1, false);
        CLRole other = Scene.unit("other", new Vector3(1, 0, 0));
        other.init(1, 0, 1, true);
        unit.lua["clHero.target"] = other;

        unit.OnClick();
        Assert.False(unit.onHurt(null, 0, false, false, other));
        Assert.True(unit.costLan(unit.skill1));
        Assert.Same(other, unit.doSearchTarget());
        Assert.Equal("init,click scripted,hurt,costLan,search", run(unit, "return table.concat(clHero.events, ',')"));
        Assert.Equal(1, unit.hurtTimes);
    }
}
