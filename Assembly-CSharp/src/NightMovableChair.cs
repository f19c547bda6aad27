/*
 * Moves a chair rigidbody only through forces. Awake makes it kinematic and applies the weight
 * settings; BeginDrag makes it dynamic with tipping rotations locked; repeated PullToward calls
 * push it like a damped spring toward a target; EndDrag restores the constraints and drag.
 * PullToward does nothing outside BeginDrag and EndDrag.
 */
using UnityEngine;

/// <summary>
/// 挂在木椅刚体上。拖动时木椅继续受重力、碰撞和惯性影响；
/// 玩家只施加一个受限拖拽力，而不是把木椅瞬移或关闭物理。
/// </summary>
[DisallowMultipleComponent]
[RequireComponent(typeof(Rigidbody))]
public sealed class NightMovableChair:MonoBehaviour{
    [Header("木椅重量")]
    [Min(1f)] public float mass=24f;
    [Min(0f)] public float restingDrag=2.2f;
    [Min(0f)] public float angularDrag=8f;

    [Header("拖动手感")]
    [Min(1f)] public float pullStrength=480f;
    [Min(0f)] public float pullDamping=90f;
    [Min(1f)] public float maximumHorizontalForce=180f;
    [Range(0f,1f)] public float supportedWeight=.86f;
    [Min(0f)] public float liftHeight=.16f;
    [Min(.5f)] public float maximumReach=2.8f;

    Rigidbody body;
    RigidbodyConstraints originalConstraints;
    bool dragging;
    /// <summary>
    /// Fetched lazily, so it works even before Awake.
    /// </summary>
    public Rigidbody Body{get{if(body==null)body=GetComponent<Rigidbody>();return body;}}

    void Awake(){
        Rigidbody rb=Body;
        rb.mass=Mathf.Max(1f,mass);
        rb.drag=Mathf.Max(0f,restingDrag);
        rb.angularDrag=Mathf.Max(0f,angularDrag);
        rb.useGravity=true;
        rb.interpolation=RigidbodyInterpolation.Interpolate;
        rb.isKinematic=true;      // 开始拖动前保持静止。
    }

    public void BeginDrag(){
        if(dragging)return;
        Rigidbody rb=Body;
        originalConstraints=rb.constraints;
        // 锁定倾覆旋转，保留竖轴转向。
        rb.constraints|=RigidbodyConstraints.FreezeRotationX|RigidbodyConstraints.FreezeRotationZ;
        rb.isKinematic=false;
        // Continuous detection helps a fast-dragged chair not pass through colliders.
        rb.collisionDetectionMode=CollisionDetectionMode.ContinuousDynamic;
        rb.WakeUp();
        dragging=true;
    }

    public void PullToward(Vector3 target){
        if(!dragging)return;
        Rigidbody rb=Body;
        // Spring minus damping: a target 0.5 m away horizontally at rest gives 240 N, clamped to
        // 180 N.
        Vector3 delta=(target-rb.position)*pullStrength-rb.velocity*pullDamping;
        Vector3 horizontal=Vector3.ClampMagnitude(new Vector3(delta.x,0f,delta.z),maximumHorizontalForce);
        // 反向托起只抵消部分重量，木椅仍然接触地板并受摩擦影响。
        float supporting=rb.mass*-Physics.gravity.y*supportedWeight;
        // Vertical force is capped at 1.5 times the weight, about 353 N for 24 kg under -9.81
        // gravity, where supporting is about 202 N.
        float maximumVertical=rb.mass*Mathf.Abs(Physics.gravity.y)*1.5f;
        float vertical=Mathf.Clamp(delta.y+supporting,-maximumVertical,maximumVertical);
        rb.AddForce(horizontal+Vector3.up*vertical,ForceMode.Force);
    }

    public void EndDrag(){
        if(!dragging)return;
        dragging=false;
        Rigidbody rb=Body;
        rb.constraints=originalConstraints;
        rb.drag=restingDrag;
        rb.angularDrag=angularDrag;
        rb.useGravity=true;
    }
}
