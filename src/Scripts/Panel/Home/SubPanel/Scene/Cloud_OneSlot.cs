/*
 * Builds a looping cloud strip. Four images share one sprite: a right copy sits offset units to
 * the right of the main cloud, and two shadow copies are mirrored below both. The whole
 * RectTransform then tweens left by offset, looping forever. After each loop the right copy has
 * reached the spot where the main cloud started, so the motion reads as seamless. Reset clears the
 * sprites and kills the tween.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ElneRo;

public class Cloud_OneSlot : MonoBehaviour, IReset
{
    #region Components
    [Header ("雲")]
    public Image cloud_image;
    [Header ("右雲")]
    public Image rightCloud_image;
    [Header ("雲陰影")]
    public Image cloudShadow_image;
    [Header ("右雲陰影")]
    public Image rightCloudShadow_image;
    #endregion


    /// <summary>
    /// The gap between the two cloud copies, and also the distance covered in one loop.
    /// </summary>
    private readonly float offset = 1200;

    public void SetCloudInfo(string _spriteName, Vector3 _startPos, Vector3 _startSize, float _moveSpeed)
    {
        // 設定雲圖檔
        SetCloudSprite(_spriteName);
        // Alpha is restored to full on every setup.
        Utility.SetAlpha(this.transform, 1);

        // 設定初始位置與大小
        cloud_image.transform.localPosition = _startPos;
        cloud_image.transform.localScale = _startSize;

        // 設定右雲初始位置與大小
        var newPos = _startPos;
        var newSize = _startSize;

        newPos.x += offset;
        rightCloud_image.transform.localPosition = newPos;
        rightCloud_image.transform.localScale = newSize;

        // 設定右雲陰影初始位置與大小
        newPos.y = -Mathf.Abs(newPos.y);
        newSize.y = -newSize.y;        
        rightCloudShadow_image.transform.localPosition = newPos;
        rightCloudShadow_image.transform.localScale = newSize;

        // 設定雲陰影初始位置與大小
        newPos.x -= offset;
        cloudShadow_image.transform.localPosition = newPos;
        cloudShadow_image.transform.localScale = newSize;

        PlayAnimation(_moveSpeed);
    }

    // 設定雲圖檔
    private void SetCloudSprite(string _spriteName)
    {
        cloud_image.sprite = SpriteManager.Instance.LoadSprite(_spriteName);
        rightCloud_image.sprite = cloud_image.sprite;
        cloudShadow_image.sprite = cloud_image.sprite;
        rightCloudShadow_image.sprite = cloud_image.sprite;

        cloud_image.SetNativeSize();
        rightCloud_image.SetNativeSize();
        cloudShadow_image.SetNativeSize();
        rightCloudShadow_image.SetNativeSize();
    }

    // 開始雲動畫
    public void PlayAnimation(float _moveSpeed)
    {
        var rect = this.GetComponent<RectTransform>();

        // _moveSpeed is the duration of one loop in seconds, so larger values move slower. This
        // overload does not kill an earlier tween first.
        rect.DOLocalMoveX(rect.localPosition.x - offset, _moveSpeed)
            .SetLoops(-1)
            .SetEase(Ease.Linear);
    }

    /// <summary>
    /// 水平方向下持續移動
    /// </summary>
    /// <param name="_moveSpeed"></param>
    public void PlayAnimation(float _moveSpeed,float _offset)
    {
        var rect = this.GetComponent<RectTransform>();

        // Earlier tweens on the rect are killed so a new speed or distance does not stack on the
        // old one.
        rect.DOKill();
        rect.DOLocalMoveX(rect.localPosition.x - _offset, _moveSpeed)
            .SetLoops(-1)
            .SetEase(Ease.Linear);
    } 

    public void Reset()
    {
        cloud_image.sprite = null;
        rightCloud_image.sprite = null;
        cloudShadow_image.sprite = null;
        rightCloudShadow_image.sprite = null;
        // Killing the tween stops the endless loop started by PlayAnimation.
        this.GetComponent<RectTransform>().DOKill();
    }
}
