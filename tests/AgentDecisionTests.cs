/*
 * Checks the blue robots' AgentDecision agents: how episode start copies trainer parameters into
 * the chassis model, the 21-value observation layout, and laser damage by range band and plate. It
 * also covers a shot blocked by an obstacle, a dead robot staying still and not firing, and the
 * Heuristic's target choice and key mapping. Each test builds a fresh arena through Scene and
 * drives it with whole engine steps.
 */
using UnityEngine;
using Unity.MLAgents;
using Unity.MLAgents.Actuators;
using Xunit;

public class AgentDecisionTests
{
    [Fact]
    public void EpisodeStartPutsTheParametersIntoTheChassisModel()
    {
        Arena arena = Scene.Fresh();
        Academy.Instance.EnvironmentParameters.sent["Friction_coeff"] = 0.3f;
        Academy.Instance.EnvironmentParameters.sent["KI"] = 1f;
        Academy.Instance.EnvironmentParameters.sent["M"] = 4f;
        Scene.Steps(1);
        chasis_model model = arena.robots[1].GetComponent<chasis_model>();
        // The rolling coefficient is 0.8 times the friction, so a friction of 0.3 gives 0.24.
        Assert.Equal((0.3f, 0.8f * 0.3f, 0.3f), (model.friction_coeff, model.roll_udd, model.slide_udd));
        // Only KI and M were sent, so KP 8, KD 2, VK1 0.375 and wheel_I 0.0125 are the values used
        // when no parameter arrives.
        Assert.Equal((8f, 1f, 2f, 0.375f, 4f, 0.0125f), (model.KP, model.KI, model.KD, model.VK1, model.M, model.wheel_I));
        // Each rolling force is a quarter of M·g times 0.24, which is 4 · 9.81 · 0.24 · 0.25 ≈
        // 2.354; sliding uses 0.3 instead and gives ≈ 2.943.
        Assert.All(model.Fif_roll, f => Assert.Equal(4f * 9.81f * 0.8f * 0.3f * 0.25f, f, 3));
        Assert.All(model.Fif_slide, f => Assert.Equal(4f * 9.81f * 0.3f * 0.25f, f, 3));
    }

    [Fact]
    public void ObservationsCarryPositionsTimeHealthAndRoundsOwnValuesFirst()
    {
        Arena arena = Scene.Fresh();
        Input.held.Add(KeyCode.W);
        // W is held so the robots have moved off their starting places before the positions are
        // compared.
        Scene.Steps(30);
        Scene.DistinctHealthAndRounds(arena);
        // Each blue robot lists itself first, its teammate second, then R1 and R2.
        int[][] orders = { new[] { 0, 1, 2, 3 }, new[] { 1, 0, 2, 3 } };
        for (int self = 0; self < 2; self++)
        {
            AgentDecision agent = arena.robots[self].GetComponent<AgentDecision>();
            float[] obs = Scene.Observe(agent);
            // 21 = 12 position values, then time at index 12, health at 13 to 16 and rounds at 17
            // to 20.
            Assert.Equal(21, obs.Length);
            Scene.AssertObserved(arena, obs, orders[self], agent.AngleRegular, 13);
            Assert.Equal(30f / arena.rs.MaxEnvironmentSteps * 2 - 1, obs[12], 4);
        }
    }

    [Fact]
    public void FiringHitsTheNearestPlateWithTheRangeBandTimesItsWeightAndTheLaserAsWide()
    {
        Arena arena = Scene.Fresh();
        Scene.Steps(1);
        AgentDecision agent = arena.robots[0].GetComponent<AgentDecision>();
        // The shooter at x 40 faces +x along z 224, the same line every target stands on.
        Scene.Place(arena.robots[0], 40, 224, 90);
        // enemy x, enemy heading (front, rear or left plate toward the shooter), damage
        float[,] cases = { { 240, 270, 1f * 1 }, { 490, 90, 0.5f * 3 }, { 740, 0, 0.2f * 2 }, { 240, 270, 1f * 1 } };
        for (int c = 0; c < cases.GetLength(0); c++)
        {
            // The last shot is taken in an arena that stands away from the world origin.
            arena.root.transform.position = new Vector3(c == 3 ? 1000 : 0, 0, c == 3 ? -600 : 0);
            Scene.Place(arena.robots[2], cases[c, 0], 224, cases[c, 1]);
            float hp = arena.rs.robotinfoList[2].itsCurrHp;
            agent.OnActionReceived(Scene.Actions(0, 0));
            Assert.Equal(cases[c, 2], hp - arena.rs.robotinfoList[2].itsCurrHp, 3);
            Assert.True(agent.line.enabled);
            Assert.Equal(cases[c, 2], agent.line.startWidth, 3);
        }
    }

