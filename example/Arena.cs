// The scene: one arena as the engine would load it, every reference wired as the inspector would.
using UnityEngine;
using UnityEngine.UI;
using Unity.MLAgents;

public class Arena
{
    public GameObject root;
    public RefereceneSystem rs;
    public GameObject[] robots = new GameObject[4]; // B1, B2, R1, R2, in the referee's order
    public Text text;
    public Bullet bullet;

    static readonly string[] tags = { "B1", "B2", "R1", "R2" };
    static readonly string[] materials = { "ChassisB0", "ChassisB1", "ChassisR0", "ChassisR1" };
    static readonly Vector3[] starts = { new Vector3(60, 17.57f, 200), new Vector3(60, 17.57f, 400), new Vector3(748, 17.57f, 248), new Vector3(748, 17.57f, 48) };

    public static Arena Build()
    {
        Engine.NewScene();
        Arena arena = new Arena();
        arena.root = new GameObject("TrainEnv") { tag = "TrainEnv" };
        arena.rs = Child(arena.root, "Referee", new Vector3(0, 0, 0)).AddComponent<RefereceneSystem>();

        // 场地四周的墙和ObstacleLines围出的障碍物
        Box(arena.root, "Wall", new Vector3(-10, 30, 224), new Vector3(20, 60, 488)).AddComponent<Wall>();
        Box(arena.root, "Wall", new Vector3(818, 30, 224), new Vector3(20, 60, 488)).AddComponent<Wall>();
        Box(arena.root, "Wall", new Vector3(404, 30, -10), new Vector3(848, 60, 20)).AddComponent<Wall>();
        Box(arena.root, "Wall", new Vector3(404, 30, 458), new Vector3(848, 60, 20)).AddComponent<Wall>();
        foreach (System.Drawing.RectangleF block in AStar.ObstacleBlocks())
        {
            Box(arena.root, "Obstacle", new Vector3(block.X + block.Width / 2, 30, block.Y + block.Height / 2), new Vector3(block.Width, 60, block.Height)).AddComponent<Obstacle>();
        }

        GameObject pst = Child(arena.root, "PST", new Vector3(0, 0, 0));
        pst.tag = "PST";
        arena.text = pst.AddComponent<Text>();
        Maze maze = pst.AddComponent<Maze>();
        maze.rs = arena.rs;
        maze._text = arena.text;

        arena.rs.agents = new Agent[4];
        arena.rs.frontArmors = new FrontArmor[4];
        for (int i = 0; i < 4; i++)
        {
            arena.robots[i] = arena.Robot(i);
        }
        for (int i = 0; i < 4; i++)
        {
            arena.Wire(i);
        }

        // 一颗飞向B1前装甲板的弹丸
        GameObject shot = Box(arena.root, "Bullet", new Vector3(240, 26, 202), new Vector3(4, 4, 4), true);
        arena.bullet = shot.AddComponent<Bullet>();
        arena.bullet.dir = new Vector3(-1, 0, 0);
        return arena;
    }

    static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.localPosition = localPosition;
        return child;
    }

    static GameObject Box(GameObject parent, string name, Vector3 localPosition, Vector3 size, bool moving = false)
    {
        GameObject child = Child(parent, name, localPosition);
        Collider box = moving ? child.AddComponent<CharacterController>() : child.AddComponent<Collider>();
        box.size = size;
        box.isTrigger = true;
        return child;
    }

    // 车体, 云台 > 俯仰 > 枪口, 四块装甲板各带两个灯条; AgentDecision和AgentControl的字段同名, 按名字连接
    GameObject Robot(int i)
    {
        GameObject robot = Box(root, tags[i], starts[i], new Vector3(36, 44, 36));
        robot.tag = tags[i];
        robot.transform.localEulerAngles = new Vector3(0, i < 2 ? 90 : 270, 0);
        robot.AddComponent<Rigidbody>();
        robot.AddComponent<Enemy>();
        robot.AddComponent<Friend>();
        dynamic agent = i < 2 ? robot.AddComponent<AgentDecision>() : robot.AddComponent<AgentControl>();
        agent.rs = rs;
        agent.B1_friction = robot.AddComponent<chasis_model>();
        GameObject yaw = Child(robot, "GimbalYaw", new Vector3(0, 20, 0));
        agent.gimbalYaw = yaw.AddComponent<GimbalYaw>();
        GameObject pitch = Child(yaw, "GimbalPitch", new Vector3(0, 0, 0));
        agent.gimbalPitch = pitch.AddComponent<GimbalPitch>();
        agent.line = Child(pitch, "FirePoint", new Vector3(0, 0, 10)).AddComponent<LineRenderer>();
        agent.firePoint = agent.line.transform;
        DecisionRequester dr = robot.AddComponent<DecisionRequester>();
        if (i >= 2)
        {
            agent.dr = dr;
        }
        rs.agents[i] = agent;

        FrontArmor front = Plate(robot, "FrontArmor", new Vector3(0, 8.43f, 27)).AddComponent<FrontArmor>();
        (front.leftLight, front.rightLight, front.rs) = (Light(front, -3, i), Light(front, 3, i), rs);
        rs.frontArmors[i] = front;
        RearArmor rear = Plate(robot, "RearArmor", new Vector3(0, 8.43f, -27)).AddComponent<RearArmor>();
        (rear.leftLight, rear.rightLight, rear.rs) = (Light(rear, 3, i), Light(rear, -3, i), rs);
        LeftArmor left = Plate(robot, "LeftArmor", new Vector3(-18.5f, 8.43f, 0)).AddComponent<LeftArmor>();
        (left.leftLight, left.rightLight, left.rs) = (Light(left, 0, i), Light(left, 0, i), rs);
        RightArmor right = Plate(robot, "RightArmor", new Vector3(18.5f, 8.43f, 0)).AddComponent<RightArmor>();
        (right.leftLight, right.rightLight, right.rs) = (Light(right, 0, i), Light(right, 0, i), rs);
        return robot;
    }

    static GameObject Plate(GameObject robot, string name, Vector3 localPosition)
    {
        return Box(robot, name, localPosition, new Vector3(10, 10, 10));
    }

    static LightStatus Light(Component plate, float x, int i)
    {
        GameObject bar = Child(plate.gameObject, "Light", new Vector3(x, 0, 0));
        bar.AddComponent<Renderer>().sharedMaterial = Resources.Load(materials[i]) as Material;
        return bar.AddComponent<LightStatus>();
    }

    // 队友和两个敌人
    void Wire(int i)
    {
        dynamic agent = rs.agents[i];
        int foe = i < 2 ? 2 : 0;
        agent.friend = robots[i ^ 1].GetComponent<Friend>();
        agent.enemy_1 = robots[foe].GetComponent<Enemy>();
        agent.enemy_2 = robots[foe + 1].GetComponent<Enemy>();
    }
}
