/*
 * Dims a main light, found by name, while an item is inspected, and fades up the lamps under that
 * item's group node. Discover scans the scene once for the main light and for lights under nodes
 * whose names match a fixed group list, recording each one's starting intensity and enabled state.
 * Awake then switches every lamp off and restores the main light. FocusOn and ReturnToTable only
 * set activeGroup, and Update fades toward that target each frame; OnDestroy puts every recorded
 * light back as it was found.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 查看单个物件时主灯渐暗，同时让对应分组的灯光渐亮。
/// </summary>
public sealed class DeskItemLighting : MonoBehaviour
{
    public string mainLightName = "mine Light";
    [Min(0.05f)] public float fadeDuration = 0.75f;

    /// <summary>
    /// An item's lightGroupName must equal one of these entries exactly, compared ordinally, for
    /// any lamp to light.
    /// </summary>
    private static readonly string[] Groups =
    {
        "Light rijiben", "Light shouyinji", "Light xiangkuang",
        "Light gangbi", "Light ditu", "Light zhaopian"
    };

    private sealed class Lamp
    {
        public Light light;
        public string group;
        public float originalIntensity;
        public bool originalEnabled;
    }

    private readonly List<Lamp> lamps = new List<Lamp>();
    private Light mainLight;
    private float mainIntensity;
    private bool mainWasEnabled;
    private string activeGroup;
    /// <summary>
    /// Lets FocusOn and ResetImmediately run discovery themselves if they are called before Awake.
    /// </summary>
    private bool discovered;

    private void Awake()
    {
        Discover();
        ResetImmediately();
    }

    public void FocusOn(DeskInteractable item)
    {
        if (!discovered) Discover();
        // A null item, or a name that matches no group, leaves the main light at full intensity.
        activeGroup = item != null ? item.lightGroupName : null;
    }

    public void ReturnToTable()
    {
        activeGroup = null;
    }

    public void ResetImmediately()
    {
        if (!discovered) Discover();
        activeGroup = null;
        if (mainLight != null)
        {
            mainLight.enabled = true;
            mainLight.intensity = mainIntensity;
        }
        foreach (var lamp in lamps)
        {
            if (lamp.light == null) continue;
            // Group lamps start off at zero, whatever their recorded state.
            lamp.light.intensity = 0f;
            lamp.light.enabled = false;
        }
    }

    private void Update()
    {
        if (!discovered) return;

        var active = false;
        foreach (var lamp in lamps)
        {
            // Focus counts as active only if a matching lamp exists, is active in the hierarchy
            // and had a non-zero starting intensity; otherwise the main light is not dimmed.
            if (lamp.light != null && lamp.originalIntensity > 0.0001f &&
                lamp.light.gameObject.activeInHierarchy && string.Equals(lamp.group, activeGroup, System.StringComparison.Ordinal))
            {
                active = true;
                break;
            }
        }

        // Fraction of the full range moved each frame: with the 0.75 s default and a 60 fps frame,
        // delta ≈ 0.022, so each light moves 2.2% of its own original intensity per frame.
        var delta = Time.deltaTime / Mathf.Max(0.05f, fadeDuration);
        if (mainLight != null)
        {
            mainLight.enabled = true;
            mainLight.intensity = Mathf.MoveTowards(mainLight.intensity, active ? 0f : mainIntensity, mainIntensity * delta);
        }

        foreach (var lamp in lamps)
        {
            if (lamp.light == null) continue;
            var matches = active && string.Equals(lamp.group, activeGroup, System.StringComparison.Ordinal);
            var target = matches ? lamp.originalIntensity : 0f;
            // Matching lamps are switched on before fading up, and others are switched off only
            // after reaching zero, so they fade rather than cut out.
            if (matches) lamp.light.enabled = true;
            lamp.light.intensity = Mathf.MoveTowards(lamp.light.intensity, target, lamp.originalIntensity * delta);
            if (!matches && lamp.light.intensity <= 0.0001f) lamp.light.enabled = false;
        }
    }

    private void OnDestroy()
    {
        if (mainLight != null)
        {
            mainLight.intensity = mainIntensity;
            mainLight.enabled = mainWasEnabled;
        }
        foreach (var lamp in lamps)
        {
            if (lamp.light == null) continue;
            lamp.light.intensity = lamp.originalIntensity;
            lamp.light.enabled = lamp.originalEnabled;
        }
    }

    private void Discover()
    {
        discovered = true;
        // Records each light once, even when it sits under several group nodes.
        var added = new HashSet<Light>();
        var scene = gameObject.scene;
        if (!scene.IsValid()) scene = SceneManager.GetActiveScene();

        foreach (var root in scene.GetRootGameObjects())
        {
            foreach (var transform in root.GetComponentsInChildren<Transform>(true))
            {
                if (string.Equals(transform.name, mainLightName, System.StringComparison.Ordinal))
                {
                    var directLight = transform.GetComponent<Light>();
                    if (directLight == null) directLight = transform.GetComponentInChildren<Light>(true);
                    // The first node with the main light's name wins, and a light on that node is
                    // preferred over one in its children.
                    if (directLight != null && mainLight == null)
                    {
                        mainLight = directLight;
                        mainIntensity = directLight.intensity;
                        mainWasEnabled = directLight.enabled;
                    }
                }

                foreach (var group in Groups)
                {
                    if (!IsGroupNode(transform.name, group)) continue;
                    foreach (var light in transform.GetComponentsInChildren<Light>(true))
                    {
                        // Skips the main light if it has already been found, and any light already
                        // taken by another group.
                        if (light == mainLight || added.Contains(light)) continue;
                        added.Add(light);
                        lamps.Add(new Lamp
                        {
                            light = light,
                            group = group,
                            originalIntensity = light.intensity,
                            originalEnabled = light.enabled
                        });
                    }
                }
            }
        }

        if (mainLight == null)
            Debug.LogWarning("书桌交互：没有找到主灯 mine Light。", this);
    }

    private static bool IsGroupNode(string name, string group)
    {
        // Also accepts the group name followed by a "(1)" suffix, with either ASCII or full-width
        // brackets.
        return string.Equals(name, group, System.StringComparison.Ordinal) ||
               string.Equals(name, group + " (1)", System.StringComparison.Ordinal) ||
               string.Equals(name, group + "（1）", System.StringComparison.Ordinal);
    }
}
