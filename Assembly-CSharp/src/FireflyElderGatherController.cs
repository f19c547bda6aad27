/*
 * Gathers and scatters a set of VisualEffects by driving their fade, turbulence, size and alpha
 * from one 0–1 value per effect. Toggle flips the gathered flag and records a start time. Update
 * then calls UpdateAnimation each frame, which staggers the effects in time and snaps all of them
 * to the end state once the last one finishes. ResetFromZone returns everything to scattered and
 * stopped.
 */
using UnityEngine;
using UnityEngine.VFX;

public class FireflyElderGatherController : MonoBehaviour
{
    private bool gathered;
    private bool animating;
    private float animationStartTime;

    private void Awake()
    {
        ApplyImmediate(0f);
    }

    private void Update()
    {
        if (enableKeyboardShortcut && Input.GetKeyDown(toggleKey))
        {
            TriggerFromZone();
        }

        if (animating)
        {
            UpdateAnimation();
        }
    }

    /// <summary>
    /// Time restarts from now and each effect is recomputed on the new direction's curve, not from
    /// its current value.
    /// </summary>
    public void Toggle()
    {
        gathered = !gathered;
        animating = true;
        animationStartTime = Time.time;

        foreach (var effect in elderEffects)
        {
            if (effect != null)
            {
                effect.Play();
            }
        }
    }

    public KeyCode TriggerKey => toggleKey;

    public void TriggerFromZone()
    {
        Toggle();
    }

    public void ResetFromZone()
    {
        gathered = false;
        animating = false;
        ApplyImmediate(0f);

        foreach (var effect in elderEffects)
        {
            if (effect != null)
            {
                effect.Stop();
            }
        }
    }

    private void UpdateAnimation()
    {
        float duration = gathered ? gatherDuration : scatterDuration;
        // With four effects, 0.65 s stagger and a 5 s gather this is 5 + 3 × 0.65 = 6.95 s.
        float totalDuration = duration + staggerDelay * Mathf.Max(0, elderEffects.Length - 1);

        for (int i = 0; i < elderEffects.Length; i++)
        {
            var effect = elderEffects[i];
            if (effect == null)
            {
                continue;
            }

            // Gathering starts at index 0 and scattering at the last index, so the last effect to
            // gather is the first to scatter.
            float delay = (gathered ? i : elderEffects.Length - 1 - i) * staggerDelay;
            // Until its delay passes, an effect's raw value is negative and clamps to 0, holding
            // its starting look.
            float raw = (Time.time - animationStartTime - delay) / duration;
            float t = Smooth(Mathf.Clamp01(raw));
            float fade = gathered ? t : 1f - t;

            Apply(effect, fade);
        }

        if (Time.time - animationStartTime >= totalDuration)
        {
            animating = false;
            // Snaps every effect exactly to 1 or 0 so frame-time rounding leaves no partial
            // values.
            ApplyImmediate(gathered ? 1f : 0f);
        }
    }

    private void ApplyImmediate(float fade)
    {
        foreach (var effect in elderEffects)
        {
            if (effect == null)
            {
                continue;
            }

            effect.Play();
            Apply(effect, fade);
        }
    }

    private void Apply(VisualEffect effect, float fade)
    {
        SetFloatIfExists(effect, fadeProperty, fade);
        // With defaults, fade 0.5 gives turbulence 1.36 and size 0.0265, halfway between the
        // scattered and formed values.
        SetFloatIfExists(effect, turbulenceProperty, Mathf.Lerp(scatterTurbulence, formedTurbulence, fade));
        SetFloatIfExists(effect, sizeProperty, Mathf.Lerp(scatterSize, formedSize, fade));
        SetFloatIfExists(effect, alphaProperty, Mathf.Lerp(0f, maxAlpha, fade));
    }

    private static float Smooth(float t)
    {
        return t * t * (3f - 2f * t);
    }

    private static void SetFloatIfExists(VisualEffect effect, string propertyName, float value)
    {
        // Blank names, or properties the effect's graph doesn't expose, are skipped, so a graph
        // may lack some of the four.
        if (!string.IsNullOrWhiteSpace(propertyName) && effect.HasFloat(propertyName))
        {
            effect.SetFloat(propertyName, value);
        }
    }

    [Header("VFX")]
    [SerializeField]
    private VisualEffect[] elderEffects = new VisualEffect[4];

    [Header("Input")]
    [SerializeField]
    private KeyCode toggleKey = KeyCode.Alpha2;
    [SerializeField]
    [Tooltip("取消勾选后，只通过剧情触发区或外部调用触发")]
    private bool enableKeyboardShortcut = true;

    [Header("Timing")]
    [SerializeField]
    [Min(0.1f)]
    private float gatherDuration = 5f;
    [SerializeField]
    [Min(0.1f)]
    private float scatterDuration = 3.5f;
    [SerializeField]
    [Min(0f)]
    private float staggerDelay = 0.65f;

    [Header("VFX Property Names")]
    [SerializeField]
    private string fadeProperty = "Fade";
    [SerializeField]
    private string turbulenceProperty = "TurbulenceStrength";
    [SerializeField]
    private string sizeProperty = "ParticleSize";
    [SerializeField]
    private string alphaProperty = "Alpha";

    [Header("Look")]
    [SerializeField]
    private float scatterTurbulence = 2.6f;
    [SerializeField]
    private float formedTurbulence = 0.12f;
    [SerializeField]
    private float scatterSize = 0.035f;
    [SerializeField]
    private float formedSize = 0.018f;
    [SerializeField]
    private float maxAlpha = 1f;
}
