using UnityEngine;
using Toolkit;

/// <summary>
/// The head-up life bar of a unit: it keeps its rate, color and text; the floating numbers go to
/// the log with the unit's name.
/// </summary>
public class SLifeBar : MonoBehaviour
{
    public float rate;
    public Color color;
    public int maxHP;
    public string text = "";
    public Color textColor;

    public void initLifeBar(float rate, Color color, int maxHP)
    {
        this.rate = rate;
        this.color = color;
        this.maxHP = maxHP;
    }

    public void show(float rate)
    {
        this.rate = rate;
    }

    public void setText(string text, Color color)
    {
        this.text = text;
        textColor = color;
    }

    /// <summary>The floating text over the unit: the damage or heal number.</summary>
    public void addHudtxt(object text, Color color, int type, float scale)
    {
        SUnit unit = GetComponentInParent<SUnit>();
        Debug.Log(PStr.b().a(unit == null ? name : unit.name).a(" ").a(text).a(scale > 1 ? " (crit)" : "").e());
    }
}
