-- The game's main Lua file, run by Main on Awake: the config that units read through
-- CLDBCfg.getCfgData, the leader's fight buff (CLDBProp.getMapBuffInFight) and the battle's Lua
-- side (table CLBattle).
-- Rows are plain Lua tables handed over as Hashtables: numbers in NumEx's byte form, booleans and
-- strings as they are; sth, the skill's sub stage, is a plain number.
luanet.load_assembly("BattleUnits")
local Hashtable = luanet.import_type("System.Collections.Hashtable")
local NumEx = luanet.import_type("Toolkit.NumEx")
local MapEx = luanet.import_type("Toolkit.MapEx")
local Debug = luanet.import_type("UnityEngine.Debug")
local SCfg = luanet.import_type("SCfg")
local Battle = luanet.import_type("CLBattle")
local CLBattleToolkit = luanet.import_type("CLBattleToolkit")

local function toMap(row)
    local map = Hashtable()
    for k, v in pairs(row) do
        if type(v) == "number" then
            map[k] = NumEx.int2Bio(v)
        elseif type(v) == "table" then
            map[k] = toMap(v)
        else
            map[k] = v
        end
    end
    return map
end

local roles = {
    -- the hero: the leader and its followers
    [1] = {
        base = { MoveSpeed = 4, AttackRadius = 2, TriggerRadius = 10, AttackSpeed = 900, DoSkillRate = 3000,
            Skill1 = 101, Skill2 = 102, Skill3 = 103, Skill4 = 104, Projectile = 0, Projectile2 = 0,
            AttackEffect = "effect_attack", AttackSound = "attack", MoveEffect = "", DeadSound = "hero_dead",
            ResistCrit = 0, Rigidity = 5, RigidityProb = 50, Stiff = 5,
            CanNotFlyOut = false, CanNotFall = false, IsHero = true },
        vals = { Damage = 120, Defense = 30, Hitpoints = 2000, Lan = 200, BackHitpoints = 200, BackBlue = 100, Dodge = 0, Crit = 10000 },
        vals2 = { Damage = 100, Defense = 25, Hitpoints = 1500, Lan = 200, BackHitpoints = 0, BackBlue = 0, Dodge = 0, Crit = 10000 },
    },
    -- a melee monster
    [2001] = {
        base = { MoveSpeed = 2, AttackRadius = 2, TriggerRadius = 8, AttackSpeed = 1200, DoSkillRate = 5000,
            Skill1 = 201, Skill2 = 0, Skill3 = 0, Skill4 = 0, Projectile = 0, Projectile2 = 0,
            AttackEffect = "[none]", AttackSound = "claw", MoveEffect = "", DeadSound = "monster_dead",
            ResistCrit = 0, Rigidity = 5, RigidityProb = 50, Stiff = 3,
            CanNotFlyOut = false, CanNotFall = false, IsHero = false },
        vals = { Damage = 90, Defense = 20, Hitpoints = 1200, Lan = 0, BackHitpoints = 0, BackBlue = 0, Dodge = 0, Crit = 0 },
        vals2 = { Damage = 90, Defense = 20, Hitpoints = 1200, Lan = 0, BackHitpoints = 0, BackBlue = 0, Dodge = 0, Crit = 0 },
    },
    -- a ranged monster that shoots bullet 301
    [2002] = {
        base = { MoveSpeed = 2, AttackRadius = 6, TriggerRadius = 10, AttackSpeed = 1500, DoSkillRate = 6000,
            Skill1 = 202, Skill2 = 0, Skill3 = 0, Skill4 = 0, Projectile = 301, Projectile2 = 0,
            AttackEffect = "", AttackSound = "bow", MoveEffect = "", DeadSound = "monster_dead",
            ResistCrit = 0, Rigidity = 5, RigidityProb = 50, Stiff = 3,
            CanNotFlyOut = false, CanNotFall = false, IsHero = false },
        vals = { Damage = 80, Defense = 10, Hitpoints = 900, Lan = 0, BackHitpoints = 0, BackBlue = 0, Dodge = 0, Crit = 0 },
        vals2 = { Damage = 80, Defense = 10, Hitpoints = 900, Lan = 0, BackHitpoints = 0, BackBlue = 0, Dodge = 0, Crit = 0 },
    },
}

local function skillRow(base, vals)
    local defaults = { CanFarAttack = false, MaxFarAttackDis = 0, MinFarAttackDis = 0, DizzyTime = 0,
        FlyoutTargetDis = 0, FlyoutTargetSpeed = 0, FlyoutTargetHigh = 0, MaxHitDamge = 1,
        ScreenShake = false, Projectile = 0, UnlockTarget = false, Range = 30, Sound = "", Effect = "" }
    for k, v in pairs(base) do
        defaults[k] = v
    end
    return { base = defaults, vals = vals, canPlay = true, isOpen = true }
