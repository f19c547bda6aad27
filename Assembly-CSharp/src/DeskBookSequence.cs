/*
 * Turns a row of book text planes into a staged dissolve and a click-to-leave transition. Awake
 * gives each plane its own dissolve-shader material that copies the plane's texture, tiling and
 * tint, and keeps the original materials for restoring. After Begin, Update raises each plane's
 * `_Reveal` from 0 to 1 in a stagger. Once the last plane is fully shown, its collider turns on,
 * and hovering its opaque pixels raises `_Hover`. A successful TryClickNextScene reverses the
 * stagger, then hands off to DeskSceneTransition.Begin; OnDestroy puts the original materials
 * back.
 */
using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// 书本文字面片依次溶解出现；点击最后一张的不透明区域后依次消散并切换场景。
/// </summary>
public sealed class DeskBookSequence : MonoBehaviour
{
    public DeskInteractable book;
    public Camera viewCamera;
    /// <summary>
    /// Order matters: the index sets each plane's place in the stagger, and only the last entry
    /// becomes clickable and has its texture sampled for hit testing.
    /// </summary>
    public Renderer[] planes = new Renderer[5];
    public MeshCollider nextCollider;
    public Shader dissolveShader;
    public VideoClip transitionVideo;
    public string destinationScene = "Scene_Night";
    [Min(0.05f)] public float nightRevealDuration = 0.8f;
    [Min(0.05f), Tooltip("过场后黑色遮罩淡出的秒数；不包含场景加载等待")] public float nightBlackFadeDuration = 0.3f;
    [Min(0f)] public float firstDelay = 0.25f;
    [Min(0.05f)] public float interval = 0.55f;
    [Min(0.05f)] public float dissolveDuration = 0.75f;
    [Min(0.05f)] public float disappearInterval = 0.35f;
    [Min(0.05f)] public float disappearDuration = 0.6f;
    [Range(0.01f, 0.9f)] public float opaqueThreshold = 0.16f;
    [Range(0.5f, 5f)] public float outlinePixels = 2f;
    public Color outlineColor = new Color(1f, 0.78f, 0.35f, 1f);

    /// <summary>
    /// These three arrays run parallel to planes; a slot stays null or false when that plane was
    /// skipped in Awake.
    /// </summary>
    Material[] animatedMaterials;
    Material[] originalMaterials;
    bool[] originallyEnabled;
    Texture2D readableNextTexture;
    /// <summary>
    /// True only when readableNextTexture was created here, so OnDestroy never destroys a texture
    /// asset it did not make.
    /// </summary>
    bool ownsReadableTexture;
    Vector2 nextTextureScale = Vector2.one;
    Vector2 nextTextureOffset;
    float elapsed;
    float hoverAmount;
    bool active;
    /// <summary>
    /// Latches true once the last plane's reveal reaches 0.999; only Begin, Hide or a successful
    /// click clear it.
    /// </summary>
    bool ready;
    bool disappearing;
    float disappearElapsed;
    public bool IsDisappearing => disappearing;

