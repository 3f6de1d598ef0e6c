using UnityEngine;

//四轮全向底盘的动力模型, 每次control计算一个固定步长
//轮子顺序: 左前, 右前, 左后, 右后
public class chasis_model : MonoBehaviour
{
    public float friction_coeff; // 摩擦系数
    public float roll_udd; // 滚动摩擦系数
    public float slide_udd; // 滑动摩擦系数
    public float KP; // 轮速PID
    public float KI;
    public float KD;
    public float VK1; // 打滑速度阈值, 低于它为滚动摩擦
    public float M; // 机器人质量
    public float wheel_I; // 轮子转动惯量
    public float[] Fif_roll = new float[4]; // 每个轮子的最大滚动摩擦力
    public float[] Fif_slide = new float[4]; // 每个轮子的最大滑动摩擦力

    private const float wheel_r = 0.076f; // 轮子半径
    private const float wheel_L = 0.4f; // 轮子到中心的半长加半宽
    private readonly float[] mix_x = { 1, -1, -1, 1 }; // 横移时各轮的方向
    private readonly float[] mix_w = { 1, -1, 1, -1 }; // 旋转时各轮的方向
    private float[] wheel_v = new float[4]; // 轮缘线速度
    private float[] err_last = new float[4];
    private float[] err_sum = new float[4];
    private float[] body_v = new float[3]; // 车体x速度, z速度, wheel_L*角速度

    // x, y: 局部x和z方向的速度指令, w: 本步要转的角度(度)
    // 返回车体局部x速度, z速度和绕y轴的角速度(rad/s)
    public float[] control(float x, float y, float w)
    {
        float dt = Time.fixedDeltaTime;
        float turn = w / 57.3f / dt * wheel_L;
        float wheel_m = wheel_I / (wheel_r * wheel_r); // 轮缘等效质量
        float[] force = new float[4];
        for (int i = 0; i < 4; i++)
        {
            // 速度环PID, 输出电机力矩
            float err = y + mix_x[i] * x + mix_w[i] * turn - wheel_v[i];
            err_sum[i] += err;
            float torque = KP * err + KI * err_sum[i] + KD * (err - err_last[i]);
            err_last[i] = err;
            wheel_v[i] += torque * wheel_r / wheel_I * dt;

            // 地面摩擦力让轮缘与地面速度趋于一致, 打滑小于VK1时受滚动摩擦限制, 否则受滑动摩擦限制
            float slip = wheel_v[i] - (body_v[1] + mix_x[i] * body_v[0] + mix_w[i] * body_v[2]);
            float limit = Mathf.Abs(slip) < VK1 ? Fif_roll[i] : Fif_slide[i];
            force[i] = Mathf.Clamp(slip / dt / (1 / wheel_m + 4 / M), -limit, limit);
            wheel_v[i] -= force[i] / wheel_m * dt;
        }
        // 四个轮子的摩擦力推动车体
        for (int i = 0; i < 4; i++)
        {
            body_v[0] += mix_x[i] * force[i] / M * dt;
            body_v[1] += force[i] / M * dt;
            body_v[2] += mix_w[i] * force[i] / M * dt;
        }
        return new float[] { body_v[0], body_v[1], body_v[2] / wheel_L };
    }
}
