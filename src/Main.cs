using UnityEngine;
using Toolkit;
using LuaInterface;

/// <summary>The game's main object: it holds the Lua state with the config and the battle's UI answers.</summary>
public class Main : MonoBehaviour
{
    public const string mainLua = "lua/main.lua";
    public static Main self;
    public LuaState lua;

    void Awake()
    {
        self = this;
        lua = new LuaState();
        Utl.doLua(lua, PathCfg.persistentDataPath + "/" + mainLua);
    }

    public void setTimeScale(float scale)
    {
        Time.timeScale = scale;
    }
}
