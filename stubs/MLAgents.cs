// Stand-in for the ML-Agents package (Unity.MLAgents): agents run on their heuristics, as in
// "Heuristic Only"; no trainer and no trained model.
using System.Collections.Generic;
using UnityEngine;
using Unity.MLAgents.Actuators;
using Unity.MLAgents.Sensors;

namespace Unity.MLAgents
{
    public class Agent : MonoBehaviour
    {
        public virtual void Initialize() { }
        public virtual void OnEpisodeBegin() { }
        public virtual void CollectObservations(VectorSensor sensor) { }
        public virtual void OnActionReceived(ActionBuffers actions) { }
        public virtual void Heuristic(in ActionBuffers actionsOut) { }

        // The next episode begins at once.
        public void EndEpisode()
        {
            OnEpisodeBegin();
        }
    }

    // Runs its agent on each fixed step: a decision every DecisionPeriod steps, an action every step.
    public class DecisionRequester : MonoBehaviour
    {
        public int DecisionPeriod = 5;
        Agent itsAgent;
        int itsStepCount;
        ActionBuffers itsActions = new ActionBuffers(new int[2]); // both arena agents have two discrete branches

        void Start()
        {
            itsAgent = GetComponent<Agent>();
            itsAgent.Initialize();
            itsAgent.OnEpisodeBegin();
        }

        void FixedUpdate()
        {
            if (itsStepCount % DecisionPeriod == 0)
            {
                itsAgent.CollectObservations(new VectorSensor());
                itsAgent.Heuristic(in itsActions);
            }
            itsAgent.OnActionReceived(itsActions);
            itsStepCount++;
        }
    }

    public class Academy
    {
        public static Academy Instance { get; } = new Academy();
        public EnvironmentParameters EnvironmentParameters { get; } = new EnvironmentParameters();
    }

    public class EnvironmentParameters
    {
        // What the trainer sent, set by the host.
        public readonly Dictionary<string, float> sent = new Dictionary<string, float>();

        public float GetWithDefault(string key, float defaultValue)
        {
            return sent.GetValueOrDefault(key, defaultValue);
        }
    }
}

namespace Unity.MLAgents.Actuators
{
    public struct ActionSegment<T> where T : struct
    {
        T[] itsArray;

        public ActionSegment(T[] array)
        {
            itsArray = array;
        }

        public T this[int index]
        {
            get { return itsArray[index]; }
            set { itsArray[index] = value; }
        }
    }

    public struct ActionBuffers
    {
        public ActionBuffers(int[] discreteActions)
        {
            DiscreteActions = new ActionSegment<int>(discreteActions);
        }

        public ActionSegment<int> DiscreteActions { get; }
    }
}

namespace Unity.MLAgents.Sensors
{
    public class VectorSensor
    {
        List<float> itsObservations = new List<float>();

        public void AddObservation(float observation)
        {
            itsObservations.Add(observation);
        }

        public IReadOnlyList<float> GetObservations()
        {
            return itsObservations;
        }
    }
}
