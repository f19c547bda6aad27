/*
 * Maps a story action to a key and calls TriggerFromZone on every active, enabled effect component
 * in the active scene whose configured key matches, returning the components it called. Close
 * later calls TriggerFromZone again on each of those components and empties the list, so the
 * caller keeps the list between the two calls. Nothing happens unless the active scene is
 * "Scene_Night" or when the action is None; the result is then an empty list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

// Unifies zone triggers with the night keyboard shortcuts, so both entry points
// run the exact same effect components.
public static class NightShortcutRouter
{
    /// <summary>
    /// Returns a new list on every call, so callers can append it to their own list.
    /// </summary>
    public static List<MonoBehaviour> Trigger(NightShortcutAction action)
    {
        var invoked = new List<MonoBehaviour>();
        if (action == NightShortcutAction.None) return invoked;

        var active = SceneManager.GetActiveScene();
        if (active.name != "Scene_Night") return invoked;

        KeyCode key = ToKeyCode(action);
        // FindObjectsOfType with true also finds inactive objects. CanUse then keeps only live
        // components that belong to the active scene, which excludes objects in other loaded
        // scenes.
        foreach (var vfx in Object.FindObjectsOfType<VFXSequenceController>(true))
            if (CanUse(vfx, active) && vfx.triggerKey == key) { vfx.TriggerFromZone(); invoked.Add(vfx); }
        foreach (var light in Object.FindObjectsOfType<LightSwitch>(true))
            if (CanUse(light, active) && light.triggerKey == key) { light.TriggerFromZone(); invoked.Add(light); }
        foreach (var fireflies in Object.FindObjectsOfType<FireflyElderGatherController>(true))
            if (CanUse(fireflies, active) && fireflies.TriggerKey == key) { fireflies.TriggerFromZone(); invoked.Add(fireflies); }
        foreach (var lanterns in Object.FindObjectsOfType<LanternGroupController>(true))
            if (CanUse(lanterns, active) && lanterns.toggleKey == key) { lanterns.TriggerFromZone(); invoked.Add(lanterns); }
        foreach (var daynight in Object.FindObjectsOfType<DayNightSwitch>(true))
            if (CanUse(daynight, active) && daynight.switchKey == key) { daynight.TriggerFromZone(); invoked.Add(daynight); }
        // Key 1 also fires every usable FadeController and HoloController, whose keys are not
        // compared.
        if (key == KeyCode.Alpha1)
        {
            foreach (var fade in Object.FindObjectsOfType<FadeController>(true))
                if (CanUse(fade, active)) { fade.TriggerFromZone(); invoked.Add(fade); }
            foreach (var holo in Object.FindObjectsOfType<HoloController>(true))
                if (CanUse(holo, active)) { holo.TriggerFromZone(); invoked.Add(holo); }
        }
        // The null context means the warning is not linked to any object.
        if (invoked.Count == 0)
            Debug.LogWarning("剧情触发区：没有找到按键 " + key + " 对应的活动效果组件。", null);
        return invoked;
    }

    /// <summary>
    /// A null list is ignored. Each entry gets exactly one TriggerFromZone call, because the type
    /// tests run in order and the first match skips the rest. For a DayNightSwitch, the second call
    /// starts a blend back to the other state.
    /// </summary>
    public static void Close(List<MonoBehaviour> invoked)
    {
        if (invoked == null) return;
        foreach (var item in invoked)
        {
            // Unity's == makes destroyed components compare equal to null, so entries destroyed
            // since Trigger are skipped.
            if (item == null) continue;
            var vfx = item as VFXSequenceController;
            if (vfx != null) { vfx.TriggerFromZone(); continue; }
            var fade = item as FadeController;
            if (fade != null) { fade.TriggerFromZone(); continue; }
            var holo = item as HoloController;
            if (holo != null) { holo.TriggerFromZone(); continue; }
            var fireflies = item as FireflyElderGatherController;
            if (fireflies != null) { fireflies.TriggerFromZone(); continue; }
            var light = item as LightSwitch;
            if (light != null) { light.TriggerFromZone(); continue; }
            var lanterns = item as LanternGroupController;
            if (lanterns != null) { lanterns.TriggerFromZone(); continue; }
            var daynight = item as DayNightSwitch;
            if (daynight != null) daynight.TriggerFromZone();
        }
        // Emptying the list keeps a second Close from triggering the same components again.
        invoked.Clear();
    }

    private static bool CanUse(MonoBehaviour item, Scene scene)
    {
        // isActiveAndEnabled requires both an active GameObject and an enabled component.
        return item != null && item.isActiveAndEnabled && item.gameObject.scene == scene;
    }

    /// <summary>
    /// Any action not listed maps to KeyCode.None, which only components set to None would match.
    /// </summary>
    private static KeyCode ToKeyCode(NightShortcutAction action)
    {
        switch (action)
        {
            case NightShortcutAction.Key0_Lights: return KeyCode.Alpha0;
            case NightShortcutAction.Key1_VFX: return KeyCode.Alpha1;
            case NightShortcutAction.Key2_Fireflies: return KeyCode.Alpha2;
            case NightShortcutAction.Key3: return KeyCode.Alpha3;
            case NightShortcutAction.Key4: return KeyCode.Alpha4;
            case NightShortcutAction.Key5: return KeyCode.Alpha5;
            case NightShortcutAction.Key6: return KeyCode.Alpha6;
            case NightShortcutAction.Key7: return KeyCode.Alpha7;
            case NightShortcutAction.Key8: return KeyCode.Alpha8;
            case NightShortcutAction.Key9: return KeyCode.Alpha9;
            case NightShortcutAction.KeyI: return KeyCode.I;
            case NightShortcutAction.KeyU: return KeyCode.U;
            case NightShortcutAction.KeyY: return KeyCode.Y;
            case NightShortcutAction.KeyO: return KeyCode.O;
            case NightShortcutAction.KeyL_Lanterns: return KeyCode.L;
            case NightShortcutAction.KeyEquals_DayNight: return KeyCode.Equals;
            default: return KeyCode.None;
        }
    }
}
