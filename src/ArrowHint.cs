using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// Arrow hint.
/// </summary>
public class ArrowHint : MonoBehaviour
{
	/// <summary>
	/// The arrow graphics.
	/// </summary>
	public Image[] arrowGraphic;

	/// <summary>
	/// The arrow animation gap.
	/// </summary>
	public float arrowAnimationGap = 0.2f;

	/// <summary>
	/// The arrow animation once time.
	/// </summary>
	public float arrowAnimationOnceTime = 0.6f;

	private Color startColor = new Color (1f, 1f, 1f, 1f / 3);

	private Color endColor = new Color (1f, 1f, 1f, 1f);

	private void OnEnable ()
	{
		InitArrowsColor ();
		StartCoroutine (StartAnimation ());
	}

	private void OnDisable ()
	{
		StopAnimation ();
	}

	/// <summary>
	/// Stops the animation.
	/// </summary>
	private void StopAnimation ()
	{
		for (int i = 0; i < arrowGraphic.Length; i++) {
			DOTween.Kill (arrowGraphic [i]);
		}
	}

	/// <summary>
	/// Inits the arrows color.
	/// </summary>
	private void InitArrowsColor ()
	{
		for (int i = 0; i < arrowGraphic.Length; i++) {
			arrowGraphic [i].color = startColor;
		}
	}

	/// <summary>
	/// Starts the animation.
	/// </summary>
	/// <returns>The animation.</returns>
	private IEnumerator StartAnimation ()
	{
		for (int i = 0; i < arrowGraphic.Length; i++) {
			arrowGraphic [i].DOColor (endColor, arrowAnimationOnceTime).SetLoops (-1, LoopType.Yoyo);
			yield return new WaitForSeconds (arrowAnimationGap);
		}
	}
}
