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

    public static string Material(LightStatus bar)
    {
        return bar.rend.sharedMaterial.name;
    }
}