end

local skills = {
    -- the hero's four skills: a knock-down blow, a bullet, a ranged strike and a stun
    [101] = skillRow({ Name = "Knock-down Blow", FlyoutTargetDis = 2, FlyoutTargetSpeed = 6, FlyoutTargetHigh = 1, MaxHitDamge = 2, Sound = "skill1", Effect = "effect_skill1" },
        { DamageRate = 150, DamageRate2 = 120, CostLan = 20 }),
    [102] = skillRow({ Name = "Blast Shot", Projectile = 302, Sound = "skill2", Effect = "effect_skill2" },
        { DamageRate = 130, DamageRate2 = 110, CostLan = 30 }),
    [103] = skillRow({ Name = "Far Strike", CanFarAttack = true, MaxFarAttackDis = 8, MinFarAttackDis = 2, Sound = "skill3", Effect = "effect_skill3" },
        { DamageRate = 140, DamageRate2 = 120, CostLan = 40 }),
    [104] = skillRow({ Name = "Stun Quake", DizzyTime = 1, ScreenShake = true, Range = 40, Sound = "skill4", Effect = "effect_skill4" },
        { DamageRate = 200, DamageRate2 = 150, CostLan = 60 }),
    -- the monsters' skills: a stun bite and a ranged shot
    [201] = skillRow({ DizzyTime = 1, Sound = "bite" }, { DamageRate = 150, DamageRate2 = 120, CostLan = 0 }),
    [202] = skillRow({ CanFarAttack = true, MaxFarAttackDis = 10, MinFarAttackDis = 3, Projectile = 301, Sound = "volley" },
        { DamageRate = 130, DamageRate2 = 130, CostLan = 0 }),
}

local bullets = {
    [301] = { HitEffect = "effect_arrow_hit", SpreadRadius = 0, HitHandle = 1 },
    [302] = { HitEffect = "effect_blast", SpreadRadius = 25, HitHandle = 0 },
}

CLDBCfg = {}

function CLDBCfg.getRoleByGIDAndLev2(gid, lev)
    local row = roles[gid]
    if row == nil then
        return nil
    end
    local map = toMap(row)
    map["vals"]["MonsterLv"] = NumEx.int2Bio(lev)
    map["vals2"]["MonsterLv"] = NumEx.int2Bio(lev)
    return map
end

function CLDBCfg.getSkillByGIDAndLev2(gid, lev)
    local row = skills[gid]
    if row == nil then
        return nil
    end
    local map = toMap(row)
    map["vals"]["Lev"] = NumEx.int2Bio(lev)
    map["sth"] = 0
    return map
end

function CLDBCfg.getBulletByID(id)
    local row = bullets[id]
    return row and toMap(row) or nil
end

CLDBProp = {}

-- the leader's fight buff, in percent
function CLDBProp.getMapBuffInFight()
    return toMap({ hp = 10, att = 10, def = 0 })
end

-- The battle's Lua side, called by the C# CLBattle. The UI's art is missing: each answer writes to
-- the log the line that the UI would show.
CLBattle = {}

local function stat(role, key)
    return MapEx.getBytes2Int(role.finalData, key)
end

function CLBattle.onPlaySkill(role, skill)
    Debug.Log(role.name .. " plays " .. MapEx.getString(skill["base"], "Name"))
end

-- the skill is not always known by then: the unit's next attack may have cleared it
function CLBattle.onFinishSkill4Player(role, skill)
    Debug.Log(role.name .. "'s skill is over")
end

function CLBattle.onAttackCombo()
    Debug.Log("combo x" .. MapEx.getBytes2Int(Battle.self.result, "currAttackTimes"))
end

function CLBattle.onOffenseHurt(role)
    Debug.Log(role.name .. " HP " .. stat(role, "mCurrHP") .. "/" .. stat(role, "mHP"))
end

function CLBattle.onLanChg(role)
    Debug.Log(role.name .. " mana " .. stat(role, "mCurrLan") .. "/" .. stat(role, "mLan"))
end

function CLBattle.reliveConfrim(isLeader)
    Debug.Log("Your hero has fallen. Relive?")
end

-- The leader goes on to the nearest living monster; nothing when none is left.
function CLBattle.gotoTriggerMonster()
    local leader = SCfg.self.player
    local nearest = CLBattleToolkit.getNearestTarget(leader, math.huge)
    if nearest ~= nil then
        leader:moveTo(nearest.transform.position)
    end
end
