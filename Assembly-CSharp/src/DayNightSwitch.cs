/*
 * Drives the scene between a day look and a night look by setting the sun, moon, indoor lights,
 * skybox, ambient colour, fog and the URP ColorAdjustments and Bloom overrides. Start caches the
 * post-processing overrides and each indoor light's authored intensity, then snaps everything to
 * night. TriggerFromZone, called by the key in Update or by outside callers, starts a coroutine
 * that blends every value from the current state to the other one over transitionDuration seconds.
 * ResetFromZone cancels any running blend and snaps back to night. isDay and isTransitioning are
 * the shared state, and a trigger is ignored while a blend is running.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;  // URP 必须加这一行

public class DayNightSwitch : MonoBehaviour
{
    [Header("=== 太阳光 ===")]
    public Light sunLight;
    /// <summary>
    /// Used only by ApplyNightInstant, which also disables the sun.
    /// </summary>
    public float sunIntensityNight = 0f;

    [Header("=== 月光 ===")]
    public Light moonLight;
    /// <summary>
    /// The moon's intensity at the end of a blend to day.
    /// </summary>
    public float moonIntensityDay = 0f;

    [Header("=== 室内灯光组 ===")]
    public Light[] indoorLights;

    [Header("=== 天空盒 ===")]
    public Material skyboxDay;
    public Material skyboxNight;

    [Header("=== 后期处理 ===")]
    public Volume postProcessVolume;

    [Header("=== 按键设置 ===")]
    public KeyCode switchKey = KeyCode.Equals;          // + 键
    [Tooltip("取消勾选后，只通过剧情触发区或外部调用触发")]
    public bool enableKeyboardShortcut = true;
    public float transitionDuration = 3f;

    public float sunIntensityDay = 1.2f;
    public float moonIntensityNight = 15f;
    /// <summary>
    /// With the defaults, an indoor light authored at 2 runs at 0.2 by day and at 2 by night.
    /// </summary>
    public float indoorMultiplierDay = 0.1f;
    public float indoorMultiplierNight = 1f;

    [Header("=== 环境光 ===")]
    public Color ambientColorDay = new Color(0.6f, 0.65f, 0.7f);
    public Color ambientColorNight = new Color(0.03f, 0.04f, 0.08f);

    [Header("=== 雾 ===")]
    public Color fogColorDay = new Color(0.7f, 0.75f, 0.8f);
    public Color fogColorNight = new Color(0.02f, 0.03f, 0.06f);
    public float fogDensityDay = 0.01f;
    public float fogDensityNight = 0.04f;

    [Header("=== 后期 白天目标值 ===")]
    public float exposureDay = 0.5f;
    public float contrastDay = 10f;
    public float saturationDay = 15f;
    public float bloomIntDay = 0.3f;

    [Header("=== 后期 夜晚目标值 ===")]
    public float exposureNight = -0.5f;
    public float contrastNight = 20f;
    public float saturationNight = -10f;
    public float bloomIntNight = 1.2f;

    // ====== 后期组件（URP 写法）======
    ColorAdjustments colorAdjustments;
    Bloom bloom;

    // ====== 状态 ======
    bool isDay = false;
    bool isTransitioning = false;
    /// <summary>
    /// Parallel to indoorLights by index; a slot for a null light stays 0.
    /// </summary>
    float[] indoorOriginalIntensities;

    void Start()
    {
        // 从 Volume Profile 里取出组件（URP 必须用 TryGet）
        if (postProcessVolume != null)
        {
            // TryGet leaves the out value null when the profile has no such override.
            postProcessVolume.profile.TryGet(out colorAdjustments);
            postProcessVolume.profile.TryGet(out bloom);
        }

        // 记录室内灯原始强度
        if (indoorLights != null)
        {
            // Sized to the full array, null slots included, so indices line up with indoorLights.
            indoorOriginalIntensities = new float[indoorLights.Length];
            for (int i = 0; i < indoorLights.Length; i++)
            {
                if (indoorLights[i] != null)
                    indoorOriginalIntensities[i] = indoorLights[i].intensity;
            }
        }

        // 进场景直接夜晚，无过渡
        ApplyNightInstant();
    }

    void Update()
    {
        // GetKeyDown is true only on the frame the key goes down, so holding the key fires once.
        if (enableKeyboardShortcut && Input.GetKeyDown(switchKey))
        {
            TriggerFromZone();
        }
    }

    public void TriggerFromZone()
    {
        // Guards against stacking a second blend on top of a running one.
        if (isTransitioning) return;
        // The direction comes from isDay, which changes only when a blend finishes.
        StartCoroutine(TransitionTo(!isDay));
    }

    public void ResetFromZone()
    {
        // This cancels a running TransitionTo before it reaches its final flag updates, so the
        // flags are reset here by hand.
        StopAllCoroutines();
        isDay = false;
        isTransitioning = false;
        ApplyNightInstant();
    }

    IEnumerator TransitionTo(bool toDay)
    {
        isTransitioning = true;

        // 切换到白天：先打开太阳并把强度归零，再随过渡逐渐调亮。
        if (toDay && sunLight != null)
        {
            // The sun was disabled by the night setup, so it is re-enabled at zero intensity and
            // then raised by the blend.
            sunLight.enabled = true;
            sunLight.intensity = 0f;
        }

        bool skyboxSwitched = false;
        float elapsed = 0f;

        // Each frame t is eased with SmoothStep; with duration 3 and elapsed 0.75 the ratio is
        // 0.25 and t is 0.15625.
        while (elapsed < transitionDuration)
        {
            float t = Mathf.SmoothStep(0f, 1f, elapsed / transitionDuration);

            // 天空盒中点切换
            if (!skyboxSwitched && t >= 0.5f)
            {
                // The skybox swaps once, when t first reaches 0.5. DynamicGI.UpdateEnvironment
                // then refreshes the environment lighting from the new skybox.
                RenderSettings.skybox = toDay ? skyboxDay : skyboxNight;
                DynamicGI.UpdateEnvironment();
                skyboxSwitched = true;
            }

            // 太阳 & 月光
            if (sunLight != null)
            {
                // Every Lerp below picks its endpoints from the direction. Going to day at t 0.5,
                // the sun gets 0.6 with the default 1.2.
                sunLight.intensity = Mathf.Lerp(
                    toDay ? 0f : sunIntensityDay,
                    toDay ? sunIntensityDay : 0f, t);
            }
            if (moonLight != null)
            {
                moonLight.intensity = Mathf.Lerp(
                    toDay ? moonIntensityNight : moonIntensityDay,
                    toDay ? moonIntensityDay : moonIntensityNight, t);
            }

            // 室内灯（用原始强度 × 系数实时计算）
            if (indoorLights != null)
            {
                for (int i = 0; i < indoorLights.Length; i++)
                {
                    if (indoorLights[i] == null) continue;
                    // Both endpoints come from the stored originals rather than the light's
                    // current intensity, so repeated blends don't compound.
                    float dayVal = indoorOriginalIntensities[i] * indoorMultiplierDay;
                    float nightVal = indoorOriginalIntensities[i] * indoorMultiplierNight;
                    indoorLights[i].intensity = Mathf.Lerp(
                        toDay ? nightVal : dayVal,
                        toDay ? dayVal : nightVal, t);
                }
            }

            // 环境光
            RenderSettings.ambientLight = Color.Lerp(
                toDay ? ambientColorNight : ambientColorDay,
                toDay ? ambientColorDay : ambientColorNight, t);

            // 雾
            RenderSettings.fogColor = Color.Lerp(
                toDay ? fogColorNight : fogColorDay,
                toDay ? fogColorDay : fogColorNight, t);
            RenderSettings.fogDensity = Mathf.Lerp(
                toDay ? fogDensityNight : fogDensityDay,
                toDay ? fogDensityDay : fogDensityNight, t);

            // 后期（URP 写法）
            if (colorAdjustments != null)
            {
                colorAdjustments.postExposure.value = Mathf.Lerp(
                    toDay ? exposureNight : exposureDay,
                    toDay ? exposureDay : exposureNight, t);
                colorAdjustments.contrast.value = Mathf.Lerp(
                    toDay ? contrastNight : contrastDay,
                    toDay ? contrastDay : contrastNight, t);
                colorAdjustments.saturation.value = Mathf.Lerp(
                    toDay ? saturationNight : saturationDay,
                    toDay ? saturationDay : saturationNight, t);
            }
            if (bloom != null)
            {
                bloom.intensity.value = Mathf.Lerp(
                    toDay ? bloomIntNight : bloomIntDay,
                    toDay ? bloomIntDay : bloomIntNight, t);
            }

            elapsed += Time.deltaTime;
            yield return null;
        }

        // 夜晚完全到位后，确保太阳被关（解决 spotLight 残留问题）
        if (!toDay && sunLight != null)
        {
            // The sun is switched off only after the night blend ends, so it fades first instead
            // of cutting out.
            sunLight.enabled = false;
        }

        // isDay changes here and not at the start, so TriggerFromZone keeps seeing the old state
        // until the blend ends.
        isDay = toDay;
        isTransitioning = false;
    }

    /// <summary>
    /// Sets every driven value straight to its night target without blending. It is used by Start
    /// and by ResetFromZone.
    /// </summary>
    void ApplyNightInstant()
    {
        if (sunLight != null)
        {
            sunLight.intensity = sunIntensityNight;
            sunLight.enabled = false;  // 进场景就关太阳（解决 spotLight 残留问题）
        }
        if (moonLight != null)
        {
            moonLight.intensity = moonIntensityNight;
            moonLight.enabled = true;
        }
        // The originals exist only after Start has run, hence the extra null check.
        if (indoorLights != null && indoorOriginalIntensities != null)
        {
            for (int i = 0; i < indoorLights.Length; i++)
            {
                if (indoorLights[i] != null)
                    indoorLights[i].intensity = indoorOriginalIntensities[i] * indoorMultiplierNight;
            }
        }
        RenderSettings.skybox = skyboxNight;
        RenderSettings.ambientLight = ambientColorNight;
        RenderSettings.fogColor = fogColorNight;
        RenderSettings.fogDensity = fogDensityNight;
        if (colorAdjustments != null)
        {
            colorAdjustments.postExposure.value = exposureNight;
            colorAdjustments.contrast.value = contrastNight;
            colorAdjustments.saturation.value = saturationNight;
        }
        if (bloom != null)
        {
            bloom.intensity.value = bloomIntNight;
        }
    }
}
