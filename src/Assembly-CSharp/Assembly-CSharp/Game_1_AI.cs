/*
 * Shows one piece of wood in the Game_1 mini-game: SetInfo turns on whichever of the black, blue
 * and red looks matches the wood type and shows the enemy skeleton idling on any side but Middle,
 * flipped when the side is Right. AttackAnimation plays that enemy's attack once and then returns
 * it to idle.
 */
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Game_1 的木樁: 依木頭種類顯示外觀, 枝幹那側站著敵人 (Middle 沒有), 最下層的木樁會攻擊
/// </summary>
public class Game_1_AI : MonoBehaviour
{
    public Transform speedAnchorTransform;
    public GameObject blackObj;
    public GameObject blueObj;
    public GameObject redObj;
    public SkeletonGraphic enemySkeleton;

    private Game_1_Main.WoodType m_WoodType;
    private Game_1_Main.Direction m_Direction;

    public void SetInfo(Game_1_Main.WoodType woodType, Game_1_Main.Direction direction)
    {
        m_WoodType = woodType;
        m_Direction = direction;

        blackObj.SetActive(m_WoodType == Game_1_Main.WoodType.Black);
        blueObj.SetActive(m_WoodType == Game_1_Main.WoodType.Blue);
        redObj.SetActive(m_WoodType == Game_1_Main.WoodType.Red);

        enemySkeleton.gameObject.SetActive(m_Direction != Game_1_Main.Direction.Middle);
        if (m_Direction != Game_1_Main.Direction.Middle)
        {
            enemySkeleton.Skeleton.FlipX = m_Direction == Game_1_Main.Direction.Right;
            enemySkeleton.AnimationState.SetAnimation(0, "idle", true);
        }
    }

    public void AttackAnimation()
    {
        if (m_Direction == Game_1_Main.Direction.Middle)
        {
            return;
        }

        enemySkeleton.AnimationState.SetAnimation(0, "attack", false);
        // Delay 0 queues the looping idle to follow the attack on track 0, so the enemy goes back
        // to idling after one attack.
        enemySkeleton.AnimationState.AddAnimation(0, "idle", true, 0f);
    }
}
