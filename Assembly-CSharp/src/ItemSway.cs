/*
 * Tilts the object against mouse motion by rotating it away from its start rotation, and eases it
 * back when the mouse stops.
 */
using UnityEngine;

public class ItemSway : MonoBehaviour
{
    [Header("摇晃设置")]
    [Tooltip("摇晃的幅度，数值越大转动时拖拽感越强")]
    public float swayMultiplier = 2f;
    [Tooltip("平滑度，数值越小感觉物品越重")]
    public float swaySmoothness = 5f;


    private Quaternion startRotation;

    void Start()
    {
        startRotation = transform.localRotation;
    }

    void Update()
    {
        // 获取鼠标输入（乘以一个灵敏度写死以防打平）
        float mouseX = Input.GetAxis("Mouse X") * swayMultiplier;
        // Each frame's mouse delta times swayMultiplier becomes degrees of offset; with no
        // movement the target is startRotation, so Slerp returns the item to rest.
        float mouseY = Input.GetAxis("Mouse Y") * swayMultiplier;

        // 让物品绕 X 轴旋转（上下抬头引起的视角偏差），取反实现惯性拖拽
        Quaternion rotationX = Quaternion.AngleAxis(-mouseY, Vector3.right);


        // 让物品绕 Y 轴旋转（左右转身引起的视角偏差）
        Quaternion rotationY = Quaternion.AngleAxis(mouseX, Vector3.up);

        // 目标旋转角度 = 初始角度 * X偏差 * Y偏差
        Quaternion targetRotation = startRotation * rotationX * rotationY;

        // 平滑过渡
        transform.localRotation = Quaternion.Slerp(transform.localRotation, targetRotation, swaySmoothness * Time.deltaTime);
    }
}
