/*
 * Gives Unity's persistent data folder, where Main finds its Lua script.
 */
using UnityEngine;

public static class PathCfg
{
    public static string persistentDataPath
    {
        get { return Application.persistentDataPath; }
    }
}
