using System.Collections;
using UnityEngine;

/// <summary>The unit's avatar: the cell chosen for each body part (the art is missing).</summary>
public class SRoleAvata : MonoBehaviour
{
    public Hashtable cells = new Hashtable();

    public void switch2xx(string bodyPart, string cellName)
    {
        cells[bodyPart] = cellName;
    }
}
