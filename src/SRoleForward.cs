using UnityEngine;

/// <summary>
/// The probe ahead of the unit: a trigger that tells whether a collider on obstrucLayer is inside it.
/// </summary>
public class SRoleForward : SRoleTrigger
{
    public LayerMask obstrucLayer;
    int obstructs = 0;

    public bool isEnterObstruct
    {
        get { return obstructs > 0; }
    }

    bool isObstruct(Collider collider)
    {
        return (obstrucLayer.value & (1 << collider.gameObject.layer)) != 0;
    }

    public override void OnTriggerEnter(Collider collider)
    {
        obstructs += isObstruct(collider) ? 1 : 0;
        base.OnTriggerEnter(collider);
    }

    public override void OnTriggerExit(Collider collider)
    {
        obstructs -= isObstruct(collider) ? 1 : 0;
        base.OnTriggerExit(collider);
    }
}
