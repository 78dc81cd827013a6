/*
 * Manages one character card in a list, showing a rarity particle effect when the card is in
 * focus. SetCardInfo stores the id and rarity, loads the card image into mainRaw, and grays closed
 * cards. Each frame, Update acts only when this card's id matches the CharStage main panel's
 * now_focus_id: it enlarges the card and shows its rarity particle once the card reaches the
 * cardcast threshold, and otherwise shrinks it and hides all particles. ShowChange plays a
 * grow-and-fade on showRaw, then asks that panel to turn to its second page. Reset hides every
 * particle.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.Networking;
using System.Linq;
using UnityEngine.UI;
using ENUM;

public class CharCard_OneSlot : MonoBehaviour, IReset
{
	private string							char_id			;
	public  RawImage						mainRaw			;
	public	RawImage						showRaw			;
	public	Material						gray_material	;
	public	Transform						cardcast		;
	private int								mcharrarity		;
	public	ParticleSystem[]				mselect	= new ParticleSystem[3];

	void Start ()
	{
	}

	public	void	SetCardInfo(string charid,bool isOpen,int charrarity)
	{
		char_id = charid;
		mcharrarity = charrarity;
		
		MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterCard(charid,mainRaw,
		()=>
		{
			// showRaw only gets the texture once the asynchronous load calls back, so it mirrors
			// whatever mainRaw finally holds.
			showRaw.texture = mainRaw.texture;
		});
		
		showRaw.transform.localScale = Vector3.one;
		showRaw.color = Color.white;
		showRaw.gameObject.SetActive(false);
		
		// A null material falls back to the default UI rendering; closed cards draw with
		// gray_material instead.
		mainRaw.material = isOpen ? null : gray_material;
	}
	
	void Update ()
	{
		// With cardcast at x 1.0, a card at x 1.2 takes the small 215.6 by 246.4 size, and a card
		// at x 1.4 takes the large 280 by 320 size. Cards that are not in focus are left unchanged
		// in both cases.
		if(gameObject.transform.position.x < cardcast.position.x + 0.36f)
		{
			if(MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<CharStage_Main>(
					GamePanelType.CharStage,PanelType.Main).now_focus_id == char_id)
			{
				GetComponent<RectTransform>().sizeDelta = new Vector2(215.6f, 246.4f);
				GetComponent<LayoutElement>().preferredWidth = 215.6f;
				CloseParticle();
			}
		}
		else
		{
			if(MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<CharStage_Main>(
					GamePanelType.CharStage,PanelType.Main).now_focus_id == char_id)
			{
				GetComponent<RectTransform>().sizeDelta = new Vector2(280f, 320f);
				GetComponent<LayoutElement>().preferredWidth = 280f;
				SetParticleActive();
			}
		}
	}
	
	public	void 	ShowChange()
	{
		showRaw.gameObject.SetActive(true);
		
		float alpha = 1.0f;
		
		DOTween.Sequence()
		.Append(showRaw.transform.DOScale(new Vector3(2,2,2), 0.25f))
		.Join(DOTween.To(()=>alpha,(x)=>alpha = x,0,0.25f))
		.OnUpdate
		(
			()=>
			{
				Utility.SetAlpha(showRaw.transform,alpha,null);
			}
		)
		.AppendInterval(0.1f)
		.AppendCallback
		(
			()=>
			{
				MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<CharStage_Main>(
					GamePanelType.CharStage,PanelType.Main).TurnToSecondPage(false);
					
				// Restores the starting scale, color and hidden state, so the next ShowChange
				// begins from the same pose.
				showRaw.transform.localScale = Vector3.one;
				showRaw.color = Color.white;
				showRaw.gameObject.SetActive(false);
			}
		);
	}
	
	public	void	SetParticleActive()
	{
		// Rarity 11 uses slot 0, 12 uses slot 1, and 13 and 14 share slot 2; any other rarity
		// shows no particle.
		switch(mcharrarity)
		{
			case 11:
				if(!mselect[0].gameObject.activeSelf)
				{
					mselect[0].gameObject.SetActive(true);
				}
				break;
			case 12:
				if(!mselect[1].gameObject.activeSelf)
				{
					mselect[1].gameObject.SetActive(true);
				}
				break;
			case 13:
			case 14:
				if(!mselect[2].gameObject.activeSelf)
				{
					mselect[2].gameObject.SetActive(true);
				}
				break;
		}
	}
	
	public	void	CloseParticle()
	{
		mselect[0].gameObject.SetActive(false);
		mselect[1].gameObject.SetActive(false);
		mselect[2].gameObject.SetActive(false);
	}

	#region IReset implementation

	public void Reset()
	{
		CloseParticle();
	}

	#endregion
}
