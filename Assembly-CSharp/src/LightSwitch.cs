/*
 * Switches all Lights under this object on and off, fading intensity between 0 and each light's
 * cached base value. Initialize collects the lights and their intensities once, on first use, and
 * Start then switches them off instantly. TriggerFromZone flips the state and either runs the
 * FadeLights coroutine or, when the duration is 0 or less, switches instantly. A new trigger stops
 * any fade in progress.
 */
using System.Collections;
using UnityEngine;

public class LightSwitch : MonoBehaviour
{
    [Header("按哪个键触发（0键）")]
    public KeyCode triggerKey = KeyCode.Alpha0;
    [Tooltip("取消勾选后，只通过剧情触发区或外部调用触发")]
    public bool enableKeyboardShortcut = true;

    [Header("开灯时的渐亮时间（0=瞬间亮）")]
    public float fadeInDuration = 1.5f;

    private Light[] lights;
    /// <summary>
    /// Indexed in parallel with lights and captured before Start disables them, so SetLightsInstant
    /// can restore the original values.
    /// </summary>
    private float[] baseIntensities;
    private bool isOn = false;

    void Start()
    {
        Initialize();
        SetLightsInstant(false); // 开始时全关
    }

    void Update()
    {
        if (enableKeyboardShortcut && Input.GetKeyDown(triggerKey))
        {
            TriggerFromZone();
        }
    }

    public void TriggerFromZone()
    {
        Initialize();
        StopAllCoroutines();

        isOn = !isOn;

        // The same duration is used for fading out.
        if (fadeInDuration > 0)
        {
            StartCoroutine(FadeLights(isOn));
        }
        else
        {
            SetLightsInstant(isOn);
        }
    }

    void SetLightsInstant(bool state)
    {
        Initialize();
        for (int i = 0; i < lights.Length; i++)
        {
            if (lights[i] != null)
            {
                lights[i].intensity = baseIntensities[i];
                lights[i].enabled = state;
            }
        }
    }

    public void ResetFromZone()
    {
        StopAllCoroutines();
        isOn = false;
        SetLightsInstant(false);
    }

    void Initialize()
    {
        // Non-null lights means setup already ran, so children added later are not picked up.
        if (lights != null)
        {
            return;
        }

        lights = GetComponentsInChildren<Light>(true);
        baseIntensities = new float[lights.Length];
        for (int i = 0; i < lights.Length; i++)
        {
            if (lights[i] != null)
            {
                baseIntensities[i] = lights[i].intensity;
            }
        }
    }

    IEnumerator FadeLights(bool turnOn)
    {
        if (turnOn)
        {
            // 打开：全部亮度从0渐亮到目标值
            // 先开启灯光组件，但亮度设为0
            foreach (var l in lights)
            {
                if (l != null)
                {
                    l.enabled = true;
                    // Turning on always starts from 0, even when it interrupts a fade-out at
                    // partial intensity.
                    l.intensity = 0f;
                }
            }

            float elapsed = 0f;
            while (elapsed < fadeInDuration)
            {
                // t is computed before elapsed grows, so the first frame sets intensity 0, and the
                // loop after this one writes the exact base value.
                float t = Mathf.SmoothStep(0f, 1f, elapsed / fadeInDuration);
                for (int i = 0; i < lights.Length; i++)
                {
                    if (lights[i] != null)
                    {

                        lights[i].intensity = Mathf.Lerp(0f, baseIntensities[i], t);
                    }
                }
                elapsed += Time.deltaTime;
                yield return null;
            }

            // 确保最终值精确
            for (int i = 0; i < lights.Length; i++)
            {
                if (lights[i] != null)
                {
                    lights[i].intensity = baseIntensities[i];
                }
            }
        }
        else
        {
            // 关闭：从当前强度渐暗到0，然后关灯
            float[] startIntensities = new float[lights.Length];
            for (int i = 0; i < lights.Length; i++)
            {
                if (lights[i] != null)
                {
                    // Fading out starts from the current intensity, so stopping a half-done
                    // fade-in dims from where it was.
                    startIntensities[i] = lights[i].intensity;
                }
            }

            float elapsed = 0f;
            while (elapsed < fadeInDuration)
            {
                float t = Mathf.SmoothStep(0f, 1f, elapsed / fadeInDuration);
                for (int i = 0; i < lights.Length; i++)
                {
                    if (lights[i] != null)
                    {
                        lights[i].intensity = Mathf.Lerp(startIntensities[i], 0f, t);
                    }
                }
                elapsed += Time.deltaTime;
                yield return null;
            }

            // 渐暗完毕后关闭灯光
            foreach (var l in lights)
            {
                if (l != null)
                {
                    // Intensities stay at 0 while disabled; SetLightsInstant and the fade-in both
                    // set them again before use.
                    l.enabled = false;
                }
            }
        }
    }
}
