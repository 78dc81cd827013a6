/*
 * Plays a short pop on its GameObject: scale up to 1.2 and back to 1, each step 0.1s, restarting
 * the pop when called again while one is running.
 */
using DG.Tweening;
using UnityEngine;

public class Room_ButtonScale : MonoBehaviour
{
    #region field
    private Sequence m_Sequence;
    #endregion
    #region mono

    #endregion

    #region delegate

    #endregion
    public void PlayScaleAnimation()
    {
        // Kill(false) stops the running pop without completing it, so the new one starts from the
        // current scale.
        if (m_Sequence != null && m_Sequence.IsPlaying())
            m_Sequence.Kill(false);

        m_Sequence = DOTween.Sequence();
        m_Sequence.Append(transform.DOScale(1.2f, 0.1f).SetEase(Ease.OutBack)).Append(transform.DOScale(1, 0.1f).SetEase(Ease.InBack));
    }
    #region function

    #endregion
}
