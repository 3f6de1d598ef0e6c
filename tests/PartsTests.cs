/*
 * Checks the robot parts and helpers: armour light bars going dark when hit or when touching a
 * wall or obstacle, and relighting in the team colour. It also covers the log path for an unknown
 * tag, bullet lifetime and wall stops, gimbal limits, the remaining-time text and KMeans
 * clustering of points. Fly launches a test bullet under the arena root, and Find picks a plate by
 * the robot it hangs under.
 */
using System.Collections.Generic;
using System.Drawing;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PartsTests
{
    [Fact]
    public void PlatesDarkenOnABulletWallOrObstacleAndRelightInTheTeamColourAfterATenthOfASecond()
    {
        Arena arena = Scene.Fresh();
        // The arena's own bullet is removed, so only the bullet this test fires can hit a plate.
        Object.Destroy(arena.bullet.gameObject);
        Scene.Steps(1);
        FrontArmor front = arena.rs.frontArmors[0];
        Vector3 plate = front.transform.position;
        // The bullet starts 12 units on the +x side of robot 0's front plate and flies toward it.
        Fly(arena, plate + new Vector3(12, 0, 0), new Vector3(-1, 0, 0), 1);
        while (Scene.Material(front.leftLight) != "RobotDie")
        {
            Scene.Steps(1);
        }
        Assert.Equal("RobotDie", Scene.Material(front.rightLight));
        // The bars stay dark 4 more steps and are lit again 2 steps after that.
        Scene.Steps(4);
        Assert.Equal("RobotDie", Scene.Material(front.leftLight));
        Scene.Steps(2);
        // B1's team material is named ChassisB0, because material numbers start at 0; B2 gets
        // ChassisB1 and R2 gets ChassisR1.
        Assert.Equal(("ChassisB0", "ChassisB0"), (Scene.Material(front.leftLight), Scene.Material(front.rightLight)));

        // After KillRobot the bars do not relight on their own; only ResetLight brings the colour
        // back.
        front.KillRobot();
        Scene.Steps(20);
        Assert.Equal("RobotDie", Scene.Material(front.leftLight));
        front.ResetLight();
        Assert.Equal("ChassisB0", Scene.Material(front.leftLight));

        LeftArmor left = Find<LeftArmor>(arena.robots[1]);
        RightArmor right = Find<RightArmor>(arena.robots[0]);
        Scene.Place(arena.robots[1], 60, 430, 90); // its left plate in the wall
        Scene.Place(arena.robots[0], 404, 136, 90); // its right plate in the obstacle
        Scene.Steps(1);
        // A single step is enough for both contacts to darken the bars.
        Assert.Equal(("RobotDie", "RobotDie"), (Scene.Material(left.leftLight), Scene.Material(right.rightLight)));
        Scene.Steps(6);
        Assert.Equal(("ChassisB1", "ChassisB0"), (Scene.Material(left.leftLight), Scene.Material(right.rightLight)));
    }

    [Fact]
    public void AnUnknownRobotTagTakesTheErrorPathAndLeavesTheMaterial()
    {
        Arena arena = Scene.Fresh();
        Scene.Steps(1);
        LightStatus bar = arena.rs.frontArmors[3].leftLight;
        System.IO.StringWriter log = new System.IO.StringWriter();
        // Standard output is redirected because the stub log prints there, and it is restored to a
        // fresh stream right after the call.
        System.Console.SetOut(log);
        bar.RendReborn("X1");
        System.Console.SetOut(new System.IO.StreamWriter(System.Console.OpenStandardOutput()) { AutoFlush = true });
        // frontArmors[3] belongs to R2, whose material is ChassisR1; an unknown name logs both
        // messages and changes nothing.
        Assert.Equal("ChassisR1", Scene.Material(bar));
        Assert.Contains("Bot Name Error", log.ToString());
        Assert.Contains("Cannot find error", log.ToString());
        bar.RendDeath();
        // After RendDeath, rebirth as R2 gives back ChassisR1.
        bar.RendReborn("R2");
        Assert.Equal("ChassisR1", Scene.Material(bar));
    }

    static Vector3 Fly(Arena arena, Vector3 from, Vector3 dir, int steps)
    {
        GameObject shot = new GameObject("Bullet");
        shot.transform.parent = arena.root.transform;
        shot.transform.localPosition = from;
        // The shot gets a 4-unit box for its collisions.
        shot.AddComponent<CharacterController>().size = new Vector3(4, 4, 4);
        shot.AddComponent<Bullet>().dir = dir;
        Scene.Steps(steps);
        return shot.transform.position;
    }

    [Fact]
    public void ABulletIsGoneAfterThreeSecondsBelowHeightPoint3AndOnAWall()
    {
        Arena arena = Scene.Fresh();
        // gone: it moves no more
        Assert.Equal(100 + 151 * 4f, Fly(arena, new Vector3(400, 100, 224), new Vector3(0, 1, 0), 160).y, 1);
        Assert.Equal(100 + 149 * 4f, Fly(arena, new Vector3(400, 100, 224), new Vector3(0, 1, 0), 149).y, 1);
        // Falling from y 2, one step of 4 takes it to −2, below 0.3, and it stays there.
        Assert.Equal(-2f, Fly(arena, new Vector3(404, 2, 250), new Vector3(0, -1, 0), 10).y, 1);
        // From x 780, seven steps of 4 reach the wall at 808, and it goes no farther in the
        // remaining 13.
        Assert.Equal(808f, Fly(arena, new Vector3(780, 26, 250), new Vector3(1, 0, 0), 20).x, 0);
    }

    [Fact]
    public void GimbalsClampTheirCommandsAndDisableControl()
    {
        AgentDecision agent = Scene.Fresh().robots[0].GetComponent<AgentDecision>();
        // Each row is a command in radians, then the expected yaw and pitch in degrees: yaw is
        // held to ±90 and pitch to ±20, shown as 270 and 340 for the negatives, while 0.2 becomes
        // 0.2 · 57.3 ≈ 11.46.
        float[,] cases = { { 2, 90, 20 }, { -2, 270, 340 }, { 0.2f, 0.2f * 57.3f, 0.2f * 57.3f } };
        for (int c = 0; c < cases.GetLength(0); c++)
        {
            agent.gimbalYaw.SetControl(cases[c, 0]);
            agent.gimbalPitch.SetControl(cases[c, 0]);
            Assert.Equal(cases[c, 1], agent.gimbalYaw.transform.localEulerAngles.y, 3);
            Assert.Equal(cases[c, 2], agent.gimbalPitch.transform.localEulerAngles.x, 3);
        }
        agent.gimbalYaw.DisableControl();
        agent.gimbalPitch.DisableControl();
        // Disabling sets yaw back to 0 and pitch to 340, its lower limit of −20.
        Assert.Equal((0f, 340f), (agent.gimbalYaw.transform.localEulerAngles.y, agent.gimbalPitch.transform.localEulerAngles.x));
    }

    [Fact]
    public void TheRemainingTimeShowsOnThePstObjectOnly()
    {
        Arena arena = Scene.Fresh();
        GameObject other = new GameObject("Other");
        Maze maze = other.AddComponent<Maze>();
        maze.rs = arena.rs;
        maze._text = other.AddComponent<Text>();
        Scene.Steps(10);
        // After 10 steps the arena's text shows the step limit minus 10.
        Assert.Equal("RemainTime : " + (arena.rs.MaxEnvironmentSteps - 10), arena.text.text);
        // A Maze on an object with another name leaves its text unset, even though it shares the
        // same referee.
        Assert.Null(maze._text.text);
    }

    [Fact]
    public void KMeansClustersAndPadsWithTheLastPointOrTheOrigin()
    {
        KMeans kms = new KMeans();
        List<PointF> points = new List<PointF> { new PointF(0, 0), new PointF(2, 0), new PointF(100, 0), new PointF(102, 0), new PointF(0, 100), new PointF(0, 102) };
        // Three well-separated pairs give their midpoints as centres, in the order their points
        // come in the list.
        Model model = kms.KMeansAlgorithm(points, 3);
        Assert.Equal(new[] { new PointF(1, 0), new PointF(101, 0), new PointF(0, 101) }, model.CenterPoints.ToArray());
        Assert.Equal(new[] { points[2], points[3] }, model.Result[1].ToArray());

        model = kms.KMeansAlgorithm(points.GetRange(0, 2), 4);
        // With fewer points than clusters, the missing centres repeat the last point, and that
        // cluster holds the last point.
        Assert.Equal(new[] { points[0], points[1], points[1], points[1] }, model.CenterPoints.ToArray());
        Assert.Equal(new[] { points[1] }, model.Result[3].ToArray());
        model = kms.KMeansAlgorithm(new List<PointF>(), 4);
        // An empty list puts every centre at the origin.
        Assert.Equal(new[] { PointF.Empty, PointF.Empty, PointF.Empty, PointF.Empty }, model.CenterPoints.ToArray());
    }

    static T Find<T>(GameObject robot) where T : MonoBehaviour
    {
        // First throws if no plate of that type hangs directly under the robot.
        return System.Linq.Enumerable.First(Object.FindObjectsOfType<T>(), plate => plate.transform.parent.gameObject == robot);
    }
}