    void Awake()
    {
        if (book == null) book = GetComponent<DeskInteractable>();
        if (viewCamera == null) viewCamera = Camera.main;
        // If the shader cannot be found, every plane is skipped below, so no material animates and
        // clicking never succeeds.
        if (dissolveShader == null) dissolveShader = Shader.Find("Desk/BookDissolve");
        if (planes == null) planes = new Renderer[0];
        animatedMaterials = new Material[planes.Length];
        originalMaterials = new Material[planes.Length];
        originallyEnabled = new bool[planes.Length];
        for (int i = 0; i < planes.Length; i++)
        {
            Renderer renderer = planes[i];
            if (renderer == null) continue;
            Material source = renderer.sharedMaterial;
            // A skipped plane keeps its own material and enabled state, and its originalMaterials
            // slot stays null, so OnDestroy leaves it untouched.
            if (source == null || dissolveShader == null) continue;
            originalMaterials[i] = source;
            originallyEnabled[i] = renderer.enabled;
            Texture sourceTexture = source.HasProperty("_BaseMap") ? source.GetTexture("_BaseMap") : null;
            if (sourceTexture == null && source.HasProperty("_MainTex")) sourceTexture = source.GetTexture("_MainTex");
            if (sourceTexture == null) { Debug.LogWarning("书本文字面片没有找到透明贴图：" + renderer.name, renderer); continue; }
            Material material = new Material(dissolveShader) { name = source.name + " (书本溶解)", renderQueue = source.renderQueue };
            material.SetTexture("_MainTex", sourceTexture);
            // Reads tiling from the same property the texture came from, so a material whose
            // `_BaseMap` slot exists but is empty uses `_MainTex` scale and offset.
            string textureProperty = source.HasProperty("_BaseMap") && source.GetTexture("_BaseMap") != null ? "_BaseMap" : "_MainTex";
            Vector2 scale = source.GetTextureScale(textureProperty);
            Vector2 offset = source.GetTextureOffset(textureProperty);
            material.SetTextureScale("_MainTex", scale);
            material.SetTextureOffset("_MainTex", offset);
            Color tint = source.HasProperty("_BaseColor") ? source.GetColor("_BaseColor") : (source.HasProperty("_Color") ? source.GetColor("_Color") : Color.white);
            material.SetColor("_Tint", tint);
            material.SetColor("_OutlineColor", outlineColor);
            material.SetFloat("_OutlinePixels", outlinePixels);
            material.SetFloat("_AlphaCutoff", opaqueThreshold);
            material.SetFloat("_Reveal", 0f);
            material.SetFloat("_Hover", 0f);
            renderer.material = material;
            // The plane is enabled whatever its earlier state; that earlier state is kept in
            // originallyEnabled for restoring.
            renderer.enabled = true;
            animatedMaterials[i] = material;
            // If the last plane is null or skipped, no readable texture is prepared, so
            // IsPointerOnOpaqueArtwork always returns false and the scene change cannot be
            // clicked.
            if (i == planes.Length - 1)
            {
                nextTextureScale = scale;
                nextTextureOffset = offset;
                PrepareReadableTexture(sourceTexture);
            }
        }
        if (nextCollider != null) nextCollider.enabled = false;
    }

    public void Begin()
    {
        // Resets every flag and timer, so calling Begin again restarts the reveal from nothing,
        // including during a fade-out.
        active = true; elapsed = 0f; hoverAmount = 0f; ready = false; disappearing = false; disappearElapsed = 0f;
        if (nextCollider != null) nextCollider.enabled = false;
        foreach (Material material in animatedMaterials)
        {
            if (material == null) continue;
            material.SetFloat("_Reveal", 0f); material.SetFloat("_Hover", 0f);
        }
    }

    public void Hide()
    {
        active = false; ready = false; disappearing = false; elapsed = 0f; hoverAmount = 0f;
        if (nextCollider != null) nextCollider.enabled = false;
        // animatedMaterials is only allocated in Awake, so this guard covers a call that arrives
        // before it.
        if (animatedMaterials == null) return;
        foreach (Material material in animatedMaterials)
        {
            if (material == null) continue;
            material.SetFloat("_Reveal", 0f); material.SetFloat("_Hover", 0f);
        }
    }

    public bool TryClickNextScene()
    {
        // Refuses clicks until the reveal is finished, during a fade-out, or off the opaque
        // artwork; DeskSceneTransition.Prepare runs once here, and the transition itself starts
        // only when the fade-out ends.
        if (!active || !ready || disappearing || !IsPointerOnOpaqueArtwork()) return false;
        disappearing = true;
        DeskSceneTransition.Prepare(transitionVideo, destinationScene);
        disappearElapsed = 0f; ready = false; hoverAmount = 0f;
        if (nextCollider != null) nextCollider.enabled = false;
        return true;
    }

