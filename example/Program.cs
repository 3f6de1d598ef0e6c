// The start: does the engine's part for one match of the arena. A letter argument (W, A, S, D) is
// a key held for the whole run; NAME=VALUE is an environment parameter sent as the trainer would.
using System;
using System.Globalization;
using UnityEngine;
using Unity.MLAgents;

public static class Program
{
    const int printInterval = 25; // 每0.5秒打印一次

    public static void Main(string[] args)
    {
        foreach (string arg in args)
        {
            string[] pair = arg.Split('=');
            if (pair.Length == 2)
            {
                Academy.Instance.EnvironmentParameters.sent[pair[0]] = float.Parse(pair[1], CultureInfo.InvariantCulture);
            }
            else
            {
                Input.held.Add(Enum.Parse<KeyCode>(arg, true));
            }
        }
        Arena arena = Arena.Build();
        for (int step = 1; step < arena.rs.MaxEnvironmentSteps; step++)
        {
            Engine.FixedStep();
            if (step % printInterval == 0 || step == arena.rs.MaxEnvironmentSteps - 1)
            {
                Print(arena, step);
            }
        }
    }

    static void Print(Arena arena, int step)
    {
        Console.WriteLine($"step {step}, {arena.text.text}");
        for (int i = 0; i < 4; i++)
        {
            Transform t = arena.robots[i].transform;
            FrontArmor front = arena.rs.frontArmors[i];
            bool lit = front.leftLight.rend.sharedMaterial.name != "RobotDie" && front.rightLight.rend.sharedMaterial.name != "RobotDie";
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  {0}  x {1,6:F1}  z {2,6:F1}  heading {3,5:F1}  hp {4,6:F1}  bullets {5,5}  front bars {6}",
                arena.robots[i].tag, t.localPosition.x, t.localPosition.z, t.localEulerAngles.y, arena.rs.robotinfoList[i].itsCurrHp, arena.rs.robotinfoList[i].itsCurrBullet, lit ? "lit" : "dark"));
        }
    }
}
