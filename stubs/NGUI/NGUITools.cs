// Stand-in for NGUI's NGUITools: only SetActive, which the project's code calls.
using UnityEngine;

public static class NGUITools
{
    /// <summary>Sets the object active or not; a null object is left alone.</summary>
    public static void SetActive(GameObject go, bool state)
    {
        if (go != null)
        {
            go.SetActive(state);
        }
    }
}
