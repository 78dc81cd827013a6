/*
 * Runs one pooled enemy. NewAI sets its type-based health, score, speed, size and spawn point,
 * then Ready tweens it upward along a path. Arrow hits lower its health, pause the path and play
 * "hurt". When that animation ends, the enemy either resumes or dies, calling the death callback
 * and adding its score. An enemy whose path ends first is despawned with no callback or score.
 * NewAI must run before Ready, which starts from the position NewAI sets.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using ElneRo;
using Spine.Unity;

public class Game_3_AI : MonoBehaviour
{
	private bool m_IsReady;
	private SkeletonGraphic m_Skeleton;
	private string m_Name;
	private int m_HP;
	private int m_Score;
	public int Score { get => m_Score; }
	private int m_Speed;
	private MiniGame.AIType m_Type;
	public MiniGame.AIType Type { get => m_Type; }
	private Sequence m_Sequence;
	private Sequence m_ColorSequence;
	private UnityEngine.Events.UnityAction<Game_3_AI> m_DeathAction;

	private void Awake()
	{
		if (m_Skeleton == null)
		{
			m_Skeleton = GetComponent<SkeletonGraphic>();
		}
	}

	public Game_3_AI NewAI(string name, MiniGame.AIType type, UnityEngine.Events.UnityAction<Game_3_AI> deathAction)
	{
		m_Name = name;
		// Subscribed on every spawn; both despawn paths unsubscribe, so a reused object keeps a
		// single handler.
		m_Skeleton.AnimationState.Complete += OnAnimationComplete;
		m_Skeleton.AnimationState.SetAnimation(0, "idle", true);

		m_Type = type;

		var scale = Vector3.zero;
		var posSpawn = Vector3.zero;
		posSpawn.x = Random.Range(500, 1200);

		m_DeathAction = deathAction;
		switch (m_Type)
		{
			case MiniGame.AIType.Small:
				// Integer Random.Range excludes the upper bound, so Small HP is 1 or 2, Normal 2
				// to 4 and Big 5 to 10.
				m_HP = Random.Range(1, 3);
				m_Score = m_HP;
				m_Speed = 3;
				posSpawn.y = -900f;
				scale = Vector3.one;
				break;
			case MiniGame.AIType.Normal:
				m_HP = Random.Range(2, 5);
				// Mathf.RoundToInt rounds halves to even: HP 3 gives 4.5 and a score of 4.
				m_Score = Mathf.RoundToInt(m_HP * 1.5f);
				m_Speed = 4;
				posSpawn.y = -1000f;
				scale = new Vector3(1.3f, 1.3f, 1.3f);

				break;
			case MiniGame.AIType.Big:
				m_HP = Random.Range(5, 11);
				m_Score = m_HP * 2;
				m_Speed = 5;
				posSpawn.y = -1300f;
				scale = new Vector3(2f, 2f, 2f);
				break;
		}
		transform.localScale = scale;
		transform.localPosition = posSpawn;
		m_Skeleton.Skeleton.FlipX = false;
		return this;
	}

	public void Ready()
	{
		List<Vector3> tempPosList = new List<Vector3>();
		var difficulty = MiniGameManager.Instance.CurrentDifficulty;
		// A roll of 0 to 99 at or below this rate picks the zig-zag path, so on Easy it is taken
		// 21 times in 100.
		var randomRate = difficulty == MiniGame.Difficulty.Easy ? 20 : difficulty == MiniGame.Difficulty.Normal ? 40 : 50;

		int random = UnityEngine.Random.Range(0, 100);
		int loopCount = UnityEngine.Random.Range(3, 5);
		var heighMoveBone = 2000;

		Vector3 pos = transform.localPosition;
		float winHalf = Screen.width / 2f;
		if (random <= randomRate) //zig zag move
		{
			for (int i = 0; i < loopCount; i++)
			{
				// Each waypoint rises 500 units; from x=1000 the x values run 200, 600, -200, 200
				// over four loops.
				float posX = i % 2 == 0 ? pos.x - (800 + 200 * i) : pos.x - (200 + 200 * i);
				tempPosList.Add(new Vector3(posX, pos.y + ((heighMoveBone / 4) * (i + 1)), 0f));
			}
		}
		else if (random > randomRate) //straight move
		{
			// Mirrors the spawn x, shifts it 400 left and climbs 2000 in one segment.
			tempPosList.Add(new Vector3(-pos.x - 400, pos.y + heighMoveBone, 0f));
		}
		m_Sequence = DOTween.Sequence();
		m_Sequence.Append(transform.DOLocalPath(tempPosList.ToArray(), m_Speed * loopCount, PathType.CatmullRom, 
			PathMode.Full3D, 5).OnWaypointChange((int index) =>
			{
				if (index < tempPosList.Count)
				{					
					// Flips the skeleton whenever the next waypoint lies left of it.
					m_Skeleton.Skeleton.FlipX = m_Skeleton.transform.localPosition.x > tempPosList[index].x;					
				}
			}))
			.AppendCallback(() =>
			{
				m_Skeleton.AnimationState.Complete -= OnAnimationComplete;
				PoolManager.Instance.Despawn(m_Name, gameObject);
			});
	}

	public void Pause(bool isPause)
	{
		m_Sequence.timeScale = isPause ? 0f : 1f;
	}

	private void OnTriggerEnter2D(Collider2D col)
	{
		if (col.tag == "Arrow")
		{
			// A dead enemy waiting for its hurt animation ignores further arrows, so its score is
			// added only once.
			if (m_HP <= 0)
			{
				return;						
			}

			AudioManager.Instance.PlayEffect("bat_ph_ar_hit01");
			m_ColorSequence = DOTween.Sequence();
			m_ColorSequence.Append(m_Skeleton.DOColor(new Color(216f / 255f, 63f / 255f, 10f / 255f), 0.25f))
			.Append(m_Skeleton.DOColor(Color.white, 0.25f));

			var arrow = col.GetComponent<Game_3_Arrow>();
			m_HP -= arrow.Damage;
			arrow.Destroy();
			m_Sequence.Pause();
			m_Skeleton.AnimationState.SetAnimation(0, "hurt", false);
			
		}
	}

	private void Destroy()
	{
		if (m_Sequence.IsPlaying())
		{
			m_Sequence.Kill();
		}
		m_DeathAction?.Invoke(this);
		m_Skeleton.AnimationState.Complete -= OnAnimationComplete;
		PoolManager.Instance.Despawn(m_Name, gameObject);
		
		
	}

	private void OnAnimationComplete(Spine.TrackEntry entry)
	{
		string name = entry.Animation.Name;
		switch (name)
		{
			case "hurt":
				if (m_HP > 0)
				{
					m_Sequence.Play();
					m_Skeleton.AnimationState.SetAnimation(0, "idle", true);					
				}
				else
				{
					Destroy();
					MiniGameManager.Instance.AddScore(m_Score);
				}
				break;
		}
	}
}
