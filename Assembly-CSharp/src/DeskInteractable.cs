/*
 * Makes a scene object react to hover and inspection. While it is hovered and not selected, it
 * eases upward and fades in an outline. BeginInspect and CloseInspect switch the selected state,
 * and each real switch fires onOpened or onClosed once. Each frame, Update eases the transform
 * toward a base pose: the one captured in Awake, or one set through SetExternalBasePose, which
 * wins until cleared. The outline is built on first hover as three hidden child copies of each
 * enabled mesh renderer, and Update drives their visibility and colour alpha.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 场景中的小物件。它像一张“可点击卡片”：抬高、描边并发出 onOpened 的清晰回调。
/// </summary>
public sealed class DeskInteractable : MonoBehaviour
{
    [Header("悬停时轻轻抬起")]
    [Min(0f)] public float hoverLift = 0.015f;
    [Min(0.01f)] public float motionSpeed = 8f;

    [Header("沿模型外形的亮边（屏幕像素）")]
    [Range(0.5f, 8f)] public float outlinePixels = 2f;
    public Color outlineColor = new Color(1f, 0.78f, 0.35f, 1f);
    /// <summary>未指定时按名称查找描边 Shader。</summary>
    public Shader maskShader;
    /// <summary>
    /// If left empty, BuildOutline looks the shader up by name, as it does for maskShader; both
    /// must resolve or no outline is built.
    /// </summary>
    public Shader edgeShader;

    [Header("镜头靠近时与物体保持的距离")]
    [Min(0.1f)] public float inspectDistance = 0.8f;
    /// <summary>沿本物体当前朝向的局部坐标。</summary>
    public Vector3 inspectLocalPoint;
    /// <summary>启用后，点击此物体的摄像机会进入这个机位。</summary>
    public bool useCustomCameraPose;
    public Vector3 customCameraPosition;
    public Vector3 customCameraEulerAngles;

    [Header("查看时使用的道具灯光名称")]
    public string lightGroupName;

    [Header("可连接后续文字或 UI")]
    public UnityEvent onOpened;
    public UnityEvent onClosed;

    private Vector3 restingWorldPosition;
    private Quaternion restingWorldRotation;
    private bool hasExternalBasePose;
    private Vector3 externalBasePosition;
    private Quaternion externalBaseRotation;
    private bool hovered;
    private bool selected;
    /// <summary>
    /// Set before the shader check, so a build that fails is not tried again on later hovers.
    /// </summary>
    private bool outlineBuilt;
    /// <summary>
    /// Moves between 0 and 1 at 5 per second, so a full fade takes 0.2 s; it scales the alpha of
    /// both edge colours.
    /// </summary>
    private float outlineAlpha;
    private Material maskMaterial;
    private Material softMaterial;
    private Material edgeMaterial;
    private readonly List<MeshRenderer> outlineRenderers = new List<MeshRenderer>();

    public Vector3 FocusWorldPoint => transform.TransformPoint(inspectLocalPoint);

    public void SetExternalBasePose(Vector3 position, Quaternion rotation)
    {
        hasExternalBasePose = true;
        externalBasePosition = position;
        externalBaseRotation = rotation;
    }

    public void ClearExternalBasePose()
    {
        hasExternalBasePose = false;
    }

    private void Awake()
    {
        restingWorldPosition = transform.position;
        restingWorldRotation = transform.rotation;
    }

    private void OnDestroy()
    {
        if (maskMaterial != null) Destroy(maskMaterial);
        if (softMaterial != null) Destroy(softMaterial);
        if (edgeMaterial != null) Destroy(edgeMaterial);
    }

    public void SetHovered(bool value)
    {
        // Hover is refused while selected, so lift and outline stay off during inspection.
        hovered = value && !selected;
        if (hovered && !outlineBuilt) BuildOutline();
    }

    public void BeginInspect()
    {
        if (selected) return;
        selected = true;
        hovered = false;
        onOpened?.Invoke();
    }

    public void CloseInspect()
    {
        if (!selected) return;
        selected = false;
        onClosed?.Invoke();
    }

    private void Update()
    {
        var basePosition = hasExternalBasePose ? externalBasePosition : restingWorldPosition;
        // The lift is added to whichever base pose is active.
        var targetPosition = basePosition + (hovered && !selected ? Vector3.up * hoverLift : Vector3.zero);
        var targetRotation = hasExternalBasePose ? externalBaseRotation : restingWorldRotation;
        // Smoothing that does not depend on frame rate: with motionSpeed 8 and a 60 fps frame
        // (deltaTime about 0.0167), t = 1 - e^-0.133 ≈ 0.125, so each frame covers about 12.5% of
        // the remaining gap.
        var t = 1f - Mathf.Exp(-motionSpeed * Time.deltaTime);
        transform.position = Vector3.Lerp(transform.position, targetPosition, t);
        transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, t);

        outlineAlpha = Mathf.MoveTowards(outlineAlpha, hovered && !selected ? 1f : 0f, Time.deltaTime * 5f);
        // Copies are disabled once alpha is effectively zero, so a faded outline is not drawn at
        // all.
        var visible = outlineAlpha > 0.001f;
        foreach (var renderer in outlineRenderers)
            if (renderer != null) renderer.enabled = visible;
        // The soft pass gets 22% of the colour alpha and the edge pass 95%; at full fade with the
        // default alpha of 1, that is 0.22 and 0.95.
        if (softMaterial != null)
            softMaterial.SetColor("_OutlineColor", WithAlpha(outlineColor, outlineAlpha * 0.22f));
        if (edgeMaterial != null)
            edgeMaterial.SetColor("_OutlineColor", WithAlpha(outlineColor, outlineAlpha * 0.95f));
    }

    private static Color WithAlpha(Color color, float alpha)
    {
        // Multiplies rather than replaces, so the colour's own alpha still caps the result.
        color.a *= alpha;
        return color;
    }

    private void BuildOutline()
    {
        outlineBuilt = true;
        var maskShaderToUse = maskShader != null ? maskShader : Shader.Find("Desk/OutlineMask");
        var edgeShaderToUse = edgeShader != null ? edgeShader : Shader.Find("Desk/OutlineEdge");
        if (maskShaderToUse == null || edgeShaderToUse == null)
        {
            Debug.LogWarning("书桌描边 Shader 未找到。请重新运行‘配置当前 desk 场景’。", this);
            return;
        }
        // Queues 2990 to 2992 draw the mask first, then the soft pass, then the edge.
        maskMaterial = new Material(maskShaderToUse) { renderQueue = 2990 };
        softMaterial = new Material(edgeShaderToUse) { renderQueue = 2991 };
        edgeMaterial = new Material(edgeShaderToUse) { renderQueue = 2992 };
        // The soft pass is 2.7 times wider: with outlinePixels 2 it is 5.4 pixels against 2.
        softMaterial.SetFloat("_OutlinePixels", outlinePixels * 2.7f);
        edgeMaterial.SetFloat("_OutlinePixels", outlinePixels);

        foreach (var renderer in GetComponentsInChildren<MeshRenderer>(true))
        {
            var filter = renderer.GetComponent<MeshFilter>();
            // Renderers that are disabled at build time, or have no mesh, get no outline copies.
            if (!renderer.enabled || filter == null || filter.sharedMesh == null) continue;
            CreateOutlineCopy(renderer, filter.sharedMesh, maskMaterial, "__DeskOutlineMask");
            CreateOutlineCopy(renderer, filter.sharedMesh, softMaterial, "__DeskOutlineSoft");
            CreateOutlineCopy(renderer, filter.sharedMesh, edgeMaterial, "__DeskOutlineEdge");
        }
    }

    private void CreateOutlineCopy(MeshRenderer source, Mesh mesh, Material material, string copyName)
    {
        var copy = new GameObject(copyName);
        copy.transform.SetParent(source.transform, false);
        copy.AddComponent<MeshFilter>().sharedMesh = mesh;
        var renderer = copy.AddComponent<MeshRenderer>();
        var slotCount = Mathf.Max(1, mesh.subMeshCount);
        var materials = new Material[slotCount];
        for (var i = 0; i < slotCount; i++) materials[i] = material;
        renderer.sharedMaterials = materials;
        renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        renderer.receiveShadows = false;
        renderer.enabled = false;
        var block = new MaterialPropertyBlock();
        // The property block gives each copy its own mesh's object-space bounds centre while the
        // materials stay shared.
        block.SetVector("_OutlineCenterOS", mesh.bounds.center);
        renderer.SetPropertyBlock(block);
        outlineRenderers.Add(renderer);
    }
}
