using UnityEngine;
public class GimbalYaw : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        
    }

    //更新控制信号
    public void SetControl(float controlSignal)
    {
        //模型转换为角度
        float angle = controlSignal*57.3f;
        //角度限制
        if(angle>90)
        {
            angle = 90;
        }
        if(angle<-90)
        {
            angle = -90;
        }
        //物体实际转动,Y轴
        this.transform.localEulerAngles = new Vector3(0, angle, 0);
    }

    //Choose heuristic method
    public void DisableControl()
    {
        float angle = 0;
        this.transform.localEulerAngles = new Vector3(0, angle, 0);
    }
    

}
