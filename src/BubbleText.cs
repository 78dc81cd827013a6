/*
 * Shows a message bubble under a given parent that pops in, stays for 3 s, shrinks away, runs the
 * caller's callback and then destroys itself.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BubbleText : MonoBehaviour
{
    public Text text;

    public void Play(string message, Transform parent, Vector3 targetPos, UnityAction action)
    {
        transform.SetParent(parent);
        transform.localPosition = targetPos;
        text.text = message;

        // The whole run takes about 3.5 s: a 0.25 s grow, a 3 s hold and a 0.25 s shrink.
        Sequence sequence = DOTween.Sequence();
        sequence.
        Append(transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack)).
        AppendInterval(3).
        Append(transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack)).
        AppendCallback(() => {
            if (action != null) {
                action();
            }

            Destroy(gameObject);
        });
    }
}
