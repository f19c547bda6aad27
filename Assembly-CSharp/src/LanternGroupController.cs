/*
 * Treats the Lights under each direct child as one lantern group and gives each group its own
 * Perlin flicker, scaled by a per-group fade multiplier. Update reads that multiplier every frame
 * and applies color and intensity. TriggerFromZone flips on/off and starts a sequence coroutine
 * that launches FadeGroup coroutines, which change the multiplier over time. Turning on lights the
 * groups one by one, while turning off dims them all at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LanternGroupController : MonoBehaviour
{
    [Header("=== 开关按键 ===")]
    public KeyCode toggleKey = KeyCode.L;
    [Tooltip("取消勾选后，只通过剧情触发区或外部调用触发")]
    public bool enableKeyboardShortcut = true;

    [Header("=== 统一颜色调整 ===")]
    [Tooltip("在这里统一修改所有灯笼的光颜色，运行时也能实时生效")]
    public Color lanternColor = new Color(1f, 0.2f, 0f, 1f);

    [Header("=== 亮度与闪烁 ===")]
    public float minIntensity = 0.8f;
    public float maxIntensity = 1.5f;
    public float flickerSpeed = 1.5f;

    [Header("=== 过渡动画时间 ===")]
    [Tooltip("关灯时，所有灯笼一起慢慢熄灭所需的时间")]
    public float fadeOutTime = 2f;

    [Tooltip("开灯时，单个灯笼慢慢亮起所需的时间")]
    public float fadeInTime = 1.5f;

    [Tooltip("逐个开灯的间隔时间（比如隔0.3秒亮下一个）")]
    public float turnOnDelay = 0.3f;

    private List<LanternGroup> lanternGroups = new List<LanternGroup>();
    private bool isLightOn = true; // 假设默认是亮着的
    private Coroutine transitionCoroutine; // 记录当前运行的动画，防止冲突

    void Start()
    {
        foreach (Transform child in transform)
        {
            Light[] childLights = child.GetComponentsInChildren<Light>(true);
            if (childLights.Length > 0)
            {
                LanternGroup group = new LanternGroup();
                group.lights = childLights;
                // Separate offsets sample different parts of the noise field, so the groups
                // flicker out of step.
                group.randomOffset = Random.Range(0f, 10000f);
                group.fadeMultiplier = 1f; // 默认全亮
                lanternGroups.Add(group);
            }
        }
    }

    void Update()
    {
        if (enableKeyboardShortcut && Input.GetKeyDown(toggleKey))
        {
            TriggerFromZone();
        }

        // 每帧更新每个组的闪烁效果（乘以当前的渐变系数）
        foreach (var group in lanternGroups)
        {
            // Groups faded to about zero have their Light components disabled rather than left at
            // near-zero intensity.
            if (group.fadeMultiplier <= 0.001f)
            {
                SetGroupLightsEnabled(group, false);
                continue;
            }

            SetGroupLightsEnabled(group, true);

            float noise = Mathf.PerlinNoise(Time.time * flickerSpeed + group.randomOffset, group.randomOffset);
            // Noise in the 0–1 range picks an intensity between min and max; with defaults, noise
            // 0.5 at fade 0.5 gives 1.15 × 0.5 = 0.575.
            float currentIntensity = Mathf.Lerp(minIntensity, maxIntensity, noise) * group.fadeMultiplier;

            foreach (var l in group.lights)
            {
                if (l != null)
                {
                    l.color = lanternColor;
                    l.intensity = currentIntensity;
                }
            }
        }
    }

    // --- 协程控制渐变 ---
    public void TriggerFromZone()
    {
        // isLightOn starts true, so the first trigger turns the lanterns off.
        isLightOn = !isLightOn; // 切换状态

        // 如果有正在进行的动画，先停掉，防止操作冲突
        if (transitionCoroutine != null)
        {
            // Stops the per-group FadeGroup coroutines too, so an older fade can't overwrite
            // fadeMultiplier after the new one; each new fade starts from the current value.
            StopAllCoroutines();
        }

        if (isLightOn)
        {
            transitionCoroutine = StartCoroutine(TurnOnSequence());
        }
        else
        {
            transitionCoroutine = StartCoroutine(TurnOffSequence());
        }
    }

    public void ResetFromZone()
    {
        StopAllCoroutines();
        transitionCoroutine = null;
        isLightOn = false;

        foreach (var group in lanternGroups)
        {
            group.fadeMultiplier = 0f;
            SetGroupLightsEnabled(group, false);
        }
    }

    private void SetGroupLightsEnabled(LanternGroup group, bool enabled)
    {
        foreach (var l in group.lights)
        {
            if (l != null && l.enabled != enabled)
            {
                l.enabled = enabled;
            }
        }
    }

    // 开灯时间序列
    IEnumerator TurnOnSequence()
    {
        // Each group fades from its current multiplier, so an interrupted fade continues without a
        // jump; with five groups and a 0.3 s delay the last starts at 1.2 s and is full at 2.7 s.
        for (int i = 0; i < lanternGroups.Count; i++)
        {
            LanternGroup group = lanternGroups[i];

            // 启动单个灯笼的渐亮协程
            StartCoroutine(FadeGroup(group, group.fadeMultiplier, 1f, fadeInTime));

            // 等待间隔时间再开下一个组（实现“逐个亮”的效果）
            yield return new WaitForSeconds(turnOnDelay);
        }
    }

    // 关灯时间序列
    IEnumerator TurnOffSequence()
    {
        // 所有灯笼一起慢慢熄灭
        foreach (var group in lanternGroups)
        {
            // All groups start together and this coroutine ends after one frame, leaving the
            // FadeGroup coroutines to finish on their own.
            StartCoroutine(FadeGroup(group, group.fadeMultiplier, 0f, fadeOutTime));
        }
        yield return null;
    }

    // --- 单个组的渐变逻辑 ---
    IEnumerator FadeGroup(LanternGroup group, float startVal, float endVal, float duration)
    {
        float elapsed = 0f;
        // The fade is linear over the full duration regardless of its start value, so fading from
        // 0.4 to 0 still takes fadeOutTime; a zero duration skips the loop and sets endVal
        // directly.
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            // 使用 Mathf.Lerp 让数值从当前值平滑移动到目标值
            group.fadeMultiplier = Mathf.Lerp(startVal, endVal, elapsed / duration);
            yield return null; // 等待下一帧
        }
        group.fadeMultiplier = endVal; // 确保最终数值精确
    }

    [System.Serializable]
    public class LanternGroup
    {
        public Light[] lights;
        public float randomOffset;
        public float fadeMultiplier; // 组的亮灭系数
    }
}
