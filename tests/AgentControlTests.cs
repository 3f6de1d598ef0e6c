/*
 * Checks the red robots' AgentControl agents in a freshly built arena advanced through Scene. It
 * covers the candidate attack points each agent puts in its observations, the 37-value observation
 * layout, and how a robot moves toward a chosen point, snaps onto it or waits near another robot.
 * It also covers laser damage scaled by the coef parameter and the Heuristic choices for blue tags
 * and for the red training levels. Candidates reads the eight points back out of the observations,
 * while Decide and Level prepare and query the heuristic.
 */
using System.Drawing;
using System.Linq;
using UnityEngine;
using Unity.MLAgents;
using Unity.MLAgents.Actuators;
using Xunit;

public class AgentControlTests
{
    // The candidate attack points in the observations: four for enemy_1, then four for enemy_2.
    static PointF[] Candidates(AgentControl agent)
    {
        float[] obs = Scene.Observe(agent);
        // Entries 12 to 27 hold the points as x, z pairs scaled to −1..1, and this undoes the
        // scaling: a pair (0.5, 0.5) becomes x 0.5·404 + 404 = 606 and z 0.5·224 + 224 = 336.
        return Enumerable.Range(0, 8).Select(k => new PointF(obs[12 + 2 * k] * 404 + 404, obs[13 + 2 * k] * 224 + 224)).ToArray();
    }

    static float Distance(PointF p, float x, float z)
    {
        return (float)System.Math.Sqrt((p.X - x) * (p.X - x) + (p.Y - z) * (p.Y - z));
    }

    [Fact]
    public void EpisodeStartGivesEachEnemyFourCandidatesOnItsRingInsideTheArenaAndInSight()
    {
        Arena arena = Scene.Fresh();
        Scene.Steps(1);
        AgentControl agent = arena.robots[2].GetComponent<AgentControl>();
        PointF[] candidates = Candidates(agent);
        ObstacleLines lines = new ObstacleLines();
        lines.InitObstacleLines();
        AStar map = new AStar();
        // Robot positions of −1000 keep every robot disc off the map, so only the fixed walls and
        // blocks are checked.
        map.InitMap(-1000, -1000, -1000, -1000, -1000, -1000);
        for (int k = 0; k < 8; k++)
        {
            // k / 4 picks enemy 0 for the first four candidates and enemy 1 for the last four.
            Vector3 enemy = arena.robots[k / 4].transform.localPosition;
            PointF p = candidates[k];
            // Precision 0 rounds both values to whole units, so the ring radius of 250 is allowed
            // about half a unit either way.
            Assert.Equal(250f, Distance(p, enemy.x, enemy.z), 0);
            Assert.True(p.X >= 20 && p.X <= 780 && p.Y >= 20 && p.Y <= 400);
            // Cells are 4 units wide, so a point at (300, 100) is looked up at cell (75, 25); 0
            // means free.
            Assert.Equal(0, map.GetNodeValue((int)(p.X / 4), (int)(p.Y / 4)));
            Assert.DoesNotContain(lines.obstaclelines, l => agent.IsIntersect(p, new PointF(enemy.x, enemy.z), l.linestart, l.lineend));
        }
        // Only the first enemy's four points are required to be distinct.
        Assert.Equal(4, candidates.Take(4).Distinct().Count());
    }

    [Fact]
    public void ObservationsAre37InTheTagOrder()
    {
        Arena arena = Scene.Fresh();
        Scene.Steps(12);
        Scene.DistinctHealthAndRounds(arena);
        // R1 lists itself, then R2, then B1 and B2; R2 lists itself first, then R1.
        int[][] orders = { new[] { 2, 3, 0, 1 }, new[] { 3, 2, 0, 1 } };
        for (int self = 0; self < 2; self++)
        {
            AgentControl agent = arena.robots[2 + self].GetComponent<AgentControl>();
            agent.EndEpisode();
            float[] obs = Scene.Observe(agent);
            // 37 = 12 position values for four robots, 16 candidate coordinates, 1 time value,
            // then 4 health and 4 rounds values starting at index 29.
            Assert.Equal(37, obs.Length);
            Scene.AssertObserved(arena, obs, orders[self], agent.AngleRegular, 29);
            // Time is the step count mapped to −1..1: after 12 steps with a limit of 1200 it would
            // be 12/1200·2 − 1 = −0.98.
            Assert.Equal(12f / arena.rs.MaxEnvironmentSteps * 2 - 1, obs[28], 4);
        }
    }

    [Fact]
    public void NearItsPointItSnapsThereAndItWaitsWhileAnotherRobotIsWithin40()
    {
        Arena arena = Scene.Fresh();
        Scene.Steps(1);
        AgentControl agent = arena.robots[2].GetComponent<AgentControl>();
        Transform robot = arena.robots[2].transform;
        Vector3 position = robot.localPosition;
        // The teammate stands about 14 units away, inside 40, so the move command must leave the
        // robot where it was.
        arena.robots[3].transform.localPosition = position + new Vector3(10, 0, 10);
        agent.OnActionReceived(Scene.Actions(0, 0));
        Assert.Equal(position, robot.localPosition);
        // Moved far off, the teammate no longer blocks, and one action moves the robot only a
        // short step, under 6 units.
        arena.robots[3].transform.localPosition = new Vector3(748, 17.57f, 48);
        agent.OnActionReceived(Scene.Actions(0, 0));
        Assert.NotEqual(position, robot.localPosition);
        Assert.True(Vector3.Distance(position, robot.localPosition) < 6f);

        PointF goal = Candidates(agent)[1];
        // The robot is put 5 units from candidate 1 of enemy 0 (3 across, 4 down), close enough
        // that action (0, 1) places it exactly on the point.
        robot.localPosition = new Vector3(goal.X + 3, 17.57f, goal.Y - 4);
        agent.unitystepcount = 0;
        agent.OnActionReceived(Scene.Actions(0, 1));
        Assert.Equal(new Vector3(goal.X, 17.57f, goal.Y), robot.localPosition);
    }

