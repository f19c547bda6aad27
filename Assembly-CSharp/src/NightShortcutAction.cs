/// <summary>
/// 剧情触发区可以执行的原快捷键效果；顺序与 NightShortcutRouter.ToKeyCode 一致。
/// </summary>
public enum NightShortcutAction
{
    None,
    Key0_Lights,
    Key1_VFX,
    Key2_Fireflies,
    Key3,
    Key4,
    Key5,
    Key6,
    Key7,
    Key8,
    Key9,
    KeyI,
    KeyU,
    KeyY,
    KeyO,
    KeyL_Lanterns,
    KeyEquals_DayNight
}
