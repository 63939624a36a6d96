using UnityEngine;
using Xunit;

public class ControlTests
{
    static CLRole leader()
    {
        Scene.build();
        SCfg.self.mode = SCfg.GameMode.battlePVE;
        CLRole role = Scene.unit("leader", Vector3.zero);
        SCfg.self.player = role;
        role.init(1, 0, 1, true, true);
        return role;
    }

    [Fact]
    public void Job12_DodgeHandsTheSlideItsHitPointAndEnd()
    {
        CLRole role = leader();
        role.dodge(new Vector3(1, 0, 0));
        Assert.Equal(SRoleAction.Action.slide, role.roleAction.currAction);
        FrameLoop.run(SRoleAction.clipLength + 0.2f);
        // the hit point (70) stops the slide's flight early; its end (100) brings the unit back to idle
        Assert.InRange(role.transform.position.x, 0.2f, 1.2f);
        Assert.Equal(SRoleAction.Action.idel, role.roleAction.currAction);
    }
}
