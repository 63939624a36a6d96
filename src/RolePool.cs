using System.Collections;
using UnityEngine;

/// <summary>Keeps the units that left the battle, for reuse.</summary>
public static class RolePool
{
    public static ArrayList units = new ArrayList();

    public static void returnUnit(SUnit unit)
    {
        if (!units.Contains(unit))
        {
            units.Add(unit);
        }
        Debug.Log(unit.name + " goes to the pool");
    }
}
