using UnityEngine;
using Unity.MLAgents;
using Unity.MLAgents.Actuators;
using Unity.MLAgents.Sensors;
using Xunit;

// The engine, the keys and the trainer's parameters are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Scene
{
    // The example's arena before its first step, with no key held and no parameter sent.
    public static Arena Fresh()
    {
        Input.held.Clear();
        Academy.Instance.EnvironmentParameters.sent.Clear();
        return Arena.Build();
    }

    public static void Steps(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.FixedStep();
        }
    }

    public static ActionBuffers Actions(int first, int second)
    {
        return new ActionBuffers(new[] { first, second });
    }

    public static float[] Observe(Agent agent)
    {
        VectorSensor sensor = new VectorSensor();
        agent.CollectObservations(sensor);
        return System.Linq.Enumerable.ToArray(sensor.GetObservations());
    }

    public static void Place(GameObject robot, float x, float z, float heading)
    {
        robot.transform.localPosition = new Vector3(x, 17.57f, z);
        robot.transform.localEulerAngles = new Vector3(0, heading, 0);
    }

    // Health 200, 400, 600, 800 and rounds 100, 200, 300, 400 for B1, B2, R1, R2.
    public static void DistinctHealthAndRounds(Arena arena)
    {
        for (int i = 0; i < 4; i++)
        {
            arena.rs.robotinfoList[i].itsCurrHp = 200f * (i + 1);
            arena.rs.robotinfoList[i].itsCurrBullet = 100f * (i + 1);
        }
    }

    // Position and heading of the robots in the given order, then their health and rounds from hpAt.
    public static void AssertObserved(Arena arena, float[] obs, int[] order, System.Func<float, float> angleRegular, int hpAt)
    {
        for (int k = 0; k < 4; k++)
        {
            Transform robot = arena.robots[order[k]].transform;
            Assert.Equal((robot.localPosition.x - 404) / 404, obs[3 * k], 4);
            Assert.Equal((robot.localPosition.z - 224) / 224, obs[3 * k + 1], 4);
            Assert.Equal(angleRegular(robot.localEulerAngles.y) / Mathf.PI, obs[3 * k + 2], 4);
            Assert.Equal(arena.rs.robotinfoList[order[k]].itsCurrHp / arena.rs.maxHP * 2 - 1, obs[hpAt + k], 4);
            Assert.Equal(arena.rs.robotinfoList[order[k]].itsCurrBullet / arena.rs.maxBullet * 2 - 1, obs[hpAt + 4 + k], 4);
        }
    }

    public static string Material(LightStatus bar)
    {
        return bar.rend.sharedMaterial.name;
    }
}
