using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 玩家键盘移动逻辑。
/// 使用方式：把这个脚本挂到需要移动的 GameObject 上，
/// 然后在 Inspector 里把那个 GameObject 拖到 Player 字段。
/// </summary>
public class PlayerMoveLogic : MonoBehaviour
{
    /// <summary>要移动的玩家 GameObject。</summary>
    public GameObject Player;

    /// <summary>移动速度。</summary>
    public float m_speed = 5.0f;

    void Start()
    {
        // 如果 Inspector 没有指定 Player，就挂到自己身上
        if (Player == null)
        {
            // With no Player assigned, the object carrying this script moves.
            Player = this.gameObject;
        }
    }

    void Update()
    {
        PlayerMove_KeyTransform();
    }

    /// <summary>
    /// WASD + 方向键共用的键盘移动。
    /// 
    /// 用 Input.GetKey 持续读键：按住就一直移动，不是按一下才动一下。
    /// </summary>
    public void PlayerMove_KeyTransform()
    {
        // W 键或 ↑ 键 → 向前
        if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
        {
            // Translate works in local space, so forward means the object's own facing.
            // Multiplying by deltaTime makes the speed 5 units per second whatever the frame rate.
            Player.transform.Translate(Vector3.forward * m_speed * Time.deltaTime);
        }
        // S 键或 ↓ 键 → 向后
        if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
        {
            // Holding opposite keys cancels out, and diagonals are not normalized. Moving
            // diagonally is about 1.41 times the speed.
            Player.transform.Translate(Vector3.forward * -m_speed * Time.deltaTime);
        }
        // A 键或 ← 键 → 向左
        if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
        {
            Player.transform.Translate(Vector3.right * -m_speed * Time.deltaTime);
        }
        // D 键或 → 键 → 向右
        if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
        {
            Player.transform.Translate(Vector3.right * m_speed * Time.deltaTime);
        }
    }
}