    void Update()
    {
        if (!active || animatedMaterials == null) return;
        if (disappearing)
        {
            disappearElapsed += Time.deltaTime;
            for (int i = 0; i < animatedMaterials.Length; i++)
            {
                if (animatedMaterials[i] == null) continue;
                // Each plane fades out in turn: with interval 0.35 and duration 0.6, plane 2
                // starts at 0.7 s and is gone at 1.3 s, since `_Reveal` runs from 1 down to 0.
                float local = Mathf.Clamp01((disappearElapsed - i * disappearInterval) / Mathf.Max(0.05f, disappearDuration));
                animatedMaterials[i].SetFloat("_Reveal", 1f - local); animatedMaterials[i].SetFloat("_Hover", 0f);
            }
            // With five planes at the defaults this is 4 × 0.35 + 0.6 = 2.0 s; clearing active
            // afterwards stops Update, so DeskSceneTransition.Begin is called once.
            float total = Mathf.Max(0, animatedMaterials.Length - 1) * disappearInterval + Mathf.Max(0.05f, disappearDuration);
            if (disappearElapsed >= total)
            {
                active = false;
                DeskSceneTransition.Begin(transitionVideo, destinationScene, nightRevealDuration, nightBlackFadeDuration > 0f ? nightBlackFadeDuration : 0.3f);
            }
            return;
        }
        elapsed += Time.deltaTime;
        for (int i = 0; i < animatedMaterials.Length; i++)
        {
            if (animatedMaterials[i] == null) continue;
            // At the defaults, plane 4 starts at 0.25 + 4 × 0.55 = 2.45 s and finishes at 3.2 s,
            // which is when ready turns true.
            float local = Mathf.Clamp01((elapsed - firstDelay - i * interval) / Mathf.Max(0.05f, dissolveDuration));
            animatedMaterials[i].SetFloat("_Reveal", local);
            if (i == animatedMaterials.Length - 1 && local >= 0.999f) ready = true;
        }
        if (nextCollider != null) nextCollider.enabled = ready;
        bool hovering = ready && IsPointerOnOpaqueArtwork();
        // Moves at 6 units per second, so hover fades fully in or out in about 0.17 s; only the
        // last plane receives it.
        hoverAmount = Mathf.MoveTowards(hoverAmount, hovering ? 1f : 0f, Time.deltaTime * 6f);
        if (animatedMaterials.Length > 0 && animatedMaterials[animatedMaterials.Length - 1] != null)
            animatedMaterials[animatedMaterials.Length - 1].SetFloat("_Hover", hoverAmount);
    }

    bool IsPointerOnOpaqueArtwork()
    {
        // Needs the collider enabled, which Update ties to ready, so hit testing is off until the
        // reveal completes.
        if (viewCamera == null || nextCollider == null || !nextCollider.enabled || readableNextTexture == null) return false;
        if (!DeskPointer.Available || !viewCamera.pixelRect.Contains(DeskPointer.Position)) return false;
        Ray ray = viewCamera.ScreenPointToRay(DeskPointer.Position);
        if (!nextCollider.Raycast(ray, out RaycastHit hit, 100f)) return false;
        Vector2 uv = hit.textureCoord;
        // Applies the material's tiling to the mesh UV so the sample matches the texel that is
        // drawn; results outside 0–1 count as a miss rather than wrapping.
        uv = Vector2.Scale(uv, nextTextureScale) + nextTextureOffset;
        if (uv.x < 0f || uv.x > 1f || uv.y < 0f || uv.y > 1f) return false;
        // Uses the same threshold as the shader's `_AlphaCutoff`, so only pixels that pass the
        // cutoff accept hover and click.
        return readableNextTexture.GetPixelBilinear(uv.x, uv.y).a >= opaqueThreshold;
    }

    void PrepareReadableTexture(Texture texture)
    {
        // A CPU-readable Texture2D is used directly and is not owned.
        if (texture is Texture2D originalTexture && originalTexture.isReadable) { readableNextTexture = originalTexture; return; }
        // Otherwise the texture is blitted into a 512×512 target and read back; normalized UVs
        // still line up after the resize. The previous active target is saved so the finally block
        // can restore it and release the temporary one even if the readback throws.
        RenderTexture temporary = RenderTexture.GetTemporary(512, 512, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB);
        RenderTexture previous = RenderTexture.active;
        try
        {
            Graphics.Blit(texture, temporary);
            RenderTexture.active = temporary;
            readableNextTexture = new Texture2D(512, 512, TextureFormat.RGBA32, false, true);
            readableNextTexture.ReadPixels(new Rect(0, 0, 512, 512), 0, 0);
            readableNextTexture.Apply(false, false);
            ownsReadableTexture = true;
        }
        finally { RenderTexture.active = previous; RenderTexture.ReleaseTemporary(temporary); }
    }

    void OnDestroy()
    {
        // Restores each replaced plane's shared material and enabled flag, then destroys the
        // materials made in Awake.
        if (planes != null && originalMaterials != null)
        {
            for (int i = 0; i < planes.Length && i < originalMaterials.Length; i++)
            {
                if (planes[i] == null || originalMaterials[i] == null) continue;
                planes[i].sharedMaterial = originalMaterials[i];
                planes[i].enabled = originallyEnabled[i];
            }
        }
        if (animatedMaterials != null)
            foreach (Material material in animatedMaterials) if (material != null) Destroy(material);
        if (ownsReadableTexture && readableNextTexture != null) Destroy(readableNextTexture);
    }
}
