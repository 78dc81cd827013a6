/*
 * Shows a loading popup with a localized title and a three-frame icon animation that loops from
 * OnIn until OnOut stops it.
 */
using DG.Tweening;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class Popup_Loading : GamePanel
{

    #region Unity function

    public Image icon_Image;
    public Text titleText;

    private Sequence m_Sequence;
    #endregion

    #region GamePanel overwrite function

    protected override void OnIn()
    {
        PlayAnimation();
        titleText.text = Localization.GetString("016000001");
    }

    protected override void OnOut()
    {
        Stop();
    }

    #endregion

    #region private function

    private void PlayAnimation()
    {
        if (m_Sequence != null)
            m_Sequence.Kill(false);

        m_Sequence = DOTween.Sequence();
        // Each cycle sets frames 1, 2 and 3 at 0.25 s intervals and then calls PlayAnimation,
        // which kills this sequence and builds a new one, so the loop runs until Stop kills it.
        m_Sequence.AppendCallback(() => ChangeSprite(1)).AppendInterval(0.25f)
                  .AppendCallback(() => ChangeSprite(2)).AppendInterval(0.25f)
                  .AppendCallback(() => ChangeSprite(3)).AppendInterval(0.25f)
                  .AppendCallback(() => PlayAnimation());
    }

    private void Stop()
    {
        if (m_Sequence != null)
            m_Sequence.Kill(false);
    }

    private void ChangeSprite(int index)
    {
        icon_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("loading_chr" + index);
    }

    #endregion


}
