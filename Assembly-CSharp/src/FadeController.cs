/*
 * Shows and hides a VisualEffect by animating its "Fade" float between 0 and 1, starting the
 * effect before a fade-in and stopping it after a fade-out. TriggerFromZone, reached through the 1
 * key when the shortcut is enabled or called from outside, starts an AnimateFade coroutine in the
 * direction opposite to the current state. Presses that arrive during an animation are only
 * recorded and replayed when it ends. ResetFromZone cancels everything and returns to hidden.
 */
using UnityEngine;
using UnityEngine.VFX;
using System.Collections;

public class FadeController : MonoBehaviour
{
    [Header("绑定VFX")]
    public VisualEffect vfx;

    [Tooltip("取消勾选后，只通过剧情触发区或外部调用触发")]
    public bool enableKeyboardShortcut = true;

    [Header("动画参数")]
    public float fadeInDuration = 2f;   // 淡入时长（渐变显示）
    public float fadeOutDuration = 1.5f;  // 淡出时长（渐变消散）

    private bool _isAppeared = false;    // 当前是否已显现
    private bool _isAnimating = false;   // 是否正在播放动画
    /// <summary>
    /// Flipped on each trigger during an animation, so two presses cancel out and an odd count runs
    /// one reverse fade afterwards.
    /// </summary>
    private bool _toggleAfterAnimation;
    private float _currentFade = 0f;

    void Start()
    {
        if (vfx == null)
        {
            vfx = GetComponent<VisualEffect>();
        }

        if (vfx == null)
        {
            vfx = GetComponentInChildren<VisualEffect>(true);
        }

        if (vfx == null)
        {
            Debug.LogWarning("FadeController 未找到 VisualEffect，请在 Inspector 指定 VFX。", this);
            return;
        }

        // 初始时隐藏特效
        vfx.SetFloat("Fade", 0f);
        vfx.Stop();
    }

    void Update()
    {
        if (enableKeyboardShortcut && Input.GetKeyDown(KeyCode.Alpha1))
        {
            TriggerFromZone();
        }
    }

    public void TriggerFromZone()
    {
        if (vfx == null)
        {
            vfx = GetComponentInChildren<VisualEffect>(true);
            if (vfx == null)
            {
                return;
            }
        }

        if (_isAnimating)
        {
            _toggleAfterAnimation = !_toggleAfterAnimation;
            return;
        }

        if (!_isAppeared)
        {
            StartCoroutine(AnimateFade(0f, 1f, fadeInDuration));
        }
        else
        {
            StartCoroutine(AnimateFade(1f, 0f, fadeOutDuration));
        }
    }

    public void ResetFromZone()
    {
        StopAllCoroutines();
        _isAppeared = false;
        _isAnimating = false;
        _toggleAfterAnimation = false;
        _currentFade = 0f;

        if (vfx != null)
        {
            vfx.SetFloat("Fade", 0f);
            vfx.Stop();
        }
    }

    IEnumerator AnimateFade(float from, float to, float duration)
    {
        _isAnimating = true;
        if (to > from)
        {
            vfx.Play();
        }

        float elapsed = 0f;
        // With a zero or negative duration the loop is skipped and the value jumps straight to the
        // target below.
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float t = Mathf.Clamp01(elapsed / duration);

            // 缓动曲线（SmoothStep，更自然）
            float smoothT = t * t * (3f - 2f * t);

            // SmoothStep easing: at t = 0.5 the fade is 0.5, at t = 0.25 it is about 0.16.
            _currentFade = Mathf.Lerp(from, to, smoothT);
            vfx.SetFloat("Fade", _currentFade);

            yield return null;
        }

        // 确保最终值精确到达终点
        vfx.SetFloat("Fade", to);

        if (to < from)
        {
            // 淡出完毕后停止特效
            vfx.Stop();
        }

        // State flips only once the fade completes; until then _isAnimating makes TriggerFromZone
        // queue rather than start.
        _isAppeared = (to >= 1f);
        _isAnimating = false;

        if (_toggleAfterAnimation)
        {
            _toggleAfterAnimation = false;
            TriggerFromZone();
        }
    }
}
