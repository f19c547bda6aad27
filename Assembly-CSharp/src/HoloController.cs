/*
 * Toggles a VisualEffect's "Fade" float between 0 and 1 at a constant rate; TriggerFromZone only
 * flips the target and Update moves toward it.
 */
using UnityEngine;
using UnityEngine.VFX;

public class HoloController : MonoBehaviour
{
    [Tooltip("取消勾选后，只通过剧情触发区或外部调用触发")]
    public bool enableKeyboardShortcut = true;
    public VisualEffect vfx;
    /// <summary>
    /// Fade units per second: at 1 a full change takes one second, and a toggle midway reverses
    /// from the current value.
    /// </summary>
    public float transitionSpeed = 1f;
    private bool isShowing = false;
    private float currentFade = 0f;

    void Update()
    {
        if (enableKeyboardShortcut && Input.GetKeyDown(KeyCode.Alpha1))
        {
            TriggerFromZone();
        }

        // 目标值：显示时为1，隐藏时为0
        float target = isShowing ? 1f : 0f;
        // 平滑过渡到目标值
        currentFade = Mathf.MoveTowards(currentFade, target, transitionSpeed * Time.deltaTime);

        if (vfx != null)
        {
            vfx.SetFloat("Fade", currentFade);
        }
    }

    public void TriggerFromZone()
    {
        isShowing = !isShowing;
    }

    public void ResetFromZone()
    {
        isShowing = false;
        currentFade = 0f;
        if (vfx != null)
        {
            vfx.SetFloat("Fade", 0f);
        }
    }
}
