/*
 * Adds a small mouse-driven yaw and pitch on top of the camera's local rotation as it was in
 * Awake. While inspecting, or when the pointer is outside the view, the target is the resting
 * pose, and LateUpdate eases toward it.
 */
using UnityEngine;

/// <summary>
/// 写实方式的小范围视差：从桌子坐标系的静止相机姿态出发，只增减左右/上下转角。
/// </summary>
[RequireComponent(typeof(Camera))]
public sealed class DeskCameraParallax : MonoBehaviour
{
    [Header("鼠标到画面边缘时的最大转角"), Range(0f, 10f)] public float maxYaw = 3f;
    [Range(0f, 10f)] public float maxPitch = 2f;
    [Min(0.01f)] public float followSpeed = 5f;

    Camera viewCamera;
    Quaternion restingLocalRotation;
    bool inspecting;

    void Awake()
    {
        viewCamera = GetComponent<Camera>();
        restingLocalRotation = transform.localRotation;
    }

    public void SetInspecting(bool value) { inspecting = value; }

    void LateUpdate()
    {
        Vector2 normalized = Vector2.zero;
        Rect rect = viewCamera.pixelRect;
        Vector2 mouse = DeskPointer.Position;
        if (!inspecting && DeskPointer.Available && rect.width > 0f && rect.height > 0f && rect.Contains(mouse))
        {
            // Maps the pointer to −1…1 across the view, so the right edge gives +maxYaw; pitch is
            // negated so moving the pointer up tilts the view up.
            normalized.x = Mathf.Clamp((mouse.x - rect.xMin) / rect.width * 2f - 1f, -1f, 1f);
            normalized.y = Mathf.Clamp((mouse.y - rect.yMin) / rect.height * 2f - 1f, -1f, 1f);
        }

        Quaternion target = restingLocalRotation * Quaternion.Euler(-normalized.y * maxPitch, normalized.x * maxYaw, 0f);
        // Frame-rate-independent smoothing: at 60 fps with followSpeed 5, each frame closes about
        // 8% of the gap.
        float blend = 1f - Mathf.Exp(-followSpeed * Time.deltaTime);
        transform.localRotation = Quaternion.Slerp(transform.localRotation, target, blend);
    }
}
