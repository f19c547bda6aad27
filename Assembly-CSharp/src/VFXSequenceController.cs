/*
 * Plays a list of VisualEffects as a staged sequence, fading each one's named float from 0 to 1 in
 * list order and back to 0, in reverse order by default. The list is filled from child components
 * when it is empty. TriggerFromZone starts AppearSequence or DisappearSequence depending on
 * whether the set is shown. Each sequence launches one FadeSingle coroutine per entry, waits for
 * all of them, then updates state and replays a trigger that arrived mid-animation. ResetAll stops
 * the tracked coroutines and hides every effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.VFX;

/// <summary>
/// VFX 序列分段出现/消散控制器
/// 支持自动查找子物体上的VFX（不依赖Inspector列表）
/// </summary>
public class VFXSequenceController : MonoBehaviour
{
    [Header("═══ 按键设置 ═══")]
    [Tooltip("触发按键")]
    public KeyCode triggerKey = KeyCode.Alpha1;

    [Tooltip("取消勾选后，只通过剧情触发区或外部调用触发")]
    public bool enableKeyboardShortcut = true;

    // ==================== VFX 列表 ====================

    [Header("═══ 特效列表（按出现顺序排列）═══")]
    public List<VFXEntry> vfxList = new List<VFXEntry>();

    // ==================== 出现动画 ====================

    [Header("═══ 出现动画 ═══")]
    [Tooltip("每个特效淡入时长（秒）")]
    public float fadeInDuration = 2f;

    [Tooltip("每个特效之间的间隔时间（秒）")]
    public float stepInterval = 0.5f;

    // ==================== 消散动画 ====================

    [Header("═══ 消散动画 ═══")]
    [Tooltip("消散时是否倒序（最后出现的先消散）")]
    public bool reverseOnFadeOut = true;

    [Tooltip("每个特效淡出时长（秒）")]
    public float fadeOutDuration = 1.5f;

    [Tooltip("消散时每个特效之间的间隔时间（秒）")]
    public float fadeOutStepInterval = 0.3f;

    // ==================== 缓动 ====================

    [Header("═══ 缓动设置 ═══")]
    [Tooltip("SmoothStep=平滑, Linear=线性, EaseIn=先慢后快, EaseOut=先快后慢")]
    public EasingType easingType = EasingType.SmoothStep;

    private bool _isAppeared = false;
    private bool _isAnimating = false;
    /// <summary>
    /// Flipped per trigger during an animation; RunQueuedToggle fires once if it is set at the end,
    /// so an even number of presses does nothing.
    /// </summary>
    private bool _toggleAfterAnimation;
    private Coroutine _sequenceCoroutine;

    // ==================== Start ====================

    void Start()
    {
        // Entries are resolved before hiding, so auto-found effects are also stopped and zeroed at
        // start.
        EnsureEntries();

        foreach (var entry in vfxList)
        {
            if (entry.vfx == null) continue;
            entry.vfx.Stop();
            entry.vfx.SetFloat(entry.fadeParamName, 0f);
            entry.currentFade = 0f;
        }
    }

    void EnsureEntries()
    {
        // 如果列表为空，自动查找子物体上的VFX
        if (vfxList == null)
        {
            vfxList = new List<VFXEntry>();
        }

        // Only an empty list is filled, so any Inspector entries suppress the search; entries
        // found here use the default "Fade" name and no delay.
        if (vfxList.Count == 0)
        {
            VisualEffect[] found = GetComponentsInChildren<VisualEffect>(true);
            foreach (var vfx in found)
            {
                vfxList.Add(new VFXEntry { vfx = vfx });
            }
            Debug.Log("[VFXSeq] 自动找到 " + found.Length + " 个特效");
        }
    }

    // ==================== 输入 ====================

    void Update()
    {
        if (enableKeyboardShortcut && Input.GetKeyDown(triggerKey))
        {
            TriggerFromZone();
        }
    }

    public void TriggerFromZone()
    {
        EnsureEntries();

        // EnsureEntries creates the list, so this only catches the case where no child
        // VisualEffect exists.
        if (vfxList == null || vfxList.Count == 0)
        {
            Debug.LogWarning("VFXSequenceController 没有可播放的特效。请检查 VFX List。", this);
            return;
        }

        if (_isAnimating)
        {
            _toggleAfterAnimation = !_toggleAfterAnimation;
            return;
        }

        if (!_isAppeared)
        {
            _sequenceCoroutine = StartCoroutine(AppearSequence());
        }
        else
        {
            _sequenceCoroutine = StartCoroutine(DisappearSequence());
        }
    }

    // ==================== 出现 ====================

    IEnumerator AppearSequence()
    {
        _isAnimating = true;
        Debug.Log("[VFXSeq] ▶ 开始出现序列");

        for (int i = 0; i < vfxList.Count; i++)
        {
            VFXEntry entry = vfxList[i];
            if (entry.vfx == null) continue;

            // The delay pauses the whole sequence, so it also pushes back every later entry.
            if (entry.appearDelay > 0)
            {
                yield return new WaitForSeconds(entry.appearDelay);
            }

            entry.runningCoroutine = StartCoroutine(
                FadeSingle(entry, 0f, 1f, fadeInDuration)
            );

            // There is no wait after the final entry; with three entries, no delays and a 0.5 s
            // interval, the last fade starts at 1.0 s and ends at 3.0 s.
            if (i < vfxList.Count - 1 && stepInterval > 0)
            {
                yield return new WaitForSeconds(stepInterval);
            }
        }

        // Completion waits on every stored fade, so state changes only when the slowest one has
        // finished.
        foreach (var entry in vfxList)
        {
            if (entry.runningCoroutine != null)
            {
                yield return entry.runningCoroutine;
            }
        }

        _isAppeared = true;
        _isAnimating = false;
        Debug.Log("[VFXSeq] ✓ 全部出现完毕");

        RunQueuedToggle();
    }

    // ==================== 消散 ====================

    IEnumerator DisappearSequence()
    {
        _isAnimating = true;
        Debug.Log("[VFXSeq] ◀ 开始消散序列");

        // Indices are built on every run, so reverseOnFadeOut can change between sequences.
        List<int> indices = new List<int>();
        for (int i = 0; i < vfxList.Count; i++)
        {
            indices.Add(i);
        }

        if (reverseOnFadeOut)
        {
            indices.Reverse();
        }

        foreach (int idx in indices)
        {
            VFXEntry entry = vfxList[idx];
            if (entry.vfx == null) continue;

            entry.runningCoroutine = StartCoroutine(
                FadeSingle(entry, 1f, 0f, fadeOutDuration)
            );

            // Unlike the appear side, this also waits after the last entry before the completion
            // check.
            if (fadeOutStepInterval > 0)
            {
                yield return new WaitForSeconds(fadeOutStepInterval);
            }
        }

        foreach (var entry in vfxList)
        {
            if (entry.runningCoroutine != null)
            {
                yield return entry.runningCoroutine;
            }
        }

        _isAppeared = false;
        _isAnimating = false;
        Debug.Log("[VFXSeq] ✓ 全部消散完毕");

        RunQueuedToggle();
    }

    void RunQueuedToggle()
    {
        if (!_toggleAfterAnimation) return;
        _toggleAfterAnimation = false;
        TriggerFromZone();
    }

    // ==================== 单个特效淡化 ====================

    IEnumerator FadeSingle(VFXEntry entry, float from, float to, float duration)
    {
        // Only fade-ins call Play; fade-outs start from 1 whatever currentFade holds.
        if (to > from)
        {
            entry.vfx.Play();
        }

        float elapsed = 0f;
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            // Clamping keeps the last in-loop step at exactly t = 1 when elapsed overshoots the
            // duration.
            float t = Mathf.Clamp01(elapsed / duration);

            float eased = ApplyEasing(t);

            float fadeValue = Mathf.Lerp(from, to, eased);
            entry.currentFade = fadeValue;
            entry.vfx.SetFloat(entry.fadeParamName, fadeValue);

            yield return null;
        }

        entry.currentFade = to;
        entry.vfx.SetFloat(entry.fadeParamName, to);
        // Stop follows a fade-out, after the final 0 is written.
        if (to < from)
        {
            entry.vfx.Stop();
        }
    }

    // ==================== 缓动 ====================

    float ApplyEasing(float t)
    {
        // At t = 0.5, SmoothStep and Linear give 0.5, EaseIn 0.25 and EaseOut 0.75; Linear falls
        // to the default branch.
        switch (easingType)
        {
            case EasingType.SmoothStep:
                return t * t * (3f - 2f * t);
            case EasingType.EaseIn:
                return t * t;
            case EasingType.EaseOut:
                return 1f - (1f - t) * (1f - t);
            default:
                return t;
        }
    }

    // ==================== 工具 ====================

    [System.Serializable]
    public class VFXEntry
    {
        [Tooltip("VFX特效组件")]
        public VisualEffect vfx;

        [Tooltip("Fade参数名，默认Fade")]
        public string fadeParamName = "Fade";

        [Tooltip("这个特效在序列中延迟出现的时间（秒）")]
        public float appearDelay = 0f;

        [HideInInspector] public float currentFade = 0f;
        /// <summary>
        /// Last FadeSingle started for this entry, kept so sequences can wait on it and ResetAll
        /// can stop it.
        /// </summary>
        [HideInInspector] public Coroutine runningCoroutine;
    }

    public enum EasingType
    {
        SmoothStep,
        Linear,
        EaseIn,
        EaseOut
    }

    /// <summary>
    /// Stops the tracked sequence and entry fades, then forces every effect to fade 0 and stopped,
    /// and clears all state flags so the next trigger appears.
    /// </summary>
    public void ResetAll()
    {
        if (_sequenceCoroutine != null)
            StopCoroutine(_sequenceCoroutine);

        foreach (var entry in vfxList)
        {
            if (entry.runningCoroutine != null)
                StopCoroutine(entry.runningCoroutine);

            if (entry.vfx == null) continue;
            entry.vfx.Stop();
            entry.vfx.SetFloat(entry.fadeParamName, 0f);
            entry.currentFade = 0f;
        }
        _isAppeared = false;
        _isAnimating = false;
        _toggleAfterAnimation = false;
    }
}
