/*
 * Runs the story zones of the night scene. When a player's CharacterController enters an unlocked
 * zone, it waits until no desk-scene transition is running and time is not paused, then opens that
 * zone's stage. Opening a stage closes the previous one held in the static currentStage, shows the
 * stage objects, fades in the stage lights, plays the monologue through NightMonologueUI and,
 * after actionDelay, fires the shortcut effects through NightShortcutRouter and then onTriggered.
 * Ordered zones unlock one at a time through the shared nextOrderedStep, while independent zones
 * ignore it. Closing a stage undoes all of this and invokes onStageExit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

/// <summary>
/// One monologue line that carries its own audio, display time and volume; arrays of these are
/// passed to NightMonologueUI.PlaySequence.
/// </summary>
[Serializable]
public sealed class NightMonologueLine
{
    [TextArea(2, 6)] public string text;
    public AudioClip audio;
    [Min(0f)] public float visibleSeconds = 5f;
    [Range(0f, 1f)] public float audioVolume = 1f;
}

[RequireComponent(typeof(BoxCollider), typeof(Rigidbody))]
public sealed class NightStoryTriggerZone : MonoBehaviour
{
    /// <summary>
    /// Shared by every zone; opening a stage closes the one stored here, so at most one stage is
    /// open at a time.
    /// </summary>
    private static NightStoryTriggerZone currentStage;
    /// <summary>
    /// The only orderStep that an Ordered zone may fire at.
    /// </summary>
    private static int nextOrderedStep = 1;

    [Header("触发顺序"), Tooltip("按顺序：只在上一编号触发后可触发；独立：碰到即可触发，不推进编号")]
    public NightTriggerOrderMode orderMode = NightTriggerOrderMode.Ordered;
    [Min(1), Tooltip("按顺序模式的编号，从 1 开始；每个编号只放一个触发区")]
    public int orderStep = 1;
    [Header("心里独白：按数组顺序逐句播放")]
    public NightMonologueLine[] lines = new NightMonologueLine[0];
    [Tooltip("旧版单句内容；仅在 Lines 为空时使用"), TextArea(2, 6)]
    public string monologue;
    [Min(0f)] public float visibleSeconds = 5f;
    [Min(0.01f)] public float fadeInSeconds = 0.4f;
    [Min(0.01f)] public float fadeOutSeconds = 0.6f;

    [Header("进入时执行的原快捷键效果")]
    public NightShortcutAction shortcutAction = NightShortcutAction.None;
    [Min(0f)] public float actionDelay = 0f;
    public UnityEvent onTriggered = new UnityEvent();
    [Tooltip("离开本阶段时清理其他自定义效果")]
    public UnityEvent onStageExit = new UnityEvent();

    [Header("本阶段的灯光与物体；进入时开启，下一个触发区进入时关闭")]
    public Light[] stageLights = new Light[0];
    [Min(0f)] public float lightFadeInSeconds = 0.6f;
    public GameObject[] stageObjects = new GameObject[0];
    private float[] savedLightIntensities;
    private Coroutine lightFade;

    private readonly List<MonoBehaviour> invoked = new List<MonoBehaviour>();
    private readonly List<Collider> overlaps = new List<Collider>();
    private bool pending;
    private bool hasTriggered;
    private bool stageActive;

    /// <summary>
    /// Runs once at startup, before the first scene loads, and resets the statics so no state from
    /// an earlier play session is kept.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private static void InitializeSequence()
    {
        currentStage = null;
        nextOrderedStep = 1;
        // Removing the handler before adding it keeps it registered only once.
        SceneManager.sceneLoaded -= ResetSequenceOnSceneLoad;
        SceneManager.sceneLoaded += ResetSequenceOnSceneLoad;
    }

    private static void ResetSequenceOnSceneLoad(Scene scene, LoadSceneMode mode)
    {
        // Only a Single load of the night scene restarts the order; additive loads keep the
        // progress.
        if (scene.name != "Scene_Night" || mode != LoadSceneMode.Single) return;
        currentStage = null;
        nextOrderedStep = 1;
    }

    private bool IsUnlocked()
    {
        // After step 2 fires, nextOrderedStep is 3, so among Ordered zones only the one with step
        // 3 can fire.
        return orderMode == NightTriggerOrderMode.Independent || orderStep == nextOrderedStep;
    }

    /// <summary>
    /// Editor callback that sets up a 2×2×2 trigger box raised 1 unit, so its bottom sits at the
    /// object's pivot.
    /// </summary>
    private void Reset()
    {
        BoxCollider box = GetComponent<BoxCollider>();
        box.isTrigger = true;
        box.center = new Vector3(0f, 1f, 0f);
        box.size = new Vector3(2f, 2f, 2f);
        Rigidbody body = GetComponent<Rigidbody>();
        body.isKinematic = true;
        body.useGravity = false;
    }

    private void Awake()
    {
        GetComponent<BoxCollider>().isTrigger = true;
        Rigidbody body = GetComponent<Rigidbody>();
        body.isKinematic = true;
        body.useGravity = false;

        // 编辑器摆放时可以保持灯/物体开启；运行或进入 Play Mode 时，
        // 必须先确保它们处于关闭状态，避免进入场景时的位置预览被带到游戏中。
        savedLightIntensities = new float[stageLights.Length];
        for (int i = 0; i < stageLights.Length; i++)
        {
            if (stageLights[i] == null) continue;
            // The intensities are saved before the lights are disabled. They are the fade targets
            // and the values restored on close.
            savedLightIntensities[i] = stageLights[i].intensity;
            stageLights[i].enabled = false;
        }
        foreach (GameObject item in stageObjects)
        {
            if (item != null) item.SetActive(false);
        }
    }

    private void OnValidate()
    {
        orderStep = Mathf.Max(1, orderStep);
        BoxCollider box = GetComponent<BoxCollider>();
        if (box != null) box.isTrigger = true;
        Rigidbody body = GetComponent<Rigidbody>();
        if (body != null)
        {
            body.isKinematic = true;
            body.useGravity = false;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (SceneManager.GetActiveScene().name != "Scene_Night") return;
        if (hasTriggered || !IsUnlocked()) return;
        // Player colliders are tracked individually, so a second enter from the same collider is
        // ignored.
        if (!IsPlayer(other) || overlaps.Contains(other)) return;
        overlaps.Add(other);
        // Only the first tracked collider starts the wait, and pending blocks a second coroutine.
        if (pending || overlaps.Count > 1) return;
        pending = true;
        StartCoroutine(FireWhenReady());
    }

    private void OnTriggerExit(Collider other)
    {
        // If the player leaves before the wait ends, FireWhenReady finds the list empty and stops
        // without firing, so the zone can fire on a later entry.
        overlaps.Remove(other);
    }

    private IEnumerator FireWhenReady()
    {
        // Waits while DeskSceneTransition.IsTransitioning is true or time is paused.
        while (DeskSceneTransition.IsTransitioning || Time.timeScale <= 0f)
            yield return null;
        pending = false;
        // Conditions are checked again because the player may have left, or another zone may have
        // fired, during the wait.
        if (hasTriggered || overlaps.Count == 0 || !IsUnlocked()) yield break;
        hasTriggered = true;
        // Firing step 1 unlocks step 2.
        if (orderMode == NightTriggerOrderMode.Ordered) nextOrderedStep = orderStep + 1;

        if (currentStage != null && currentStage != this)
            currentStage.CloseStage();
        currentStage = this;
        stageActive = true;
        for (int i = 0; i < stageObjects.Length; i++)
            if (stageObjects[i] != null) stageObjects[i].SetActive(true);
        // Stops any earlier fade so that two fades never write the same lights.
        if (lightFade != null) StopCoroutine(lightFade);
        lightFade = StartCoroutine(FadeLights());
        NightMonologueUI.PlaySequence(lines, monologue, visibleSeconds, fadeInSeconds, fadeOutSeconds);

        if (actionDelay > 0f) yield return new WaitForSeconds(actionDelay);
        // The shortcut effects and onTriggered are skipped if the stage has been closed.
        if (!stageActive) yield break;
        // Kept so that CloseStage can hand the same components to NightShortcutRouter.Close.
        invoked.AddRange(NightShortcutRouter.Trigger(shortcutAction));
        onTriggered.Invoke();
    }

    private IEnumerator FadeLights()
    {
        for (int i = 0; i < stageLights.Length; i++)
        {
            if (stageLights[i] == null) continue;
            stageLights[i].intensity = 0f;
            stageLights[i].enabled = true;
        }
        // With 0.6 seconds, at elapsed 0.3 the amount is 0.5, so a light saved at 2 shows 1. A
        // zero duration jumps straight to the saved values.
        float duration = Mathf.Max(0f, lightFadeInSeconds);
        if (duration > 0f)
        {
            for (float elapsed = 0f; elapsed < duration; elapsed += Time.deltaTime)
            {
                float amount = Mathf.SmoothStep(0f, 1f, elapsed / duration);
                for (int i = 0; i < stageLights.Length; i++)
                    if (stageLights[i] != null) stageLights[i].intensity = savedLightIntensities[i] * amount;
                yield return null;
            }
        }
        // Sets the exact saved values, because the loop ends before the amount reaches 1.
        for (int i = 0; i < stageLights.Length; i++)
            if (stageLights[i] != null) stageLights[i].intensity = savedLightIntensities[i];
        lightFade = null;
    }

    private void CloseStage()
    {
        // Returns at once if the stage is already closed, so a second call does nothing.
        if (!stageActive) return;
        stageActive = false;
        // Stops both FireWhenReady and FadeLights on this zone.
        StopAllCoroutines();
        lightFade = null;
        NightMonologueUI.StopSequence();
        NightShortcutRouter.Close(invoked);
        for (int i = 0; i < stageLights.Length; i++)
        {
            if (stageLights[i] == null) continue;
            stageLights[i].enabled = false;
            // The authored intensity is restored while the light is off, so it is not left at a
            // partial fade value.
            stageLights[i].intensity = savedLightIntensities[i];
        }
        foreach (GameObject item in stageObjects)
            if (item != null) item.SetActive(false);
        onStageExit.Invoke();
        // Clears the shared slot only if this zone still holds it.
        if (currentStage == this) currentStage = null;
    }

    private static bool IsPlayer(Collider other)
    {
        CharacterController controller = other.GetComponentInParent<CharacterController>();
        // A collider counts as the player when it or a parent has an enabled CharacterController
        // on an active GameObject.
        return controller != null && controller.enabled && controller.gameObject.activeInHierarchy;
    }

    private void OnDisable()
    {
        // hasTriggered is not cleared here, so a zone that has fired stays spent after it is
        // re-enabled.
        if (stageActive) CloseStage();
        StopAllCoroutines();
        overlaps.Clear();
        pending = false;
    }

    private void OnDrawGizmosSelected()
    {
        BoxCollider box = GetComponent<BoxCollider>();
        if (box == null) return;
        // Drawing in local space makes the gizmo follow the box's rotation and scale.
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.color = new Color(0.26f, 0.85f, 1f, 0.12f);
        Gizmos.DrawCube(box.center, box.size);
        Gizmos.color = new Color(0.2f, 0.8f, 1f, 0.9f);
        Gizmos.DrawWireCube(box.center, box.size);
    }
}
