using System.Collections;
using UnityEngine;
using Toolkit;

/// <summary>
/// The battle: its mode, its two sides and its result counters. Its UI answers (skill end, combo,
/// hurt, mana, relive) are the functions of table CLBattle in Main's Lua state.
/// </summary>
public class CLBattle : MonoBehaviour
{
    public static CLBattle self;
    public bool isEndBattle = false;
    public bool isAutoBattle = false;
    public bool isTDmode = false;
    public int pveLevID = 0;
    public Hashtable result = new Hashtable();
    public ArrayList offense = new ArrayList();
    public ArrayList defense = new ArrayList();

    void Awake()
    {
        self = this;
        result["currAttackTimes"] = NumEx.int2Bio(0);
        result["maxAttackTimes"] = NumEx.int2Bio(0);
        result["hurtTimes"] = NumEx.int2Bio(0);
    }

    /// <summary>Tells every unit of both sides that the unit died.</summary>
    public void someOnDead(SUnit unit)
    {
        ArrayList all = new ArrayList(offense);
        all.AddRange(defense);
        foreach (SUnit4Lua one in all)
        {
            one.onSomeOneDead(unit);
        }
    }

    /// <summary>Kills each living defender.</summary>
    public void killAllMonster()
    {
        foreach (SUnit unit in defense.ToArray())
        {
            if (!unit.isDead)
            {
                unit.onDead();
            }
        }
    }

    /// <summary>Plays the skill; the leader only when it can pay the mana.</summary>
    public void autoPlaySkill(CLRole role, int skillId)
    {
        if (role.isLeader && !role.costLan((Hashtable)role.data["skill" + skillId]))
        {
            return;
        }
        role.playSkill(skillId);
    }

    public object[] callLuaFunc(string funcName, params object[] args)
    {
        return Utl.callLuaFunc(Main.self.lua, "CLBattle", funcName, args);
    }

    public void onFinishSkill4Player(CLRole role, Hashtable skill)
    {
        callLuaFunc("onFinishSkill4Player", role, skill);
    }

    public void onAttackCombo()
    {
        callLuaFunc("onAttackCombo");
    }

    public void onOffenseHurt(CLRole role)
    {
        callLuaFunc("onOffenseHurt", role);
    }

    public void onPlaySkill(CLRole role, Hashtable skill)
    {
        callLuaFunc("onPlaySkill", role, skill);
    }

    public void onLanChg(CLRole role)
    {
        callLuaFunc("onLanChg", role);
    }

    public void reliveConfrim(bool isLeader)
    {
        callLuaFunc("reliveConfrim", isLeader);
    }
}
