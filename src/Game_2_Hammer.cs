/*
 * Plays a hammer-swing animation and then hands the object back to a pool. Hit stores the pool
 * name and damage, activates the object, resets its scale and starts HammerRotate. That sequence
 * winds up, swings fast, settles, and then despawns.
 */
using DG.Tweening;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class Game_2_Hammer : MonoBehaviour
{
    public int damage => m_Damage;
    [SerializeField]public Transform hammerImageTrans;

    private int m_Damage;
    private string m_Name;

    private Sequence m_RotateSequence;

    public void Hit(string name, int damage)
    {
        m_Name = name;
        m_Damage = damage;
        gameObject.SetActive(true);
        transform.localScale = Vector3.one;
        HammerRotate();
    }

    public void HammerRotate()
    {
        // Kills only a still-playing sequence, so a repeated Hit restarts the swing instead of
        // running two tweens on the same transforms.
        if (m_RotateSequence != null && m_RotateSequence.IsPlaying())
        {
            m_RotateSequence.Kill();
        }

        m_RotateSequence = DOTween.Sequence();

        m_RotateSequence
            .Append(transform.DOLocalRotate(new Vector3(0, 0, 25), 0.1f))
            .Join(hammerImageTrans.DOScaleY(0.8f, 0.1f))
            .Join(hammerImageTrans.DOLocalRotate(new Vector3(0, 0, 10), 0.1f))
            .Append(transform.DOLocalRotate(new Vector3(0, 0, -80), 0.05f))
            .Join(hammerImageTrans.DOScaleY(1f, 0.1f))
            .Join(hammerImageTrans.DOLocalRotate(Vector3.zero, 0.1f))
            .Append(transform.DOLocalRotate(new Vector3(0, 0, -35), 0.1f))
            .AppendCallback(() =>
            {
                // Despawns under the name from the latest Hit, so that name must match the pool
                // key the hammer was spawned from.
                PoolManager.Instance.Despawn(m_Name, gameObject);
            });
    }
}
