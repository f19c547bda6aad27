using UnityEngine;

/// <summary>
/// 挂在玩家相机上，驱动 NightMovableChair：按住左键且画面中心对准伸手可及的木椅时开始拖动，
/// 每个物理步把木椅拉向视线前方的抓取点并略微抬起，松开左键时放下。
/// </summary>
[DisallowMultipleComponent]
[RequireComponent(typeof(Camera))]
public sealed class NightChairDrag:MonoBehaviour{
    Camera view;NightMovableChair chair;float grabDistance;Vector3 grabOffset;

    void Awake(){view=GetComponent<Camera>();}

    void Update(){
        if(!Input.GetMouseButton(0)){Release();return;}
        if(chair!=null)return;
        // The ray goes through the centre of the view, where a crosshair would be.
        Rect r=view.pixelRect;
        Ray ray=view.ScreenPointToRay(new Vector3(r.x+r.width*.5f,r.y+r.height*.5f,0f));
        if(!Physics.Raycast(ray,out RaycastHit hit,float.PositiveInfinity,~0,QueryTriggerInteraction.Ignore))return;
        NightMovableChair found=hit.collider.GetComponentInParent<NightMovableChair>();
        if(found==null)return;
        float distance=Vector3.Distance(transform.position,hit.point);
        if(distance>found.maximumReach)return;
        chair=found;grabDistance=distance;
        // The grabbed spot keeps its offset from the body, so the chair follows the view without
        // jumping its centre onto the view ray.
        grabOffset=hit.point-chair.Body.position;
        chair.BeginDrag();
    }

    void FixedUpdate(){
        if(chair!=null)chair.PullToward(transform.position+transform.forward*grabDistance-grabOffset+Vector3.up*chair.liftHeight);
    }

    void Release(){if(chair!=null)chair.EndDrag();chair=null;}

    void OnDisable(){Release();}
}