    [Fact]
    public void FiringDamageIsScaledByTheCoefficient()
    {
        Arena arena = Scene.Fresh();
        Academy.Instance.EnvironmentParameters.sent["coef"] = 2f;
        Scene.Steps(1);
        // The shooter at x 700 faces −x and the target at x 500 faces +x, so the target's front
        // plate is turned toward it at range 200.
        Scene.Place(arena.robots[2], 700, 224, 270);
        Scene.Place(arena.robots[0], 500, 224, 90);
        AgentControl agent = arena.robots[2].GetComponent<AgentControl>();
        for (int shot = 0; shot < 2; shot++)
        {
            // The second shot is taken in an arena that stands away from the world origin.
            arena.root.transform.position = new Vector3(shot * 1000, 0, shot * -600);
            float hp = arena.rs.robotinfoList[0].itsCurrHp;
            // Both shots must give the same result, whether or not the arena root has moved.
            agent.OnActionReceived(Scene.Actions(0, 0));
            // Coef 2 times range band factor 1 times front plate weight 1 gives 2 health per shot.
            Assert.Equal(2f * 1 * 1, hp - arena.rs.robotinfoList[0].itsCurrHp, 3); // coef, range band, front plate
            // The laser's width matches the damage it dealt.
            Assert.Equal(2f, agent.line.startWidth, 3);
        }
    }

    static (int, int) Decide(AgentControl agent)
    {
        // Both entries start at 9, outside any valid choice, so an entry the heuristic left unset
        // would show as 9.
        ActionBuffers actions = Scene.Actions(9, 9);
        agent.Heuristic(in actions);
        return (actions.DiscreteActions[0], actions.DiscreteActions[1]);
    }

    static void Level(Arena arena, float level, float hp1, float hp2)
    {
        Academy.Instance.EnvironmentParameters.sent["level"] = level;
        // Both red agents end their episode after the level is sent, and blue health is set
        // afterwards so the heuristic sees these values.
        arena.robots[2].GetComponent<AgentControl>().EndEpisode();
        arena.robots[3].GetComponent<AgentControl>().EndEpisode();
        arena.rs.robotinfoList[0].itsCurrHp = hp1;
        arena.rs.robotinfoList[1].itsCurrHp = hp2;
    }

    [Fact]
    public void HeuristicBlueFixedChoicesAndRedLevels()
    {
        Arena arena = Scene.Fresh();
        Scene.Steps(1);
        AgentControl r1 = arena.robots[2].GetComponent<AgentControl>();
        AgentControl r2 = arena.robots[3].GetComponent<AgentControl>();
        // Blue tags give fixed answers: B1 enemy 0 point 0, B2 enemy 0 point 2.
        arena.robots[2].tag = "B1";
        Assert.Equal((0, 0), Decide(r1));
        arena.robots[2].tag = "B2";
        Assert.Equal((0, 2), Decide(r1));
        arena.robots[2].tag = "R1";

        // level 0: a living enemy at random, or the only one alive; a random point
        for (int i = 0; i < 20; i++)
        {
            Level(arena, 0, 100, 0);
            (int enemy, int point) = Decide(r1);
            Assert.True(enemy == 0 && point >= 0 && point < 4);
            Level(arena, 0, 0, 100);
            Assert.Equal(1, Decide(r1).Item1);
        }
        // level 3: the weaker living enemy, a random point
        float[,] cases = { { 50, 100, 0 }, { 0, 100, 1 }, { 100, 40, 1 }, { 100, 100, 0 } };
        for (int c = 0; c < cases.GetLength(0); c++)
        {
            Level(arena, 3, cases[c, 0], cases[c, 1]);
            (int enemy, int point) = Decide(r1);
            Assert.True(enemy == (int)cases[c, 2] && point >= 0 && point < 4);
        }

        // level 1: R1 the candidate nearest to it, R2 the nearest of the others; level 2: R2 the farthest from R1's
        Level(arena, 1, 50, 100);
        PointF[] candidates = Candidates(r1).Take(4).ToArray();
        Vector3 p1 = arena.robots[2].transform.localPosition;
        Vector3 p2 = arena.robots[3].transform.localPosition;
        // R1's point is the one of enemy 0's four candidates nearest to R1's own position.
        int first = Enumerable.Range(0, 4).OrderBy(k => Distance(candidates[k], p1.x, p1.z)).First();
        Assert.Equal((0, first), Decide(r1));
        // R2 takes the candidate nearest to itself among the three R1 did not take, so the two
        // never share a point.
        Assert.Equal((0, Enumerable.Range(0, 4).Where(k => k != first).OrderBy(k => Distance(candidates[k], p2.x, p2.z)).First()), Decide(r2));
        Level(arena, 2, 50, 100);
        Assert.Equal((0, first), Decide(r1));
        // At level 2, R2 instead takes the candidate farthest from R1's chosen point; negating the
        // distances makes OrderBy put the farthest first.
        Assert.Equal((0, Enumerable.Range(0, 4).OrderBy(k => -Distance(candidates[k], candidates[first].X, candidates[first].Y)).First()), Decide(r2));
    }
}
