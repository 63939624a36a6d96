/*
 * Runs one hero, monster, NPC or static unit in battle. It builds the unit's stats from config
 * tables into finalData, binds optional per-unit Lua hooks, and keeps a small state machine in
 * mState. The battle loop goes through _doSearchTarget, moving, _onArrive and _doAttack, which
 * start actions on roleAction. The action callbacks onWillCompleteOneActive and onPlayingAction
 * deal damage or fire bullets, and onCompleteOneActive picks the next step. Damage reaches a
 * target through onHurt, which lowers mCurrHP and can lead to _onDead, the dead action and
 * _IamDead, which returns the unit to RolePool. Delayed steps are scheduled with Unity's Invoke by
 * method name.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Toolkit;
using LuaInterface;

/// <summary>   
/// 数据结构类型，拥有机关的英雄/怪物/NPC
/// 
/// </summary>   
public class CLRole : SUnit4Lua
{
    /// <summary>
    /// Followers farther than this from the leader are sent back by checkFollowLeader. While
    /// searching, followers only pick targets within this distance of the leader.
    /// </summary>
    public const float MaxDisOfLeader = 7f;

    /// <summary>
    /// Set once the Lua script has been loaded and its functions bound. Later initLua calls then
    /// skip the loading and only call the init hook again.
    /// </summary>
    [HideInInspector]
    public bool isLoaedSpeciProc=false;
    /// <summary>
    /// Table named clRoleSpeci taken from the unit's Lua script. initLua looks up the lfSpeci
    /// functions below from it, and callers test them for null before use.
    /// </summary>
    public LuaTable clRoleSpeci;
    public LuaFunction lfSpeciInit;
    public LuaFunction lfSpecionCompleteOneActive;
    public LuaFunction lfSpeciClean;
    public LuaFunction lfSpeciDoAttack;
    public LuaFunction lfSpeciIamDead;
    public LuaFunction lfSpecionSomeOneDead;
    public LuaFunction lfSpecionEnemyEnter;
    public LuaFunction lfSpecionBulletHitTarget;
    public LuaFunction lfSpecifireBullet4Skill;
    public LuaFunction lfSpecidoPlaySkill;
    public LuaFunction lfSpeciplayAttack;
    public LuaFunction lfSpecipause;
    public LuaFunction lfSpeciregain;
    public LuaFunction lfdress;
    /// <summary>
    /// Role config for this unit's gid and level. attrBase is its base sub-table (radii, speeds,
    /// projectiles, effects, sounds). attrVals is its stat sub-table: vals for offense units, vals2
    /// for defense units.
    /// </summary>
    public Hashtable attr;
    public Hashtable attrBase;
    public Hashtable attrVals;
    /// <summary>
    /// Skill configs for slots 1 to 4, fetched at level 1 from the ids in attrBase Skill1 to
    /// Skill4. They are also stored in data, so the no-argument initData can restore them without
    /// new lookups.
    /// </summary>
    public Hashtable skill1;
    public Hashtable skill2;
    public Hashtable skill3;
    public Hashtable skill4;
    /// <summary>
    /// Projectile configs for attack and attack2, from attrBase Projectile and Projectile2. A
    /// non-null bullet makes the unit ranged: it fires on attack instead of hurting mTargets, and
    /// _onEnemyEnter keeps m_target on the latest enemy to enter.
    /// </summary>
    public Hashtable bullet;
    public Hashtable bullet2;
    [HideInInspector]
	public int moveSpeed;						//移动速度
	/// <summary>
	/// Coarse behaviour state. Several entry points return early while it is attack or fall.
	/// _doSearchTarget also refuses to start while it is pathFinding, so setting that value locks
	/// out a second search until _onArrive resets it.
	/// </summary>
	public State mState;
	/// <summary>
	/// Holds either a C# Callback or a LuaFunction, set by _playAction. onCompleteOneActive calls
	/// it with the SRoleAction for every finished action until _playAction replaces it or _clean
	/// clears it.
	/// </summary>
	private object onFinishPlayActionCallback;
    /// <summary>
    /// Earliest time, in DateEx.nowMS milliseconds, at which _doAttack may start the next attack. A
    /// value of 0 allows an attack at once, so getting up, hit reactions and finished skills reset
    /// it for offense units.
    /// </summary>
    private long nextAttackTime=0;
	
	/// <summary>
	/// The effect currently tied to an attack, skill or stun of this unit. releaseAttackEffect
	/// finishes it and nulls the field before most new effects are played, so one effect is tracked
	/// at a time.
	/// </summary>
	[HideInInspector]
    public SEffect attackEffectObj;
    /// <summary>
    /// Counts finished normal attacks of offense units; _clean resets it to 0.
    /// </summary>
    [HideInInspector]
    public int attackCount = 0;

    /// <summary>
    /// Toon outline colour chosen in _init: black for offense and red for defense. setShaderNormal
    /// and setShaderShadow reuse it.
    /// </summary>
    private Color outLineColor; 
    /// <summary>
    /// True while a follower walks back to the leader. Searching, attacking and enemy reactions are
    /// suppressed until _onArrive or a finished action clears it.
    /// </summary>
    [HideInInspector]
    public bool isGotoLeader;
    /// <summary>
    /// True from doPlaySkill until the skill action completes. While it is set, offense units
    /// ignore damage in _onHurt, onHitFlyOut skips knock reactions, and _moveTo refuses click
    /// movement.
    /// </summary>
    [HideInInspector]
    public bool isPlayingSkill;
    /// <summary>
    /// Skill cooldown gate. It is cleared when a skill is chosen and set again by resetCanPlaySkill
    /// after attrBase DoSkillRate milliseconds.
    /// </summary>
    [HideInInspector]
    public bool isCanPlaySkill;
    /// <summary>
    /// Hits dealt to each target by the current skill, keyed by the target GameObject's instance
    /// id. doTargetsHurt compares these counts with the skill's MaxHitDamge.
    /// </summary>
    public Hashtable skillHitCounter=new Hashtable();
    /// <summary>
    /// Enemies inside this unit's alert trigger. _onEnemyEnter adds them without duplicates, and
    /// exit or death removes them. Melee damage goes to every unit in the list.
    /// </summary>
    public ArrayList mTargets = new ArrayList();
    [HideInInspector]
    public bool isMovingSomeWhere;
    /// <summary>
    /// Number of hit effects playing on this unit. _onHurt starts a new one only when the count is
    /// 0, and onFinishPlayHitEffect counts it down, so rapid hits don't stack effects.
    /// </summary>
    [HideInInspector]
    public int hitEffectCount = 0;
    public Hashtable currSkill;  //技能触发后，需要调用技能的配置，放到这里

    [HideInInspector]
    public int skillSubIndex;  //技能子阶段记录

    /// <summary>
    /// Rotating cursor for getCanPlaySkill. It starts at 1, so the first slot tried is 2 % 4 = 2,
    /// which is skill3.
    /// </summary>
    [HideInInspector]
    public int skillAutoPlayIndex = 1;
    

    /// <summary>
    /// Created in initLua, and only when the Lua script loads. For units without a script they stay
    /// null.
    /// </summary>
    public Callback cbonWillCompleteOneActive;
    public Callback cbonPlayingAction;
    public Callback cbonCompleteOneActive;
    public Callback cbonBulletHitTarget;

    private SRoleAvata _avata;

    /// <summary>
    /// Looked up from the roleAction object on first use and cached. dress and crossdressers do
    /// nothing while it is null.
    /// </summary>
    public SRoleAvata avata
    {
        get
        {
            if (_avata == null)
            {
                _avata = roleAction.GetComponent<SRoleAvata>();
            }
            return _avata;
        }
    }

    /// <summary>
    /// Two parameters mean data is already filled, and initData() rebuilds the config fields from
    /// it. Otherwise paras holds gid, star and level, and the config is fetched fresh. Stats are
    /// then rebuilt into a new finalData and the Lua hooks are bound. In a running PVE battle the
    /// life bar and the first timers are also set up. Any exception is logged, and the rest of the
    /// setup is skipped.
    /// </summary>
    public override void _init(params object[] paras)
    {
        try
        {
            base._init(paras); //别忘了基类的初始化
            int gid = 0;
            int star = 0;
            int level = 0;
            if (paras.Length == 2)
            {
                initData();
            }
            else
            {
                gid = (int)paras[0];
                star = (int)paras[1];
                level = (int)paras[2];
                initData(gid, star, level);
            }
            // setAttrValue writes into this table, so it has to exist first. Replacing it also
            // drops any stats held from an earlier setup of this object.
            finalData = new Hashtable();
            if (isBoss)
            {
                transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            }
            else
            {
                transform.localScale = Vector3.one;
            }
            // Stats are built before initLua, so finalData is already filled when the Lua init
            // hook receives this unit.
            setAttrValue();
            initLua();
			bullet = (Hashtable)CLDBCfg.getCfgData("getBulletByID", NumEx.bio2Int(MapEx.getBytes((Hashtable)attr["base"], "Projectile")));
			bullet2 = (Hashtable)CLDBCfg.getCfgData("getBulletByID", NumEx.bio2Int(MapEx.getBytes((Hashtable)attr["base"], "Projectile2")));
            // A MoveSpeed of 0 or less marks the unit as a tower. It never walks, _fallBack and
            // onHitFlyOut never push it, and targets it hits always resist being knocked about.
            moveSpeed = NumEx.bio2Int(MapEx.getBytes((Hashtable)attr["base"], "MoveSpeed"));
            if (moveSpeed <= 0)
            {
                isTower = true;
            }
            else 
            {
                isTower = false;
            }
            mState = State.idel;
			setAction("idel");
            mShadow.setPos();
            mShadow.enabled = true;
            aiPath.speed = moveSpeed;
            aiPath.endReachedDistance = 0.5f;
            // Each spawn gets its own random offset of 0.1 to 0.7 on x and z for aiPath.offsetPos,
            // built from NextInt(1, 8) in tenths.
            float offsetX = NumEx.NextInt(1, 8)/10f;
            float offsetZ = NumEx.NextInt(1, 8)/10f;
            aiPath.offsetPos = new Vector3(offsetX, 0, offsetZ);
            rigidbody.isKinematic = true;
            // Offense units show the ground ring shadow2, yellow under the leader and green under
            // followers. Defense units hide it and get a red outline.
            if (isOffense)
            {
                outLineColor = Color.black;
                if (shadow2 != null)
                {
                    NGUITools.SetActive(shadow2, true);
                    if (isLeader)
                    {
                        shadow2.renderer.material.SetColor("_EmisColor", Color.yellow);
                    }
                    else 
                    {
                        shadow2.renderer.material.SetColor("_EmisColor", Color.green);
                    }
                }
            }
            else
            {
                outLineColor = Color.red;
                NGUITools.SetActive(shadow2, false);
            }
            // Copy bodies get the blue-tinted shader with a thinner outline (0.002 against 0.004).
            // All other units get the plain white one.
            if (isCopyBody)
            {
                setShaderShadow();
            }
            else
            {
                setShaderNormal();
            }
            // The life bar and the battle timers are set up only inside a running PVE battle. In
            // other modes the unit stays idle and does not search.
            if (SCfg.self.mode == SCfg.GameMode.battlePVE && !CLBattle.self.isEndBattle)
            {
                if (isOffense)
                {
                    lifeBar.initLifeBar(1f, Color.green, MapEx.getBytes2Int(finalData, "mHP"));
                    lifeBar.setText("", Color.white);
                }
                else 
                {
                    lifeBar.initLifeBar(1f, Color.red, MapEx.getBytes2Int(finalData, "mHP"));
                    if (SCfg.self.isFullEffect)
                    {
                        lifeBar.setText(PStr.b().a("Lv").a(NumEx.bio2Int(MapEx.getBytes(attrVals, "MonsterLv"))).e(), Color.white);
                    }
                    else
                    {
                        lifeBar.setText("", Color.white);
                    }
                }
                // DoSkillRate is in milliseconds: 3000 means skills unlock 3 seconds after
                // spawn. Every unit, the leader too, starts this timer here.
                Invoke("resetCanPlaySkill", NumEx.bio2Int(MapEx.getBytes((Hashtable)attr["base"], "DoSkillRate")) / 1000f);
                // Followers search after 0.2 s, and offensive followers check their distance to
                // the leader at once. The leader does not search here; it starts both regeneration
                // loops after 5 s.
                if (!isLeader)
                {
                    Invoke("doSearchTarget", 0.2f);
                    if (isOffense)
                    {
                        checkFollowLeader();
                    }
                }
                else
                {
                    Invoke("enrichBlood", 5f);
                    Invoke("enrichLan", 5f);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// Prepares a unit for display only: a fresh data table, config at star 0 and the given level,
    /// and the Lua hooks. No stats, life bar or battle timers are set up.
    /// </summary>
    public void init4UI(int gid, int lev)
    {
        data = new Hashtable();
        initData(gid, 0, lev);
        initLua();
        if (lfSpeciInit != null)
        {
            lfSpeciInit.Call(new object[] { this });
        }
    }

    /// <summary>
    /// Loads the unit's Lua file from persistentDataPath at most once per instance. It takes the
    /// file's clRoleSpeci table as luaTable and caches each hook. With an empty speciProcModule
    /// nothing loads, and the hook fields keep their values. The init hook, if bound, runs on every
    /// call.
    /// </summary>
    public override void initLua()
    {
        if (!isLoaedSpeciProc&&!string.IsNullOrEmpty(speciProcModule))
        {
            base.initLua();
            isLoaedSpeciProc = true;
            cbonWillCompleteOneActive = new Callback(onWillCompleteOneActive);
            cbonPlayingAction = new Callback(onPlayingAction);
            cbonCompleteOneActive = new Callback(onCompleteOneActive);
            cbonBulletHitTarget = new Callback(onBulletHitTarget);
            Utl.doLua(lua, PathCfg.persistentDataPath + "/" +speciProcLua);
            if (lua != null)
            {
                clRoleSpeci = (LuaTable)lua["clRoleSpeci"];
                luaTable = clRoleSpeci;
            }
            else
            {
                clRoleSpeci = null;
            }

            if (clRoleSpeci != null)
            {
                lfSpeciInit = getLuaFunc("init");
                lfSpecionCompleteOneActive = getLuaFunc("onCompleteOneActive");
                lfSpeciClean = getLuaFunc("clean");
                lfSpeciDoAttack = getLuaFunc("doAttack");
                lfSpeciIamDead = getLuaFunc("IamDead");
                lfSpecionSomeOneDead = getLuaFunc("onSomeOneDead");
                lfSpecionEnemyEnter = getLuaFunc("onEnemyEnter");
                lfSpecionBulletHitTarget = getLuaFunc("onBulletHitTarget");
                lfSpecifireBullet4Skill = getLuaFunc("fireBullet4Skill");
                lfSpecidoPlaySkill = getLuaFunc("doPlaySkill");
                lfSpeciplayAttack = getLuaFunc("playAttack");
                lfSpecipause = getLuaFunc("pause");
                lfSpeciregain = getLuaFunc("regain");
                lfdress = getLuaFunc("dress");
            }
        }

        if (lfSpeciInit != null)
        {
            lfSpeciInit.Call(new object[] { this });
        }
    }


    /// <summary>
    /// Fetches the role config for gid and level, picks vals or vals2 by side, and fetches the four
    /// skills at level 1. It then copies everything into data, so initData() can restore the same
    /// fields later from data alone.
    /// </summary>
    private void initData(int gid, int star, int level)
    {
        attr = (Hashtable)CLDBCfg.getCfgData("getRoleByGIDAndLev2", gid, level);
        attrBase = MapEx.getMap(attr, "base");
        if (isOffense)
        {
            attrVals = MapEx.getMap(attr, "vals");
        }
        else 
        {
            attrVals = MapEx.getMap(attr, "vals2");
        }

        skill1 = (Hashtable)CLDBCfg.getCfgData("getSkillByGIDAndLev2", NumEx.bio2Int(MapEx.getBytes(attrBase, "Skill1")), 1);
        skill2 = (Hashtable)CLDBCfg.getCfgData("getSkillByGIDAndLev2", NumEx.bio2Int(MapEx.getBytes(attrBase, "Skill2")), 1);
        skill3 = (Hashtable)CLDBCfg.getCfgData("getSkillByGIDAndLev2", NumEx.bio2Int(MapEx.getBytes(attrBase, "Skill3")), 1);
        skill4 = (Hashtable)CLDBCfg.getCfgData("getSkillByGIDAndLev2", NumEx.bio2Int(MapEx.getBytes(attrBase, "Skill4")), 1);


        data["attr"] = attr;
        data["skill1"] = skill1;
        data["skill2"] = skill2;
        data["skill3"] = skill3;
        data["skill4"] = skill4;
    }

    /// <summary>
    /// Rebuilds the same fields from data alone, for units whose data was filled before _init. It
    /// also sets isBoss from the data flag, which the gid path does not touch.
    /// </summary>
    private void initData()
    {
        attr = MapEx.getMap(data, "attr");
        attrBase = MapEx.getMap(attr, "base");
        if (isOffense)
        {
            attrVals = MapEx.getMap(attr, "vals");
        }
        else
        {
            attrVals = MapEx.getMap(attr, "vals2");
        }

        skill1 = MapEx.getMap(data, "skill1");
        skill2 = MapEx.getMap(data, "skill2");
        skill3 = MapEx.getMap(data, "skill3");
        skill4 = MapEx.getMap(data, "skill4");
        if (MapEx.getBool(data, "isBoss"))
        {
            isBoss = true;
        }
        else 
        {
            isBoss = false;
        }
    }
    /// <summary>
    /// 初始化角色属性
    /// </summary>
    public void setAttrValue()
    {
        // Every stat starts from the side's value table in its stored form, with skill attack
        // bonus and defence reduction at 0. Only the leader then adds equipment, passives, fashion
        // and the percentage buff, in that order, so the buff also scales the flat bonuses.
        // Example: Damage 100 plus equipment Att 20 gives 120, and a 10 percent att buff makes it
        // 132.
        Hashtable vals = MapEx.getMap(attr, "vals");
        if (!isOffense)
        {
            vals = MapEx.getMap(attr, "vals2");
        }
        //base
        finalData["mDamage"] = vals["Damage"];
        finalData["mCachDamage"] = vals["Damage"];
        finalData["mDefense"] = vals["Defense"];
        finalData["mHP"] = vals["Hitpoints"];
        finalData["mCurrHP"] = finalData["mHP"];
        finalData["mLan"] = vals["Lan"];
        finalData["mCurrLan"] = finalData["mLan"];
        finalData["mBackHP"] = vals["BackHitpoints"];
        finalData["mBackLan"] = vals["BackBlue"];
        finalData["mDodge"] = vals["Dodge"];
        finalData["mCrit"] = vals["Crit"];
        finalData["mSkillAttAdd"] = NumEx.int2Bio(0);
        finalData["mDefReduce"] = NumEx.int2Bio(0);

        //加上装备多出来的加成

        if (isLeader)
        {
            setEquip(MapEx.getMap(data, "equip1"));
            setEquip(MapEx.getMap(data, "equip2"));
            setEquip(MapEx.getMap(data, "equip3"));
            setPassaveSkill(MapEx.getMap(data, "skill5"));
            setPassaveSkill(MapEx.getMap(data, "skill6"));
            setPassaveSkill(MapEx.getMap(data, "skill7"));
            setPassaveSkill(MapEx.getMap(data, "skill8"));
            setPassaveSkill(MapEx.getMap(data, "skill9"));
            setPassaveSkill(MapEx.getMap(data, "skill10"));
            setFashionAttr(MapEx.getMap(data, "fashion"));
            
            addBuff();
        }
        // When useBio4Battle is off, every stat is converted to a plain int in place, after all
        // bonuses were added in the stored form. mCachDamage, mCurrHP and mCurrLan are copied
        // again from their converted bases, so they match.
        if (!SCfg.self.useBio4Battle)
        {
            finalData["mDamage"] = NumEx.bio2Int(MapEx.getBytes(finalData, "mDamage"));
            finalData["mCachDamage"] = finalData["mDamage"];
            finalData["mDefense"] = NumEx.bio2Int(MapEx.getBytes(finalData, "mDefense"));
            finalData["mHP"] = NumEx.bio2Int(MapEx.getBytes(finalData, "mHP"));
            finalData["mCurrHP"] = finalData["mHP"];
            finalData["mLan"] = NumEx.bio2Int(MapEx.getBytes(finalData, "mLan"));
            finalData["mCurrLan"] = finalData["mLan"];
            finalData["mBackHP"] = NumEx.bio2Int(MapEx.getBytes(finalData, "mBackHP"));
            finalData["mBackLan"] = NumEx.bio2Int(MapEx.getBytes(finalData, "mBackLan"));
            finalData["mDodge"] = NumEx.bio2Int(MapEx.getBytes(finalData, "mDodge"));
            finalData["mCrit"] = NumEx.bio2Int(MapEx.getBytes(finalData, "mCrit"));
            finalData["mSkillAttAdd"] = NumEx.bio2Int(MapEx.getBytes(finalData, "mSkillAttAdd"));
            finalData["mDefReduce"] = NumEx.bio2Int(MapEx.getBytes(finalData, "mDefReduce"));
        }
    }

    /// <summary>
    /// Asks the Lua function CLDBProp.getMapBuffInFight for percentage buffs and scales damage,
    /// defence and HP by 1 + percent / 100, truncating the result. Values of 0 or less leave a stat
    /// unchanged. mCachDamage and mCurrHP follow the new values. Example: mHP 1000 with hp 15 gives
    /// 1150.
    /// </summary>
    public void addBuff()
    {
         object[] objs = Utl.callLuaFunc(Main.self.lua, "CLDBProp", "getMapBuffInFight", null);
         if (objs != null && objs.Length > 0)
         {
             Hashtable buffMap = (Hashtable)objs[0];
             if (buffMap == null)
             {
                 return;
             }
             int hp = NumEx.bio2Int(MapEx.getBytes(buffMap, "hp"));
             int att = NumEx.bio2Int(MapEx.getBytes(buffMap, "att"));
             int def = NumEx.bio2Int(MapEx.getBytes(buffMap, "def"));
             if (att > 0)
             {
                 int value = NumEx.bio2Int(MapEx.getBytes(finalData, "mDamage"));
                 value = (int)(value * (1 + att / 100f));
                 finalData["mDamage"] = NumEx.int2Bio(value);
                 finalData["mCachDamage"] = NumEx.int2Bio(value);
             }
             if (def > 0)
             {
                 int value = NumEx.bio2Int(MapEx.getBytes(finalData, "mDefense"));
                 value = (int)(value * (1 + def / 100f));
                 finalData["mDefense"] = NumEx.int2Bio(value);
             }
             if (hp > 0)
             {
                 int value = NumEx.bio2Int(MapEx.getBytes(finalData, "mHP"));
                 value = (int)(value * (1 + hp / 100f));
                 finalData["mHP"] = NumEx.int2Bio(value);
                 finalData["mCurrHP"] = finalData["mHP"];
             }
         }
    }


    /// <summary>
    /// Adds the fashion's flat Att, Def and Hp. A null fashion means none is worn, and nothing
    /// changes. Current HP is refilled to the new maximum.
    /// </summary>
    public void setFashionAttr(Hashtable fashion)
    {
        if (fashion == null)
        {
            return;
        }
        int damage = NumEx.bio2Int(MapEx.getBytes(finalData, "mDamage")) + NumEx.bio2Int(MapEx.getBytes(fashion, "Att"));
        finalData["mDamage"] = NumEx.int2Bio(damage);
        // mCachDamage follows mDamage here, as it does for equipment, passives and buffs.
        finalData["mCachDamage"] = NumEx.int2Bio(damage);

        int defense = NumEx.bio2Int(MapEx.getBytes(finalData, "mDefense")) + NumEx.bio2Int(MapEx.getBytes(fashion, "Def"));
        finalData["mDefense"] = NumEx.int2Bio(defense);


        int hp = NumEx.bio2Int(MapEx.getBytes(finalData, "mHP")) + NumEx.bio2Int(MapEx.getBytes(fashion, "Hp"));
        finalData["mHP"] = NumEx.int2Bio(hp);
        finalData["mCurrHP"] = finalData["mHP"];
    }

    /// <summary>
    /// Adds the passive skill's Value to one stat chosen by VType: 1 damage, 2 defence, 3 HP, 4
    /// lan, 5 dodge, 6 crit. Any other type, or a null skill, leaves the stats as they are. For HP
    /// and lan the current value is refilled to the new maximum.
    /// </summary>
    public void setPassaveSkill(Hashtable skill)
    {
        if (skill == null)
        {
            return;
        }

        int type = NumEx.bio2Int(MapEx.getBytes(skill, "VType"));
        switch (type)
        {
            case 1:
                int damage = NumEx.bio2Int(MapEx.getBytes(finalData, "mDamage")) + NumEx.bio2Int(MapEx.getBytes(skill, "Value"));
                finalData["mDamage"] = NumEx.int2Bio(damage);
                finalData["mCachDamage"] = NumEx.int2Bio(damage);
                break;
            case 2:
                int defense = NumEx.bio2Int(MapEx.getBytes(finalData, "mDefense")) + NumEx.bio2Int(MapEx.getBytes(skill, "Value"));
                finalData["mDefense"] = NumEx.int2Bio(defense);
                break;
            case 3:
                int hp = NumEx.bio2Int(MapEx.getBytes(finalData, "mHP")) + NumEx.bio2Int(MapEx.getBytes(skill, "Value"));
                finalData["mHP"] = NumEx.int2Bio(hp);
                finalData["mCurrHP"] = finalData["mHP"];
                break;
            case 4:
                int lan = NumEx.bio2Int(MapEx.getBytes(finalData, "mLan")) + NumEx.bio2Int(MapEx.getBytes(skill, "Value"));
                finalData["mLan"] = NumEx.int2Bio(lan);
                finalData["mCurrLan"] = finalData["mLan"];
                break;
            case 5:
                int dodge = NumEx.bio2Int(MapEx.getBytes(finalData, "mDodge")) + NumEx.bio2Int(MapEx.getBytes(skill, "Value"));
                finalData["mDodge"] = NumEx.int2Bio(dodge);
                break;
            case 6:
                int crit = NumEx.bio2Int(MapEx.getBytes(finalData, "mCrit")) + NumEx.bio2Int(MapEx.getBytes(skill, "Value"));
                finalData["mCrit"] = NumEx.int2Bio(crit);
                break;
        }
    }

    /// <summary>
    /// Adds each flat bonus in one equipment piece's vals table to the matching finalData stat; a
    /// null piece is skipped. Current HP and lan are refilled to the new maximums after each piece.
    /// </summary>
    public void setEquip(Hashtable equip)
    {
        if (equip == null)
        {
            return;
        }
        Hashtable equipVals = (Hashtable)equip["vals"];
		int damage = NumEx.bio2Int(MapEx.getBytes(finalData, "mDamage")) + NumEx.bio2Int(MapEx.getBytes(equipVals, "Att"));
        finalData["mDamage"] = NumEx.int2Bio(damage);
        finalData["mCachDamage"] = NumEx.int2Bio(damage);

        int defense = NumEx.bio2Int(MapEx.getBytes(finalData, "mDefense")) + NumEx.bio2Int(MapEx.getBytes(equipVals, "Def"));
        finalData["mDefense"] = NumEx.int2Bio(defense);

        int hp = NumEx.bio2Int(MapEx.getBytes(finalData, "mHP")) + NumEx.bio2Int(MapEx.getBytes(equipVals, "Hp"));
        finalData["mHP"] = NumEx.int2Bio(hp);
        finalData["mCurrHP"] = finalData["mHP"];

        int lan = NumEx.bio2Int(MapEx.getBytes(finalData, "mLan")) + NumEx.bio2Int(MapEx.getBytes(equipVals, "Mp"));
        finalData["mLan"] = NumEx.int2Bio(lan);
        finalData["mCurrLan"] = finalData["mLan"];

        int backHP = NumEx.bio2Int(MapEx.getBytes(finalData, "mBackHP")) + NumEx.bio2Int(MapEx.getBytes(equipVals, "BHp"));
        finalData["mBackHP"] = NumEx.int2Bio(backHP);

        int backLan = NumEx.bio2Int(MapEx.getBytes(finalData, "mBackLan")) + NumEx.bio2Int(MapEx.getBytes(equipVals, "BMp"));
        finalData["mBackLan"] = NumEx.int2Bio(backLan);


        int dodge = NumEx.bio2Int(MapEx.getBytes(finalData, "mDodge")) + NumEx.bio2Int(MapEx.getBytes(equipVals, "Avo"));
        finalData["mDodge"] = NumEx.int2Bio(dodge);

        int crit = NumEx.bio2Int(MapEx.getBytes(finalData, "mCrit")) + NumEx.bio2Int(MapEx.getBytes(equipVals, "Cri"));
        finalData["mCrit"] = NumEx.int2Bio(crit);

        int skillAttAdd = NumEx.bio2Int(MapEx.getBytes(finalData, "mSkillAttAdd")) + NumEx.bio2Int(MapEx.getBytes(equipVals, "SkillAtt"));
        finalData["mSkillAttAdd"] = NumEx.int2Bio(skillAttAdd);

        int defReduce = NumEx.bio2Int(MapEx.getBytes(finalData, "mDefReduce")) + NumEx.bio2Int(MapEx.getBytes(equipVals, "DefReduce"));
        finalData["mDefReduce"] = NumEx.int2Bio(defReduce);
    }

    /// <summary>
    /// Starts an action on roleAction; once the unit is dead, only the dead action gets through.
    /// Without extra parameters the map carries onCompleteOneActive under key 100, so the unit's
    /// own completion logic runs. With parameters the caller builds the whole map and must add that
    /// key itself, as _dodge does.
    /// </summary>
    public void setAction(SRoleAction.Action act, params object[] paras)
    {
        if (isDead && act != SRoleAction.Action.dead)
        {
            return;
        }
        if (paras != null && paras.Length > 0)
        {
            Hashtable map = new Hashtable();
            int subIndex= 0;
            // The parameters come in pairs of key then value: each key, at an even index, is read
            // first, and the value after it is stored under it.
            for(int i=0;i<paras.Length ;i ++){
               if ( i %2 == 0)
               {
                   // Keys are parsed with NumEx.stringToInt from their ToString text, so int and
                   // string keys are read the same way.
                   subIndex = NumEx.stringToInt(paras[i].ToString());
               }
               else 
               {
                   map[subIndex] = paras[i];
               }
            }
            roleAction.setAction(act, map);
            map.Clear();
        }
        else
        {
            Hashtable map = new Hashtable();
            map[100] = new Callback(onCompleteOneActive);
            roleAction.setAction(act, map);
        }
    }

    /// <summary>
    /// Name-based form for callers that build the callback map themselves. The name is resolved
    /// with SRoleAction.getActByName, and the same dead check applies.
    /// </summary>
    public void setActionWithMap(string actName,Hashtable map)
    {
        SRoleAction.Action act = SRoleAction.getActByName(actName);
        if (isDead && act != SRoleAction.Action.dead)
        {
            return;
        }

        roleAction.setAction(act, map);
    }

    //在某个阶段完成的时候指行，用在战斗中，准备下個阶段的数据，保证时间的统一
    public void onCompleteOneActive(params object[] paras)
    {
        // Runs when roleAction reports a finished action. The Lua hook (given the action as an
        // int) and any _playAction callback run first for every action. Run, walk and idle stop
        // there, so movement loops don't reset combat flags. Every other action clears the skill
        // hit counts, the skill and travel flags and the enlarged skill collider, returns to idle
        // unless dropping, dying or fallen, and then schedules the follow-up for its kind.
        SRoleAction.Action act=((SRoleAction)paras[0]).currAction;
        if (lfSpecionCompleteOneActive != null)
        {
            lfSpecionCompleteOneActive.Call((int)act);
        }

        if (onFinishPlayActionCallback != null)
        {
            // Types are compared exactly, so only a plain Callback or a LuaFunction is invoked;
            // any other object is ignored.
            if (onFinishPlayActionCallback.GetType() == typeof(Callback))
            {
                ((Callback)onFinishPlayActionCallback)(paras[0]);
            }
            else if (onFinishPlayActionCallback.GetType() == typeof(LuaFunction))
            {
                ((LuaFunction)onFinishPlayActionCallback).Call(paras[0]);
            }
        }
		
		if (act == SRoleAction.Action.run || act == SRoleAction.Action.walk||act==SRoleAction.Action.idel)
        {
            return;
        }
        skillHitCounter.Clear();
        isPlayingSkill = false;
        isGotoLeader = false;
        isMovingSomeWhere = false;
        roleTrigger.resetCooliderSize(); //把碰撞体恢复成默认大小
        if (act != SRoleAction.Action.drop && act != SRoleAction.Action.dead&&!isDead&&mState!=State.fall)
        {
            mState = State.idel;
            setAction(SRoleAction.Action.idel);
        }
		
		// The get-up delay is random, 0.6 to 1.1 s, from NextInt(6, 12) counted in tenths.
		if (act == SRoleAction.Action.drop)
        {
            //从击飞落下
            if (!isDead)
            {
                Invoke("doGetUp", (NumEx.NextInt(6, 12)/10f));
            }
        }
        else if (act == SRoleAction.Action.slide)
        {
            // A finished slide stops its tween and counts as an arrival, which then attacks or
            // searches after 0.2 s.
            isPlayingSkill = false;
            tween.stop();
            onArrive(act);
        }
        else if (act == SRoleAction.Action.up)
        {
			// Getting up clears the attack delay for offense units, so they can strike again at
			// once.
			if (isOffense)
            {
                nextAttackTime = 0;
            }
            doSearchTarget();
        }
        else if (act == SRoleAction.Action.attack||act==SRoleAction.Action.attack2)
        {
            
            // The next attack is queued almost at once. _doAttack itself waits out nextAttackTime,
            // so the 0.01 s delay does not shorten the attack interval.
            skillHitCounter.Clear();
            attackEffectObj = null;
            if (isOffense)
            {
                attackCount++;
            }
            doAttackInvoke(0.01f);
        }
        else if (act == SRoleAction.Action.skill || act == SRoleAction.Action.skill2 || act == SRoleAction.Action.skill3 || act == SRoleAction.Action.skill4)
        {
            skillHitCounter.Clear();
            isPlayingSkill = false;
            if (isOffense)
            {
                nextAttackTime = 0;
            }
            
            // The skill effect is unparented rather than finished. It stays where it is in the
            // scene while attackEffectObj forgets it.
            if (attackEffectObj != null)
            {

                attackEffectObj.transform.parent = null;
            }
            attackEffectObj = null;
            doSearchTarget();
            // Only the leader reports the finished skill to CLBattle, passing currSkill as set
            // when the skill started.
            if (isLeader)
            {
                CLBattle.self.onFinishSkill4Player(this, currSkill);
            }

        }
        else if (act == SRoleAction.Action.hit||act==SRoleAction.Action.up)
        {
            if (isOffense)
            {
                nextAttackTime = 0;
            }
            doSearchTarget();
        }
        else if (act == SRoleAction.Action.dead)
        {
            // Bosses restore the normal time scale here, undoing the 0.3 slow motion from _onDead.
            // The unit leaves the field 0.3 s later in _IamDead.
            if (isBoss)
            {
                Main.self.setTimeScale(1f);
            }

            Invoke("IamDead", 0.3f); //播放完死亡动作删掉模型
        }
    }

    /// <summary>
    /// Scheduled after a drop, and called from _regain for fallen units; it does nothing for a dead
    /// unit. Finishing the up action then clears the attack delay and searches.
    /// </summary>
    public void doGetUp()
    {
        if (!isDead)
        {
            mState = State.idel;
            setAction(SRoleAction.Action.up);
        }
    }

    /// <summary>
    /// Lua entry point. It maps the name to an action and uses the no-parameter form of setAction,
    /// so onCompleteOneActive runs when the action ends.
    /// </summary>
    public override void _setAction(string action)
    {
        setAction(SRoleAction.getActByName(action));
    }

    /// <summary>
    /// 进入警戒范围
    /// </summary>
    /// <param name="unit"></param>
    public override void _onEnemyEnter(SUnit4Lua unit)
    {
        // Records the enemy, and ranged units switch m_target to it. Unless a skill is playing,
        // the unit reacts through onArrive: defense units always, the leader only in auto battle
        // with no pending background click, and followers only when not returning to the leader.
        // The Lua hook is told last in every case.
        if (!mTargets.Contains(unit))
        {
            mTargets.Add(unit);
        }
        //用于确定远程的单位
        if (bullet != null)
        {
            m_target = unit;
        }

        if (!isPlayingSkill)
        {
            if (!isOffense)
            {
                onArrive(null);
            }
            else
            {
                if (isLeader)
                {
                    if (!SBackGround.self.isOnClickBackGound&&CLBattle.self.isAutoBattle)
                    {
                        onArrive(null);
                    }
                }
                else
                {
                    //判断是否要回队长身边
                    if (!isGotoLeader)
                    {
                        onArrive(null);
                    }
                }
            }
        }

        if (lfSpecionEnemyEnter != null)
        {
            lfSpecionEnemyEnter.Call(unit);
        }
    }

    public override void _onSomeoneStay(Collider collider)
    {
        base._onSomeoneStay(collider);
    }

	//离开警戒圈
    public override void _onEnemyExit(SUnit4Lua unit)
    {
        // Drops the unit from mTargets and forgets it as m_target. The next _doAttack or search
        // then picks another target.
        mTargets.Remove(unit);
        if (m_target == unit)
        {
            m_target = null;
        }
    }

    public override void _onCompletePath(object p)
    {
        // When a path ends outside a skill, the state becomes pathFinding and the attack effect is
        // dropped. _onArrive later returns the unit to idle only from pathFinding or idle.
        base._onCompletePath(p);
        if (!isPlayingSkill)
        {
            mState = State.pathFinding;
            releaseAttackEffect();
        }
    }

    /// <summary>
    /// 触发移动动作，脚本接管所有相关的动作
    /// </summary>
    /// <param name="value"></param>
    public override void _onMove(object obj)
    {
        // Runs when movement starts; && binds tighter than ||. The run animation starts when no
        // skill is playing and roleAction.currActionValue is 0. On a double click the leader
        // always slides, at three times moveSpeed. After that, a live tracked enemy leads to
        // checkCanAttack. Otherwise a target within AttackRadius is looked up, by the leader rule
        // for the leader and nearest-first for others.
        if (SCfg.self.mode == SCfg.GameMode.None)
        {
            return;
        }

        if (!isPlayingSkill && roleAction.currActionValue==0||SBackGround.self.isDoubleClick && isLeader)
        {
            if (SBackGround.self.isDoubleClick && isLeader)
            {
                aiPath.speed = moveSpeed * 3;
                setAction("slide");
            }
            else
            {
                setAction("run");
            }
        }
        isMoving = true;
        SoundEx.playSound(MapEx.getString(attrBase, "MoveEffect"), 1f, 1);
        if (mTargets.Count > 0&&haveAliveInTargets()!=null)
        {
            checkCanAttack();
        }
        else
        {
            SUnit target = null;
            if (isLeader)
            {
                target = CLBattleToolkit.getTarget4Leader(this, NumEx.bio2Int(MapEx.getBytes(attrBase, "AttackRadius")));
            }
            else
            {
                target = CLBattleToolkit.getNearestTarget(this, NumEx.bio2Int(MapEx.getBytes(attrBase, "AttackRadius")));
            }
            if (target != null && !target.isDead)
            {
                checkCanAttack(target);
            }
        }
    }

    /// <summary>
    /// Decides whether the current move turns into an attack; a dead target ends it at once. An
    /// offense leader attacks only with no background click, outside a skill and with a live
    /// tracked enemy. Followers attack unless returning to the leader, and defense units always do.
    /// A null target is accepted and clears m_target.
    /// </summary>
    public void checkCanAttack(SUnit target=null)
    {
        if (target != null && target.isDead)
        {
            return;
        }

        if (isOffense)
        {
            if (isLeader)
            {
                if (!SBackGround.self.isOnClickBackGound&&!isPlayingSkill &&haveAliveInTargets()!=null)
                {
                    m_target = target;
                    onArrive(null);
                }
            }
            else
            {
                if (!isGotoLeader)
                {
                    m_target = target;
                    onArrive(null);
                }
            }
        }
        else
        {
            m_target = target;
            onArrive(null);
        }
    }

    /// <summary>
    /// 到达目的地事件
    /// </summary>
    public override void _onArrive(object obj)
    {
        // Stops movement and cancels any path found. The unit returns to idle only from
        // pathFinding or idle, so a move ending during an attack or fall does not replace that
        // action.
        isMoving = false;
        isUseAstarMove = false;
        if (SCfg.self.mode == SCfg.GameMode.None)
        {
            return;
        }
        isGotoLeader = false;
        isMovingSomeWhere = false;
        aiPath.stopPathFinding();  //stopPathFinding会把以找到的路径取消，不是暂停的意思

        if (mState == State.pathFinding || mState == State.idel)//防止强制更新的情况覆盖打完技能设置的idel动作
        {
            
            if (!isPlayingSkill)
            {
                mState = State.idel;
                setAction("idel");
            }
        }

        if (isLeader)
        {
            //点击方位性清除目标
            SBackGround.self.isOnClickBackGound = false;
            SBackGround.self.isDoubleClick = false;
        }
        // Either a live tracked enemy or a live m_target is enough to attack after 0.2 s; with
        // neither, the unit searches again after 0.2 s.
        if ((mTargets.Count > 0 && haveAliveInTargets()!=null)|| m_target!=null&&!m_target.isDead)
        {
            Invoke("doAttack", 0.2f);
        }
        else
        {
            Invoke("doSearchTarget", 0.2f);
        }
    }

    //查找范围内所有目标，或者什么都不做(主要是点击直接走的目标)
    public override SUnit _doSearchTarget()
    {
        //是否还在战斗中
        if (CLBattle.self.isEndBattle || SCfg.self.mode != SCfg.GameMode.battlePVE)
        {
            return null;
        }

        // Apart from the battle check above, these guards return null without searching: a leader
        // outside auto battle, an attacking or dead unit, an offensive follower sent back to the
        // leader, a leader with a pending background click, and a unit that is dead, already
        // searching, casting or fallen.
        if (!CLBattle.self.isAutoBattle&&isLeader)
        {
            return null;
        }

        if (mState == State.attack || isDead)
        {
            return null;
        }
        if (isOffense&&!isLeader&&!isGotoLeader&&checkFollowLeader())
        {
            return null;
        }
        if (isLeader)
        {
            if (SBackGround.self.isOnClickBackGound || !CLBattle.self.isAutoBattle)
            {
                return null;
            }
        }
        if (isOffense &&  isGotoLeader)
        {
            return null;
        }
        //调用技能过程不攻击
        if (isDead || mState==State.pathFinding||isPlayingSkill||mState==State.fall)
        {
            return null;
        }

        // Set before the search, so a second call while the unit heads to its target returns
        // early.
        mState = State.pathFinding;

        // A tracked enemy wins over a new search: the first entry of mTargets becomes m_target and
        // is attacked at once.
        if (mTargets.Count > 0&&haveAliveInTargets()!=null)
        {
            m_target = (SUnit)mTargets[0];
            doAttack();
            return m_target;
        }

        SUnit target = null;
        if (isOffense)
        {
			int triggerRadius=NumEx.bio2Int(MapEx.getBytes(attrBase, "TriggerRadius"));
            if (!isLeader)
            {
				// Followers only look for targets within MaxDisOfLeader of the leader, so they do
				// not chase away from the group.
				target=CLBattleToolkit.getNearestTarget4Follower(this, triggerRadius, MaxDisOfLeader);
            }
            else
            {
                target = CLBattleToolkit.getTarget4Leader(this, triggerRadius);
            }
        }
        else
        {
            int triggerRadius = NumEx.bio2Int(MapEx.getBytes(attrBase, "TriggerRadius"));
            target = CLBattleToolkit.getTarget4Defense(this, triggerRadius);
        }

        //靠近目标
        if (target != null)
        {
            float dis = Vector3.Distance(transform.position, target.transform.position);
            // A target within 0.6 units or within AttackRadius is attacked without moving.
            // Otherwise a mover heads to a random point on a circle of 1.5 units around the
            // target, and the target records this unit as its mAttacker.
            if (dis <= 0.6 || dis <= NumEx.bio2Int(MapEx.getBytes(attrBase, "AttackRadius")))
            {
                m_target = target;
                if(!mTargets.Contains(target)){
                    mTargets.Add(target);
                }
                doAttack();
            }
            else
            {
                if (moveSpeed > 0)
                {
                    aiPath.speed = moveSpeed;
                    aiPath.endReachedDistance = 0.5f;
                    target.mAttacker = this;
                    int angle = NumEx.NextInt(0, 360);
                    Vector3 newpos = VectorToolkits.getCirclePointV3(target.transform.position, 1.5f, angle);
                    tween.stop();
                    moveTo(newpos);
                }
                else
                {
                    //机关类不能移动，延迟后重新寻找
					//延迟设为随机值
                    float t = NumEx.NextInt(0, NumEx.bio2Int(MapEx.getBytes(attrBase, "AttackSpeed"))) / 1000f;
                    // The retry delay for static units is NextInt(0, AttackSpeed) milliseconds in
                    // seconds. With AttackSpeed 1000 the retry comes within one second.
                    Invoke("doSearchTarget", t);
                }
            }
        }
        else
        {
            // No target found. The leader moves on through gotoNextMap after 0.5 s unless
            // CLBattle.isTDmode is set. Offensive followers wander only when they don't need to
            // return to the leader, and defense units always wander.
            mState = State.idel;
            if (isLeader)
            {
                if (!CLBattle.self.isTDmode)
                {
                    Invoke("gotoNextMap", 0.5f);
                }
            }
            else
            {
                if (isOffense)
                {
                    if (!checkFollowLeader() && !isGotoLeader)
                    {
                        moveSomeWhere();
                    }
                }
                else
                {
                    moveSomeWhere();
                }
            }

        }
        return target;
    }

    public override void _onBeTarget(SUnit unit)
    {
        base._onBeTarget(unit);
    }

    public override void _onRelaseTarget(SUnit unit)
    {
         base._onRelaseTarget(unit);
    }

    //查找的范围        
    public bool needReSearchTarget(int attackRadius)
    {
        // Only living tracked enemies are measured; dead ones are skipped, not removed. Example:
        // with AttackRadius 2, any living enemy farther than 5 units returns true.
        int len = mTargets.Count;
        SUnit unit = null;
        float dis = 0f;
        for (int i = 0; i < len; i++)
        {
            unit = (SUnit)mTargets[i];
            if (unit.isDead)
            {
                continue;
            }
            dis = Vector3.Distance(transform.position, unit.transform.position);
            // Any living target more than 3 units beyond attackRadius starts a fresh search. One
            // straggler is enough to clear the whole list.
            if (dis > attackRadius+3)
            {
                //超出攻击范围3米会重新查找一次
                return true;
            }
        }
        return false;
    }

    /// <summary>   
    /// 单位开始攻击   
    /// </summary>
    public override void _doAttack()
    {
        // The entry checks match those of _doSearchTarget. Attacking stops for a leader driven by
        // clicks or outside auto battle, for a dead, casting, attacking or fallen unit, and for
        // offense units that are returning, or need to return, to the leader.
        if (isLeader)
        {
            if (SBackGround.self.isOnClickBackGound || !CLBattle.self.isAutoBattle)
            {
                return;
            }
        }

        if (isDead || isPlayingSkill || mState == State.attack || mState==State.fall)
        {
            return;
        }

        if (isOffense && isGotoLeader)
        {
            return;
        }

        if (isOffense && !isLeader && checkFollowLeader())
        {
            return;
        }

        if (m_target != null&&m_target.isDead)
        {
            m_target = null;
        }

        //决定目标
        bool hasTarget = false;
        SUnit target = null;

        // With a positive AttackRadius, a straggler clears both m_target and mTargets before the
        // check below. An AttackRadius of 0 never triggers this reset.
        int radius = NumEx.bio2Int(MapEx.getBytes(attrBase, "AttackRadius"));
        if (radius > 0 && needReSearchTarget(radius))
        {
            //清空，让后续的查找重新来一次
            m_target = null;
            mTargets.Clear();
        }
        if (mTargets.Count > 0)
        {
            target = haveAliveInTargets();
            if (target == null)
            {
                hasTarget = false;
            }
            else
            {
                hasTarget = true;
            }
        }
        // A ranged unit can attack its locked m_target even when mTargets is empty.
        if (bullet != null&&m_target!=null&&!m_target.isDead)
        {
            hasTarget = true;
        }

        //这里检测下技能目标
        int skillid = 0;
        object[] skillRet = null;
        // With nothing in reach, a far-attack skill may still supply both a target and the skill
        // to use. skillRet holds the slot number, the target and the skill table.
        if (!hasTarget)
        {
            skillRet = canSkillFarAttack();
            if (skillRet != null && skillRet.Length >= 3)
            {
                skillid = (int)skillRet[0];
                target = (SUnit)skillRet[1];
                currSkill = (Hashtable)skillRet[2];
            }
            else
            {
                skillid = 0;
                target = null;
                currSkill = null;
            }
            if (skillid > 0)
            {
                hasTarget = true;
            }
        }

        if (hasTarget)//能攻击目标
        {
            // Too early: the attack is retried once the remaining wait has passed. Offense units
            // then wait AttackSpeed / 1.5 ms and defense units the full AttackSpeed. With
            // AttackSpeed 1500 that is 1000 ms against 1500 ms.
            long wait = nextAttackTime - DateEx.nowMS;
            if (wait > 0)
            {
                doAttackInvoke(wait / 1000f);
            }
            else
            {
                //攻击所需时间相对动作固定，可以根据速度调整攻击快慢
                if (isOffense)
                {
                    nextAttackTime = DateEx.nowMS + (int)(NumEx.bio2Int(MapEx.getBytes(attrBase, "AttackSpeed")) / 1.5f);
                }
                else
                {
                    nextAttackTime = DateEx.nowMS + NumEx.bio2Int(MapEx.getBytes(attrBase, "AttackSpeed"));
                }
                // m_target is preferred over the target found by the far-skill check.
                target = m_target==null?target:m_target;
                Utl.RotateTowards(transform, transform.position, target.transform.position);
                string attackSound = string.Empty;
                string attackEffect = string.Empty;
                if (isOffense)
                {
                    //播放一次技能动作
                    if (skillid <= 0)
                    {
                        skillid = getCanPlaySkill(target);
                    }
                    // Offense units hand the skill to CLBattle.autoPlaySkill, and defense units
                    // play it themselves. In both cases skills stay locked until DoSkillRate
                    // milliseconds pass.
                    if (skillid > 0)
                    {
                        isCanPlaySkill = false;
                        CLBattle.self.autoPlaySkill(this, skillid);
                        Invoke("resetCanPlaySkill", NumEx.bio2Int(MapEx.getBytes(attrBase, "DoSkillRate")) / 1000f);
                    }
                    else
                    {
                        mState = State.attack;
                        currSkill = null;
                        if (lfSpeciDoAttack != null)
                        {
                            lfSpeciDoAttack.Call();
                        }
                        attackEffect = MapEx.getString(attrBase, "AttackEffect");
                        attackSound = MapEx.getString(attrBase, "AttackSound");
                        
                        // Config values starting with "[" are skipped as names. The attack effect
                        // is only restarted when none is playing or a different one is.
                        if (!attackSound.StartsWith("["))
                        {
                            SoundEx.playSound(attackSound, 1f, 2);
                        }
                        if (!attackEffect.StartsWith("["))
                        {
                            if (attackEffectObj == null || attackEffectObj.effectName != attackEffect)
                            {
                                if (!string.IsNullOrEmpty(attackEffect))
                                {
                                    releaseAttackEffect();
                                    attackEffectObj = SEffect.play(attackEffect,transform.position,transform);
                                }
                            }
                        }
                    }
                }
                else
                {
                    //播放一次技能动作
                    if (skillid <= 0)
                    {
                        skillid = getCanPlaySkill(target);
                    }
                    if (skillid > 0)
                    {
                        isCanPlaySkill = false;
                        playSkill(skillid);
                        Invoke("resetCanPlaySkill", NumEx.bio2Int(MapEx.getBytes(attrBase, "DoSkillRate")) / 1000f);
                    }
                    else
                    {
                        currSkill = null;
                        if (lfSpeciDoAttack != null)
                        {
                            lfSpeciDoAttack.Call();
                        }

                        //播放普通攻击
                        attackEffect = MapEx.getString(attrBase, "AttackEffect");
                        attackSound = MapEx.getString(attrBase, "AttackSound");
                        SoundEx.playSound(attackSound, 1f, 2);
                        if (!attackEffect.StartsWith("["))
                        {
                            if (attackEffectObj == null || attackEffectObj.effectName != attackEffect)
                            {
                                if (!string.IsNullOrEmpty(attackEffect))
                                {
                                    releaseAttackEffect();
                                    attackEffectObj = SEffect.play(attackEffect,transform.position,transform);
                                }
                            }
                        }
                    }
                }
            }
        }
        else//无目标，重新查找
        {
            // No target at all: the unit goes back to idle, drops its return and skill flags, and
            // searches again at once.
            mState = State.idel;
            isGotoLeader = false;
            isPlayingSkill = false;
            doSearchTarget();
        }
    }

    /// <summary>
    /// 进入受击状态
    /// </summary>
    /// <param name="skillAttr"></param>
    /// <param name="needFall"></param>
    /// <param name="needFallBack"></param>
    /// <param name="attacker"></param>
    public override bool _onHurt(Hashtable skillAttr, int skillSubIndex, bool needFall, bool needFallBack, SUnit attacker)
    {
        // Applies one hit from attacker and returns whether it landed. Hits are ignored once the
        // battle has ended, on dead units, and on offense units during a skill. Base damage is the
        // attacker's mDamage minus defense minus mDefReduce / 1000, scaled by calculateSkillHurt
        // for skill hits. Example: 120 - 50 - 0 = 70.
        if (CLBattle.self.isEndBattle)
        {
            return false;
        }
        if (isPlayingSkill && isOffense)
        {
            return false;
        }
        if (isDead)
        {
            return false;
        }

        mAttacker = attacker;

        int attackerDamage = MapEx.getBytes2Int(((SUnit4Lua)attacker).finalData, "mDamage");
        int defense = MapEx.getBytes2Int(finalData, "mDefense");
        float hurt = attackerDamage - defense - MapEx.getBytes2Int(finalData, "mDefReduce") / 1000F;
        if (skillAttr != null)
        {
            hurt = calculateSkillHurt(hurt, (SUnit4Lua)attacker, skillAttr, skillSubIndex);
        }

        bool isCrit = false;
        //抵抗暴击后再计算暴击
        float critRate = (MapEx.getBytes2Int(((SUnit4Lua)attacker).finalData, "mCrit") - NumEx.bio2Int(MapEx.getBytes(attrBase, "ResistCrit"))) / 100000F;
        // critRate is the attacker's crit stat minus this unit's ResistCrit, over 100000; 20000
        // against 5000 gives 0.15. A crit multiplies damage by 1.5, so 70 becomes 105 before
        // rounding.
        if (critRate > 0 && NumEx.NextBool(critRate))
        {
            isCrit = true;
            hurt *= 1.5f;
        }

        // A result of 0 or below becomes 1, so a hit that lands always deals at least 1; anything
        // positive is rounded up to a whole number first.
        hurt = hurt <= 0 ? 1 : Mathf.CeilToInt(hurt);
        // Damage is rolled between 95% of the rounded value (at least 1) and the value itself: 75
        // gives a roll in 71..75, because the upper bound of NextInt is passed as 76.
        int minDamage = Math.Max(1, (int)(hurt * 0.95f));
        hurt = NumEx.NextInt(minDamage, (int)hurt + 1);
        // Combo tracking. A hit on a defense unit by an offense unit that is not a tower raises
        // currAttackTimes and the best run in maxAttackTimes. Any other hit on the leader resets
        // the run to 0 and counts hurtTimes.
        if (attacker != null)
        {
            if (attacker.isOffense&&!((SUnit4Lua)attacker).isTower)
            {
                if (!isOffense)
                {
                    CLBattle.self.result["currAttackTimes"] = NumEx.int2Bio(NumEx.bio2Int(MapEx.getBytes(CLBattle.self.result, "currAttackTimes")) + 1);
                    if (NumEx.bio2Int(MapEx.getBytes(CLBattle.self.result, "maxAttackTimes")) < NumEx.bio2Int(MapEx.getBytes(CLBattle.self.result, "currAttackTimes")))
                    {
                        CLBattle.self.result["maxAttackTimes"] = CLBattle.self.result["currAttackTimes"];
                    }
                    CLBattle.self.onAttackCombo();
                }
            }
            else if (isLeader)
            {
                CLBattle.self.result["currAttackTimes"] = NumEx.int2Bio(0);
                CLBattle.self.result["hurtTimes"] = NumEx.int2Bio(NumEx.bio2Int(MapEx.getBytes(CLBattle.self.result, "hurtTimes")) + 1);
            }
        }
        //boss不受霸体影响
        if (!isBoss)
        {
            onHitFlyOut(skillAttr, needFall, needFallBack, (SUnit4Lua)attacker);
        }
        // effect_hit2 is used for hits from offense units and effect_hit for all others.
        // onFinishPlayHitEffect frees the slot when the effect ends.
        if (hitEffectCount < 1)
        {
            hitEffectCount += 1;
            Callback cb = new Callback(onFinishPlayHitEffect);
            if(attacker!=null&&attacker.isOffense){
                SEffect.play("effect_hit2", center.position, cb, null);
            }else{
                SEffect.play("effect_hit", center.position, cb, null);
            }
        }

        if (isCrit)
        {
            SoundEx.playSound("onhitcri", 0.8f, 1);
        }
        else
        {
            if (attacker != null && attacker is CLRole && ((CLRole)attacker).isLeader)
            {
                SoundEx.playSound("onhit", 0.8f, 3);
            }
        }
        // HP is clamped into 0..mHP, so a negative hurt cannot overfill it. The bar shows the
        // remaining fraction, for example 300 of 1000 shows 0.3.
        int currHP = MapEx.getBytes2Int(finalData, "mCurrHP") - (Int32)hurt;
        currHP = currHP < 0 ? 0 : currHP;
        int maxHP = MapEx.getBytes2Int(finalData, "mHP");
        currHP = currHP > maxHP ? maxHP : currHP;
        MapEx.setInt2Bytes(finalData, "mCurrHP", currHP);

        float rate = currHP / (maxHP * 1F);
        setLifeBar((Int32)hurt, rate, isCrit);
        if (isOffense)
        {
            CLBattle.self.onOffenseHurt(this);
        }
        // A leader in guide mode stays at 0 HP without calling onDead. Any other unit reaching 0
        // starts _onDead.
        if (currHP <= 0 && !isDead)
        {
            //新手引导模式下主角不死
            if(SCfg.self.isGuidMode && isLeader){
                return true;
            }
            onDead();
        }
        return true;
    }

    /// <summary>
    /// 在基础伤害上乘以技能系数，技能系数为技能等级和技能数值的加成
    /// </summary>
    /// <param name="hurt"></param>
    /// <param name="attacker"></param>
    /// <param name="skillAttr"></param>
    /// <param name="skillSubIndex"></param>
    /// <returns></returns>
    public float calculateSkillHurt(float hurt, SUnit4Lua attacker, Hashtable skillAttr, int skillSubIndex)
    {
        //技能造成的伤害系数
        string rateKey = "DamageRate";
        // Attackers on the defense side use DamageRate2. The rate is a percentage with
        // mSkillAttAdd / 1000 added, so DamageRate 150 with mSkillAttAdd 0 turns 70 into 105.
        if (attacker != null && !attacker.isOffense)
        {
            rateKey = "DamageRate2";
        }
        hurt *= (NumEx.bio2Int(MapEx.getBytes((Hashtable)skillAttr["vals"], rateKey)) + (MapEx.getBytes2Int(attacker.finalData, "mSkillAttAdd") / 1000f) )/ 100f;
        // For a sub-stage hit, the extra factor depends on which of the attacker's own skill
        // tables skillAttr is. == compares references here, so a copied skill table matches none
        // and keeps the plain result. For skill1 at Lev 10: 105 * 2 + 10 / 5 * 0.08 = 210.16.
        if (skillSubIndex > 0)
        {
            Hashtable skill=MapEx.getMap(attacker.data,"skill1");
            Hashtable skill2=MapEx.getMap(attacker.data,"skill2");
            Hashtable skill3=MapEx.getMap(attacker.data,"skill3");
            Hashtable skill4=MapEx.getMap(attacker.data,"skill4");
            if (skill == skillAttr)
            {
                // hurt = hurt * 2 + Lev /5 *0.08
                hurt = hurt * 2f + NumEx.bio2Int(MapEx.getBytes((Hashtable)skillAttr["vals"], "Lev")) / 5f * 0.08f;
            }
            else if (skill2 == skillAttr)
            {
                //hurt = hurt * 2.1 + Lev /6 *0.12
                hurt = hurt * 2.1f + NumEx.bio2Int(MapEx.getBytes((Hashtable)skillAttr["vals"], "Lev")) / 6f * 0.12f;
            }
            else if (skill3 == skillAttr)
            {
                //hurt = hurt * 2.1 + Lev /6 *0.18
                hurt = hurt * 2.1f + NumEx.bio2Int(MapEx.getBytes((Hashtable)skillAttr["vals"], "Lev")) / 6f * 0.18f;
            }
            else if (skill4 == skillAttr)
            {
                //hurt = hurt * 2.2 + Lev /6 *0.252
                hurt = hurt * 2.2f + NumEx.bio2Int(MapEx.getBytes((Hashtable)skillAttr["vals"], "Lev")) / 6f * 0.252f;
            }
        }
        return hurt;
    }

    /// <summary>
    /// 技能伤害或被沉默后的流失伤害
    /// </summary>
    /// <param name="v"></param>
    /// <param name="skillAttr"></param>
    public override void _onHurtDamage(int v, object skillAttr)
    {
        base._onHurtDamage(v, skillAttr);
    }

    /// <summary>
    /// 技能伤害或被沉默后的流失伤害
    /// </summary>
    /// <param name="hurt"></param>
    /// <param name="skillAttr"></param>
    public override void _onHurtHP(int hurt, object skillAttr)
    {
        // Removes HP directly, with no defense, crit or combo step, and updates the bar. It does
        // not call onDead itself.
        base._onHurtHP(hurt, skillAttr);
        int currHP = MapEx.getBytes2Int(finalData, "mCurrHP") - hurt;
        currHP = currHP < 0 ? 0 : currHP;
        int maxHP = MapEx.getBytes2Int(finalData, "mHP");
        currHP = currHP > maxHP ? maxHP : currHP;
        MapEx.setInt2Bytes(finalData, "mCurrHP", currHP);

        float rate = currHP / (maxHP * 1F);
        setLifeBar((Int32)hurt, rate, false);
    }

    public override void _onHurtFinish(object skillAttr, SUnit attacker)
    {
        base._onHurtFinish(skillAttr, attacker);
    }

    /// <summary>
    /// 单位开始死亡脚本端回调
    /// </summary>
    public override void _onDead()
    {
        // Runs once. isDead is set before anything else, so later calls return here.
        if (isDead)
        {
            return;
        }
        isDead = true;
        lifeBar.show(0f);
        aiPath.stopPathFinding();
        isGotoLeader = false;

        // A boss death ends the battle, except on one level id checked here. It slows time to 0.3
        // with a camera zoom and kills the remaining monsters. The dead action then finishes
        // through onCompleteOneActive.
        if (isBoss && CLBattle.self.pveLevID!=62)
        {
            CLBattle.self.isEndBattle = true;
            //摄像机zoom效果
            Main.self.setTimeScale(0.3f);
            CameraZoom.self.zoomFromTo(45f, 60f, 0.6f, 5f);
            SEffect.play("effect_BossDead", transform.position, (Transform)null);
            //杀死其他怪物
            CLBattle.self.killAllMonster();
        }
        setAction("dead");
        SoundEx.playSound(MapEx.getString(attrBase, "DeadSound"), 1f, 1);
    }

    /// <summary>
    /// 准备隐藏单位从场景中删除
    /// </summary>
    public override void _IamDead()
    {
        // Removes the unit from its side's list, tells CLBattle and offers the leader a revive. It
        // then hides the unit, returns it to RolePool, plays the death effect and runs the Lua
        // hook before _clean resets it.
        if (isOffense)
        {
            CLBattle.self.offense.Remove(this);
        }
        else
        {
            CLBattle.self.defense.Remove(this);
        }
        CLBattle.self.someOnDead(this);
        if (isLeader)
        {
            CLBattle.self.reliveConfrim(true);
        }
        NGUITools.SetActive(this.gameObject, false);
        RolePool.returnUnit(this);
        SEffect.play("effect_Dead", center.position);
        if (lfSpeciIamDead != null)
        {
            lfSpeciIamDead.Call();
        }
        clean();
    }

    public override void _OnClick()
    {
        base._OnClick();
    }
    public override void _OnPress(bool isPressed)
    {
        base._OnPress(isPressed);
    }

    public override void _OnDrag(Vector2 delta)
    {
        base._OnDrag(delta);
    }

    public override void _clean()
    {
		// Resets the per-battle state so the pooled object can be set up again: effect, targets,
		// path, tweens, flags, counters and the skill rotation. A leader first hands the camera
		// look-at target back to Main, then isLeader is cleared for every unit.
		isMoving=false;
        base._clean();
        onFinishPlayActionCallback = null;
        cancelInovke4lua();
        releaseAttackEffect();
        regain(false);
        mTargets.Clear();
        aiPath.stopPathFinding();
        tween.stopMoveForward();
        tween.stop();
        isGotoLeader = false;
        isPlayingSkill = false;
        isCanPlaySkill = false;

        isMovingSomeWhere = false;
        attackCount = 0;
        nextAttackTime = 0;
        m_target = null;
        hitEffectCount = 0;
        skillAutoPlayIndex = 1;

        if (isLeader)
        {
            SCfg.self.mLookatTarget.parent = Main.self.transform;
        }
        isLeader = false;
        if (lfSpeciClean != null)
        {
            lfSpeciClean.Call();
        }
    }

  


    public override void _pause()
    {
        // Cancels the search and regeneration timers and the pending attack, then freezes path,
        // animation, tween and effect. _regain undoes each step.
        cancelInovke4lua("doSearchTarget");
        cancelInovke4lua("enrichBlood");
        cancelInovke4lua("enrichLan");
        cancelAttackInvoke();
        aiPath.pause();
        roleAction.pause();
        tween.enabled=false;
        if (attackEffectObj != null)
        {
            attackEffectObj.pause();
        }
        if (lfSpecipause != null)
        {
             lfSpecipause.Call();
        }
    }

    /// <summary>
    /// 通常伴随pause使用
    /// </summary>
    public override void _regain(bool doSearch)
    {
        // Regeneration restarts by calling both loops directly. Each loop cancels its own pending
        // Invoke first, so timers do not pile up. A unit still fallen is stood up.
        roleAction.regain();
        aiPath.regain();
        tween.enabled=true;
        if (doSearch&&mState!=State.attack)
        {
            doSearchTarget();
        }
        if (attackEffectObj != null)
        {
            attackEffectObj.regain();
        }
        enrichBlood();
        enrichLan();
        if (lfSpeciregain != null)
        {
            lfSpeciregain.Call();
        }

        if(mState==State.fall){
            doGetUp();
        }
    }

    public override void _onSomeOneDead(SUnit unit)
    {
        // Forgets a dead unit as a target and passes the death on to the Lua hook.
        if (mTargets.Contains(unit))
        {
            mTargets.Remove(unit);
        }
        if (m_target == unit)
        {
            m_target = null;
        }
        if (lfSpecionSomeOneDead != null)
        {
            lfSpecionSomeOneDead.Call(unit);
        }
    }

  

    public override void _playSkill(int skillid)
    {
        // Slots 1 to 4 map to the actions skill to skill4; other ids do nothing. Fallen or dead
        // units are refused, and the state is reset to idle before the skill starts.
        if (mState == State.fall||isDead)
        {
            return;
        }
        mState = State.idel;
        if (skillid == 1)
        {
            doPlaySkill("skill", skill1);
        }
        else if (skillid == 2)
        {
            doPlaySkill("skill2", skill2);
        }
        else if (skillid == 3)
        {
            doPlaySkill("skill3", skill3);
        }
        else if (skillid == 4)
        {
            doPlaySkill("skill4", skill4);
        }
    }

    /// <summary>   
    /// 到达目标点展示攻击动作。   
    /// </summary>
    public override void _playAttack()
    {
        // If an attack animation is already running, only the Lua playAttack hook runs. Otherwise
        // the unit stops and enters attack state. It turns to the target found within
        // TriggerRadius, keeping m_target when none is found, and plays the attack sound and
        // effect, the effect at center rather than at the feet.
        if (isPlayingSkill || mState == State.fall||isDead)
        {
            return;
        }
		if (roleAction.currAction == SRoleAction.Action.attack||roleAction.currAction==SRoleAction.Action.attack2)
        {
            if (lfSpeciplayAttack != null)
            {
                lfSpeciplayAttack.Call();
            }
            return;
        }
        aiPath.stopPathFinding();
        isGotoLeader = false;
        currSkill = null;
        mState = State.attack;
        SUnit target = null;
        if (isLeader)
        {
			target = CLBattleToolkit.getTarget4Leader(this, NumEx.bio2Int(MapEx.getBytes(attrBase, "TriggerRadius")));
        }
        else
        {
            target = CLBattleToolkit.getNearestTarget(this, NumEx.bio2Int(MapEx.getBytes(attrBase, "TriggerRadius")));
        }
        if (target != null)
        {
            m_target = target;
            
            Utl.RotateTowards(transform, transform.position, target.transform.position);
        }
        string attackSound = MapEx.getString(attrBase, "AttackSound");
        if (!attackSound.StartsWith("["))
        {
            SoundEx.playSound(attackSound, 1f, 2);
        }
        string attackEffect = MapEx.getString(attrBase, "AttackEffect");
        if (!attackEffect.StartsWith("["))
        {
            if (attackEffectObj == null || attackEffectObj.effectName != attackEffect)
            {
                releaseAttackEffect();
                attackEffectObj = SEffect.play(attackEffect,center.position,transform);
            }
        }
        if (lfSpeciplayAttack != null)
        {
            lfSpeciplayAttack.Call();
        }
    }

    public override void _dodge(Vector3 dir)
    {
        // Dodging is refused while casting, attacking or fallen. The tween flies the unit 6 units
        // along dir at half moveSpeed, and onFinishDodge ends the dodge.
        if (isPlayingSkill || mState == State.attack || mState == State.fall)
        {
            return;
        }

        aiPath.stopPathFinding();
        isGotoLeader = false;
        Utl.RotateTowards(transform, dir);
        mState = State.idel;
        // The slide parameters are pairs of key then value, as in setAction. This sends both
        // callbacks to roleAction: 70 at the hit point, 100 at the end.
        setAction(SRoleAction.Action.slide, 70, new Callback(onWillCompleteOneActive),100,new Callback(onCompleteOneActive));
        tween.flyout(dir, 6, moveSpeed*0.5f, 0, null, new Callback(onFinishDodge), true);
    }

    void onFinishDodge(params object[] args)
    {
        // Returns the unit to idle after a dodge and lets onArrive choose between attacking and
        // searching.
        isPlayingSkill = false;
        setAction(SRoleAction.Action.idel);
        onArrive(null);
    }

    public override bool _costLan(Hashtable skill)
    {
        // Pays the skill's CostLan only when enough lan is left. With 30 lan and a cost of 50 it
        // returns false and nothing changes.
        int currLan = MapEx.getBytes2Int(finalData, "mCurrLan");
        int costLan=NumEx.bio2Int(MapEx.getBytes((Hashtable)skill["vals"],"CostLan"));
        if (currLan >= costLan)
        {
            currLan -= costLan;
            MapEx.setInt2Bytes(finalData, "mCurrLan", currLan);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 向attacker的逆方向飞行dis的距离
    /// </summary>
    /// <param name="attacker"></param>
    /// <param name="dis"></param>
    /// <param name="speed"></param>
    public override void _fallBack(SUnit4Lua attacker, float dis, float speed, float height)
    {
        // Static units are never pushed. The push runs along the line from the attacker through
        // this unit, and onFinishHitFlyOut picks the work up again afterwards.
        if (moveSpeed <= 0)
        {
            return;
        }
        tween.stop();
        aiPath.stopPathFinding();
        isGotoLeader = false;
        tween.flyout(attacker.transform.position, transform.position, dis, speed, height, null, new Callback(onFinishHitFlyOut), true);
    }

    public void onFinishHitFlyOut(params object[] args)
    {
        // A unit knocked down during the push stays down and waits for doGetUp. Otherwise it
        // searches again after 0.3 s.
        if (mState == State.fall)
        {
            return;
        }
        mState = State.idel;
        Invoke("doSearchTarget", 0.3f);
    }

    /// <summary>
    /// 对外的播放技能的方法
    /// </summary>
    /// <param name="action"></param>
    public override void _playAction(int action,object callback)
    {
        //专门设计一个播放技能之后的回调机制
        onFinishPlayActionCallback = callback;
        // Plays an action requested from outside. Attack and attack2 play the attack effect, run
        // the Lua doAttack hook and, for non-heroes, the attack sound. A skill whose table exists
        // sets currSkill and calls the Lua doPlaySkill hook with the action name. Anything else,
        // including a slot whose table is null, goes straight to roleAction with
        // onCompleteOneActive at key 100. The effect played, or null, becomes attackEffectObj.
        SEffect effectObj = null;
        string attackEffect = string.Empty;

        //action通讯定义的Action Type就简单点分把特效和动作一起播了
        if (action == (int)SRoleAction.Action.attack)
        {
            //攻击效果
            attackEffect = MapEx.getString(attrBase, "AttackEffect");
            if (!attackEffect.StartsWith("["))
            {
                effectObj = SEffect.play(attackEffect, transform.position, transform);
            }
            lfSpeciDoAttack.Call();
            if (MapEx.getBool(attrBase, "IsHero"))
            {
                //主角英雄直接后加前闪电效果的音效作为动作开始的音效
            }
            else
            {
                //音效
                SoundEx.playSound(MapEx.getString(attrBase, "AttackSound"), 1f, 1);
            }
        }
        else if (action == (int)SRoleAction.Action.attack2)
        {
            attackEffect = MapEx.getString(attrBase, "AttackEffect");
            if (!attackEffect.StartsWith("["))
            {
                effectObj = SEffect.play(attackEffect, transform.position, transform);
            }
            lfSpeciDoAttack.Call();
            if (MapEx.getBool(attrBase, "IsHero"))
            {
            }
            else
            {
                SoundEx.playSound(MapEx.getString(attrBase, "AttackSound"), 1f, 1);
            }
        }
        else if (action == (int)SRoleAction.Action.skill && skill1 != null)
        {
            //播放技能1特效
            attackEffect = MapEx.getString((Hashtable)skill1["base"], "Effect");
            if (!attackEffect.StartsWith("["))
            {
                effectObj = SEffect.play(attackEffect, transform.position, transform);
            }
            currSkill = skill1;
            lfSpecidoPlaySkill.Call("skill", skill1);
            if (MapEx.getBool(attrBase, "IsHero"))
            {
                //主角英雄直接后加前闪电效果的音效作为动作开始的音效
            }
            else
            {
                //音效
                SoundEx.playSound(MapEx.getString((Hashtable)skill1["base"], "Sound"), 1f, 1);
            }
        }
        else if (action == (int)SRoleAction.Action.skill2 && skill2 != null)
        {
            //播放技能2特效
            attackEffect = MapEx.getString((Hashtable)skill2["base"], "Effect");
            if (!attackEffect.StartsWith("["))
            {
                effectObj = SEffect.play(attackEffect, transform.position, transform);
            }
            currSkill = skill2;
            lfSpecidoPlaySkill.Call("skill2", skill2);
            if (MapEx.getBool(attrBase, "IsHero"))
            {
                //主角英雄直接后加前闪电效果的音效作为动作开始的音效
            }
            else
            {
                //音效
                SoundEx.playSound(MapEx.getString((Hashtable)skill2["base"], "Sound"), 1f, 1);
            }
        }
        else if (action == (int)SRoleAction.Action.skill3 && skill3 != null)
        {
            //播放技能3特效
            attackEffect = MapEx.getString((Hashtable)skill3["base"], "Effect");
            if (!attackEffect.StartsWith("["))
            {
                effectObj = SEffect.play(attackEffect, transform.position, transform);
            }

            currSkill = skill3;
            lfSpecidoPlaySkill.Call("skill3", skill3);
            if (MapEx.getBool(attrBase, "IsHero"))
            {
                //主角英雄直接后加前闪电效果的音效作为动作开始的音效
            }
            else
            {
                //音效
                SoundEx.playSound(MapEx.getString((Hashtable)skill3["base"], "Sound"), 1f, 1);
            }
        }
        else if (action == (int)SRoleAction.Action.skill4 && skill4 != null)
        {
            //播放技能4特效
            attackEffect = MapEx.getString((Hashtable)skill4["base"], "Effect");
            if (!attackEffect.StartsWith("["))
            {
                effectObj = SEffect.play(attackEffect, transform.position, transform);
            }
            currSkill = skill4;
            lfSpecidoPlaySkill.Call("skill4", skill4);
            if (MapEx.getBool(attrBase, "IsHero"))
            {
                //主角英雄直接后加前闪电效果的音效作为动作开始的音效
            }
            else
            {
                //音效
                SoundEx.playSound(MapEx.getString((Hashtable)skill4["base"], "Sound"), 1f, 1);
            }
        }
        else
        {
            Hashtable map = new Hashtable();
            map[100] = new Callback(onCompleteOneActive); //在动作结束回调
            roleAction.setAction(action, map);
        }
        attackEffectObj = effectObj;
    }

    /// <summary>
    /// 处理脚本端的位移事件
    /// </summary>
    public override void _moveForward(Vector3 idir)
    {
        // Turns a joystick direction from camera space into a flat world direction.
        Vector3 dir = SCfg.self.mainCamera.transform.TransformDirection(idir);
        dir.y = 0f;
        
        // While casting, attacking, fallen, dead or after the battle, forward motion stops and
        // isUseAstarMove is cleared. An attacking unit still turns to face the stick.
        if (isPlayingSkill || mState == State.attack || mState == State.fall||isDead||CLBattle.self.isEndBattle)
        {
            tween.stopMoveForward();
            isUseAstarMove = false;
            if (mState == State.attack)
            {
                Utl.RotateTowards(transform, dir);
            }
            return;
        }

        if (roleAction.currAction == SRoleAction.Action.attack || roleAction.currAction == SRoleAction.Action.attack2)
        {
            tween.stopMoveForward();
            return;
        }

        tween.stop();
        // Straight movement is used unless the forward probe reports an obstruction. Then A* takes
        // over and keeps control until isUseAstarMove is cleared.
        if (!isUseAstarMove)
        {
            Utl.RotateTowards(transform, dir);
            if (!forward.isEnterObstruct)
            {
                moveForwardLine(dir);
            }
            else
            {
                moveForwardWithAI();
            }
        }
        else
        {
            moveForwardWithAI();
        }

        oldDir = dir.normalized;

        if (!isPlayingSkill&&roleAction.currAction!=SRoleAction.Action.attack2)
        {
            if (SBackGround.self.isDoubleClick){
                setAction("slide");
            }else {
                setAction("run");
            }
            
        }
    }

    /// <summary>
    /// True while an A* move started by moveForwardWithAI runs. _onArrive, moveForwardLine and the
    /// blocked states in _moveForward clear it.
    /// </summary>
    bool isUseAstarMove = false;

    /// <summary>
    /// 上一次方向的备份
    /// </summary>
    private Vector3 oldDir = Vector3.zero;
    /// <summary>
    /// 直接移动,不使用寻路
    /// </summary>
    /// <param name="dir"></param>
    public void moveForwardLine(Vector3 dir)
    {
        // Moves straight along dir at moveSpeed through the tween and cancels any path, so stick
        // control wins over path finding.
        isUseAstarMove = false;
        Utl.RotateTowards(transform, dir);
        aiPath.stopPathFinding();
        isGotoLeader = false;
        tween.moveForward(moveSpeed);
    }

    public void moveForwardWithAI()
    {
        // Starts only one A* move at a time. It targets a point 3 units ahead along the flat
        // direction from this unit to the forward probe.
        tween.stopMoveForward();
        if (!isUseAstarMove)
        {
            isUseAstarMove = true;
            //用AStar寻路，寻找方向前3米的点
            Vector3 fvec = forward.transform.position - transform.position;
            fvec.y = 0;
            Vector3 moveTarget = transform.position + fvec.normalized * 3;
            moveTo(moveTarget);
        }
    }

   

   

    public void setShaderNormal()
    {
        // Plain white toon colour with the side's outline at width 0.004.
        setToonShaderColor(Color.white, outLineColor, 0.004f);
    }
    public void setShaderShadow()
    {
        setToonShaderColor(ColorEx.getColor(2, 62, 144, 255), outLineColor, 0.002f);
    }

    /// <summary>
    /// 比本身该站的位置要落后一段距离的时候，回到主角身边
    /// 	@return
    /// </summary>
    public bool checkFollowLeader()
    {
        // Returns true when the unit is busy or must go back. A playing skill, a return already
        // under way or a non-PVE mode all count as busy, and callers then skip searching and
        // attacking. Within MaxDisOfLeader the return flag is cleared and false is returned.
        if (isPlayingSkill || isGotoLeader||SCfg.self.mode != SCfg.GameMode.battlePVE)
        {
            return true;
        }
        
        float dis = Vector3.Distance(transform.position, SCfg.self.player.transform.position);
        bool retB = false;
        // A follower more than MaxDisOfLeader from the leader runs back at double speed and stops a
        // random 1 to 3 units away, so the followers spread out.
        if (dis > MaxDisOfLeader)
        {
            if (!isGotoLeader)
            {
                mState = State.idel;
                isGotoLeader = true;
                aiPath.speed = moveSpeed * 2f;
                aiPath.endReachedDistance = NumEx.NextInt(1, 4);
                aiPath.stopPathFinding();
                moveTo(SCfg.self.player.transform.position);
                retB = true;
            }
        }
        else
        {
            isGotoLeader = false;
        }
        return retB;
    }

    //释放攻击特效
    public void releaseAttackEffect()
    {
        // Tells the tracked effect to finish and forgets it; with none tracked, only the field is
        // nulled.
        if (attackEffectObj != null)
        {
            attackEffectObj.onFinish(null);
        }
        attackEffectObj = null;
    }


    /// <summary>
    /// 查找附近是否有active的对象
    /// </summary>
    /// <returns></returns>
    public SUnit haveAliveInTargets()
    {
        // Returns the first living tracked enemy. When none is alive it empties mTargets, so
        // callers that test Count afterwards see 0.
        int len = mTargets.Count;
        SUnit unit = null;
        for (int i = 0; i < len; i++)
        {
            unit = (SUnit)mTargets[i];
            if (!unit.isDead)
            {
                return unit;
            }
        }
        mTargets.Clear();
        return null;
    }

    /// <summary>
    /// 场上没有目标时的自由移动
    /// </summary>
    public void moveSomeWhere()
    {
        // Wanders to a random point -4.0 to 3.9 units off on x and z. The flag blocks repeat calls
        // until _onArrive or a finished action clears it. If a path is still running, only the
        // flag and speed change.
        if (isMovingSomeWhere)
        {
            return;
        }
        isMovingSomeWhere = true;
        aiPath.speed = moveSpeed;
        aiPath.endReachedDistance = 0.5f;
        if (aiPath.canMove && !aiPath.targetReached)
        {
            return;
        }
        Vector3 newPos = transform.position + new Vector3(NumEx.NextInt(-40,40) / 10f, 0f, NumEx.NextInt(-40,40) / 10f);
        moveTo(newPos);
    }

    /// <summary>
    /// 前往下一处触发怪物的地点
    /// </summary>
    public void gotoNextMap()
    {
        // Hands control to the Lua function gotoTriggerMonster on CLBattle.
        CLBattle.self.callLuaFunc("gotoTriggerMonster");
    }

    /// <summary>
    /// 查看可以用来远程的技能
    /// </summary>
    /// <returns></returns>
    public object[] canSkillFarAttack()
    {
        // Finds a skill that can be fired from range. It is refused for copy bodies, for a leader
        // outside auto battle, during a skill or while skills are locked. Followers only try
        // skill1; the leader tries skill1 to skill4 in order and takes the first that qualifies.
        // The result is the slot number, the target and the skill table, or null.
        if (isCopyBody)
        {
            return null;
        }
        if (!CLBattle.self.isAutoBattle && isLeader)
        {
            return null;
        }
        if (isPlayingSkill || !isCanPlaySkill)
        {
            return null;
        }
        SUnit target = null;
        Hashtable retSkill = null;
        object[] obj = doCanSkillFarAttack(skill1);
        if (obj!=null && obj.Length >= 2)
        {
            target =(SUnit)obj[0];
            retSkill = (Hashtable)obj[1];
        }
        else 
        {
            target = null;
            retSkill = null;
        }
        if (retSkill != null)
        {
            retSkill = skill1;
            return new object[] { 1, target, retSkill };
        }
        else
        {
            if (isLeader)
            {
                obj = doCanSkillFarAttack(skill2);
                if (obj != null && obj.Length >= 2)
                {
                    target = (SUnit)obj[0];
                    retSkill = (Hashtable)obj[1];
                }
                else
                {
                    target = null;
                    retSkill = null;
                }
                if (retSkill != null)
                {
                    retSkill = skill2;
                    return new object[] { 2, target, retSkill };
                }

                obj = doCanSkillFarAttack(skill3);
                if (obj != null && obj.Length >= 2)
                {
                    target = (SUnit)obj[0];
                    retSkill = (Hashtable)obj[1];
                }
                else
                {
                    target = null;
                    retSkill = null;
                }
                if (retSkill != null)
                {
                    retSkill = skill3;
                    return new object[] { 3, target, retSkill };
                }

                obj = doCanSkillFarAttack(skill4);
                if (obj != null && obj.Length >= 2)
                {
                    target = (SUnit)obj[0];
                    retSkill = (Hashtable)obj[1];
                }
                else
                {
                    target = null;
                    retSkill = null;
                }
                if (retSkill != null)
                {
                    retSkill = skill4;
                    return new object[] { 4, target, retSkill };
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 判断是否可以释放给定的技能
    /// </summary>
    /// <param name="skill"></param>
    /// <returns></returns>
    public object[] doCanSkillFarAttack(Hashtable skill)
    {
        // A skill qualifies when its base has CanFarAttack, offense units hold its CostLan, an
        // enemy is within MaxFarAttackDis, and that enemy is farther than MinFarAttackDis. A skill
        // with MinFarAttackDis 0 or less never qualifies here.
        if (isCopyBody)
        {
            return null;
        }
        Hashtable skillBase = MapEx.getMap(skill,"base");
        if (!MapEx.getBool(skillBase, "CanFarAttack"))
        {
            return null;
        }
        if (isOffense)
        {
            int curr = MapEx.getBytes2Int(finalData, "mCurrLan");
            int costLan = NumEx.bio2Int(MapEx.getBytes((Hashtable)skill["vals"], "CostLan"));
            if (curr < costLan)
            {
                return null;
            }
        }
        SUnit target = null;
        if (isLeader)
        {
            target = CLBattleToolkit.getTarget4Leader(this, NumEx.bio2Int(MapEx.getBytes(skillBase, "MaxFarAttackDis")));
        }
        else
        {
            target = CLBattleToolkit.getNearestTarget(this, NumEx.bio2Int(MapEx.getBytes(skillBase, "MaxFarAttackDis")));
        }
        if (target != null)
        {
            float minDis = NumEx.bio2Int(MapEx.getBytes(skillBase, "MinFarAttackDis"));//不想打到自己脚底的话，需要设置最近攻击距离
            if (minDis > 0)
            {
                if (Vector3.Distance(transform.position, target.transform.position) > minDis)
                {
                    return new object[] { target, skill };
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 重设攻击间隔
    /// </summary>
    public void resetCanPlaySkill()
    {
        // Called by Invoke after DoSkillRate milliseconds to unlock skills again.
        isCanPlaySkill = true;
    }

    /// <summary>
    /// 根据消耗，获取一个可用的技能
    /// </summary>
    /// <returns></returns>
    public int getCanPlaySkill(SUnit target)
	{
        // Refused for copy bodies, for a leader outside auto battle, during a skill or while
        // skills are locked. Followers test one slot per call, so over four calls from the
        // starting index of 1 they cycle through skill3, skill4, skill1 and skill2.
        if (isCopyBody )
        {
            return 0;
        }
        if (!CLBattle.self.isAutoBattle && isLeader)
        {
            return 0;
        }
		if (isPlayingSkill || !isCanPlaySkill)
        {
            return 0;
        }

        int skillid = 1;
        Hashtable skill = null;
        int len = 1;
        if (isLeader)
        {
            len = 4;
        }
        for (int i = 1; i <= len; i++)
        {
            // The index steps by one, so one call of the leader tries each of the four slots
            // once, going on from where the last call stopped. The value returned is
            // skillid+1, so slot 0 maps to skill 1.
            skillAutoPlayIndex = skillAutoPlayIndex + 1;
            skillid = skillAutoPlayIndex % 4;
            if (skillid == 0)
            {
                skill = skill1;
            }
            else if (skillid == 1)
            {
                skill = skill2;
            }
            else if (skillid == 2)
            {
                skill = skill3;
            }
            else if (skillid == 3)
            {
                skill = skill4;
            }
            if (doGetCanPlaySkill(skill, target))
            {
                return skillid + 1;
            }
        }
        return 0;
	}

    public bool doGetCanPlaySkill(Hashtable skill, SUnit target)
    {
        // Offense units need the skill's canPlay flag and defense units its isOpen flag, and only
        // the leader pays lan. With a target, a positive MinFarAttackDis is a minimum range: with
        // 3, a target 2 units away is too close.
        if (skill == null || skill.Count == 0||isCopyBody)
        {
            return false;
        }
        if (isOffense)
        {
            if (!MapEx.getBool(skill, "canPlay"))
            {
                return false;
            }
        }
        else
        {
            if (!MapEx.getBool(skill, "isOpen"))
            {
                return false;
            }
        }

        //只有主角有技能的消耗
        if (isLeader)
        {
            int currLan = MapEx.getBytes2Int(finalData, "mCurrLan");
            int needLan = NumEx.bio2Int(MapEx.getBytes((Hashtable)skill["vals"], "CostLan"));
            if (currLan < needLan)
            {
                return false;
            }
        }

        if (target != null)
        {
            int minAttackDis = NumEx.bio2Int(MapEx.getBytes((Hashtable)skill["base"], "MinFarAttackDis"));
            if (minAttackDis > 0)
            {

                if (Vector3.Distance(transform.position, target.transform.position) < minAttackDis)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// 受击后的击飞、击退处理
    /// </summary>
    public void onHitFlyOut(Hashtable skillAttr, bool needFall, bool needFallBack, SUnit4Lua attacker)
    {
        // Reactions are skipped while fallen, for static units and during a skill.
        if (mState == State.fall)
        {
            return;
        }
        if (moveSpeed <= 0)
        {
            return;
        }
        if (isPlayingSkill)
        {
            return;
        }
        // The unit can resist only if its Rigidity is at least the attacker's Stiff, and then only
        // by winning a roll of RigidityProb percent. Bosses, and hits from tower attackers, always
        // resist.
        bool isResist = true;
        if (NumEx.bio2Int(MapEx.getBytes(attrBase, "Rigidity")) - NumEx.bio2Int(MapEx.getBytes(MapEx.getMap(MapEx.getMap(attacker.data, "attr"), "base"), "Stiff")) >= 0)
        {
            isResist = true;
        }
        else
        {
            isResist = false;
        }
        if (isResist)
        {
            isResist = NumEx.NextBool(NumEx.bio2Int(MapEx.getBytes(attrBase, "RigidityProb")) / 100.0f);
        }
        if (isBoss || attacker != null && attacker.isTower)
        {
            isResist = true;
        }

        // The stun from the skill's DizzyTime is applied even when the knock reaction is resisted.
        if (skillAttr != null)
        {
            int dizzyTime = NumEx.bio2Int(MapEx.getBytes(MapEx.getMap(skillAttr, "base"), "DizzyTime"));
            dizzy(dizzyTime);
        }

        // A knock-down needs needFall and a unit with neither CanNotFlyOut nor CanNotFall, and it
        // must not resist. Without needFall, only defense units play a hit reaction, and only when
        // they don't resist.
        if (needFall && !MapEx.getBool(attrBase, "CanNotFlyOut"))
        {
            if (!isResist&&!MapEx.getBool(attrBase, "CanNotFall"))
            {                
                mState = State.fall;
                aiPath.stopPathFinding();
                tween.stop();
                releaseAttackEffect();
                isMoving = false;
                isGotoLeader = false;
                setAction("drop");
                //先播放动作，动作结束在爬起来
            }
        }
        else
        {
            if (!isOffense && mState != State.fall && !isResist)
            {
                mState = State.idel;
                tween.stop();
                aiPath.stopPathFinding();
                releaseAttackEffect();
                isMoving = false;
                isGotoLeader = false;
                setAction("hit");
            }
        }
        // The push distance is a random 0.4 to 1.0 of FlyoutTargetDis, or of 2 units at speed 2
        // when the skill sets none. FlyoutTargetDis 5 with a roll of 0.7 gives 3.5.
        if (needFallBack && !isBoss)
        {
            float disRate = NumEx.NextInt(4, 11) / 10.0f;
            if (skillAttr != null)
            {
                int fallBackDis = NumEx.bio2Int(MapEx.getBytes((Hashtable)skillAttr["base"], "FlyoutTargetDis"));
                if (fallBackDis > 0)
                {
                    //技能配置抛飞距离
                    fallBack(attacker, fallBackDis* disRate, NumEx.bio2Int(MapEx.getBytes((Hashtable)skillAttr["base"], "FlyoutTargetSpeed")), NumEx.bio2Int(MapEx.getBytes((Hashtable)skillAttr["base"], "FlyoutTargetHigh")));
                }
                else
                {
                    fallBack(attacker, 2 * disRate, 2,0);
                }
            }
            else
            {
                fallBack(attacker, 2 * disRate, 2,0);
            }
        }
    }

    public void onFinishPlayHitEffect(params object[] args)
    {
        // Counts down the hit effect started in _onHurt and never drops below 0.
        hitEffectCount--;
        hitEffectCount = hitEffectCount < 0 ? 0 : hitEffectCount;
    }

    public void setLifeBar(int val, float rate, bool isCrit)
    {
        // Always updates the bar. Floating numbers appear only with full effects on or on a crit.
        // A positive val shows as damage: white on offense units, yellow for crits on defense
        // units, red otherwise. A negative val shows as green healing, and 0 shows no number. Crit
        // numbers are 1.5 times larger.
        lifeBar.show(rate);
        if (!SCfg.self.isFullEffect && !isCrit)
        {
            return;
        }
        float scale = 1;
        if (isCrit)
        {
            scale = 1.5f;
        }
        if (val > 0)
        {
            if (isOffense)
            {
                lifeBar.addHudtxt(-val, Color.white, 0, scale);
            }
            else
            {
                if (isCrit)
                {
                    lifeBar.addHudtxt(-val, Color.yellow, 0, scale);
                }
                else
                {
                    lifeBar.addHudtxt(-val, Color.red, 0, scale);
                }
            }
        }
        else if (val < 0)
        {
            lifeBar.addHudtxt("+" + -val, Color.green, 0, scale);
        }
    }

    public override void _dizzy(float dizzyTime)
    {
        // Stuns for dizzyTime seconds using the fall state, so most actions are refused. A dizzy
        // effect replaces the current attack effect, and releaseDizzy ends the stun. A value of 0
        // or less does nothing.
        if (dizzyTime > 0)
        {
            aiPath.stopPathFinding();
            isGotoLeader = false;
            tween.stop();
            mState = State.fall;
            setAction("dizzy");
            releaseAttackEffect();
            attackEffectObj = SEffect.play("effect_dizzy", transform.position, transform);
            Invoke("releaseDizzy", dizzyTime);
        }
    }

    public void releaseDizzy()
    {
        // Ends a stun: clears the effect and flags, returns to idle and searches at once.
        releaseAttackEffect();
        isGotoLeader = false;
        isPlayingSkill = false;
        mState = State.idel;
        setAction("idel");
        doSearchTarget();
    }

    public void doTargetsHurt(bool needFall, bool needHitback, ArrayList targets)
    {
        // Damages every unit in mTargets from a snapshot array, so removals during onHurt do not
        // disturb the loop. With a current skill, needFall comes from FlyoutTargetDis and each
        // target takes at most MaxHitDamge hits. With MaxHitDamge 2, a third hit on one target in
        // the same action is dropped.
        if (mTargets.Count <= 0)
        {
            return;
        }
        object[] objs = mTargets.ToArray();
        int len = objs.Length;
        SUnit4Lua unit = null;
        if (currSkill != null)
        {
            int maxHitDamage = NumEx.bio2Int(MapEx.getBytes((Hashtable)currSkill["base"], "MaxHitDamge"));
            needFall = NumEx.bio2Int(MapEx.getBytes((Hashtable)currSkill["base"], "FlyoutTargetDis")) > 0;
            for (int i = 0; i < len; i++)
            {
                unit = (SUnit4Lua)objs[i];
                int instid = unit.gameObject.GetInstanceID();
                // Each target, keyed by instance id, can take at most maxHitDamage hits from one
                // skill. The counter resets when the action completes.
                int hitCount = MapEx.getInt(skillHitCounter, instid);
                if (hitCount < maxHitDamage)
                {
                    skillHitCounter[instid] = hitCount + 1;
                    unit.onHurt(currSkill, MapEx.getInt(currSkill, "sth"), needFall, needHitback, this);
                }
            }
        }
        else
        {
            for (int i = 0; i < len; i++)
            {
                unit = (SUnit4Lua)objs[i];
                unit.onHurt(null, 0, needFall, needHitback, this);
            }
        }
    }

    public void onWillCompleteOneActive(params object[] paras)
    {
        // Runs at the action's hit point. Ranged attacks fire bullet at m_target; for melee,
        // attack2 knocks down and attack does not. Skills may shake the screen, then fire their
        // projectile or hurt and push every unit in mTargets. A slide stops its tween here.
        SRoleAction actObj = (SRoleAction)paras[0];
        SRoleAction.Action act = actObj.currAction;
        if (act == SRoleAction.Action.attack || act == SRoleAction.Action.attack2)
        {
            if (bullet != null)
            {
                ejector.fire(1, 1, 0, this, m_target, bullet, null, new Callback(onBulletHitTarget));
            }
            else
            {
                if (act == SRoleAction.Action.attack2)
                {
                    doTargetsHurt(true, false, mTargets);
                }
                else
                {
                    doTargetsHurt(false, false, mTargets);    
                }
            }
        }
        else if (act == SRoleAction.Action.skill || act == SRoleAction.Action.skill2 || act == SRoleAction.Action.skill3 || act == SRoleAction.Action.skill4)
        {
            if (currSkill != null)
            {
                if (MapEx.getBool((Hashtable)currSkill["base"], "ScreenShake"))
                {
                    SScreenShakes.play();
                }
                Hashtable bulletAttr = null;
                int prjId = NumEx.bio2Int(MapEx.getBytes((Hashtable)currSkill["base"], "Projectile"));
                if (prjId > 0)
                {
                    bulletAttr = (Hashtable)CLDBCfg.getCfgData("getBulletByID", prjId);
                }

                if (bulletAttr != null)
                {
                    //有子弹就激活子弹
                    fireBullet4Skill(currSkill,bulletAttr);
                }
                else
                {
                    //没有子弹就实施对范围内敌人的效果
                    bool needFall = NumEx.bio2Int(MapEx.getBytes((Hashtable)currSkill["base"], "FlyoutTargetDis")) > 0;
                    doTargetsHurt(needFall, true, mTargets);
                }
            }
        }
        else if (act == SRoleAction.Action.slide)
        {
            tween.stop();
        }
    }

    public void onBulletHitTarget(params object[] paras)
    {
        // Plays the bullet's hit effect, then hands the rest to the Lua hook when one is bound.
        // Otherwise the skill stored in bullet.data decides whether targets are pushed.
        // SpreadRadius is in tenths, so 25 hurts each unit CLBattleToolkit.getTargets finds within
        // 2.5 units; 0 hurts only the unit the bullet hit.
        CLBullet bullet = (CLBullet)paras[0];

        Hashtable bullAttr = bullet.attr;
        string hitEffect = MapEx.getString(bullAttr, "HitEffect");
        if (!string.IsNullOrEmpty(hitEffect))
        {
            SEffect.play(hitEffect, bullet.transform.position, (Transform)null);
        }

        if (lfSpecionBulletHitTarget != null)
        {
            lfSpecionBulletHitTarget.Call(bullet);
            return;
        }
        Hashtable skill = MapEx.getMap(bullet.data, "skill");
        bool needFall = false;
        bool needHitback = false;
        if (skill != null && skill.Count>0)
        {
            int flyoutTargetDis=NumEx.bio2Int(MapEx.getBytes(MapEx.getMap(skill,"base"), "FlyoutTargetDis"));
            if (flyoutTargetDis > 0)
            {
                needHitback = true;
            }
        }
        //检查是否有范围杀伤，没有找子弹击中的目标
        int radius = NumEx.bio2Int(MapEx.getBytes(bullAttr, "SpreadRadius"));
        if (radius > 0)
        {
            ArrayList targetList =CLBattleToolkit.getTargets(bullet.transform, radius / 10f, isOffense);
            int len = targetList.Count;
            for (int i = 0; i < len; i++)
            {
                ((SUnit4Lua)targetList[i]).onHurt(skill, MapEx.getInt(skill, "sth"), needFall, needHitback, this);
            }
        }
        else
        {
            if (bullet.hitTarget != null)
            {
                if (NumEx.bio2Int(MapEx.getBytes(bullet.attr, "HitHandle")) == 1)
                {
                    bullet.hitTarget.onHurt(skill, MapEx.getInt(skill, "sth"), needFall, needHitback, this);
                }
                else 
                {
                    bullet.hitTarget.onHurt(skill, MapEx.getInt(skill, "sth"), needFall, needHitback, this);
                }
            }
        }
    }

    /// <summary>
    /// 根据配置发出子弹
    /// </summary>
    public void fireBullet4Skill(Hashtable skill, Hashtable bulletAttr)
    {
        // The Lua hook, if bound, fires the bullet itself. Otherwise one bullet goes to m_target
        // carrying the skill in its data, where onBulletHitTarget reads it.
        if (lfSpecifireBullet4Skill != null)
        {
            lfSpecifireBullet4Skill.Call(skill, bulletAttr);
        }
        else
        {
            Hashtable data = new Hashtable();
            data["skill"] = skill;
            data["skillSubIndex"] = 0;
            ejector.fire(1, 1, 0, this, m_target, bulletAttr, data, new Callback(onBulletHitTarget));
        }
    }

    public void onPlayingAction(params object[] paras)
    {
        // Handles the in-action hit for attacks and skills. A configured projectile fires on
        // attack or attack2; every other case hurts mTargets without knock-down or push.
        SRoleAction actObj = (SRoleAction)paras[0];
        SRoleAction.Action act = actObj.currAction;
        if (act == SRoleAction.Action.attack || act == SRoleAction.Action.attack2 ||
            act == SRoleAction.Action.skill || act == SRoleAction.Action.skill2 || act == SRoleAction.Action.skill3 || act == SRoleAction.Action.skill4)
        {
            //根据子动作播放发子弹/伤害类型
            if (act == SRoleAction.Action.attack2 && NumEx.bio2Int(MapEx.getBytes((Hashtable)attr["base"], "Projectile2")) > 0 && bullet != null)
            {
                ejector.fire(1, 1, 0, this, m_target, bullet2, null, new Callback(onBulletHitTarget));
            }
            else if (act == SRoleAction.Action.attack && NumEx.bio2Int(MapEx.getBytes((Hashtable)attr["base"], "Projectile")) > 0 && bullet != null)
            {
                ejector.fire(1, 1, 0, this, m_target, bullet, null, new Callback(onBulletHitTarget));
            }
            else
            {
                doTargetsHurt(false, false, mTargets);
            }
        }
    }
    public void doPlaySkill(string actionName, Hashtable skill)
    {
        // Starts a skill: stops moving, sets isPlayingSkill and currSkill, and faces the target
        // unless UnlockTarget is set. It widens the trigger collider to Range / 10 with integer
        // division, so Range 35 gives 3, until onCompleteOneActive restores it.
        if (mState == State.fall)
        {
            return;
        }

        aiPath.stopPathFinding();
        isGotoLeader = false;
        tween.stop();
        isPlayingSkill = true;
        skillSubIndex = 0;
        releaseAttackEffect();
        currSkill = skill;
        SUnit target = null;
        if (isLeader)
        {
			target=CLBattleToolkit.getTarget4Leader(this, NumEx.bio2Int(MapEx.getBytes(attrBase, "TriggerRadius")));
        }
        else
        {
            target = CLBattleToolkit.getNearestTarget(this, NumEx.bio2Int(MapEx.getBytes(attrBase, "TriggerRadius")));
        }

        if (target != null && !MapEx.getBool((Hashtable)skill["base"], "UnlockTarget"))
        {
            Utl.RotateTowards(transform, transform.position, target.transform.position);
        }

        roleTrigger.setColliderSize(NumEx.bio2Int(MapEx.getBytes((Hashtable)skill["base"], "Range")) / 10);
        string skillSound = MapEx.getString((Hashtable)skill["base"], "Sound");
        if (!skillSound.StartsWith("["))
        {
            SoundEx.playSound(skillSound, 1f, 1);
        }

        releaseAttackEffect();
        string skillEffect = MapEx.getString((Hashtable)skill["base"], "Effect");
        if (!skillEffect.StartsWith("["))
        {
            attackEffectObj = SEffect.play(skillEffect, transform.position, transform);
            if (attackEffectObj != null)
            {
                CLEffectLev lev = attackEffectObj.GetComponent<CLEffectLev>();
                if (lev != null)
                {
                    // The effect level is one more than the skill's sth value.
                    lev.setLev(MapEx.getInt(skill, "sth") + 1);
                }
            }
        }
        if (lfSpecidoPlaySkill != null)
        {
            lfSpecidoPlaySkill.Call(actionName,skill);
        }
        
        // Offense units report the started skill to CLBattle.onPlaySkill.
        if (isOffense)
        {
            CLBattle.self.onPlaySkill(this, skill);
        }
    }

    public void enrichBlood()
    {
        // Heals 5 percent of mBackHP every 5 s, truncated: mBackHP 40 heals 2 and 30 heals 1. The
        // loop stops for hidden, dead or non-regenerating units, and _regain restarts it.
        // CancelInvoke keeps a single pending timer.
        if (!gameObject.activeSelf)
        {
            //隐藏的对象无回复
            return;
        }
        if (isDead || MapEx.getBytes2Int(finalData, "mBackHP") <= 0)
        {
            //死亡，回复无效
            return;
        }
        int base4Rich = (int)(MapEx.getBytes2Int(finalData, "mBackHP") / 100.0f * 5f);
        int currHP = MapEx.getBytes2Int(finalData, "mCurrHP");
        int maxHP = MapEx.getBytes2Int(finalData, "mHP");
        currHP += base4Rich;
        if (maxHP < currHP)
        {
            currHP = maxHP;
        }
        MapEx.setInt2Bytes(finalData, "mCurrHP", currHP);
        setLifeBar(0, currHP / (1F * maxHP), false);
        if (isOffense)
        {
            CLBattle.self.onOffenseHurt(this);
        }
        CancelInvoke("enrichBlood");
        Invoke("enrichBlood", 5f);
    }

    public void enrichLan()
    {
        // Restores 5 percent of mBackLan every 5 s through addLan, with the same stop rules and
        // single timer as enrichBlood. The leader also reports the change to CLBattle.
        if (!gameObject.activeSelf)
        {
            //隐藏的对象无回复
            return;
        }
        if (isDead || MapEx.getBytes2Int(finalData, "mBackLan") <= 0)
        {
            //死亡，回复无效
            return;
        }
        int base4Rich = (int)(MapEx.getBytes2Int(finalData, "mBackLan") / 100.0f * 5f);
        addLan(base4Rich);
        if (isLeader)
        {
            CLBattle.self.onLanChg(this);
        }
        CancelInvoke("enrichLan");
        Invoke("enrichLan", 5f);
    }

    public void addHP(int val)
    {
        // Only the maximum is enforced. The bar is given -val, so a heal shows as +val in green.
        int currHP = MapEx.getBytes2Int(finalData, "mCurrHP");
        int maxHP = MapEx.getBytes2Int(finalData, "mHP");
        currHP += val;
        if (maxHP < currHP)
        {
            currHP = maxHP;
        }
        MapEx.setInt2Bytes(finalData, "mCurrHP", currHP);
        setLifeBar(-val, currHP / (1F * maxHP), false);
    }

    public void addLan(int val)
    {
        // Adds lan up to mLan and reports the change to CLBattle.
        int currLan = MapEx.getBytes2Int(finalData, "mCurrLan");
        int maxLan = MapEx.getBytes2Int(finalData, "mLan");
        currLan += val;
        if (maxLan < currLan)
        {
            currLan = maxLan;
        }
        MapEx.setInt2Bytes(finalData, "mCurrLan", currLan);
        CLBattle.self.onLanChg(this);
    }

    public void setAutoFight()
    {
        // Drops any path and return trip and puts the unit in idle, ready for the automatic loop.
        aiPath.stopPathFinding();
        isGotoLeader = false;
        setAction("idel");
        mState = State.idel;
    }

    public override void dress(string dressName)
    {
        // Needs an avatar component; the change itself is left to the Lua dress hook.
        if (avata == null)
        {
            return;
        }
        if (lfdress != null)
        {
            lfdress.Call(dressName);
        }
    }

    /// <summary>
    /// unity中的设置方法
    /// </summary>
    public void crossdressers(string bodyPart, string cellName)
    {
        // Swaps one body part of the avatar through SRoleAvata.switch2xx.
        if (avata != null)
        {
            avata.switch2xx(bodyPart, cellName);
        }
    }

    /// <summary>
    /// 点击移动不能打断技能
    /// </summary>
    public override void _moveTo(Vector3 pos)
    {
        // Click movement cannot interrupt a skill, an attack or a fall.
        if (isPlayingSkill || mState == State.attack||mState==State.fall)
        {
            return;
        }
        base._moveTo(pos);
    }

    /// <summary>
    /// fall covers both a knock-down and a stun from _dizzy.
    /// </summary>
    public enum State
    {
        idel,
        pathFinding,
        attack,
        moving,
        fall,
    }
}
