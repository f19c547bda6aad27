/*
 * Turns pointer input into a small state machine over one hovered and one opened DeskInteractable.
 * With nothing opened, the object under the pointer is hovered, and a select press opens it.
 * Opening starts the item's inspection, focuses lighting and every parallax camera, and starts the
 * book, photo pile or pen where the item is one of them. While an item is open, its type decides
 * what a press does, and ReturnToTable undoes those steps and sets returning. Input then waits
 * until every camera is at rest before opened is cleared, while ResetInteraction tears everything
 * down at once.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.EventSystems;

/// <summary>
/// 统一处理由近到远的射线检测、高亮和切换小镜头。
/// </summary>
public sealed class DeskInteractionController : MonoBehaviour
{
    public Camera deskCamera;
    public DeskCameraParallax cameraParallax;
    public DeskCinemachineParallax[] cinemachineParallaxes;
    public DeskPhotoPile photoPile;
    public DeskPenRotation penRotation;
    public DeskGameUI gameUI;
    public DeskItemLighting itemLighting;
    public DeskBookSequence bookSequence;
    public LayerMask interactiveLayers = ~0;
    [Min(0.1f)] public float maxRayDistance = 100f;

    private DeskInteractable hovered;
    /// <summary>
    /// Stays set through the return transition until Update sees every camera at rest.
    /// </summary>
    private DeskInteractable opened;
    private bool returning;
    private bool inputEnabled = true;

    public bool InputEnabled
    {
        get => inputEnabled;
        // Clearing hover here stops an outline from staying lit while Update is skipped; a pending
        // return also is not finished until input is enabled again.
        set { inputEnabled = value; if (!value) SetHovered(null); }
    }

    private void Awake()
    {
        if (deskCamera == null) deskCamera = GetComponent<Camera>();
        if (cameraParallax == null && deskCamera != null) cameraParallax = deskCamera.GetComponent<DeskCameraParallax>();
        // An empty inspector array is filled with every DeskCinemachineParallax found, inactive
        // ones included.
        if (cinemachineParallaxes == null || cinemachineParallaxes.Length == 0)
            cinemachineParallaxes = FindObjectsOfType<DeskCinemachineParallax>(true);
        if (photoPile == null) photoPile = FindObjectOfType<DeskPhotoPile>(true);
        if (penRotation == null) penRotation = FindObjectOfType<DeskPenRotation>(true);
        if (gameUI == null) gameUI = GetComponent<DeskGameUI>();
        if (itemLighting == null) itemLighting = GetComponent<DeskItemLighting>();
        if (bookSequence == null) bookSequence = FindObjectOfType<DeskBookSequence>(true);
    }

    private void Update()
    {
        if (!inputEnabled || deskCamera == null || !deskCamera.isActiveAndEnabled) return;

        // No ray is cast and no press is read during the return, so a new item cannot be opened
        // mid-transition; parallax leaves inspect mode only once the cameras settle.
        if (returning)
        {
            if (AllCamerasAtRest())
            {
                opened = null;
                returning = false;
                if (cameraParallax != null) cameraParallax.SetInspecting(false);
            }
            return;
        }

        var hit = RaycastInteractable();
        if (opened == null)
        {
            SetHovered(hit);
            if (hit != null && DeskPointer.SelectPressed)
            {
                // Drops the controller's hover before opening, so it holds no reference to the
                // item being inspected.
                SetHovered(null);
                Open(hit);
            }
            return;
        }

        var photoInteractable = photoPile != null ? photoPile.GetComponent<DeskInteractable>() : null;
        if (opened == photoInteractable && photoPile != null)
        {
            // Only photos belonging to the pile can be hovered, and only once the pile is ready
            // for selection.
            var selectable = photoPile.IsReadyForPhotoSelection && photoPile.Contains(hit) ? hit : null;
            SetHovered(selectable);
            // A press on a photo shows its dialogue, a press anywhere else returns to the table,
            // and presses before the pile is ready are ignored.
            if (DeskPointer.SelectPressed && photoPile.IsReadyForPhotoSelection)
            {
                if (selectable != null)
                {
                    if (gameUI != null && photoPile.TryGetDialogue(selectable, out var index, out var dialogue))
                        gameUI.ShowPhotoDialogue(index, dialogue);
                }
                else ReturnToTable();
            }
            return;
        }

        if (penRotation != null && opened == penRotation.interactable)
        {
            SetHovered(null);
            if (DeskPointer.SelectPressed)
            {
                // Pressing the pen again restarts dragging; pressing anything else ends the
                // inspection.
                if (hit == opened) penRotation.StartDrag();
                else ReturnToTable();
            }
            return;
        }

        if (bookSequence != null && opened == bookSequence.book)
        {
            SetHovered(null);
            if (bookSequence.IsDisappearing) return;
            // A press first tries to advance the book, and returns to the table only when
            // TryClickNextScene returns false.
            if (DeskPointer.SelectPressed && !bookSequence.TryClickNextScene()) ReturnToTable();
            return;
        }

        // For any other opened item, the next press returns to the table.
        SetHovered(null);
        if (!DeskPointer.SelectPressed) return;
        ReturnToTable();
    }

    private void Open(DeskInteractable item)
    {
        opened = item;
        opened.BeginInspect();
        if (cameraParallax != null) cameraParallax.SetInspecting(true);
        if (itemLighting != null) itemLighting.FocusOn(item);
        FocusCameras(item);
        if (bookSequence != null && item == bookSequence.book) bookSequence.Begin();
        if (photoPile != null && item == photoPile.GetComponent<DeskInteractable>()) photoPile.Open();
        if (penRotation != null && item == penRotation.interactable)
        {
            penRotation.Begin();
            // Dragging starts straight away on open, without a second press.
            penRotation.StartDrag();
            if (gameUI != null) gameUI.ShowRotateHint(true);
        }
    }

    private void ReturnToTable()
    {
        SetHovered(null);
        if (opened != null) opened.CloseInspect();
        // The pile is closed only if it is open, while the pen, lighting and book are reset
        // unconditionally.
        if (photoPile != null && photoPile.IsOpen) photoPile.Close();
        if (penRotation != null) penRotation.End();
        if (itemLighting != null) itemLighting.ReturnToTable();
        if (bookSequence != null) bookSequence.Hide();
        if (gameUI != null) gameUI.ShowRotateHint(false);
        if (gameUI != null) gameUI.HidePhotoDialogue();
        FocusCameras(null);
        returning = true;
    }

    public void ResetInteraction()
    {
        SetHovered(null);
        if (opened != null) opened.CloseInspect();
        opened = null;
        returning = false;
        // Uses the forced and immediate variants, and clears returning and inspect mode right away
        // instead of waiting for the cameras.
        if (photoPile != null) photoPile.ForceClosed();
        if (penRotation != null) penRotation.ForceEnd();
        if (itemLighting != null) itemLighting.ResetImmediately();
        if (bookSequence != null) bookSequence.Hide();
        if (gameUI != null) gameUI.ShowRotateHint(false);
        if (gameUI != null) gameUI.HidePhotoDialogue();
        FocusCameras(null);
        if (cameraParallax != null) cameraParallax.SetInspecting(false);
    }

    private DeskInteractable RaycastInteractable()
    {
        // Returns no hit when the pointer is unavailable, outside this camera's viewport, or over
        // a UI element.
        if (!DeskPointer.Available || !deskCamera.pixelRect.Contains(DeskPointer.Position)) return null;
        if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject()) return null;
        var ray = deskCamera.ScreenPointToRay(DeskPointer.Position);
        if (!Physics.Raycast(ray, out var hit, maxRayDistance, interactiveLayers, QueryTriggerInteraction.Ignore)) return null;
        // Only the nearest collider counts, so a closer collider with no DeskInteractable above it
        // hides items behind it; a collider on any child of an item selects that item.
        return hit.collider.GetComponentInParent<DeskInteractable>();
    }

    private void SetHovered(DeskInteractable item)
    {
        // The guard stops SetHovered(true) from being sent to the item again on every frame.
        if (hovered == item) return;
        if (hovered != null) hovered.SetHovered(false);
        hovered = item;
        if (hovered != null) hovered.SetHovered(true);
    }

    private void FocusCameras(DeskInteractable item)
    {
        if (cinemachineParallaxes == null) return;
        foreach (var parallax in cinemachineParallaxes)
        {
            if (parallax == null) continue;
            if (item == null) parallax.ClearFocus();
            else parallax.FocusOn(item);
        }
    }

    private bool AllCamerasAtRest()
    {
        // A missing array counts as at rest, so a return completes on the next frame.
        if (cinemachineParallaxes == null) return true;
        foreach (var parallax in cinemachineParallaxes)
            if (parallax != null && !parallax.IsAtRest) return false;
        return true;
    }
}
