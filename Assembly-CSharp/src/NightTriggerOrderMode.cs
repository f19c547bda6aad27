/// <summary>
/// 剧情触发区的触发方式：按顺序（等待上一编号）或独立（随时可触发）。
/// </summary>
public enum NightTriggerOrderMode
{
    Ordered,
    Independent
}
