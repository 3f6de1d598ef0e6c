/*
 * Checks the referee RefereceneSystem: a laser hit lowers health and rounds, and a kill leaves the
 * front bars dark. Health and rounds stop at zero, and at MaxEnvironmentSteps the timer, health,
 * rounds, lights and chassis parameters all start over.
 */
using UnityEngine;
using Unity.MLAgents;
using Xunit;

public class RefereeTests
{
    [Fact]
    public void LaserHitLowersHealthAndRoundsAndAKillDarkensTheFrontBarsForGood()
    {
        Arena arena = Scene.Fresh();
        Scene.Steps(1);
        RefereceneSystem rs = arena.rs;
        Scene.Place(arena.robots[0], 40, 224, 90);
        // The target faces the shooter 200 units away, so a hit is range band 1 on front plate
        // weight 1, and 10 becomes 9.
        Scene.Place(arena.robots[2], 240, 224, 270);
        rs.robotinfoList[2].itsCurrHp = 10f;
        float rounds = rs.robotinfoList[0].itsCurrBullet;

        arena.robots[0].GetComponent<AgentDecision>().OnActionReceived(Scene.Actions(0, 0));
        Assert.Equal(9f, rs.robotinfoList[2].itsCurrHp, 3);
        Assert.Equal(rounds - 1, rs.robotinfoList[0].itsCurrBullet);

        // With 0.5 left, the 1-point hit must stop at 0, not −0.5.
        rs.robotinfoList[2].itsCurrHp = 0.5f;
        arena.robots[0].GetComponent<AgentDecision>().OnActionReceived(Scene.Actions(0, 0));
        Scene.Steps(20);
        Assert.Equal(0f, rs.robotinfoList[2].itsCurrHp);
        Assert.Equal("RobotDie", Scene.Material(rs.frontArmors[2].leftLight));
        Assert.Equal("RobotDie", Scene.Material(rs.frontArmors[2].rightLight));
    }

    [Fact]
    public void HealthAndRoundsStopAtZero()
    {
        Arena arena = Scene.Fresh();
        Scene.Steps(1);
        arena.rs.updateHP(1, 5000f);
        arena.rs.robotinfoList[3].itsCurrBullet = 1f;
        arena.rs.updateBullet(3);
        arena.rs.updateBullet(3);
        Assert.Equal(0f, arena.rs.robotinfoList[1].itsCurrHp);
        Assert.Equal(0f, arena.rs.robotinfoList[3].itsCurrBullet);
    }

    [Fact]
    public void AtMaxEnvironmentStepsEverythingRefillsRelightsAndEachEpisodeBeginsAgain()
    {
        Arena arena = Scene.Fresh();
        RefereceneSystem rs = arena.rs;
        rs.MaxEnvironmentSteps = 10;
        Scene.Steps(1);
        // 5000 damage kills B1, so its front bar is dark until the reset.
        rs.updateHP(0, 5000f);
        rs.robotinfoList[3].itsCurrBullet = 7f;
        // KP is sent before the reset and must reach every chassis when the new episode begins.
        Academy.Instance.EnvironmentParameters.sent["KP"] = 5f;
        Scene.Steps(8);
        // With a limit of 10, the timer reads 9 after 9 steps, and the 10th step sets it back to
        // 0.
        Assert.Equal(9f, rs.m_ResetTimer);
        Assert.Equal("RobotDie", Scene.Material(rs.frontArmors[0].leftLight));

        Scene.Steps(1);
        Assert.Equal(0f, rs.m_ResetTimer);
        // The robots act after the referee in the same step: at most one step of fire is gone.
        Assert.All(rs.robotinfoList, info => Assert.True(info.itsCurrHp > rs.maxHP - 4 && info.itsCurrBullet >= rs.maxBullet - 1));
        Assert.Equal("ChassisB0", Scene.Material(rs.frontArmors[0].leftLight));
        Assert.All(arena.robots, robot => Assert.Equal(5f, robot.GetComponent<chasis_model>().KP));
    }
}
