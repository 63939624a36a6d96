/*
 * Writes Lua scripts under persistentDataPath and attaches them to a monster unit. The tests then
 * check that the unit's events, delayed calls and input reach the script and combine with the C#
 * results. The assembly attribute runs all tests one after another, because scenes, SCfg.self,
 * CLBattle.self and Console output are shared static state.
 */
using System.IO;
using UnityEngine;
using Xunit;
using static Units;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LuaScriptTests
{
    /// <summary>Writes a Lua script beside the program and returns its path under persistentDataPath.</summary>
    public static string script(string name, string code)
    {
        // File.WriteAllText needs the lua directory to exist already; the returned path is
        // relative to persistentDataPath.
        File.WriteAllText(Path.Combine(PathCfg.persistentDataPath, "lua", name), code);
        return "lua/" + name;
    }

    /// <summary>A monster whose class script, table cl, logs each call of log(...) into cl.events.</summary>
    static CLRole scripted(string code)
    {
        Scene.build();
        CLRole unit = Scene.unit("scripted", Vector3.zero);
        // The prefix defines table cl with an events list and a local log that joins its arguments
        // with spaces; the test's code is appended after it.
        unit.luaPath = script("class.lua", "cl = { events = {} }\nlocal function log(...) table.insert(cl.events, table.concat({...}, ' ')) end\n" + code);
        unit.luaClass = "cl";
        unit.speciProcModule = "";
        // init runs the class script, which is why 'init' is the first event logged.
        unit.init(2001, 0, 1, false);
        return unit;
    }

    static object events(CLRole unit)
    {
        // DoString returns an array of the script's results; element 0 holds the comma-joined
        // events.
        return unit.lua.DoString("return table.concat(cl.events, ',')")[0];
    }

    [Fact]
    public void Job04_ClassScriptGetsEachEventAfterTheHookAndOverridesResults()
    {
        CLRole unit = scripted(@"
            function cl.init(go, gid, star, lev) log('init') end
            function cl.onHurt(skillAttr, sub, fall, back, attacker) log('hurt'); return false end
            function cl.costLan(skill) log('costLan'); return true end
            function cl.doSearchTarget() log('search'); return cl.target end
            function cl.onDead() log('dead') end");
        CLRole other = Scene.unit("other", new Vector3(1, 0, 0));
        other.init(1, 0, 1, true);
        // The target is put into the Lua table from C# so that cl.doSearchTarget can return it.
        unit.lua["cl.target"] = other;

        // The script's false replaces the C# result of onHurt.
        Assert.False(unit.onHurt(null, 0, false, false, other));
        Assert.True(unit.costLan(unit.skill1));
        Assert.Same(other, unit.doSearchTarget());
        unit.onDead();
        Assert.Equal("init,hurt,costLan,search,dead", events(unit));
        // The script hooks run, but the C# bookkeeping still happens: the hurt is counted and the
        // unit is dead.
        Assert.Equal(1, unit.hurtTimes);
        Assert.True(unit.isDead);
    }

    [Fact]
    public void Job04_SpecialScriptLoadsOnceAndScriptCallsFallBackOnErrors()
    {
        CLRole unit = scripted(@"
            function cl.onHurt() error('broken') end");
        CLRole other = Scene.unit("other", new Vector3(1, 0, 0));
        other.init(1, 0, 1, true);
        // a script error keeps the C# result and raises an alert
        string log = Units.log(() => Assert.True(unit.onHurt(null, 0, false, false, other)));
        Assert.Contains("alert: call err:onHurt", log);

        unit.speciProcModule = "role";
        unit.speciProcLua = script("speci_once.lua", @"
            loads = (loads or 0) + 1
            clRoleSpeci = { inits = 0 }
            function clRoleSpeci.init(role) clRoleSpeci.inits = clRoleSpeci.inits + 1 end
            function clRoleSpeci.double(x) return x * 2 end
            function clRoleSpeci.fail(x) error('no') end");
        unit.initLua();
        unit.initLua();
        // The special script ran once while its init ran on both calls; NLua returns Lua integers
        // as long, hence 1L and 2L.
        Assert.Equal(new object[] { 1L, 2L }, unit.lua.DoString("return loads, clRoleSpeci.inits"));
        Assert.Equal(84L, unit.callLuaFunc("double", 42)[0]);
        // An error in a script function makes callLuaFunc return null and raise an alert.
        log = Units.log(() => Assert.Null(unit.callLuaFunc("fail", 1)));
        Assert.Contains("alert: call err:fail", log);
        // a missing function is looked up again, so one defined later is found
        Assert.Null(unit.getLuaFunc("later"));
        unit.lua.DoString("function clRoleSpeci.later() return 'found' end");
        Assert.Equal("found", unit.callLuaFunc("later", null)[0]);
    }

    [Fact]
    public void Job05_DelayedCallsKeepOnePendingPerNameAndWaitOutAPause()
    {
        CLRole unit = scripted("function cl.tick(arg) log('tick') end");
        unit.invoke4Lua("tick", 0.1f);
        // Scheduling the same name while a call is pending adds no second call, so only one tick
        // fires.
        unit.invoke4Lua("tick", 0.1f);
        FrameLoop.run(0.3f);
        Assert.Equal("tick", events(unit));
        unit.invoke4Lua("tick", 0.1f);
        // Cancelling before the delay ends stops the tick altogether.
        unit.cancelInovke4lua("tick");
        FrameLoop.run(0.2f);
        Assert.Equal("tick", events(unit));
        // a cancelled call's timer does not fire the same name scheduled again for later
        unit.invoke4Lua("tick", 0.1f);
        unit.cancelInovke4lua("tick");
        unit.invoke4Lua("tick", 0.3f);
        FrameLoop.run(0.2f);
        Assert.Equal("tick", events(unit));
        FrameLoop.run(0.2f);
        Assert.Equal("tick,tick", events(unit));
        // A call due in 0.05 s is held while the unit is paused; regain fires it at once and
        // clears the pause.
        unit.invoke4Lua("tick", 0.05f);
        unit.pause();
        FrameLoop.run(0.2f);
        Assert.Equal("tick,tick", events(unit));
        unit.regain();
        Assert.Equal("tick,tick,tick", events(unit));
        Assert.False(unit.isPause);
    }

    [Fact]
    public void Job16_ClicksPressesDragsAndUiEventsReachTheScript()
    {
        CLRole unit = scripted(@"
            function cl.OnClick(go) log('click', go.name) end
            function cl.OnPress(go, pressed) log('press', tostring(pressed)) end
            function cl.OnDrag(go, delta) log('drag', string.format('%g', delta.y)) end
            function cl.eventDelegate(go) log('event', go.name) end");
        // OnClick passes the unit's own object, named "scripted".
        unit.OnClick();
        unit.OnPress(true);
        // %g prints the y value 2 without decimals.
        unit.OnDrag(new Vector2(1, 2));
        unit.eventDelegate(new GameObject("button"));
        Assert.Equal("click scripted,press true,drag 2,event button", events(unit));
    }
}
