/*
 * Lowers cameraRoot to crouchHeight while either Ctrl key is held and returns it to the height it
 * had in Start, easing its local Y each frame.
 */
using UnityEngine;

public class CameraCrouch : MonoBehaviour
{
    [Tooltip("下蹲时的镜头高度 (Y值)")]
    public float crouchHeight = 0.8f;
    [Tooltip("下蹲/起身的平滑速度")]
    public float transitionSpeed = 10f;

    [Header("下蹲设置")]
    [Tooltip("把你控制人物身体里的 PlayerCameraRoot 拖到这里")]
    public Transform cameraRoot;

    private float normalHeight;

    void Start()
    {
        // 获取游戏开始时的默认高度
        if (cameraRoot != null)
        {
            normalHeight = cameraRoot.localPosition.y;
        }
    }

    /// <summary>
    /// The Lerp factor is deltaTime times transitionSpeed, so at 60 fps and speed 10 each frame
    /// closes about a sixth of the remaining gap.
    /// </summary>
    void Update()
    {
        if (cameraRoot == null) return;

        // 检测是否按下了左右 Ctrl 键
        bool isCrouching = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);

        // 决定目标高度
        float targetY = isCrouching ? crouchHeight : normalHeight;

        // 获取当前局部坐标
        Vector3 currentPos = cameraRoot.localPosition;

        // 使用线性插值 (Lerp) 让相机高度平滑过渡，避免画面生硬跳动
        currentPos.y = Mathf.Lerp(currentPos.y, targetY, Time.deltaTime * transitionSpeed);

        // 应用到相机上
        cameraRoot.localPosition = currentPos;
    }
}
