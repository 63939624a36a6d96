-- The role script (speciProcLua): table clRoleSpeci, run in each unit's own Lua state by
-- CLRole.initLua. It keeps its role and starts the role's attacks and skills, whose hit point and
-- end go back to the role.
luanet.load_assembly("BattleUnits")
local SRoleAction = luanet.import_type("SRoleAction")

clRoleSpeci = {}
local role

function clRoleSpeci.init(r)
    role = r
end

local function play(actionName)
    local action = SRoleAction.getActByName(actionName)
    role:setAction(action, 70, role.cbonWillCompleteOneActive, 100, role.cbonCompleteOneActive)
end

function clRoleSpeci.doAttack()
    play("attack")
end

function clRoleSpeci.playAttack()
    play("attack")
end

function clRoleSpeci.doPlaySkill(actionName, skill)
    play(actionName)
end

-- puts the dress on through the avatar
function clRoleSpeci.dress(dressName)
    role:crossdressers("body", dressName)
end
