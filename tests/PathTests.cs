/*
 * Checks the AStar grid map and path search, IsIntersect, and the feasible attack points of
 * AgentControl. The map is built from the arena's walls and blocks plus a disc for each robot
 * whose position is passed to InitMap. Cells are 4 units wide, so arena x 0 to 808 and z 0 to 448
 * become columns 0 to 201 and rows 0 to 111.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Xunit;

public class PathTests
{
    [Fact]
    public void ARedRobotWalksCellByCellToItsAttackPointAroundTheObstacles()
    {
        Arena arena = Scene.Fresh();
        Unity.MLAgents.Academy.Instance.EnvironmentParameters.sent["level"] = 1f;
        AStar obstacles = new AStar();
        // Robots at −1000 put their discs off the map, leaving only the fixed obstacles.
        obstacles.InitMap(-1000, -1000, -1000, -1000, -1000, -1000);
        UnityEngine.Transform robot = arena.robots[2].transform;
        UnityEngine.Vector3 last = robot.localPosition;
        for (int step = 0; step < 300; step++)
        {
            Scene.Steps(1);
            UnityEngine.Vector3 now = robot.localPosition;
            // Each step may move the robot at most one 4-unit cell on each axis, with 0.5 of
            // slack.
            Assert.True(System.Math.Abs(now.x - last.x) <= 4.5f && System.Math.Abs(now.z - last.z) <= 4.5f);
            Assert.Equal(0, obstacles.GetNodeValue((int)(now.x / 4f), (int)(now.z / 4f)));
            last = now;
        }
        float[] obs = Scene.Observe(arena.robots[2].GetComponent<AgentControl>());
        List<PointF> candidates = Enumerable.Range(0, 8).Select(k => new PointF(obs[12 + 2 * k] * 404 + 404, obs[13 + 2 * k] * 224 + 224)).ToList();
        // After 300 steps the robot stands within 0.1 of one of the eight candidate points.
        Assert.Contains(candidates, p => System.Math.Abs(p.X - last.x) < 0.1f && System.Math.Abs(p.Y - last.z) < 0.1f);
    }

    [Fact]
    public void TheMapBlocksTheEdgeTheOutlinedBlocksWidenedByHalfARobotAndADiscRoundEachRobot()
    {
        AStar ast = new AStar();
        ast.InitMap(600, 300, -1000, -1000, -1000, -1000);
        // Columns 0, 201 and −1 and row 112 all count as blocked: the edge cells and anything
        // outside the grid.
        Assert.Equal((1, 1, 1, 1), (ast.GetNodeValue(0, 50), ast.GetNodeValue(201, 50), ast.GetNodeValue(-1, 50), ast.GetNodeValue(100, 112)));
        // the left strip, z 328 to 348: blocked to 368, free above
        Assert.Equal((1, 1, 0), (ast.GetNodeValue(12, 84), ast.GetNodeValue(12, 92), ast.GetNodeValue(12, 93)));
        // The first robot stands at (600, 300): cell (150, 84) is 36 units from it and blocked,
        // while cell (150, 60) is 60 away and free.
        Assert.Equal((1, 0), (ast.GetNodeValue(150, 84), ast.GetNodeValue(150, 60)));
    }

    [Fact]
    public void NoPathGivesAnEmptyList()
    {
        AStar ast = new AStar();
        // Two robots close the corner that the wall and the left strip leave.
        ast.InitMap(30, 130, 100, 130, 600, 300);
        ast.Start = new Point(100, 50);
        ast.End = new Point(10, 10);
        // The goal cell is free but enclosed, so no path reaches it.
        Assert.Equal(0, ast.GetNodeValue(10, 10));
        Assert.Empty(ast.FindPath());
        ast.End = new Point(100, 25); // inside the bottom centre block
        Assert.Empty(ast.FindPath());
        ast.End = new Point(150, 60);
        List<PathNode> path = ast.FindPath();
        // A found path runs from Start to End, both included.
        Assert.Equal(ast.Start, path[0].Position);
        Assert.Equal(ast.End, path[path.Count - 1].Position);
    }

    [Fact]
    public void IsIntersectTellsCrossingAndTouchingFromApart()
    {
        AgentControl agent = Scene.Fresh().robots[2].GetComponent<AgentControl>();
        Assert.True(agent.IsIntersect(new PointF(0, 0), new PointF(10, 10), new PointF(0, 10), new PointF(10, 0)));
        // Segments that only share an end point also count as intersecting.
        Assert.True(agent.IsIntersect(new PointF(0, 0), new PointF(10, 0), new PointF(10, 0), new PointF(10, 10)));
        Assert.False(agent.IsIntersect(new PointF(0, 0), new PointF(10, 10), new PointF(6, 0), new PointF(10, 3)));
    }

    [Fact]
    public void FindFeasiblePointsDropsRingPointsWhoseSightCrossesAnObstacleLine()
    {
        Arena arena = Scene.Fresh();
        Scene.Steps(1);
        AgentControl agent = arena.robots[2].GetComponent<AgentControl>();
        Scene.Place(arena.robots[0], 404, 40, 0);
        agent.FindFeasiblePoints(1);
        // feasible_points_1 is private, so it is read by reflection.
        List<PointF> feasible = (List<PointF>)typeof(AgentControl).GetField("feasible_points_1", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(agent);
        ObstacleLines lines = new ObstacleLines();
        lines.InitObstacleLines();
        Assert.NotEmpty(feasible);
        // With the enemy at (404, 40), points beyond the block above it, with x within 40 of 404
        // and z over 200, must be dropped.
        Assert.DoesNotContain(feasible, p => System.Math.Abs(p.X - 404) < 40 && p.Y > 200);
        Assert.All(feasible, p => Assert.DoesNotContain(lines.obstaclelines, l => agent.IsIntersect(p, new PointF(404, 40), l.linestart, l.lineend)));
    }
}
