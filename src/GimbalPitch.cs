using UnityEngine;

public class GimbalPitch : MonoBehaviour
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
        //角度限制[-20,20]
        if(angle>20)
        {
            angle = 20;
        }
        if(angle<-20)
        {
            angle = -20;
        }
        //物体实际转动,X轴
        this.transform.localEulerAngles = new Vector3(angle, 0, 0);
    }

    //Choose heuristic method
    public void DisableControl()
    {
        float angle = -20;
        this.transform.localEulerAngles = new Vector3(angle, 0, 0);
    }
    

}
