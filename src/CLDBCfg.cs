using Toolkit;

/// <summary>The config, read through table CLDBCfg in Main's Lua state.</summary>
public static class CLDBCfg
{
    /// <summary>The first result of CLDBCfg.funcName(args...), or null.</summary>
    public static object getCfgData(string funcName, params object[] args)
    {
        object[] result = Utl.callLuaFunc(Main.self.lua, "CLDBCfg", funcName, args);
        return result != null && result.Length > 0 ? result[0] : null;
    }
}
