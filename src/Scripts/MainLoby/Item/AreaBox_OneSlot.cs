/*
 * Shows one area treasure box whose look follows the open state that DataManager reports for its
 * key, and opens a TreasureBoxConfirm popup when the box is clicked. SetInfo stores the area and
 * key, then calls RefreshAreaBoxUI, which picks one of three looks: closed, opened with gold, or
 * opened and empty. The first time a box is seen as openable for this player, its key is saved in
 * player prefs and a squash-and-bounce DOTween sequence plays before the gold and particles
 * appear. Reset clears the sprite and kills that sequence.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ElneRo;

public class AreaBox_OneSlot : MonoBehaviourExtend, IReset
{
    public Image boxImage;
    public GameObject goldImageObj;

    string areaBoxKey;
    ENUM.AreaType areaType;
    const string BOX_OPENED_IMG_NAME = "battle_button_treasurechest2";
    const string BOX_CLOSED_IMG_NAME = "battle_button_treasurechest1";

    ENUM.BoxOpenType boxOpenType;

    Sequence boxSequence;

    public ParticleSystem coin_particle;
    public GameObject waitForReceiveParticleObj;

    public float BoxScaleSpeed1;
    public float BoxScaleSpeed2;

    private void Awake()
    {
        EventListener.Get(gameObject).onClick = (go) =>
        {
            AudioManager.Instance.PlayEffect(CONST.SE_Common);
            // The popup gets the box key, the area, the current sprite name and this component. If
            // the box is clicked before SetInfo has run, the key it gets is still unset.
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.TreasureBoxConfirm, areaBoxKey, areaType, boxImage.sprite.name, gameObject.GetComponent<AreaBox_OneSlot>(), null);
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.TreasureBoxConfirm);
        };
    }

    public void SetInfo(ENUM.AreaType _areaType, string _areaBoxKey)
    {
        areaType = _areaType;
        gameObject.name = _areaBoxKey;
        areaBoxKey = _areaBoxKey;
        RefreshAreaBoxUI();
    }

    public void RefreshAreaBoxUI()
    {
        // The state is read again on every refresh, so calling this after the box changes state
        // updates the visuals.
        boxOpenType = DataManager.Instance.GetBoxOpenType(areaBoxKey);

        switch (boxOpenType)
        {
            case ENUM.BoxOpenType.CanNotOpen:
                boxImage.sprite = SpriteManager.Instance.LoadSprite(BOX_CLOSED_IMG_NAME);
                goldImageObj.SetActive(false);
                waitForReceiveParticleObj.SetActive(false);
                break;
            case ENUM.BoxOpenType.CanOpen:
                // The prefs key has the player uid added to it, so each player has a separate list
                // of boxes already shown. The animation runs only for a key that is not yet in
                // that list.
                if (GameManager.Instance.PlayerPerfsContainKey(CONST.Player_Perfs_Key_Area_Box_Show_Ids + CONST.Player_Uid, areaBoxKey))
                {
                    boxImage.sprite = SpriteManager.Instance.LoadSprite(BOX_OPENED_IMG_NAME);
                    goldImageObj.SetActive(true);
                    waitForReceiveParticleObj.SetActive(true);
                }
                else
                {
                    // The key is saved before the animation starts, so any later refresh takes the
                    // static opened-with-gold branch and does not replay the animation.
                    GameManager.Instance.SetPlayerPerfsValue(CONST.Player_Perfs_Key_Area_Box_Show_Ids + CONST.Player_Uid, areaBoxKey);
                    AreaBoxAnimation();
                }
                break;
            case ENUM.BoxOpenType.Opened:
                boxImage.sprite = SpriteManager.Instance.LoadSprite(BOX_OPENED_IMG_NAME);
                goldImageObj.SetActive(false);
                waitForReceiveParticleObj.SetActive(false);
                break;
        }
    }

    private void AreaBoxAnimation()
    {
        boxSequence = DOTween.Sequence();
        // The prepended callback first resets the box to closed. The box then squashes to 1.2 x
        // 0.7 over BoxScaleSpeed1 seconds and returns to 1 x 1 over BoxScaleSpeed2 seconds,
        // because both values are used as DOScale durations. The final callback shows the opened
        // sprite and gold, and plays the coin burst.
        boxSequence
            .PrependCallback(() => { AnimationInit(); })
            .Append(boxImage.transform.DOScale(new Vector3(1.2f, 0.7f, 1), BoxScaleSpeed1))
            .Append(boxImage.transform.DOScale(new Vector3(1, 1, 1), BoxScaleSpeed2))
            .AppendCallback(() =>
            {
                boxImage.sprite = SpriteManager.Instance.LoadSprite(BOX_OPENED_IMG_NAME);
                goldImageObj.SetActive(true);
                waitForReceiveParticleObj.SetActive(true);
                coin_particle.Play();
            });
    }

    private void AnimationInit()
    {
        boxImage.sprite = SpriteManager.Instance.LoadSprite(BOX_CLOSED_IMG_NAME);
        goldImageObj.SetActive(false);
    }

    public void Reset()
    {
        boxImage.sprite = null;
        // Kill(true) completes the sequence before killing it, so a box reset mid-animation still
        // runs the final callback first.
        boxSequence.Kill(true);
    }
}
