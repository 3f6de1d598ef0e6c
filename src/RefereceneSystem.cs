using System.Collections.Generic;
using UnityEngine;
using Unity.MLAgents;

//裁判系统: 四台机器人的血量和弹量, 比赛计时, 到时重置比赛
public class RefereceneSystem : MonoBehaviour
{
    public class RobotInfo
    {
        public float itsCurrHp;
        public float itsCurrBullet;
    }

    public float maxHP = 2000f;
    public float maxBullet = 1500f;
    public int MaxEnvironmentSteps = 3000; // 一局比赛的步数
    public float m_ResetTimer; // 本局已经过的步数
    public List<RobotInfo> robotinfoList = new List<RobotInfo>(); // 0 B1, 1 B2, 2 R1, 3 R2

    public Agent[] agents; // 每局开始时重置
    public FrontArmor[] frontArmors; // 与robotinfoList同序, 阵亡和复活时改变灯条

    void Start()
    {
        for (int i = 0; i < 4; i++)
        {
            robotinfoList.Add(new RobotInfo { itsCurrHp = maxHP, itsCurrBullet = maxBullet });
        }
    }

    // 每步计时, 到达MaxEnvironmentSteps后回满血量和弹量, 点亮灯条, 开始新的一局
    void FixedUpdate()
    {
        m_ResetTimer += 1;
        if (m_ResetTimer >= MaxEnvironmentSteps)
        {
            m_ResetTimer = 0;
            foreach (RobotInfo info in robotinfoList)
            {
                info.itsCurrHp = maxHP;
                info.itsCurrBullet = maxBullet;
            }
            foreach (FrontArmor armor in frontArmors)
            {
                armor.ResetLight();
            }
            foreach (Agent agent in agents)
            {
                agent.EndEpisode();
            }
        }
    }

    //扣血, 血量为0时阵亡, 灯条熄灭
    public void updateHP(int index, float damage)
    {
        robotinfoList[index].itsCurrHp = Mathf.Max(robotinfoList[index].itsCurrHp - damage, 0f);
        if (robotinfoList[index].itsCurrHp == 0)
        {
            frontArmors[index].KillRobot();
        }
    }

    //发弹一次扣一发
    public void updateBullet(int index)
    {
        robotinfoList[index].itsCurrBullet = Mathf.Max(robotinfoList[index].itsCurrBullet - 1, 0f);
    }
}
