using UnityEngine;

/// <summary>
/// Base of the battle units: side, life and target state, and the events that a unit answers.
/// </summary>
public abstract class SUnit : MonoBehaviour
{
    public bool isOffense = false;
    public bool isDead = false;
    public bool isCopyBody = false;
    public bool isPause = false;
    public SUnit m_target;
    public SUnit mAttacker;
    public SLifeBar lifeBar;
    public Material materials;

    public virtual void init(int gid, int star, int lev, bool isOffense)
    {
        this.isOffense = isOffense;
    }

    /// <summary>Clears the life and target state, so that a pooled unit comes back alive.</summary>
    public virtual void clean()
    {
        isDead = false;
        m_target = null;
        mAttacker = null;
    }

    public abstract SUnit doSearchTarget();
    public abstract void onBeTarget(SUnit unit);
    public abstract void onRelaseTarget(SUnit unit);
    public abstract void doAttack();
    public abstract bool onHurt(int hurt, object skillAttr, SUnit attacker = null);
    public abstract void onHurtHP(int hurt, object skillAttr);
    public abstract void onHurtFinish(object skillAttr, SUnit attacker);
    public abstract void onDead();
    public abstract void invoke4Lua(string callbakFunc, float sec);
    public abstract void pause();
    public abstract void regain(bool doSearch = false);
}
