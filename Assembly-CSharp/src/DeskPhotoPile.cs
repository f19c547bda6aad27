using UnityEngine;

/// <summary>
/// 照片堆：打开后照片摊开，全部到位后才可逐张点选并显示对白；关闭时照片回到原处。
/// </summary>
[RequireComponent(typeof(DeskInteractable))]
public sealed class DeskPhotoPile : MonoBehaviour
{
    [Header("照片与对白（按序号对应）")]
    public DeskInteractable[] photos = new DeskInteractable[0];
    [TextArea(2, 6)] public string[] dialogues = new string[0];

    [Header("摊开方式（相对照片堆）")]
    [Tooltip("相邻照片之间的局部间距")]
    public Vector3 spreadSpacing = new Vector3(0.22f, 0f, 0f);
    [Tooltip("摊开后整体抬起的局部偏移")]
    public Vector3 spreadLift = new Vector3(0f, 0.05f, 0f);
    [Range(0f, 30f), Tooltip("相邻照片之间的偏转角度")] public float spreadYaw = 6f;
    [Min(0.0001f), Tooltip("照片距离目标小于此值即视为到位")] public float arriveDistance = 0.01f;

    private Vector3[] restingPositions;
    private Quaternion[] restingRotations;
    private Vector3[] spreadPositions;
    private Vector3 pileRestingPosition;
    private Quaternion pileRestingRotation;
    private bool open;
    private bool spread;

    public bool IsOpen => open;

    /// <summary>
    /// Photos can be picked only once every one of them has reached its spread pose.
    /// </summary>
    public bool IsReadyForPhotoSelection => open && spread;

    private void Awake()
    {
        restingPositions = new Vector3[photos.Length];
        restingRotations = new Quaternion[photos.Length];
        spreadPositions = new Vector3[photos.Length];
        // The spread starts from the pile's resting pose, so a hover lift at the click does not raise it.
        pileRestingPosition = transform.position;
        pileRestingRotation = transform.rotation;
        for (var i = 0; i < photos.Length; i++)
        {
            if (photos[i] == null) continue;
            restingPositions[i] = photos[i].transform.position;
            restingRotations[i] = photos[i].transform.rotation;
        }
        SetPhotoCollidersEnabled(false);
    }

    private void Update()
    {
        // Readiness holds once reached, so a hovered photo lifting off its spot stays selectable.
        if (!open || spread) return;
        spread = true;
        for (var i = 0; i < photos.Length; i++)
            if (photos[i] != null && Vector3.Distance(photos[i].transform.position, spreadPositions[i]) > arriveDistance) spread = false;
    }

    public void Open()
    {
        open = true;
        spread = false;
        var middle = (photos.Length - 1) * 0.5f;
        for (var i = 0; i < photos.Length; i++)
        {
            if (photos[i] == null) continue;
            var offset = Vector3.Scale(transform.lossyScale, spreadLift + spreadSpacing * (i - middle));
            spreadPositions[i] = pileRestingPosition + pileRestingRotation * offset;
            var rotation = Quaternion.AngleAxis(spreadYaw * (i - middle), pileRestingRotation * Vector3.up) * restingRotations[i];
            photos[i].SetExternalBasePose(spreadPositions[i], rotation);
        }
        SetPhotoCollidersEnabled(true);
    }

    public void Close()
    {
        open = false;
        spread = false;
        foreach (var photo in photos)
            if (photo != null) photo.ClearExternalBasePose();
        SetPhotoCollidersEnabled(false);
    }

    public void ForceClosed()
    {
        Close();
        for (var i = 0; i < photos.Length; i++)
        {
            if (photos[i] == null) continue;
            photos[i].transform.position = restingPositions[i];
            photos[i].transform.rotation = restingRotations[i];
        }
    }

    public bool Contains(DeskInteractable item)
    {
        return item != null && System.Array.IndexOf(photos, item) >= 0;
    }

    public bool TryGetDialogue(DeskInteractable photo, out int index, out string dialogue)
    {
        index = photo != null ? System.Array.IndexOf(photos, photo) : -1;
        dialogue = index >= 0 && index < dialogues.Length ? dialogues[index] : null;
        return !string.IsNullOrEmpty(dialogue);
    }

    private void SetPhotoCollidersEnabled(bool value)
    {
        // Closed photos take no clicks, so a click on the pile reaches the pile itself.
        foreach (var photo in photos)
        {
            if (photo == null) continue;
            foreach (var collider in photo.GetComponentsInChildren<Collider>(true)) collider.enabled = value;
        }
    }
}
