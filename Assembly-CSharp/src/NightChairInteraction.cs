/*
 * Disables itself and destroys its object as soon as it wakes.
 */
using UnityEngine;

/// <summary>
/// 已弃用的旧交互组件；唤醒时禁用自身并销毁所在对象。
/// </summary>
public sealed class NightChairInteraction:MonoBehaviour{
    void Awake(){
        enabled=false;
        Destroy(gameObject);
    }
}
