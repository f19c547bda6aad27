using UnityEngine;

/// <summary>
/// 查看钢笔时按住左键拖动即可旋转；离开时钢笔缓缓回到原来的姿态。
/// </summary>
public sealed class DeskPenRotation : MonoBehaviour
{
    [Tooltip("钢笔自身的交互组件；为空时取同一物体上的")]
    public DeskInteractable interactable;
    [Header("拖动手感")]
    [Range(0.05f, 2f), Tooltip("每移动一个屏幕像素转过的角度")] public float degreesPerPixel = 0.35f;
    [Range(0f, 90f), Tooltip("上下翻转的最大角度")] public float maxPitch = 60f;

    private Vector3 restingPosition;
    private Quaternion restingRotation;
    private Vector2 lastPointer;
    private float yaw;
    private float pitch;
    private bool active;
    private bool dragging;

    private void Awake()
    {
        if (interactable == null) interactable = GetComponent<DeskInteractable>();
        if (interactable == null) return;
        restingPosition = interactable.transform.position;
        restingRotation = interactable.transform.rotation;
    }

    public void Begin()
    {
        active = true;
        yaw = 0f;
        pitch = 0f;
    }

    public void StartDrag()
    {
        if (!active) return;
        dragging = true;
        lastPointer = DeskPointer.Position;
    }

    public void End()
    {
        active = false;
        dragging = false;
        if (interactable != null) interactable.ClearExternalBasePose();
    }

    public void ForceEnd()
    {
        End();
        if (interactable == null) return;
        interactable.transform.position = restingPosition;
        interactable.transform.rotation = restingRotation;
    }

    private void Update()
    {
        if (!dragging || interactable == null) return;
        // The drag lasts while the left button stays down; letting go keeps the pen where it is.
        if (!Input.GetMouseButton(0)) { dragging = false; return; }
        var pointer = DeskPointer.Position;
        var delta = pointer - lastPointer;
        lastPointer = pointer;
        yaw -= delta.x * degreesPerPixel;
        pitch = Mathf.Clamp(pitch + delta.y * degreesPerPixel, -maxPitch, maxPitch);
        var rotation = Quaternion.AngleAxis(yaw, Vector3.up) * Quaternion.AngleAxis(pitch, Vector3.right) * restingRotation;
        interactable.SetExternalBasePose(restingPosition, rotation);
    }
}
