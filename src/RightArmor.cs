/*
 * Shows a hit on the right armor by giving both light bars the dead material when a Bullet, Wall
 * or Obstacle enters its trigger. About 0.1 s of physics time later it restores the live material
 * chosen by the tag of the root robot object. Start finds that root once, OnTriggerEnter begins
 * the countdown, and FixedUpdate accumulates it and resets it.
 */
using UnityEngine;

public class RightArmor : MonoBehaviour
{
    // 左右灯条
    public LightStatus leftLight;
    public LightStatus rightLight;

    public RefereceneSystem rs;

    // Root object
    public GameObject robotObj;
    // 复活倒计时
    private float holdTime;
    private bool countFlag = false;

    // Start is called before the first frame update
    void Start()
    {
        // get my RootObject
        robotObj = GetRootObject(transform).gameObject;

    }

    // Update is called once per frame
    void FixedUpdate()
    {
        if(countFlag){
            holdTime += Time.fixedDeltaTime;
        }
        // holdTime is not cleared by a repeated hit, so the lights return 0.1 s after the first
        // hit.
        if(holdTime > 0.1)
        {
            leftLight.RendReborn(robotObj.tag);
            rightLight.RendReborn(robotObj.tag);
            holdTime = 0f;
            countFlag = false;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        Bullet cmp1 = null;
        if (other.TryGetComponent<Bullet>(out cmp1))
        {
            countFlag = true;
            leftLight.RendDeath();
            rightLight.RendDeath();
            return;
        }
        Wall cmp2 = null;
        if (other.TryGetComponent<Wall>(out cmp2))
        {
            countFlag = true;
            leftLight.RendDeath();
            rightLight.RendDeath();
            return;
        }
        Obstacle cmp3 = null;
        if (other.TryGetComponent<Obstacle>(out cmp3))
        {
            countFlag = true;
            leftLight.RendDeath();
            rightLight.RendDeath();
            return;
        }
    }
    
    //层次遍历，获取层阶根物体（RootObject）
    Transform GetRootObject(Transform childObject)  
    {   
        // Stops at the object whose parent is tagged TrainEnv; with no such ancestor the walk
        // reaches a null parent.
        if(childObject.parent.tag == "TrainEnv")  
        {  
            return childObject;  
        }  
        return GetRootObject(childObject.parent);  
    }  
}
