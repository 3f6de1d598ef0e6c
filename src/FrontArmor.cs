/*
 * Darkens a robot's two front armour light bars whenever a Bullet, Wall or Obstacle enters this
 * trigger, then relights them after a short hold. While countFlag is set, FixedUpdate adds up
 * fixed-step time. Past 0.1 s it calls RendReborn with the root robot's tag and clears the timer.
 * KillRobot sets dead so the timer path stops and the bars stay dark; ResetLight relights them and
 * clears dead.
 */
using UnityEngine;

//前装甲板, 激光打中和压实之后会改变灯条颜色
public class FrontArmor : MonoBehaviour
{
    public LightStatus leftLight;
    public LightStatus rightLight;
    public RefereceneSystem rs;

    public GameObject robotObj; // Set the robot armor belonging to the robot

    private float holdTime;
    private bool countFlag;
    private bool dead;
    // Start is called before the first frame update
    void Start()
    {
        dead = false;
        robotObj = GetRootObject(transform).gameObject;
    }

    // 被击中后计时，超过0.1秒恢复灯条
    void FixedUpdate()
    {
        if (!dead)
        {
            // A hit during the hold doesn't reset holdTime, so the bars come back 0.1 s after the
            // first hit of a run.
            if (countFlag)
            {
                holdTime += Time.fixedDeltaTime;
            }

            if (holdTime > 0.1)
            {
                leftLight.RendReborn(robotObj.tag);
                rightLight.RendReborn(robotObj.tag);
                holdTime = 0;
                countFlag = false;
            }
        }
    }

    // 认为更符合阵亡之后的灯光的情况
    public void KillRobot()
    {
        leftLight.RendDeath();
        rightLight.RendDeath();
        dead = true;
    }

    public void ResetLight()
    {
        leftLight.RendReborn(robotObj.tag);
        rightLight.RendReborn(robotObj.tag);
        dead = false;
    }

    //弹丸、墙壁或障碍物碰到装甲板时熄灭灯条
    private void OnTriggerEnter(Collider other)
    {
        if (other.TryGetComponent<Bullet>(out Bullet bullet))
        {
            Debug.Log("hit the front armor");
            countFlag = true;
            leftLight.RendDeath();
            rightLight.RendDeath();
            return;
        }

        if (other.TryGetComponent<Wall>(out Wall wall))
        {
            countFlag = true;
            leftLight.RendDeath();
            rightLight.RendDeath();
            return;
        }

        if (other.TryGetComponent<Obstacle>(out Obstacle obs))
        {
            countFlag = true;
            leftLight.RendDeath();
            rightLight.RendDeath();
        }
    }

    // 因为不清楚Transform结构，所以需要确定root
    private Transform GetRootObject(Transform childObject)
    {
        // Walks up the hierarchy until the parent is tagged TrainEnv and returns that child, so
        // some ancestor must carry that tag.
        if (childObject.parent.gameObject.tag == "TrainEnv")
        {
            return childObject;
        }
        return GetRootObject(childObject.parent);
    }
}