    [Fact]
    public void AnObstacleAcrossTheLineGivesNoShot()
    {
        Arena arena = Scene.Fresh();
        Scene.Steps(1);
        // Both robots stand on x 404, at z 40 and z 180, with the bottom centre block between
        // them.
        Scene.Place(arena.robots[0], 404, 40, 0);
        Scene.Place(arena.robots[2], 404, 180, 180);
        float hp = arena.rs.robotinfoList[2].itsCurrHp;
        float rounds = arena.rs.robotinfoList[0].itsCurrBullet;
        AgentDecision agent = arena.robots[0].GetComponent<AgentDecision>();
        agent.OnActionReceived(Scene.Actions(0, 0));
        // Neither the target's health nor the shooter's rounds may change when the sight line is
        // cut.
        Assert.Equal((hp, rounds), (arena.rs.robotinfoList[2].itsCurrHp, arena.rs.robotinfoList[0].itsCurrBullet));
        Assert.False(agent.line.enabled);
    }

    [Fact]
    public void ADeadRobotSleepsAndDoesNotFire()
    {
        Arena arena = Scene.Fresh();
        Input.held.Add(KeyCode.W);
        Scene.Steps(20);
        // One more step passes before the position and rounds are recorded; the ten steps after
        // that must change neither, even though W is still held.
        arena.rs.robotinfoList[0].itsCurrHp = 0f;
        Scene.Steps(1);
        Vector3 position = arena.robots[0].transform.localPosition;
        float rounds = arena.rs.robotinfoList[0].itsCurrBullet;
        Scene.Steps(10);
        Assert.Equal(position, arena.robots[0].transform.localPosition);
        Assert.Equal(rounds, arena.rs.robotinfoList[0].itsCurrBullet);
        Assert.False(arena.robots[0].GetComponent<AgentDecision>().line.enabled);
    }

    [Fact]
    public void HeuristicTargetsTheWeakerLivingRedRobotAndMapsWSADToMoves()
    {
        Arena arena = Scene.Fresh();
        Scene.Steps(1);
        AgentDecision agent = arena.robots[0].GetComponent<AgentDecision>();
        // R1 health, R2 health, target
        float[,] cases = { { 50, 100, 0 }, { 0, 100, 1 }, { 100, 40, 1 }, { 100, 100, 0 } };
        for (int c = 0; c < cases.GetLength(0); c++)
        {
            arena.rs.robotinfoList[2].itsCurrHp = cases[c, 0];
            arena.rs.robotinfoList[3].itsCurrHp = cases[c, 1];
            ActionBuffers actions = Scene.Actions(9, 9);
            agent.Heuristic(in actions);
            Assert.Equal((int)cases[c, 2], actions.DiscreteActions[0]);
            Assert.Equal(0, actions.DiscreteActions[1]);
        }
        // W, S, A and D map to moves 1 to 4 in that order.
        KeyCode[] keys = { KeyCode.W, KeyCode.S, KeyCode.A, KeyCode.D };
        for (int k = 0; k < 4; k++)
        {
            Input.held.Clear();
            Input.held.Add(keys[k]);
            ActionBuffers actions = Scene.Actions(0, 0);
            agent.Heuristic(in actions);
            Assert.Equal(k + 1, actions.DiscreteActions[1]);
        }
    }
}
