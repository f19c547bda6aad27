using UnityEngine;

/// <summary>
/// 书桌场景统一读取鼠标：是否可用、屏幕像素位置、左键是否在本帧按下。
/// </summary>
public static class DeskPointer
{
    public static bool Available => Input.mousePresent;
    public static Vector2 Position => Input.mousePosition;
    public static bool SelectPressed => Input.GetMouseButtonDown(0);
}
