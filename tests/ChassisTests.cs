/*
 * Checks the chasis_model chassis: a robot driven with W moves along its heading, and the control
 * loop settles on the command it is given and stops when the command is zero. The loop is called
 * once per step with a three-part command and returns three speeds, and lower friction makes it
 * reach speed more slowly.
 */
using UnityEngine;
using Unity.MLAgents;
using Xunit;

public class ChassisTests
{
    [Fact]
    public void HoldingWMovesABlueRobotForwardAlongItsHeading()
    {
        Arena arena = Scene.Fresh();
        Input.held.Add(KeyCode.W);
        Scene.Steps(50);
        Vector3 moved = arena.robots[1].transform.localPosition - new Vector3(60, 17.57f, 400);
        float heading = arena.robots[1].transform.localEulerAngles.y * Mathf.PI / 180f;
        // Heading 0 faces +z, so the forward part of the move is x·sin h + z·cos h, and the
        // sideways part checked next is x·cos h − z·sin h.
        float along = moved.x * Mathf.Sin(heading) + moved.z * Mathf.Cos(heading);
        Assert.True(along > 150f, $"moved {along} along its heading");
        Assert.True(Mathf.Abs(moved.x * Mathf.Cos(heading) - moved.z * Mathf.Sin(heading)) < 0.3f * along);
    }

    static chasis_model Configured(float friction)
    {
        Arena arena = Scene.Fresh();
        Academy.Instance.EnvironmentParameters.sent["Friction_coeff"] = friction;
        Scene.Steps(1);
        return arena.robots[0].GetComponent<chasis_model>();
    }

    [Fact]
    public void AHeldCommandSettlesNearItAndZeroComesToRest()
    {
        chasis_model model = Configured(0.5f);
        float[][] commands = { new float[] { 1, 0, 0 }, new float[] { 0, 1, 0 }, new float[] { 0, 0, 1 }, new float[] { 0, 0, 0 } };
        foreach (float[] command in commands)
        {
            float[] speed = null;
            for (int i = 0; i < 100; i++)
            {
                speed = model.control(command[0], command[1], command[2]);
            }
            Assert.Equal(command[0], speed[0], 0.02f);
            Assert.Equal(command[1], speed[1], 0.02f);
            Assert.Equal(command[2] / 57.3f / Time.fixedDeltaTime, speed[2], 0.02f);
        }
    }

    [Fact]
    public void LowerFrictionReachesSpeedLater()
    {
        Assert.True(StepsToSpeed(Configured(0.2f)) > StepsToSpeed(Configured(0.5f)) + 5);
    }

    static int StepsToSpeed(chasis_model model)
    {
        // Counts the calls up to and including the first that gives at least 0.9 on the second
        // axis; it never returns if that speed is not reached.
        int steps = 1;
        while (model.control(0, 1, 0)[1] < 0.9f)
        {
            steps++;
        }
        return steps;
    }
}
