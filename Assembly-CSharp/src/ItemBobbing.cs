/*
 * Bobs the object's local position in a sine/cosine pattern while the movement axes are pressed
 * beyond a 0.1 input length, and eases it back to its starting position when they are released.
 */
using UnityEngine;

public class ItemBobbing : MonoBehaviour
{
    [Header("步伐晃动设置 (Bobbing)")]
    public float bobbingSpeed = 10f;     // 摇晃频率（数值越大，步伐越快）
    public float bobAmountX = 0.02f;    // 左右晃动的幅度
    public float bobAmountY = 0.04f;    // 上下跳动的幅度
    public float smoothTransition = 8f; // 平滑回归时的速度

    private Vector3 defaultPosition;
    /// <summary>
    /// Phase in radians, advanced by deltaTime × bobbingSpeed and reset to 0 on stop, so each walk
    /// restarts at the same phase.
    /// </summary>
    private float timer;

    void Start()
    {
        // 记录挂载时的初始位置（这也是物品在你屏幕里的默认静止位）
        defaultPosition = transform.localPosition;
    }

    /// <summary>
    /// Sideways sway uses Cos(timer / 2), twice the period of the vertical Sin; at speed 10 that is
    /// about 1.26 s versus 0.63 s.
    /// </summary>
    void Update()
    {
        // 获取 WASD 移动输入
        float moveX = Input.GetAxis("Horizontal"); // A/D 或 左/右
        float moveZ = Input.GetAxis("Vertical");   // W/S 或 上/下

        // 判断角色是否在移动
        if (new Vector2(moveX, moveZ).magnitude > 0.1f)
        {
            // 步伐跳动计时
            timer += Time.deltaTime * bobbingSpeed;

            // 计算上下跳动 (正弦波)
            float totalAxisY = Mathf.Sin(timer) * bobAmountY;
            // 计算左右摆动 (余弦波稍慢一点，形成椭圆走路感)
            float totalAxisX = Mathf.Cos(timer / 2) * bobAmountX;

            // 目标位置 = 静止位 + 摇晃位
            Vector3 targetPos = new Vector3(
                defaultPosition.x + totalAxisX,
                defaultPosition.y + totalAxisY,
                defaultPosition.z
            );

            // 平滑移动
            transform.localPosition = Vector3.Lerp(transform.localPosition, targetPos, Time.deltaTime * smoothTransition);
        }
        else
        {
            // 角色停止移动，计时器归零
            timer = 0;
            // 平滑回归静止位置
            transform.localPosition = Vector3.Lerp(transform.localPosition, defaultPosition, Time.deltaTime * smoothTransition);
        }
    }
}
