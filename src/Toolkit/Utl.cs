using UnityEngine;
using LuaInterface;

namespace Toolkit
{
    public static class Utl
    {
        /// <summary>Runs the Lua file.</summary>
        public static void doLua(LuaState lua, string path)
        {
            lua.DoFile(path);
        }

        /// <summary>
        /// Calls table.func(args...) and returns its results, or null where the table or the
        /// function is missing.
        /// </summary>
        public static object[] callLuaFunc(LuaState lua, string table, string func, params object[] args)
        {
            LuaTable t = lua == null ? null : lua[table] as LuaTable;
            LuaFunction f = t == null ? null : t[func] as LuaFunction;
            if (f == null)
            {
                return null;
            }
            return f.Call(args ?? new object[0]);
        }

        /// <summary>Turns the transform to face from -> to on the ground plane.</summary>
        public static void RotateTowards(Transform tr, Vector3 from, Vector3 to)
        {
            RotateTowards(tr, to - from);
        }

        public static void RotateTowards(Transform tr, Vector3 dir)
        {
            tr.forward = dir;
        }
    }
}
