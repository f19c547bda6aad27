/*
 * Works as a Cinemachine extension: Update advances a focus progress value and smooths the
 * mouse-look angles. The Finalize-stage callback then blends the camera state toward the focused
 * item's pose and applies the parallax scaled by 1 − t. FocusOn snapshots the item and Update
 * keeps refreshing that snapshot while the item is set. ClearFocus starts the return, and the item
 * is released only once progress is back at rest.
 */
using Cinemachine;
using UnityEngine;

/// <summary>
/// 为 Cinemachine 虚拟相机叠加短距离的鼠标视差，并在需要时把镜头过渡到聚焦物体。
/// 两者都在 Finalize 阶段对相机状态进行修改。
/// </summary>
public sealed class DeskCinemachineParallax : CinemachineExtension
{
    [Range(0f, 10f)] public float maxYaw = 3f;
    [Range(0f, 10f)] public float maxPitch = 2f;
    [Range(0.25f, 2f)] public float sensitivityMultiplier = 1f;
    public bool mouseLookEnabled = true;
    [Min(0.01f)] public float followSpeed = 5f;
    [Min(0.05f)] public float focusDuration = 0.75f;
    [Min(0.05f)] public float returnDuration = 0.65f;
    /// <summary>
    /// 用于采样鼠标位置与近裁剪面的相机；为空时退回主相机。
    /// </summary>
    public Camera outputCamera;

    Vector2 currentAngles;
    DeskInteractable focus;
    Vector3 lastFocusPoint;
    float lastFocusDistance;
    bool lastUseCustomPose;
    Vector3 lastCustomPosition;
    Quaternion lastCustomRotation;
    float focusProgress;
    bool focusRequested;
    /// <summary>
    /// At rest means no focus is requested and the return has finished; complete means focus is
    /// requested and the blend has arrived.
    /// </summary>
    public bool IsAtRest => !focusRequested && focusProgress <= 0.001f;
    public bool IsFocusComplete => focusRequested && focusProgress >= 0.999f;

    public void FocusOn(DeskInteractable item)
    {
        if (item == null) return;
        focus = item;
        // The snapshot lets the callback keep a defined target pose while Update refreshes it
        // every frame.
        lastFocusPoint = item.FocusWorldPoint;
        lastFocusDistance = item.inspectDistance;
        lastUseCustomPose = item.useCustomCameraPose;
        lastCustomPosition = item.customCameraPosition;
        lastCustomRotation = Quaternion.Euler(item.customCameraEulerAngles);
        focusRequested = true;
    }

    public void ClearFocus() { focusRequested = false; }

    void Update()
    {
        if (focus != null)
        {
            lastFocusPoint = focus.FocusWorldPoint;
            lastFocusDistance = focus.inspectDistance;
            lastUseCustomPose = focus.useCustomCameraPose;
            lastCustomPosition = focus.customCameraPosition;
            lastCustomRotation = Quaternion.Euler(focus.customCameraEulerAngles);
        }
        float duration = focusRequested ? focusDuration : returnDuration;
        // Progress moves linearly, so with focusDuration 0.75 it goes from 0 to 1 in 0.75 s, and
        // returnDuration applies on the way back.
        focusProgress = Mathf.MoveTowards(focusProgress, focusRequested ? 1f : 0f, Time.deltaTime / Mathf.Max(0.05f, duration));
        // The item is dropped only after the return finishes, so the return still follows its
        // current pose.
        if (!focusRequested && IsAtRest) focus = null;

        Vector2 target = Vector2.zero;
        Camera sampler = outputCamera != null ? outputCamera : Camera.main;
        // Mouse look only runs at rest; otherwise the target stays zero and the angles ease back
        // to none.
        if (mouseLookEnabled && !focusRequested && IsAtRest && DeskPointer.Available && sampler != null)
        {
            Rect rect = sampler.pixelRect;
            Vector2 mouse = DeskPointer.Position;
            if (rect.width > 0f && rect.height > 0f && rect.Contains(mouse))
            {
                float normalizedX = Mathf.Clamp((mouse.x - rect.xMin) / rect.width * 2f - 1f, -1f, 1f);
                // 鼠标移到画面左侧时，镜头稍微转向左侧。
                target = new Vector2(-Mathf.Clamp((mouse.y - rect.yMin) / rect.height * 2f - 1f, -1f, 1f) * maxPitch,
                    normalizedX * maxYaw) * sensitivityMultiplier;
            }
        }
        float blend = 1f - Mathf.Exp(-followSpeed * Time.deltaTime);
        currentAngles = Vector2.Lerp(currentAngles, target, blend);
    }

    protected override void PostPipelineStageCallback(CinemachineVirtualCameraBase vcam, CinemachineCore.Stage stage,
        ref CameraState state, float deltaTime)
    {
        if (stage != CinemachineCore.Stage.Finalize) return;
        // Smoothstep easing: progress 0.25 gives t ≈ 0.156, and 0.5 gives 0.5.
        float t = focusProgress * focusProgress * (3f - 2f * focusProgress);
        if (t > 0f && lastUseCustomPose)
        {
            state.RawPosition = Vector3.Lerp(state.RawPosition, lastCustomPosition, t);
            state.RawOrientation = Quaternion.Slerp(state.RawOrientation, lastCustomRotation, t);
        }
        else if (t > 0f)
        {
            // Measured from this frame's pipeline position, so the focused pose is recomputed each
            // frame.
            Vector3 toFocus = lastFocusPoint - state.RawPosition;
            float focusDistance = toFocus.magnitude;
            if (focusDistance > 0.001f)
            {
                Vector3 forward = toFocus / focusDistance;
                Camera targetCamera = outputCamera != null ? outputCamera : Camera.main;
                float nearClip = targetCamera != null ? targetCamera.nearClipPlane : 0.3f;
                // Stops at inspectDistance or 72% of the current distance, whichever is shorter,
                // but never nearer than near clip + 0.2; for example, at 2 m away with
                // inspectDistance 1 and near clip 0.3, the result is max(0.5, min(1, 1.44)) = 1.
                float desiredDistance = Mathf.Max(nearClip + 0.2f, Mathf.Min(lastFocusDistance, focusDistance * 0.72f));
                Vector3 focusedPosition = lastFocusPoint - forward * desiredDistance;
                // The shortest rotation from the current forward onto the focus direction keeps
                // the existing roll as far as it can.
                Quaternion focusedOrientation = Quaternion.FromToRotation(state.RawOrientation * Vector3.forward, forward) * state.RawOrientation;
                state.RawPosition = Vector3.Lerp(state.RawPosition, focusedPosition, t);
                state.RawOrientation = Quaternion.Slerp(state.RawOrientation, focusedOrientation, t);
            }
        }
        // The parallax fades with 1 − t: full at rest, none at full focus.
        state.OrientationCorrection = state.OrientationCorrection * Quaternion.Euler(
            currentAngles.x * (1f - t), currentAngles.y * (1f - t), 0f);
    }
}
