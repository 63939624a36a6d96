using UnityEngine;

/// <summary>The level of an effect.</summary>
public class CLEffectLev : MonoBehaviour
{
    public int lev;

    public void setLev(int lev)
    {
        this.lev = lev;
    }
}
