/*
 * Drives one arena robot as an ML-Agents agent. Each decision step the policy, or the keyboard
 * heuristic, sends two discrete choices: which of enemy_1 or enemy_2 to face and aim at, and a
 * move direction. OnActionReceived turns toward the chosen enemy by at most 2° per step, passes
 * the move and turn through the B1_friction model, and writes the result to the Rigidbody.
 * GimbalControl then places the target's four armour plates with DamageInfoToArmor and ranks them
 * by the ray-checked distance from DistanceToArmor. When a plate is in range it sets the gimbal
 * signals, applies damage through rs and draws the laser. ConfigureAgent reloads the friction and
 * controller parameters at every episode start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Unity.MLAgents;
using Unity.MLAgents.Sensors;
using Unity.MLAgents.Actuators;

public class AgentDecision : Agent

{   

    public GimbalYaw gimbalYaw;
    public GimbalPitch gimbalPitch;
    public Transform firePoint;
    public RefereceneSystem rs;
    public Enemy enemy_1;
    public Enemy enemy_2;
    public Friend friend;
    public LineRenderer line;
    /// <summary>
    /// Turret commands in radians. GimbalControl recomputes them or they are zeroed, and they are
    /// sent to gimbalYaw and gimbalPitch at the end of every OnActionReceived.
    /// </summary>
    private float gimbalYawSignal;//控制信号
    private float gimbalPitchSignal;
    private Rigidbody rb;


    /// <summary>
    /// Used by XRegular and ZRegular as both offset and scale, so x from 0 to 808 and z from 0 to
    /// 448 each map to -1..1.
    /// </summary>
    private Vector3 centerPosition = new Vector3(404, 17.57f, 224);
    /// <summary>
    /// Multiplies the friction model's local velocity before it is written to rb.velocity.
    /// </summary>
    private float moveSpeed = 200f; // 角色移动速度
    
    // 以下是动力模型
    public chasis_model B1_friction; // 动力模型信息, B1是动力模型设计时的命名
    /// <summary>
    /// Filled by B1_friction.control: [0] and [1] are the local x and z velocity, and [2] is used
    /// as the yaw rate about y.
    /// </summary>
    public float[] real_speed = new float[3];
    /// <summary>
    /// Unit move command set from the second discrete action; at most one axis is non-zero at a
    /// time.
    /// </summary>
    private float moveX;
    private float moveZ;
    
    private EnvironmentParameters m_ResetParams;
    



    // 以下是设备的全局坐标信息
	private float level;
    /// <summary>
    /// Position and heading values for self, friend and each enemy, read by CollectObservations.
    /// Headings are in degrees, as AngleRegular expects.
    /// </summary>
    private float myx;
    private float myz;
    private float myr;
    private float myhp;
    private float mybt;
    private float frdx;
    private float frdz;
    private float frdr;
    private float frdhp;
    private float frdbt;
    private float e1x;
    private float e1z;
    private float e1r;
    private float e1hp;
    private float e1bt;
    private float e2x;
    private float e2z;
    private float e2r;
    private float e2hp;
    private float e2bt;

    
    /// <summary>
    /// One candidate plate of the target. itsPos is the plate centre at height 26, itsDis is the
    /// distance divided by 100 or 30 when the plate can't be used, and itsDmg is the base damage
    /// weight.
    /// </summary>
    public struct ArmorInfo//用来整理能打到我方几个装甲
    {
        public int itsID;//1-4   4 front 3 back 1 left 2 right
        public Vector3 itsPos;
        public float itsDis;
        public float itsDmg;
    }


    //角度正则化, 原来给的角度是(-180°, 180°], 角度正则化是把角度映射到(-pi, pi]
    public float AngleRegular(float angle)
    {
        // Rounds to whole degrees. Adding 1800, a multiple of 360, keeps the remainder
        // non-negative for inputs above -1800°, so the result is 0..359°, and dividing by 57.3
        // converts it to radians. E.g. 270° gives 4.712 rad, which is above pi, so 2pi is
        // subtracted to give -1.571.
        float z = Convert.ToInt32(angle + 1800) % 360 / 57.3f;
        if (z > Mathf.PI)
        {
            z -= Mathf.PI * 2;
        }
        if (z < -Mathf.PI)
        {
            z += Mathf.PI * 2;
        }
        
        return z;
    }


    // 把角度映射到[0°, 360°), x = ((x + 1800) % 360)
    public float AngleTrans(float angle)
    {
        // Uses the same rounding and wrap as AngleRegular but stays in degrees. E.g. -90.4 becomes
        // 1709.6, rounds to 1710 and gives 270.
        return Convert.ToInt32(angle + 1800) % 360;
    }

    //全局坐标的正则化
    public float XRegular(float x)
    {
        // Maps 0..2*centre to -1..1; e.g. x = 606 gives (606-404)/404 = 0.5.
        return (x - centerPosition.x) / centerPosition.x;
    }

    public float ZRegular(float z)
    {
        return (z - centerPosition.z) / centerPosition.z; // 把坐标全部除以赛场范围
    }

    // 这是通过目标角度和当前角度求旋转的角度
    public float GetTurnAngle(float startangle, float endangle)
    {
        // 在-180°~180°求角度
        float angle = endangle - startangle;
        // Takes the shorter way round: from 350° to 10° the raw difference of -340 becomes 20.
        if (angle > 180)
        {
            angle = angle - 360;
        }
        else if (angle < -180)
        {
            angle = angle + 360;
        } // 最大转角

        // 限制最大旋转角速度为2°
        if (angle > 2) 
        {
            // Caps the turn per step at ±2°, so the 20° above becomes 2 and the robot needs ten
            // steps to face the target.
            angle = 2;
        }
        else if (angle < -2)
        {
            angle = -2;
        }
        return angle;
    }

    //直线的夹角
    private float IncludeAngleLine(float angle1, float angle2)
    {
        // Both inputs are radians. Each is rounded to whole degrees and reduced mod 180, since a
        // line has no direction. E.g. 0.1 and 3.1 rad give 6 and 178, a gap of 172, which is
        // folded below to 8° ≈ 0.14 rad.
        int angle = Mathf.Abs(Convert.ToInt32(angle1 * 57.3f + 1800) % 180 - Convert.ToInt32(angle2 * 57.3f + 1800) % 180);
        if (angle > 90)
        {
            angle = 180 - angle;
        }
        return angle / 57.3f;
    }




    // agent本身的初始化
    public override void Initialize()
    {
        // Cached once; ConfigureAgent reads it at each episode start.
        m_ResetParams = Academy.Instance.EnvironmentParameters;
        rb = GetComponent<Rigidbody>();
    }

    
    // 每次复活的时候调用
    public override void OnEpisodeBegin()
    {
        // Wakes the body, which OnActionReceived puts to sleep on death, then reapplies the
        // environment parameters so changed values take effect for the new episode.
        rb = GetComponent<Rigidbody>();
        rb.WakeUp();
        // 设置环境参数
        ConfigureAgent();
    }
    

    // 用于获取训练中的环境观测值，即状态向量 observation
    public override void CollectObservations(VectorSensor sensor)
    {
        // Observation layout, 21 values: x, z and heading for self, friend, enemy_1 and enemy_2;
        // then match time; then health and ammunition, each ordered self, teammate, then the two
        // opponents. Headings use AngleRegular divided by pi, so they lie in (-1, 1].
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
        sensor.AddObservation(XRegular(myx));
        sensor.AddObservation(ZRegular(myz));
        sensor.AddObservation((AngleRegular(myr))/Mathf.PI);
        
        
        sensor.AddObservation(XRegular(frdx));
        sensor.AddObservation(ZRegular(frdz));
        sensor.AddObservation((AngleRegular(frdr))/Mathf.PI);
        
        sensor.AddObservation(XRegular(e1x));
        sensor.AddObservation(ZRegular(e1z));
        sensor.AddObservation((AngleRegular(e1r))/Mathf.PI);
        
        sensor.AddObservation(XRegular(e2x));
        sensor.AddObservation(ZRegular(e2z));
        sensor.AddObservation((AngleRegular(e2r))/Mathf.PI);

        // Each ratio is mapped with *2 - 1, so a ratio of 0 gives -1 and a ratio of 1 gives 1.
        // Health and ammunition below use the same scaling.
        sensor.AddObservation(rs.m_ResetTimer/rs.MaxEnvironmentSteps*2 - 1);//比赛时间

        // robotinfoList is indexed 0 B1, 1 B2, 2 R1, 3 R2. Each branch reorders it so the policy
        // always sees its own values first, then its teammate's, whatever its slot.
        if (gameObject.CompareTag("B1"))
        {
            sensor.AddObservation(rs.robotinfoList[0].itsCurrHp/rs.maxHP*2 - 1);//B1
            sensor.AddObservation(rs.robotinfoList[1].itsCurrHp/rs.maxHP*2 - 1);//B2
            sensor.AddObservation(rs.robotinfoList[2].itsCurrHp/rs.maxHP*2 - 1);//R1
            sensor.AddObservation(rs.robotinfoList[3].itsCurrHp/rs.maxHP*2 - 1);//R2
            sensor.AddObservation(rs.robotinfoList[0].itsCurrBullet/rs.maxBullet*2 - 1);
            sensor.AddObservation(rs.robotinfoList[1].itsCurrBullet/rs.maxBullet*2 - 1);
            sensor.AddObservation(rs.robotinfoList[2].itsCurrBullet/rs.maxBullet*2 - 1);
            sensor.AddObservation(rs.robotinfoList[3].itsCurrBullet/rs.maxBullet*2 - 1);
        }
        else if (gameObject.CompareTag("B2"))
        {
            sensor.AddObservation(rs.robotinfoList[1].itsCurrHp/rs.maxHP*2 - 1);//B2
            sensor.AddObservation(rs.robotinfoList[0].itsCurrHp/rs.maxHP*2 - 1);//B1
            sensor.AddObservation(rs.robotinfoList[2].itsCurrHp/rs.maxHP*2 - 1);//R1
            sensor.AddObservation(rs.robotinfoList[3].itsCurrHp/rs.maxHP*2 - 1);//R2
            sensor.AddObservation(rs.robotinfoList[1].itsCurrBullet/rs.maxBullet*2 - 1);
            sensor.AddObservation(rs.robotinfoList[0].itsCurrBullet/rs.maxBullet*2 - 1);
            sensor.AddObservation(rs.robotinfoList[2].itsCurrBullet/rs.maxBullet*2 - 1);
            sensor.AddObservation(rs.robotinfoList[3].itsCurrBullet/rs.maxBullet*2 - 1);
        }
        else if (gameObject.CompareTag("R1"))
        {
            sensor.AddObservation(rs.robotinfoList[2].itsCurrHp/rs.maxHP*2 - 1);//R1
            sensor.AddObservation(rs.robotinfoList[3].itsCurrHp/rs.maxHP*2 - 1);//R2
            sensor.AddObservation(rs.robotinfoList[0].itsCurrHp/rs.maxHP*2 - 1);//B1
            sensor.AddObservation(rs.robotinfoList[1].itsCurrHp/rs.maxHP*2 - 1);//B2
            sensor.AddObservation(rs.robotinfoList[2].itsCurrBullet/rs.maxBullet*2 - 1);
            sensor.AddObservation(rs.robotinfoList[3].itsCurrBullet/rs.maxBullet*2 - 1);
            sensor.AddObservation(rs.robotinfoList[0].itsCurrBullet/rs.maxBullet*2 - 1);
            sensor.AddObservation(rs.robotinfoList[1].itsCurrBullet/rs.maxBullet*2 - 1);
        }
        else
        {
            // Any tag other than B1, B2 or R1 falls through to here and is treated as R2.
            sensor.AddObservation(rs.robotinfoList[3].itsCurrHp/rs.maxHP*2 - 1);//R2
            sensor.AddObservation(rs.robotinfoList[2].itsCurrHp/rs.maxHP*2 - 1);//R1
            sensor.AddObservation(rs.robotinfoList[0].itsCurrHp/rs.maxHP*2 - 1);//B1
            sensor.AddObservation(rs.robotinfoList[1].itsCurrHp/rs.maxHP*2 - 1);//B2
            sensor.AddObservation(rs.robotinfoList[3].itsCurrBullet/rs.maxBullet*2 - 1);
            sensor.AddObservation(rs.robotinfoList[2].itsCurrBullet/rs.maxBullet*2 - 1);
            sensor.AddObservation(rs.robotinfoList[0].itsCurrBullet/rs.maxBullet*2 - 1);
            sensor.AddObservation(rs.robotinfoList[1].itsCurrBullet/rs.maxBullet*2 - 1);
        }
    }

    // 分支0选择攻击目标（0：敌人1，1：敌人2）；分支1：1向前，2向后，3向左，4向右，其余不动
    // 本质上是机械大脑发下来命令，以下就是具体实现
    public override void OnActionReceived(ActionBuffers actions)
    {	
        // 具体发出的命令
        int head = actions.DiscreteActions[0];
        // head: 0 aims at enemy_1 and any other value at enemy_2. down: 1-4 move, and other values
        // stop.
        int down = actions.DiscreteActions[1];

        // Movement and turning run only for a blue robot whose health is above zero; any other
        // robot skips this block and rb is left untouched.
        if ((gameObject.CompareTag("B1") && rs.robotinfoList[0].itsCurrHp > 0) || (gameObject.CompareTag("B2") && rs.robotinfoList[1].itsCurrHp > 0))
        {
            //移动
            if (down == 1)
            {
                // Commands are in the robot's local frame; real_speed is turned into world space
                // after the friction model.
                moveX = 0f;
                moveZ = 1f;
            }
            else if (down == 2)
            {
                moveX = 0f;
                moveZ = -1f;
            }
            else if (down == 3)
            {
                moveX = -1f;
                moveZ = 0f;
            }
            else if (down == 4)
            {
                moveX = 1f;
                moveZ = 0f;
            }
            else
            {
                moveX = 0f;
                moveZ = 0f;
            }

            //旋转

            // 当前的角度
            Vector3 toEnemy;
            // Both headings are brought to 0..359° so GetTurnAngle can wrap their difference.
            float angle1 = AngleTrans(transform.localEulerAngles.y);

            if (head == 0) // 计算目标角度
            {
                toEnemy = enemy_1.transform.localPosition - transform.localPosition;
            }
            else
            {
                toEnemy = enemy_2.transform.localPosition - transform.localPosition;
            }
            // Atan2(x, z) measures from +z toward +x, matching Unity's yaw, so a target straight
            // along +x gives 90°.
            float angle2 = AngleTrans(Mathf.Atan2(toEnemy.x, toEnemy.z) * 57.3f);

            
            float turnangle = GetTurnAngle(angle1, angle2);

            //动力模型控制移动
            // The model turns the commanded move and turn into actual speeds, so the applied
            // motion follows the friction and gain values set in ConfigureAgent.
            real_speed = B1_friction.control(moveX, moveZ, turnangle);

            Vector3 target1 = new Vector3(real_speed[0], 0, real_speed[1]);
            target1 = transform.TransformDirection(target1);
            // When all three outputs are below 0.001 the velocity and the spin are set to zero, so
            // tiny residual outputs don't make the robot drift.
            if (Math.Abs(real_speed[0]) > 0.001 || Math.Abs(real_speed[1]) > 0.001 || Math.Abs(real_speed[2]) > 0.001)
            {
                rb.velocity = moveSpeed * target1;
                // real_speed[2] is used directly as the y angular velocity and is not scaled by
                // moveSpeed.
                rb.angularVelocity = new Vector3(0, real_speed[2], 0);
            }
            else
            {
                rb.velocity = new Vector3(0, 0, 0);
                rb.angularVelocity = new Vector3(0, 0, 0);
                target1.x = 0f;
                target1.z = 0f;
                real_speed[2] = 0f;
            }
        }
        
        // A dead blue robot's body is put to sleep; OnEpisodeBegin wakes it again.
        if ((gameObject.CompareTag("B1") && rs.robotinfoList[0].itsCurrHp <= 0) || (gameObject.CompareTag("B2") && rs.robotinfoList[1].itsCurrHp <= 0))
        {
            rb.Sleep();
        }


        //瞄准与发射
        if ((gameObject.CompareTag("B1") && rs.robotinfoList[0].itsCurrHp > 0 && rs.robotinfoList[0].itsCurrBullet > 0) || (gameObject.CompareTag("B2") && rs.robotinfoList[1].itsCurrHp > 0 && rs.robotinfoList[1].itsCurrBullet > 0))
        {
            // Only a blue robot with health and ammunition reaches GimbalControl here. Every other
            // case goes to the else branch, which hides the laser and zeroes both gimbal signals.
            GimbalControl(head);
        }
        else
        { 
            line.enabled = false;//激光暂时关闭
            gimbalYawSignal = 0f;
            gimbalPitchSignal = 0f;
        }

        //下发指令
        gimbalYaw.SetControl(gimbalYawSignal);
        // Signals are sent on every step, including zeros, so a robot that stops aiming sends zero
        // commands rather than its last aim.
        gimbalPitch.SetControl(gimbalPitchSignal);
    }

    //键盘输入情况
    public override void Heuristic(in ActionBuffers actionsOut)
    {
        // Both actions start at 0, so robots not tagged B1 or B2 aim at enemy_1 and don't move.
        var discreteActionsOut = actionsOut.DiscreteActions;
        discreteActionsOut[0] = 0;
        discreteActionsOut[1] = 0;

        if (gameObject.CompareTag("B1") || gameObject.CompareTag("B2"))
        {
            // Targets the weaker red robot while it is alive. R1 at 50 vs R2 at 100 gives 0; R1 at
            // 0 vs R2 at 100 switches to 1; R1 at 100 vs R2 at 40 gives 1; equal health falls
            // through to 0.
            if (rs.robotinfoList[2].itsCurrHp < rs.robotinfoList[3].itsCurrHp && rs.robotinfoList[2].itsCurrHp > 0)
            {
                discreteActionsOut[0] = 0;
            }
            else if (rs.robotinfoList[2].itsCurrHp < rs.robotinfoList[3].itsCurrHp && rs.robotinfoList[2].itsCurrHp <= 0)
            {
                discreteActionsOut[0] = 1;
            }
            else if (rs.robotinfoList[2].itsCurrHp > rs.robotinfoList[3].itsCurrHp && rs.robotinfoList[3].itsCurrHp > 0)
            {
                discreteActionsOut[0] = 1;
            }
            else
            {
                discreteActionsOut[0] = 0;
            }

            // Only one key counts, checked in the order W, S, A, D.
            if (Input.GetKey(KeyCode.W))
            {
                discreteActionsOut[1] = 1;
            }
            else if (Input.GetKey(KeyCode.S))
            {
                discreteActionsOut[1] = 2;
            }
            else if (Input.GetKey(KeyCode.A))
            {
                discreteActionsOut[1] = 3;
            }
            else if (Input.GetKey(KeyCode.D))
            {
                discreteActionsOut[1] = 4;
            }
            else
            {
                discreteActionsOut[1] = 0;
            }   
        }
        
    }

    // 动力学环境的设计
    // Friction_coeff 摩擦力系数
    private void ConfigureAgent()
    {
        // 获取各种环境参数
        var Friction_coeff = m_ResetParams.GetWithDefault("Friction_coeff", 0.5f);
        // Rolling friction is 0.8 times the coefficient and sliding friction 1.0 times it.
        B1_friction.friction_coeff = Friction_coeff;
        B1_friction.roll_udd = 0.8f * Friction_coeff;
        B1_friction.slide_udd = 1 * Friction_coeff;

        B1_friction.KP = m_ResetParams.GetWithDefault("KP", 8f); // 比例系数
        B1_friction.KI = m_ResetParams.GetWithDefault("KI", 0f); // 积分系数
        B1_friction.KD = m_ResetParams.GetWithDefault("KD", 2f); // 微分系数

        B1_friction.VK1 = m_ResetParams.GetWithDefault("VK1", 0.375f); //速度阈值

        var Mass = m_ResetParams.GetWithDefault("M", 3.4f);
        B1_friction.M = Mass; // 机器人质量

        B1_friction.wheel_I = m_ResetParams.GetWithDefault("Wheel_I", 0.0125f); // 轮子转动惯量

        level = m_ResetParams.GetWithDefault("level", 0f);
        var Obs_mat = m_ResetParams.GetWithDefault("Obs_mat", 0f);

        for (int i = 0; i < 4; i++)
        {
            // Each wheel carries a quarter of the weight, and the *0.3/0.3 cancels out. With the
            // defaults, 3.4 * 9.81 * 0.4 * 0.25 ≈ 3.34 for rolling and 3.4 * 9.81 * 0.5 * 0.25 ≈
            // 4.17 for sliding. Fif_roll and Fif_slide must hold at least four entries.
            B1_friction.Fif_roll[i] = Mass * 9.81f * B1_friction.roll_udd * 0.25f * 0.3f/0.3f; // 每个轮子的平均摩擦力
            B1_friction.Fif_slide[i] = Mass * 9.81f * B1_friction.slide_udd* 0.25f * 0.3f/0.3f; 
        }
    }



    /// <summary>
    /// Builds one ArmorInfo for plate armorID (1-4) of a robot at enemypos facing robotYaw radians;
    /// GimbalControl calls it for all four plates. Unknown IDs keep a zero offset and zero damage.
    /// </summary>
    public ArmorInfo DamageInfoToArmor(Vector3 enemypos, float robotYaw, int armorID)//暂定扣血的就是装甲板的打击位置
    {
        Vector3 healthPos = enemypos;
        float angleOffset = 0f;
        Vector3 localArm = new Vector3(0, 0, 0); 

        float healthValue = 0f;

        // Plates 1 and 2 sit 27 units along local ±z, with their line at robotYaw ±1.57 rad.
        // Plates 3 and 4 sit 18.5 units along local ±x, with their line at robotYaw. Damage
        // weights are 1, 3, 2 and 2.
        switch (armorID)
        {
            case 1:
                angleOffset = robotYaw + 1.57f;
                healthValue = 1;
                localArm = new Vector3(0, 0, 27.000002f); // 左侧装甲板的位置
                break;
            case 2:
                angleOffset = robotYaw - 1.57f;
                healthValue = 3;
                localArm = new Vector3(0, 0, -27.000002f);
                break;
            case 3:
                angleOffset = robotYaw + 0f;
                healthValue = 2;
                localArm = new Vector3(18.5f, 0, 0);
                break;
            case 4:
                angleOffset = robotYaw + 0f;
                healthValue = 2;
                localArm = new Vector3(-18.5f, 0, 0);
                break;
            default:
                break;
        }

        // Rotates the local offset by the yaw; e.g. at robotYaw = pi/2, plate 1's (0, 0, 27) lands
        // 27 units along +x from enemypos.
        healthPos.x += localArm.x * Mathf.Cos(robotYaw) + localArm.z * Mathf.Sin(robotYaw); // 实际计算位置：y不用变
        healthPos.z += -localArm.x * Mathf.Sin(robotYaw) + localArm.z * Mathf.Cos(robotYaw);

        healthPos.y = 26; //统一装甲板高度

        float disEp2Ar = DistanceToArmor(healthPos);//两个物体之间的距离

        
        // turnDir is the forward component of the offset from the fire point and the Atan2
        // numerator is the sideways one, so turnAngle is the plate's bearing from the agent's
        // heading in radians.
        Vector3 ptd = healthPos - firePoint.position;
        float agentYaw = AngleRegular(transform.localEulerAngles.y);
        float turnDir = ptd.z * Mathf.Cos(agentYaw) + ptd.x * Mathf.Sin(agentYaw);
        float turnAngle = Mathf.Atan2(-ptd.z * Mathf.Sin(agentYaw) + ptd.x * Mathf.Cos(agentYaw), turnDir);
        // Beyond ±0.52 rad the plate gets 30, which GimbalControl never picks because it only
        // accepts itsDis up to 20.
        if (turnAngle < -0.52 || turnAngle > 0.52)
        {
            disEp2Ar = 30f;
        }
        // Also marks the plate with 30 when the line along the agent's heading plus turnAngle and
        // the plate's angleOffset line meet at under 0.61 rad.
        if (IncludeAngleLine(AngleRegular(transform.localEulerAngles.y) + turnAngle, angleOffset) < 0.61)
        {
            disEp2Ar = 30f;
        }
        return new ArmorInfo
        {
            itsID = armorID,
            itsPos = healthPos,
            itsDis = disEp2Ar,
            itsDmg = healthValue
        };
    }

    //整条扫描直线，用距离的方法考虑前后位置，扫到的第一个目标一定是前位置
    private void GimbalControl(int enemyID)
    {
        float robotYaw;
        // Starts at 20, so only plates with itsDis of 20 or less can be chosen. If none qualifies,
        // minID stays 0 and dis stays 20, which fails the range check below and hides the laser.
        float dis = 20f;
        int minID = 0;
        Enemy target;
        if (enemyID == 0)
        {
            target = enemy_1;
        }
        else
        {
            target = enemy_2;
        }

        // Heading in radians, used to rotate each plate's local offset.
        robotYaw = AngleRegular(target.transform.eulerAngles.y); // 当前敌人的角度，返回值是-pi到pi
        ArmorInfo healthTemp;
        List<ArmorInfo> healthList = new List<ArmorInfo>();

        for (int i = 1; i <= 4; i++)
        {
            healthTemp = DamageInfoToArmor(target.transform.position, robotYaw, i);//装甲板的坐标
            healthList.Add(healthTemp);
        }

        for (int j = 0; j < 4; j++)
        {
            // Using <= lets a later plate win a tie.
            if (healthList[j].itsDis <= dis)
            {
                dis = healthList[j].itsDis;
                minID = j;
            }
        }
        Vector3 pToGo = healthList[minID].itsPos;
        float dmg = healthList[minID].itsDmg;
        // Fires only when dis is between 0.3 and 9 on the /100 scale, i.e. ray distances of 30 to
        // 900 units.
        if (dis < 9f && dis > 0.3f)
        {
            Vector3 ptd = pToGo - firePoint.position;
            float agentYaw = AngleRegular(transform.localEulerAngles.y);
            float turnDir = ptd.z * Mathf.Cos(agentYaw) + ptd.x * Mathf.Sin(agentYaw);
            float turnAngle = Mathf.Atan2(-ptd.z * Mathf.Sin(agentYaw) + ptd.x * Mathf.Cos(agentYaw), turnDir);
            // dis*100 restores the ray distance, so pitch is the negated elevation angle of the
            // plate above the fire point. It is set even when the yaw check below fails.
            gimbalPitchSignal = -Mathf.Atan2(ptd.y,dis*100);

            if (turnAngle > -0.52 && turnAngle < 0.52)//决定机械结构能不能动的一步，330,30度
            {
                gimbalYawSignal = turnAngle;
                float diceHp;
                // Damage falls with range: full under 3, half between 3 and 6, and 0.2 otherwise,
                // which includes exactly 3 and 6. E.g. plate 2 (weight 3) at dis 4 takes 0.5 * 3 =
                // 1.5.
                if (dis < 3) {
                    diceHp = 1f;
                } else if (dis > 3 && dis < 6) {
                    diceHp = 0.5f;
                } else {
                    diceHp = 0.2f;
                }

                // Red shooters damage blue slot 0 or 1 and blue shooters damage red slot 2 or 3,
                // chosen by enemyID. The shooter's own slot goes to rs.updateBullet once per
                // firing step.
                if (gameObject.CompareTag("R1") || gameObject.CompareTag("R2")) {
                    if (enemyID == 0) {
                        rs.updateHP(0, diceHp*dmg);
                    }else {
                        rs.updateHP(1, diceHp*dmg);
                    }

                    if (gameObject.CompareTag("R1")) {
                        rs.updateBullet(2);
                    }else {
                        rs.updateBullet(3); 
                    } //发弹一次计算一次，并不用考虑延时问题
                    
                }else {
                    if (enemyID == 0) {
                        rs.updateHP(2, diceHp*dmg);
                    }else {
                        rs.updateHP(3, diceHp*dmg);
                    }

                    if (gameObject.CompareTag("B1")) {
                        rs.updateBullet(0);
                    }else {
                        rs.updateBullet(1);
                    }
                }

                line.SetPosition(0, line.transform.position);
                line.SetPosition(1, pToGo);
                line.enabled = true;
                // The laser width equals the damage dealt this step.
                line.startWidth = diceHp*dmg;
                line.endWidth = diceHp*dmg;
            }
            else//超出角度就关闭激光
            {
                // Yaw is zeroed, but pitch keeps the value just computed.
                gimbalYawSignal = 0f;
                line.enabled = false;
            }
        }
        else
        {
            line.enabled = false;
        }
    }

    //射线，当到装甲的距离大于了障碍物的距离就认为到了障碍物的表面
    private float DistanceToArmor(Vector3 armorPosition)
    {
        // Casts only as far as the plate. A hit within the last 8 units counts as reaching the
        // plate; an earlier hit means something is in the way, and 30 is returned. E.g. for a
        // plate 500 away, a hit at 495 gives 5, a hit at 200 gives 30, and no hit gives 5.
        Vector3 origin = firePoint.position; // find the fire point pos
        Vector3 direction = armorPosition  - origin; // fire direction

        RaycastHit hit;
        float maxDistance = Vector3.Distance(origin, armorPosition);

        if (Physics.Raycast(origin, direction, out hit, maxDistance))
        {
            if (hit.distance > maxDistance - 8f)
            {
                return maxDistance / 100f;
            }
            else
            {
                return 30f;
            }
        }
        return maxDistance / 100f;//什么也碰不到的情况
    }
    private void OnTriggerEnter(Collider other)
    {

    }

    private void OnTriggerStay(Collider other)
    {
        
    }

}
