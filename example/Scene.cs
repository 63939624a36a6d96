using UnityEngine;

/// <summary>
/// The host's part of the scene, as Unity's scene and the unit prefab would hold it: the game's
/// objects, the camera, and units built from their parts.
/// </summary>
public static class Scene
{
    public const int unitLayer = 8;
    public const int obstacleLayer = 9;

    /// <summary>A new scene with Main, SCfg, CLBattle, SBackGround, CameraZoom and the camera.</summary>
    public static void build()
    {
        FrameLoop.reset();
        new GameObject("Main").AddComponent<Main>();
        SCfg cfg = new GameObject("SCfg").AddComponent<SCfg>();
        new GameObject("CLBattle").AddComponent<CLBattle>();
        new GameObject("SBackGround").AddComponent<SBackGround>();
        new GameObject("CameraZoom").AddComponent<CameraZoom>();
        cfg.mainCamera = new GameObject("Camera").AddComponent<Camera>();
        cfg.mLookatTarget = new GameObject("LookatTarget").transform;
    }

    static GameObject child(GameObject parent, string name, Vector3 offset)
    {
        GameObject go = new GameObject(name);
        go.transform.position = parent.transform.position + offset;
        go.transform.parent = parent.transform;
        return go;
    }

    static SphereCollider sphere(GameObject go, float radius, bool isTrigger)
    {
        SphereCollider collider = go.AddComponent<SphereCollider>();
        collider.radius = radius;
        collider.isTrigger = isTrigger;
        return collider;
    }

    /// <summary>A unit as its prefab holds it, with the role script set.</summary>
    public static CLRole unit(string name, Vector3 pos)
    {
        GameObject go = new GameObject(name);
        go.layer = unitLayer;
        go.transform.position = pos;
        go.AddComponent<Rigidbody>();
        sphere(go, 0.5f, false);
        CLRole role = go.AddComponent<CLRole>();
        role.roleAction = go.AddComponent<SRoleAction>();
        role.aiPath = go.AddComponent<SAIPath>();
        go.AddComponent<MyTween>();
        GameObject trigger = child(go, "trigger", Vector3.zero);
        sphere(trigger, 2f, true);
        role.roleTrigger = trigger.AddComponent<SRoleTrigger>();
        GameObject forward = child(go, "forward", new Vector3(0, 0, 1));
        sphere(forward, 0.5f, true);
        role.forward = forward.AddComponent<SRoleForward>();
        role.forward.obstrucLayer.value = 1 << obstacleLayer;
        role.center = child(go, "center", new Vector3(0, 1, 0)).transform;
        role.shadow = child(go, "shadow", Vector3.zero);
        role.mShadow = role.shadow.AddComponent<SShadow>();
        role.lifeBar = child(go, "lifeBar", new Vector3(0, 2, 0)).AddComponent<SLifeBar>();
        role.ejector = child(go, "ejector", new Vector3(0, 1, 0)).AddComponent<CLEjector>();
        role.materials = new Material();
        role.speciProcModule = "role";
        role.speciProcLua = "lua/role.lua";
        return role;
    }
}
