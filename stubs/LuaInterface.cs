// LuaInterface is served by NLua (NuGet): no stand-in. These aliases give NLua's types the names
// that the project's code uses, and the empty namespace lets `using LuaInterface;` resolve.
global using LuaState = NLua.Lua;
global using LuaTable = NLua.LuaTable;
global using LuaFunction = NLua.LuaFunction;

namespace LuaInterface
{
}
