/*
 * Drives one robot in a two-versus-two shooting match as an ML-Agents agent whose actions pick an
 * enemy and one of four attack points around it. At episode start and each time the step counter
 * wraps, it snapshots all four robots' poses, samples a 250-unit ring around each enemy, keeps the
 * ring points that are inside the arena, on free grid cells and pass the obstacle-line test, and
 * clusters them into four points per enemy stored in selectpoints. Each step the robot turns
 * toward the chosen enemy, walks an A* path one 4-unit grid cell at a time, and aims at the
 * enemy's best armor plate. Hits reduce HP and bullets through the referee object. The snapshot
 * fields and selectpoints are shared by observations, actions and the heuristic, so they must be
 * refreshed before they are read.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.MLAgents;
using Unity.MLAgents.Actuators;
using Unity.MLAgents.Sensors;
using System;
using System.Drawing;


public class AgentControl : Agent
{
    public GimbalYaw gimbalYaw;
    public GimbalPitch gimbalPitch;
    public Transform firePoint;
    Rigidbody rb;
    public chasis_model B1_friction;
    EnvironmentParameters m_ResetParams;
    public RefereceneSystem rs;
    public DecisionRequester dr;
    public Enemy enemy_1;
    public Enemy enemy_2;
    public Friend friend;
    /// <summary>
    /// Gimbal commands computed by GimbalControl and sent to both gimbal axes every step; they are
    /// zeroed whenever the robot cannot fire.
    /// </summary>
    float gimbalYawSignal;
    float gimbalPitchSignal;
    /// <summary>
    /// Counts physics steps within one decision period: 0 means a new goal is read and planned, and
    /// it wraps back to 0 after DecisionPeriod - 1.
    /// </summary>
    public int unitystepcount;
    /// <summary>
    /// Current A* path and its node count; count_flag is the index of the next node to move onto,
    /// reset to 1 on each plan.
    /// </summary>
    List<PathNode> path;
    int pathlength;
    int count_flag;
    /// <summary>
    /// Scripted difficulty used by Heuristic for red robots (0, 1, 2 or 3); only ConfigureAgent
    /// sets it, and only for R-tagged robots.
    /// </summary>
    float level;
    /// <summary>
    /// Pose snapshots (x, z, yaw in degrees) of self, teammate and both enemies, taken at episode
    /// start and at each counter wrap; observations and candidate-point search use these, not live
    /// transforms.
    /// </summary>
    float myx;
    float myz;
    float myr;
    float frdx;
    float frdz;
    float frdr;
    float e1x;
    float e1z;
    float e1r;
    float e2x;
    float e2z;
    float e2r;
    public LineRenderer line;

    /// <summary>
    /// Map centre used to scale x and z into about -1..1; its y value matches the fixed ground
    /// height 17.57 that movement writes back.
    /// </summary>
    Vector3 centerPosition = new Vector3(404f, 17.57f, 224f);
    AStar ast = new AStar();
    System.Random r = new System.Random();
    /// <summary>
    /// Whether the robot should keep stepping along path; cleared when the goal is (0,0) or already
    /// reached.
    /// </summary>
    bool isplan = true; //true 规划, false 不规划
    /// <summary>
    /// Damage multiplier applied to every hit; red robots read it from the "coef" environment
    /// parameter.
    /// </summary>
    float coefficient = 1f;

    /// <summary>
    /// Number of samples on the ring around an enemy; 180 gives a 2-degree spacing.
    /// </summary>
    int num_angles_ = 180;
    /// <summary>
    /// Attack points indexed as [enemy 0 or 1, candidate 0..3, x or z]; the policy's two discrete
    /// actions index the first two dimensions directly.
    /// </summary>
    float[,,] selectpoints = new float[2, 4, 2];
    /// <summary>
    /// Ring offsets (relative to an enemy) built once in Initialize, then per-enemy feasible ring
    /// points and the four clustered candidates derived from them.
    /// </summary>
    List<PointF> circle_points = new List<PointF>();
    List<PointF> feasible_points_1 = new List<PointF>();
    List<PointF> feasible_points_2 = new List<PointF>();
    List<PointF> candidate_points_1 = new List<PointF>();
    List<PointF> candidate_points_2 = new List<PointF>();
    KMeans kms = new KMeans();
    ObstacleLines obslines = new ObstacleLines();

    /// <summary>
    /// Random source for the level-0 and level-3 scripted choices in Heuristic.
    /// </summary>
    System.Random rnd = new System.Random(); //非规划

    /// <summary>
    /// Scoring result for one armor plate: itsDis is distance / 100 when the plate can be hit, or
    /// 30 to mark it unusable; itsDmg is the plate's damage weight.
    /// </summary>
    public struct ArmorInfo
    {
        public int itsID;
        public Vector3 itsPos;
        public float itsDis;
        public float itsDmg;
    }

    /// <summary>
    /// Fills circle_points with 180 offsets on a radius-250 circle, starting at angle 0 and
    /// stepping about 0.0349 rad, e.g. i = 45 gives roughly (0, 250). These are offsets, so they
    /// are added to an enemy position later.
    /// </summary>
    public void GenerateCirclePoints()
    {
        float R = 250f;
        float a1 = 0.0f;
        float a2 = 6.28318f;
        float a_step = (a2 - a1) / num_angles_;
        circle_points.Clear();
        for(int i = 0; i < num_angles_; ++ i)
        {
            float theta = a1 + a_step * i;
            PointF temp = new PointF(0f, 0f);
            temp.X = R * Mathf.Cos(theta);
            temp.Y = R * Mathf.Sin(theta);
            circle_points.Add(temp);
        }
    }

    /// <summary>
    /// First rejects the pair when the axis-aligned bounding boxes of the two segments do not
    /// overlap, e.g. p spanning x 0..10 and q spanning x 20..30 returns false at once. Otherwise it
    /// computes four cross products from VectorKits and returns false when either product pair is
    /// negative, true in every other case.
    /// </summary>
    public bool IsIntersect(PointF p1, PointF p2, PointF q1, PointF q2)
    {
        if (Math.Max(p1.X, p2.X) < Math.Min(q1.X, q2.X))
        {
            return false;
        }
        if (Math.Min(p1.X, p2.X) > Math.Max(q1.X, q2.X))
        {
            return false;
        }
        if (Math.Max(p1.Y, p2.Y) < Math.Min(q1.Y, q2.Y))
        {
            return false;
        }
        if (Math.Min(p1.Y, p2.Y) > Math.Max(q1.Y, q2.Y))
        {
            return false;
        }
        float l1 = VectorKits.Cross(p1, p2, q1);
        float l2 = VectorKits.Cross(p1, q2, p2);
        float l3 = VectorKits.Cross(q1, q2, p1);
        float l4 = VectorKits.Cross(q1, p2, q2);
        if (l1 * l2 <0 || l3 * l4 <0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Rebuilds the feasible list for enemy 1 or any other ID as enemy 2. Each ring point is
    /// shifted to the enemy's current position, e.g. enemy at (400, 200) and offset (250, 0) gives
    /// (650, 200). A point is kept only if it lies in x 20..780 and z 20..400, its 4-unit grid cell
    /// (162, 50 here) has value 0 in the A* map, and IsIntersect returns false against every
    /// obstacle line for the segment from point to enemy.
    /// </summary>
    public void FindFeasiblePoints(int enemyID)
    {
        PointF temp_p = new PointF(0f, 0f);
        bool is_intersect = true;
        float e_x; float e_z;
        PointF enemy_p;
        if (enemyID == 1)
        {
            feasible_points_1.Clear();
            enemy_p = new PointF(enemy_1.transform.localPosition.x, enemy_1.transform.localPosition.z);
            e_x = enemy_1.transform.localPosition.x;
            e_z = enemy_1.transform.localPosition.z;
        }
        else
        {
            feasible_points_2.Clear();
            enemy_p = new PointF(enemy_2.transform.localPosition.x, enemy_2.transform.localPosition.z);
            e_x = enemy_2.transform.localPosition.x;
            e_z = enemy_2.transform.localPosition.z;
        }

        //ast 地图设置
        ast.InitMap(e1x, e1z, e1x, e1z, e2x, e2z);

        for (int i = 0; i < circle_points.Count; ++i)
        {
            // Reset per ring point so a point outside the bounds is simply skipped and a previous
            // point's result cannot leak into this one.
            is_intersect = false;
            temp_p.X = e_x + circle_points[i].X;
            temp_p.Y = e_z + circle_points[i].Y;
            
            // The bounds check comes first so the grid lookup only receives cell indices of points
            // inside the arena margin.
            if (temp_p.X >= 20f && temp_p.X <= 780f && temp_p.Y >= 20f && temp_p.Y <= 400f && ast.GetNodeValue((int)(temp_p.X / 4f), (int)(temp_p.Y / 4f)) == 0)
            {
                for (int idx_n = 0; idx_n < obslines.obstaclelines.Count; ++idx_n)
                {
                    is_intersect = IsIntersect(temp_p, enemy_p, obslines.obstaclelines[idx_n].linestart, obslines.obstaclelines[idx_n].lineend);
                    if (is_intersect)
                    {
                        // One obstacle-line hit is enough to reject the point, so the remaining
                        // lines are not tested.
                        break;
                    }
                }
                if (is_intersect == false)
                {
                    if (enemyID == 1)
                    {
                        feasible_points_1.Add(temp_p);
                    }
                    else
                    {
                        feasible_points_2.Add(temp_p);
                    }
                }
            }
            
        }
    }

    public double GetPointFDistance(PointF p1, PointF p2)
    {
        return Math.Sqrt((p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y));
    }

    public double GetCoordDistance(float x1, float y1, float x2, float y2)
    {
        return Math.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2));
    }

    /// <summary>
    /// Clusters the enemy's feasible points into up to four groups with KMeans, then replaces each
    /// cluster centre with the member point nearest to it, so every candidate is an actual feasible
    /// point rather than an average. Candidates are appended, so callers must clear the candidate
    /// lists first; FindFeasiblePoints must already have run for the same enemy.
    /// </summary>
    public void GetAttackPoints(int enemyID)
    {
        Model model;
        if (enemyID == 1)
        {
            model = kms.KMeansAlgorithm(feasible_points_1, 4);
            for (int i = 0; i < model.CenterPoints.Count; ++i)
            {
                float min_distance = 9999f;
                float temp_distance;
                int min_dis_idx = 0;
                for (int j = 0; j < model.Result[i].Count; ++j)
                {
                    temp_distance = (float)GetPointFDistance(model.Result[i][j], model.CenterPoints[i]);
                    if (temp_distance < min_distance)
                    {
                        min_dis_idx = j;
                        min_distance = temp_distance;
                    }
                }
                // Snapping the centre to its nearest member; with 9999 as the starting minimum, a
                // member closer than that is always picked.
                model.CenterPoints[i] = model.Result[i][min_dis_idx];
                candidate_points_1.Add(model.CenterPoints[i]);
            }
            // Pads the list to exactly four by repeating the last centre, because selectpoints and
            // the policy always expect four candidates per enemy.
            for (int i = model.CenterPoints.Count; i < 4; ++i)
            {
                candidate_points_1.Add(model.CenterPoints[model.CenterPoints.Count - 1]);
            }
        }
        else
        {
            model = kms.KMeansAlgorithm(feasible_points_2, 4);
            for (int i = 0; i < model.CenterPoints.Count; ++i)
            {
                float min_distance = 9999f;
                float temp_distance;
                int min_dis_idx = 0;
                for (int j = 0; j < model.Result[i].Count; ++j)
                {
                    temp_distance = (float)GetPointFDistance(model.Result[i][j], model.CenterPoints[i]);
                    if (temp_distance < min_distance)
                    {
                        min_dis_idx = j;
                        min_distance = temp_distance;
                    }
                }
                model.CenterPoints[i] = model.Result[i][min_dis_idx];
                candidate_points_2.Add(model.CenterPoints[i]);
            }
            for (int i = model.CenterPoints.Count; i < 4; ++i)
            {
                candidate_points_2.Add(model.CenterPoints[model.CenterPoints.Count - 1]);
            }
        }
    }

    //转换到-pi~pi的角度
    public float AngleRegular(float angle)
    {
        // Rounds degrees to an integer, shifts by 1800 so inputs down to -1800 stay non-negative,
        // wraps to 0..359 and divides by 57.3 to get approximate radians, then folds into -pi..pi.
        // Example: 270 gives 2070 % 360 = 270, 4.712 rad, minus 2 pi = -1.571.
        float outangle = Convert.ToInt32(angle + 1800) % 360 / 57.3f;
        if (outangle > Mathf.PI)
        {
            outangle -= 2 * Mathf.PI;
        }
        if (outangle < -Mathf.PI)
        {
            outangle += 2 * Mathf.PI;
        }
        return outangle;
    }

    //转换到0~360的角度
    public float AngleTrans(float angle)
    {
        // Same rounding and wrap without the radian conversion, e.g. -30 becomes 1770 % 360 = 330.
        return Convert.ToInt32(angle + 1800) % 360;
    }

    //转换到-1~1的范围
    public float XRegular(float x)
    {
        // Example: x = 0 gives -1, x = 404 gives 0, x = 808 gives 1.
        return (x - centerPosition.x) / centerPosition.x;
    }

    public float ZRegular(float z)
    {
        // Example: z = 0 gives -1, z = 224 gives 0, z = 448 gives 1.
        return (z - centerPosition.z) / centerPosition.z;
    }

    //求出两个角度插值，且转换到-180-180°区间，然后再限制到-2~2°
    public float GetTurnAngle(float startangle, float endangle)
    {
        // Example: start 350, end 10 gives -340, wrapped to 20, clamped to 2, so the robot turns
        // at most 2 degrees per step.
        float diffangle = endangle - startangle;
        if (diffangle > 180f)
        {
            diffangle -= 360f;
        }
        else if (diffangle < -180)
        {
            diffangle += 360f;
        }

        if (diffangle > 2)
        {
            diffangle = 2f;
        }
        else if (diffangle < -2)
        {
            diffangle = -2f;
        }

        return diffangle;
    }

    /// <summary>
    /// Rebuilds the A* map from the teammate and enemy snapshots, converts the current and goal
    /// positions to 4-unit grid cells, and stores the resulting path. Stepping starts at index 1,
    /// and pathlength counts every returned node.
    /// </summary>
    public void PathPlanning(float goalx, float goalz)
    {
        ast.InitMap(frdx, frdz, e1x, e1z, e2x, e2z);
        ast.Start = new System.Drawing.Point((int)(transform.localPosition.x / 4f), (int)(transform.localPosition.z / 4f));
        ast.End = new System.Drawing.Point((int)(goalx / 4f), (int)(goalz / 4f));
        path = ast.FindPath();
        pathlength = 0;
        count_flag = 1;
        foreach (var pn in path)
        {
            pathlength += 1;
        }
    }

    /// <summary>
    /// Treats a goal as occupied when the teammate or either enemy is within 40 units of it; the
    /// robot's own position is not checked.
    /// </summary>
    public bool InOtherPosition(Vector3 goal_position)
    {
        if (Vector3.Distance(friend.transform.localPosition, goal_position) < 40f ||
            Vector3.Distance(enemy_1.transform.localPosition, goal_position) < 40f ||
            Vector3.Distance(enemy_2.transform.localPosition, goal_position) < 40f)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Converts both radian angles to whole degrees modulo 180, so opposite directions count as the
    /// same line, and returns the smaller angle between the two lines in radians, 0 to about 1.57.
    /// Example: 0.1 rad gives 6, 3.2 rad gives 3, result 3 / 57.3 = 0.052.
    /// </summary>
    private float IncludeAngleLine(float angle1, float angle2)
    {

        int a1 = (Convert.ToInt32(angle1 * 57.3f + 1800) % 180);
        int a2 = Convert.ToInt32(angle2 * 57.3f + 1800) % 180;
        int diff_angle = Mathf.Abs(a1 - a2);
        if (diff_angle > 90)
        {
            diff_angle = 180 - diff_angle;
        }
        return diff_angle / 57.3f;

    }

    /// <summary>
    /// One-time setup: the obstacle lines and ring offsets do not change during training, so they
    /// are built here rather than per episode.
    /// </summary>
    public override void Initialize()
    {
        m_ResetParams = Academy.Instance.EnvironmentParameters;
        obslines.InitObstacleLines();
        GenerateCirclePoints();
        rb = GetComponent<Rigidbody>();
        rb.WakeUp();
    }

    /// <summary>
    /// Takes fresh pose snapshots, then rebuilds feasible and candidate points for both enemies in
    /// that order, because GetAttackPoints reads the feasible lists and the copy into selectpoints
    /// reads exactly four candidates per enemy.
    /// </summary>
    public override void OnEpisodeBegin()
    {
        rb = GetComponent<Rigidbody>();
        rb.WakeUp();
        ConfigureAgent();

        myx = transform.localPosition.x;
        myz = transform.localPosition.z;
        myr = transform.localEulerAngles.y;
        frdx = friend.transform.localPosition.x;
        frdz = friend.transform.localPosition.z;
        frdr = friend.transform.localEulerAngles.y;
        e1x = enemy_1.transform.localPosition.x;
        e1z = enemy_1.transform.localPosition.z;
        e1r = enemy_1.transform.localEulerAngles.y;
        e2x = enemy_2.transform.localPosition.x;
        e2z = enemy_2.transform.localPosition.z;
        e2r = enemy_2.transform.localEulerAngles.y;

        ast.InitMap(frdx, frdz, e1x, e1z, e2x, e2z);
        feasible_points_1.Clear();
        feasible_points_2.Clear();
        candidate_points_1.Clear();
        candidate_points_2.Clear();
        FindFeasiblePoints(1);
        FindFeasiblePoints(2);
        GetAttackPoints(1);
        GetAttackPoints(2);

        for (int e = 0; e < selectpoints.GetLength(0); ++e)
        {
            List<PointF> candidates = e == 0 ? candidate_points_1 : candidate_points_2;
            for (int k = 0; k < selectpoints.GetLength(1); ++k)
            {
                selectpoints[e, k, 0] = candidates[k].X;
                selectpoints[e, k, 1] = candidates[k].Y;
            }
        }
    }

    /// <summary>
    /// Emits 37 values: 12 for the four pose snapshots, 16 for the eight attack points, 1 for
    /// elapsed time, then 4 HP and 4 bullet values. Positions are scaled by XRegular and ZRegular,
    /// yaw becomes -1..1, and time, HP and bullets are mapped from 0..max to -1..1.
    /// </summary>
    public override void CollectObservations(VectorSensor sensor)
    {
        sensor.AddObservation(XRegular(myx));
        sensor.AddObservation(ZRegular(myz));
        sensor.AddObservation(AngleRegular(myr) / Mathf.PI);
        sensor.AddObservation(XRegular(frdx));
        sensor.AddObservation(ZRegular(frdz));
        sensor.AddObservation(AngleRegular(frdr) / Mathf.PI);
        sensor.AddObservation(XRegular(e1x));
        sensor.AddObservation(ZRegular(e1z));
        sensor.AddObservation(AngleRegular(e1r) / Mathf.PI);
        sensor.AddObservation(XRegular(e2x));
        sensor.AddObservation(ZRegular(e2z));
        sensor.AddObservation(AngleRegular(e2r) / Mathf.PI);

        for (int e = 0; e < selectpoints.GetLength(0); ++e)
        {
            for (int k = 0; k < selectpoints.GetLength(1); ++k)
            {
                sensor.AddObservation(XRegular(selectpoints[e, k, 0]));
                sensor.AddObservation(ZRegular(selectpoints[e, k, 1]));
            }
        }

        sensor.AddObservation(rs.m_ResetTimer / rs.MaxEnvironmentSteps * 2f - 1f);

        //自己、队友、敌人1、敌人2 的顺序
        int[] order;
        // robotinfoList is indexed B1 = 0, B2 = 1, R1 = 2, R2 = 3, so each order array lists the
        // agent itself first, then its teammate, then its two enemies; any tag other than B1, B2
        // or R1 takes the R2 order.
        if (gameObject.CompareTag("B1"))
        {
            order = new int[] { 0, 1, 2, 3 };
        }
        else if (gameObject.CompareTag("B2"))
        {
            order = new int[] { 1, 0, 2, 3 };
        }
        else if (gameObject.CompareTag("R1"))
        {
            order = new int[] { 2, 3, 0, 1 };
        }
        else
        {
            order = new int[] { 3, 2, 0, 1 };
        }

        foreach (int idx in order)
        {
            sensor.AddObservation(rs.robotinfoList[idx].itsCurrHp / rs.maxHP * 2f - 1f);
        }
        foreach (int idx in order)
        {
            sensor.AddObservation(rs.robotinfoList[idx].itsCurrBullet / rs.maxBullet * 2f - 1f);
        }
    }

    /// <summary>
    /// Action 0 selects enemy_1 or enemy_2 and action 1 selects one of its four attack points.
    /// Living robots turn toward the chosen enemy and, on counter-0 steps, take a new goal; every
    /// step they may advance one path node. Firing, gimbal output, the step counter and the
    /// snapshot refresh follow in that order.
    /// </summary>
    public override void OnActionReceived(ActionBuffers actions)
    {
        int target_enemy = actions.DiscreteActions[0];
        int target_point = actions.DiscreteActions[1];

        bool is_alive = (gameObject.CompareTag("B1") && rs.robotinfoList[0].itsCurrHp > 0f) ||
                        (gameObject.CompareTag("B2") && rs.robotinfoList[1].itsCurrHp > 0f) ||
                        (gameObject.CompareTag("R1") && rs.robotinfoList[2].itsCurrHp > 0f) ||
                        (gameObject.CompareTag("R2") && rs.robotinfoList[3].itsCurrHp > 0f);

        if (is_alive)
        {
            float current_angle = AngleTrans(transform.localEulerAngles.y);
            Vector3 to_enemy;
            if (target_enemy == 0)
            {
                to_enemy = enemy_1.transform.localPosition - transform.localPosition;
            }
            else
            {
                to_enemy = enemy_2.transform.localPosition - transform.localPosition;
            }
            // Atan2(x, z) measures heading from +z toward +x, matching Unity's yaw, so goal_angle
            // and current_angle share the same 0..359 degree frame.
            float goal_angle = AngleTrans(Mathf.Atan2(to_enemy.x, to_enemy.z) * 57.3f);
            float turn_angle = GetTurnAngle(current_angle, goal_angle);
            transform.localRotation = Quaternion.Euler(transform.localEulerAngles + Vector3.up * turn_angle);

            // The goal is read and planned only on counter-0 steps; between them the robot follows
            // the stored path.
            if (unitystepcount == 0)
            {
                float goal_x = selectpoints[target_enemy, target_point, 0];
                float goal_z = selectpoints[target_enemy, target_point, 1];
                // A (0,0) attack point stops movement instead of planning to the map corner.
                if (goal_x == 0f && goal_z == 0f)
                {
                    isplan = false;
                }
                else if (Mathf.Abs(goal_x - transform.localPosition.x) >= 4.5f || Mathf.Abs(goal_z - transform.localPosition.z) >= 4.5f)
                {
                    PathPlanning(goal_x, goal_z);
                    isplan = true;
                }
                else
                {
                    isplan = false;
                    transform.localPosition = new Vector3(goal_x, 17.57f, goal_z);
                    rb.velocity = new Vector3(0f, 0f, 0f);
                }
            }

            // Angular velocity is cleared every step because rotation is set directly on the
            // transform above.
            rb.angularVelocity = new Vector3(0f, 0f, 0f);

            // Moves one 4-unit grid cell per step by setting the position directly; if another
            // robot is within 40 units of the next node, this step is skipped and the same node is
            // tried again next step.
            if (isplan && count_flag < pathlength)
            {
                Vector3 next_position = new Vector3(path[count_flag].Position.X * 4f, 17.57f, path[count_flag].Position.Y * 4f);
                if (!InOtherPosition(next_position))
                {
                    transform.localPosition = new Vector3(next_position.x, 17.57f, next_position.z);
                    count_flag++;
                }
            }
        }

        bool is_dead = (gameObject.CompareTag("R1") && rs.robotinfoList[2].itsCurrHp <= 0f) ||
                       (gameObject.CompareTag("R2") && rs.robotinfoList[3].itsCurrHp <= 0f) ||
                       (gameObject.CompareTag("B1") && rs.robotinfoList[0].itsCurrHp <= 0f) ||
                       (gameObject.CompareTag("B2") && rs.robotinfoList[1].itsCurrHp <= 0f);
        // Dead robots put their rigidbody to sleep each step.
        if (is_dead)
        {
            rb.Sleep();
        }

        bool can_fire = (gameObject.CompareTag("B1") && rs.robotinfoList[0].itsCurrHp > 0f && rs.robotinfoList[0].itsCurrBullet > 0f) ||
                        (gameObject.CompareTag("B2") && rs.robotinfoList[1].itsCurrHp > 0f && rs.robotinfoList[1].itsCurrBullet > 0f) ||
                        (gameObject.CompareTag("R1") && rs.robotinfoList[2].itsCurrHp > 0f && rs.robotinfoList[2].itsCurrBullet > 0f) ||
                        (gameObject.CompareTag("R2") && rs.robotinfoList[3].itsCurrHp > 0f && rs.robotinfoList[3].itsCurrBullet > 0f);
        // A robot needs both HP and bullets above zero to aim and shoot; otherwise the laser line
        // is hidden and both gimbals are commanded to 0.
        if (can_fire)
        {
            GimbalControl(target_enemy);
        }
        else
        {
            line.enabled = false;
            gimbalYawSignal = 0f;
            gimbalPitchSignal = 0f;
        }

        gimbalYaw.SetControl(gimbalYawSignal);
        gimbalPitch.SetControl(gimbalPitchSignal);

        // With DecisionPeriod 5 the counter runs 0, 1, 2, 3, 4, 0.
        if (unitystepcount >= dr.DecisionPeriod - 1)
        {
            unitystepcount = 0;
        }
        else
        {
            unitystepcount++;
        }

        // Refreshes snapshots and attack points as soon as the counter wraps, so the next
        // counter-0 step reads its goal from current positions.
        if (unitystepcount == 0)
        {
            myx = transform.localPosition.x;
            myz = transform.localPosition.z;
            myr = transform.localEulerAngles.y;
            frdx = friend.transform.localPosition.x;
            frdz = friend.transform.localPosition.z;
            frdr = friend.transform.localEulerAngles.y;
            e1x = enemy_1.transform.localPosition.x;
            e1z = enemy_1.transform.localPosition.z;
            e1r = enemy_1.transform.localEulerAngles.y;
            e2x = enemy_2.transform.localPosition.x;
            e2z = enemy_2.transform.localPosition.z;
            e2r = enemy_2.transform.localEulerAngles.y;

            ast.InitMap(frdx, frdz, e1x, e1z, e2x, e2z);
            feasible_points_1.Clear();
            feasible_points_2.Clear();
            candidate_points_1.Clear();
            candidate_points_2.Clear();
            FindFeasiblePoints(1);
            FindFeasiblePoints(2);
            GetAttackPoints(1);
            GetAttackPoints(2);

            for (int e = 0; e < selectpoints.GetLength(0); ++e)
            {
                List<PointF> candidates = e == 0 ? candidate_points_1 : candidate_points_2;
                for (int k = 0; k < selectpoints.GetLength(1); ++k)
                {
                    selectpoints[e, k, 0] = candidates[k].X;
                    selectpoints[e, k, 1] = candidates[k].Y;
                }
            }
        }
    }

    /// <summary>
    /// Scripted policy: blue robots use fixed choices (B1 point 0, B2 point 2 on enemy 0), while
    /// red robots choose according to level. Red targets come from blue HP at indices 0 and 1, and
    /// level 1 and 2 read the candidate lists last built for the chosen enemy.
    /// </summary>
    public override void Heuristic(in ActionBuffers actionsOut)
    {
        ActionSegment<int> discrete = actionsOut.DiscreteActions;
        discrete[0] = 0;
        discrete[1] = 0;

        if (gameObject.CompareTag("B1"))
        {
            discrete[0] = 0;
            discrete[1] = 0;
        }
        if (gameObject.CompareTag("B2"))
        {
            discrete[0] = 0;
            discrete[1] = 2;
        }

        if (gameObject.CompareTag("R1") || gameObject.CompareTag("R2"))
        {
            float hp_1 = rs.robotinfoList[0].itsCurrHp;
            float hp_2 = rs.robotinfoList[1].itsCurrHp;

            //随机选择
            if (level == 0f)
            {
                // Level 0 targets the only living blue robot, picks a random one when both live,
                // keeps 0 when both are dead, and always picks a random point.
                if (hp_1 > 0f && hp_2 <= 0f)
                {
                    discrete[0] = 0;
                }
                if (hp_2 > 0f && hp_1 <= 0f)
                {
                    discrete[0] = 1;
                }
                if (hp_2 > 0f && hp_1 > 0f)
                {
                    discrete[0] = rnd.Next(0, 2);
                }
                discrete[1] = rnd.Next(0, 4);
            }

            if (level == 3f)
            {
                // Focuses the weaker living target: hp_1 = 0 and hp_2 = 50 gives 1, hp_1 = 30 and
                // hp_2 = 50 gives 0, and equal HP falls through to 0.
                if (hp_1 < hp_2 && hp_1 != 0f)
                {
                    discrete[0] = 0;
                }
                else if (hp_1 < hp_2 && hp_1 == 0f)
                {
                    discrete[0] = 1;
                }
                else if (hp_1 > hp_2 && hp_2 != 0f)
                {
                    discrete[0] = 1;
                }
                else
                {
                    discrete[0] = 0;
                }
                discrete[1] = rnd.Next(0, 4);
            }

            if (level == 1f)
            {
                if (hp_1 < hp_2 && hp_1 != 0f)
                {
                    discrete[0] = 0;
                }
                else if (hp_1 < hp_2 && hp_1 == 0f)
                {
                    discrete[0] = 1;
                }
                else if (hp_1 > hp_2 && hp_2 != 0f)
                {
                    discrete[0] = 1;
                }
                else
                {
                    discrete[0] = 0;
                }

                // Level 1 uses the same target rule as level 3 but chooses points by distance
                // instead of at random.
                List<PointF> candidates = discrete[0] == 0 ? candidate_points_1 : candidate_points_2;

                float r1_x, r1_z, r2_x, r2_z;
                if (gameObject.CompareTag("R1"))
                {
                    r1_x = transform.localPosition.x;
                    r1_z = transform.localPosition.z;
                    r2_x = friend.transform.localPosition.x;
                    r2_z = friend.transform.localPosition.z;
                }
                else
                {
                    r2_x = transform.localPosition.x;
                    r2_z = transform.localPosition.z;
                    r1_x = friend.transform.localPosition.x;
                    r1_z = friend.transform.localPosition.z;
                }

                //R1 取离自己最近的点，R2 取剩下离自己最近的点
                float min_distance = 9999f;
                float temp_distance;
                int r1_idx = 0;
                int r2_idx = 0;
                // With candidates at distances 10, 40, 5 and 60 from R1, R1 takes index 2; R2 then
                // takes its own nearest among the other three, so the two red robots never share a
                // point.
                for (int k = 0; k < candidates.Count; ++k)
                {
                    temp_distance = (float)GetCoordDistance(r1_x, r1_z, candidates[k].X, candidates[k].Y);
                    if (temp_distance < min_distance)
                    {
                        min_distance = temp_distance;
                        r1_idx = k;
                    }
                }
                min_distance = 9999f;
                for (int k = 0; k < candidates.Count; ++k)
                {
                    if (k == r1_idx)
                    {
                        continue;
                    }
                    temp_distance = (float)GetCoordDistance(r2_x, r2_z, candidates[k].X, candidates[k].Y);
                    if (temp_distance < min_distance)
                    {
                        min_distance = temp_distance;
                        r2_idx = k;
                    }
                }

                discrete[1] = gameObject.CompareTag("R1") ? r1_idx : r2_idx;
            }

            if (level == 2f)
            {
                if (hp_1 < hp_2 && hp_1 > 0f)
                {
                    discrete[0] = 0;
                }
                else if (hp_1 < hp_2 && hp_1 <= 0f)
                {
                    discrete[0] = 1;
                }
                else if (hp_1 > hp_2 && hp_2 > 0f)
                {
                    discrete[0] = 1;
                }
                else
                {
                    discrete[0] = 0;
                }

                // Level 2 spreads the pair out: R1 takes its nearest point and R2 takes the point
                // farthest from R1's choice, which is never R1's own index unless all candidates
                // coincide.
                List<PointF> candidates = discrete[0] == 0 ? candidate_points_1 : candidate_points_2;

                float r1_x, r1_z;
                if (gameObject.CompareTag("R1"))
                {
                    r1_x = transform.localPosition.x;
                    r1_z = transform.localPosition.z;
                }
                else
                {
                    r1_x = friend.transform.localPosition.x;
                    r1_z = friend.transform.localPosition.z;
                }

                //R1 取离自己最近的点，R2 取离该点最远的点
                float min_distance = 9999f;
                float temp_distance;
                int r1_idx = 0;
                int r2_idx = 0;
                for (int k = 0; k < candidates.Count; ++k)
                {
                    temp_distance = (float)GetCoordDistance(r1_x, r1_z, candidates[k].X, candidates[k].Y);
                    if (temp_distance < min_distance)
                    {
                        min_distance = temp_distance;
                        r1_idx = k;
                    }
                }
                float max_distance = 0f;
                for (int k = 0; k < candidates.Count; ++k)
                {
                    temp_distance = (float)GetCoordDistance(candidates[r1_idx].X, candidates[r1_idx].Y, candidates[k].X, candidates[k].Y);
                    if (temp_distance > max_distance)
                    {
                        max_distance = temp_distance;
                        r2_idx = k;
                    }
                }

                discrete[1] = gameObject.CompareTag("R1") ? r1_idx : r2_idx;
            }
        }
    }

    /// <summary>
    /// Places one armor plate of the enemy: the local offset (front and back 27 units along z,
    /// sides 18.5 along x) is rotated by the enemy yaw in radians and added to its position at
    /// height 26. Example: yaw 0, plate 1 gives position + (0, 0, 27). Damage weights are 1, 3, 2
    /// and 2 for plates 1 to 4; any other ID leaves a zero offset and zero damage.
    /// </summary>
    public ArmorInfo DamageInfoToArmor(Vector3 enemypos, float robotYaw, int armorID)
    {
        Vector3 tempposition = enemypos;
        float armortemppos = 0f;
        Vector3 armoridpos = new Vector3(0f, 0f, 0f);
        float tempdamageper = 0f;
        switch (armorID)
        {
            case 1:
                armortemppos = robotYaw + 1.57f;
                tempdamageper = 1f;
                armoridpos = new Vector3(0f, 0f, 27.000002f);
                break;
            case 2:
                armortemppos = robotYaw - 1.57f;
                tempdamageper = 3f;
                armoridpos = new Vector3(0f, 0f, -27.000002f);
                break;
            case 3:
                armortemppos = robotYaw + 0f;
                tempdamageper = 2f;
                armoridpos = new Vector3(9.25f + 9.25f, 0f, 0f);
                break;
            case 4:
                armortemppos = robotYaw + 0f;
                tempdamageper = 2f;
                armoridpos = new Vector3(-9.25f - 9.25f, 0f, 0f);
                break;

        }
        tempposition.x = tempposition.x + armoridpos.x * Mathf.Cos(robotYaw) + armoridpos.z * Mathf.Sin(robotYaw);
        tempposition.z = tempposition.z - armoridpos.x * Mathf.Sin(robotYaw) + armoridpos.z * Mathf.Cos(robotYaw);
        tempposition.y = 26f;
        // Starts from the raycast score, distance / 100 or 30.
        float distance = DistanceToArmor(tempposition);
        Vector3 direction = tempposition - firePoint.position;
        float rotationYaw = AngleRegular(transform.localEulerAngles.y);
        // Rotates the aim vector into this robot's frame, so y1 is the plate's bearing relative to
        // the robot's heading in radians.
        float x1 = direction.z * Mathf.Cos(rotationYaw) + direction.x * Mathf.Sin(rotationYaw);
        float y1 = Mathf.Atan2(-direction.z * Mathf.Sin(rotationYaw) + direction.x * Mathf.Cos(rotationYaw), x1);
        // Plates more than about 0.52 rad (30 degrees) off the robot's heading are marked
        // unusable.
        if (y1 < -0.52 || y1 > 0.52)
        {
            distance = 30f;
        }

        // armortemppos is the plate's facing line; if the line of fire is within 0.61 rad (about
        // 35 degrees) of it in either direction, the plate is marked unusable.
        if (IncludeAngleLine(AngleRegular(transform.localEulerAngles.y) + y1, armortemppos) < 0.61)
        {
            distance = 30f;
        }

        return new ArmorInfo
        {
            itsID = armorID,
            itsPos = tempposition,
            itsDis = distance,
            itsDmg = tempdamageper
        };
    }

    /// <summary>
    /// Scores all four plates of the chosen enemy and aims at the one with the smallest score no
    /// greater than 20, so plates scored 30 are never picked; ties go to the later plate. Only
    /// scores between 0.3 and 9, which is 30 to 900 units of range, fire; otherwise the laser is
    /// hidden.
    /// </summary>
    private void GimbalControl(int enemyID)
    {

        float angle = 20f;
        int ID = 0;
        float enemyY;
        Enemy enemy;
        if (enemyID == 0)
        {
            enemy = enemy_1;
        }
        else
        {
            enemy = enemy_2;
        }

        enemyY = AngleRegular(enemy.transform.eulerAngles.y);
        List<ArmorInfo> points = new List<ArmorInfo>();

        for (int i = 1; i <= 4; ++i)
        {
            ArmorInfo tempArmorInfo = DamageInfoToArmor(enemy.transform.position, enemyY, i);
            points.Add(tempArmorInfo);
        }

        for (int i = 0; i < 4; ++i)
        {
            if (points[i].itsDis <= angle)
            {
                angle = points[i].itsDis;
                ID = i;
            }
        }

        Vector3 targetPosition = points[ID].itsPos;
        float bulletDAmage = coefficient * points[ID].itsDmg;


        if (angle < 9f && angle > 0.3f)
        {
            Vector3 direction = targetPosition - firePoint.position;
            float rotationYaw = AngleRegular(transform.localEulerAngles.y);
            float x1 = direction.z * Mathf.Cos(rotationYaw) + direction.x * Mathf.Sin(rotationYaw);
            float y1 = Mathf.Atan2(-direction.z * Mathf.Sin(rotationYaw) + direction.x * Mathf.Cos(rotationYaw), x1);
            // The pitch is the angle between the height difference and the horizontal range,
            // recovered as angle * 100.
            gimbalPitchSignal = -Mathf.Atan2(direction.y, angle * 100f);
            if (y1 > -0.52 && y1 < 0.52)
            {

               
                gimbalYawSignal = y1;
                float DMG;
                // Range tiers: under 3 gives full damage, strictly between 3 and 6 gives half, and
                // anything else, including exactly 3, gives 0.2. Example: 250 units on the back
                // plate with coefficient 1 gives 1 * 3 = 3 HP.
                if (angle < 3f)
                {
                    DMG = 1.0f;
                }
                else if (angle > 3f && angle < 6f)
                {
                    DMG = 0.5f;
                }
                else
                {
                    DMG = 0.2f;
                }
                // Red shooters damage blue robots at indices 0 and 1 and blue shooters damage red
                // robots at 2 and 3; each hit also spends one update of the shooter's own bullet
                // entry.
                if (gameObject.CompareTag("R1") || gameObject.CompareTag("R2"))
                {
                    if (enemyID == 0)
                    {
                        rs.updateHP(0, DMG * bulletDAmage);
                    }
                    else
                    {
                        rs.updateHP(1, DMG * bulletDAmage);
                    }
                    if (gameObject.CompareTag("R1"))
                    {
                        rs.updateBullet(2);
                    }
                    else
                    {
                        rs.updateBullet(3);
                    }

                }
                else
                {
                    if (enemyID == 0)
                    {
                        rs.updateHP(2, DMG * bulletDAmage);
                    }
                    else
                    {
                        rs.updateHP(3, DMG * bulletDAmage);
                    }
                    if (gameObject.CompareTag("B1"))
                    {
                        rs.updateBullet(0);
                    }
                    else
                    {
                        rs.updateBullet(1);
                    }
                }


                line.SetPosition(0, line.transform.position);
                line.SetPosition(1, targetPosition);
                line.enabled = true;
                // The laser's width equals the damage dealt, so stronger hits draw thicker lines.
                line.startWidth = DMG * bulletDAmage;
                line.endWidth = DMG * bulletDAmage;
            }
            else
            {
                // A target bearing outside 0.52 rad centres the yaw gimbal; in the outer else
                // branch gimbalYawSignal keeps whatever value it had before.
                gimbalYawSignal = 0;
                line.enabled = false;
            }

        }
        else
        {
            line.enabled = false;
        }
    }

    //有遮挡返回30，否则返回距离/100
    private float DistanceToArmor(Vector3 armorPosition)
    {
        // A raycast hit within 8 units short of the plate still counts as clear, since it most
        // likely strikes the target's own body. Example: plate 300 away, hit at 295 gives 3.0,
        // while a hit at 150 gives 30.
        Vector3 origin = firePoint.position;
        float distance = Vector3.Distance(origin, armorPosition);
        Vector3 direction = armorPosition - origin;
        RaycastHit hit;
        if (Physics.Raycast(origin, direction, out hit, distance))
        {
            if (hit.distance > distance - 8f)
            {
                return distance / 100f;
            }
            return 30f;
        }
        return distance / 100f;
    }

    /// <summary>
    /// Applies per-episode physics parameters to the chassis model, using the defaults when the
    /// trainer does not send them. Rolling friction is 0.8 of sliding friction, and each wheel's
    /// force is a quarter of weight times friction, since * 0.3 / 0.3 cancels. Example: mass 3.4
    /// and friction 0.5 give sliding 4.169 and rolling 3.335 per wheel.
    /// </summary>
    private void ConfigureAgent()
    {
        float friction = m_ResetParams.GetWithDefault("Friction_coeff", 0.5f);
        B1_friction.friction_coeff = friction;
        B1_friction.roll_udd = 0.8f * friction;
        B1_friction.slide_udd = friction;
        B1_friction.KP = m_ResetParams.GetWithDefault("KP", 8f);
        B1_friction.KI = m_ResetParams.GetWithDefault("KI", 0f);
        B1_friction.KD = m_ResetParams.GetWithDefault("KD", 2f);
        B1_friction.VK1 = m_ResetParams.GetWithDefault("VK1", 0.375f);
        float mass = m_ResetParams.GetWithDefault("M", 3.4f);
        B1_friction.M = mass;
        B1_friction.wheel_I = m_ResetParams.GetWithDefault("Wheel_I", 0.0125f);

        for (int i = 0; i < 4; ++i)
        {
            B1_friction.Fif_roll[i] = mass * 9.81f * B1_friction.roll_udd * 0.25f * 0.3f / 0.3f;
            B1_friction.Fif_slide[i] = mass * 9.81f * B1_friction.slide_udd * 0.25f * 0.3f / 0.3f;
        }

        // Only red robots read the scripted level and damage coefficient; blue robots keep level 0
        // and coefficient 1.
        if (gameObject.CompareTag("R1") || gameObject.CompareTag("R2"))
        {
            level = m_ResetParams.GetWithDefault("level", 3f);
            coefficient = m_ResetParams.GetWithDefault("coef", 1f);
        }
    }

    void OnTriggerEnter(Collider other) {}
    void OnTriggerStay(Collider other) {}
}
