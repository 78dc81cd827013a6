/*
 * A room character loads its Spine skeleton and then cycles through idle pauses, random walks over
 * floor tiles and optional use of nearby furniture, all timed with DOTween. Place starts the cycle
 * through CheckState. The other route into CheckState is the end of a walk, which calls it again.
 * CheckState arms the reward bubble and the heart indicator, then CheckHappy either plays "happy"
 * (whose completion leads to CheckInteractiveFurniture) or goes straight to the furniture check.
 * Idle ends by calling Walk. Unit data comes from the house data held by GameAPI. Unplaced halts
 * movement and remembers the tile for ResetTile.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using ElneRo;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace Room
{
	public class Character : BaseUnit
	{
		public GameObject bubbleObj;

		public Transform[] bubbleTransforms;

		public GameObject interactiveObj;

		/// <summary>
		/// Random.Range with ints excludes the maximum, so an idle pause lasts 2, 3 or 4 seconds.
		/// </summary>
		private const int IDLE_MIN = 2;
		private const int IDLE_MAX = 5;

		/// <summary>
		/// Also max-exclusive, so a walk plans 3 to 5 steps.
		/// </summary>
		private const int STEP_MIN = 3;
		private const int STEP_MAX = 6;

		/// <summary>
		/// This is the starting chance in percent of keeping the current heading. Each kept step
		/// lowers it by STEP_DECREASE_PCT, and a turn resets it. For example, 90 becomes 85 and
		/// then 80 over two kept steps.
		/// </summary>
		private const int SAME_DIRECTION_PCT = 90;
		private const int STEP_DECREASE_PCT = 5;

		private SkeletonAnimation m_Skeleton;

		private CharacterDirection m_Direction = CharacterDirection.Right;

		private List<Path> m_PathList = new List<Path>();

		/// <summary>
		/// Holds the idle sequence built by Idle. The walk tween itself targets transform, which is
		/// why Pause, Resume and Dispose also act on tweens keyed to transform.
		/// </summary>
		private Sequence m_Sequence;

		private Sequence m_BubbleSequence;

		private Sorter m_Sorter;

		private string m_ID;

		private bool m_IsPlaced;

		private bool m_IsInteractive;

		private bool m_IsReady;

		/// <summary>
		/// Set by ShowBubble and cleared by DisableBubble. While it is true, CheckResource does
		/// nothing.
		/// </summary>
		private bool m_IsResourceReady;

		private bool m_IsShowInteractive = false;

		/// <summary>
		/// These two timer flags stop CheckInteractive and CheckResource from scheduling a second
		/// countdown. RefreshInteractive and DisableBubble clear them.
		/// </summary>
		private bool m_HasSetInteractiveTimer;

		private bool m_HasSetResourceTimer;

		private APIClass.House.Unit m_UnitData;

		private const string PLACED_LAYER = "Placed";

		private const string UNPLACED_LAYER = "Unplaced";

		private RoomReference m_RoomReference;

		private Sequence m_ResourceSequence;

		private Sequence m_InteractSequence;

		/// <summary>
		/// The tile occupied when Unplaced was called, so that ResetTile can snap back to it.
		/// </summary>
		private Tile m_OldTile;


		public string ID
		{
			get { return m_ID; }
		}

		public bool IsReady
		{
			get { return m_IsReady; }
		}

		public bool IsInteractive
		{
			get { return m_IsInteractive; }
		}

		public bool IsShowInteractive
		{
			get { return m_IsShowInteractive; }
		}

		void Awake()
		{
			// Needs a scene object named "Room" with a RoomReference and a child named "Spine".
			// The skeleton stays hidden until SetCharacter's load callback runs.
			m_RoomReference = GameObject.Find("Room").GetComponent<RoomReference>();
			m_Skeleton = transform.Find("Spine").GetComponent<SkeletonAnimation>();
			m_Skeleton.gameObject.SetActive(false);
			m_Sorter = m_RoomReference.sorter;
			SetType(true);
		}

		public void SetCharacter(string characterID)
		{
			// IsReady stays false until the asset callback has initialised the skeleton and
			// started the idle loop.
			m_IsReady = false;
			m_ID = characterID;
			RefreshData();
			MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine(characterID, m_Skeleton,
				() =>
				{
					m_Skeleton.Initialize(true);
					m_Skeleton.AnimationState.Complete += OnAnimationComplete;
					m_Skeleton.gameObject.SetActive(true);
					PlayIdleAnimation();
					m_IsReady = true;
				}
			);
		}

		public void ResetState()
		{
			m_IsNew = true;
		}

		private void RefreshData()
		{
			// Scans every house for a unit keyed by m_ID and keeps the first match. If nothing
			// matches, m_UnitData keeps its previous value, which is why RefreshResource nulls it
			// first.
			Dictionary<string, APIClass.House> dic_House = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Me_House().house_data;

			foreach (string _key in dic_House.Keys)
			{
				bool _isBreak = false;

				Dictionary<string, APIClass.House.Unit> dic_Unit = dic_House[_key].units;

				foreach (string units_key in dic_Unit.Keys)
				{
					if (units_key == m_ID)
					{
						m_UnitData = dic_Unit[units_key];
						// A plain break only leaves the inner loop, so this flag carries the exit
						// out to the outer loop.
						_isBreak = true;

						break;
					}
				}

				if (_isBreak)
				{
					break;
				}
			}
		}

		public void Dispose()
		{
			// Sequences are killed only while playing, so a paused sequence is not killed here.
			if (m_Sequence != null && m_Sequence.IsPlaying())
			{
				m_Sequence.Kill();
			}

			if (m_BubbleSequence != null && m_BubbleSequence.IsPlaying())
			{
				m_BubbleSequence.Kill();
			}

			// Unity's overloaded equality reports a destroyed component as null, so the transform
			// and skeleton tween cleanup is skipped once the object is gone.
			if (this == null)
			{
				return;
			}

			if (transform != null)
			{
				DOTween.Kill(transform);
			}

			if (m_Skeleton != null)
			{
				DOTween.Kill(m_Skeleton.transform);
			}
		}

		public void Stop()
		{
			Dispose();

			if (this == null)
			{
				return;
			}

			// A zero-duration move clears any offset the furniture interaction left on the
			// skeleton.
			m_Skeleton.transform.DOLocalMove(Vector3.zero, 0f);
			PlayIdleAnimation();
		}

		public void Pause()
		{
			if (m_Sequence != null && m_Sequence.IsPlaying())
			{
				m_Sequence.Pause();
			}

			// This also pauses the DOLocalPath walk tween, because that tween targets the same
			// transform.
			DOTween.Pause(transform);
		}

		public void Resume()
		{
			if (m_Sequence != null)
			{
				m_Sequence.Play();
			}

			DOTween.Play(transform);
		}

		public void UpdateTile(Tile tile)
		{
			// Re-sorts only when the tile really changes, which avoids a sort on every call for
			// the same tile.
			if (origin != tile)
			{
				origin = tile;
				m_Sorter.SortUnit(this);
			}
		}

		public void PlayIdleAnimation()
		{
			StartCoroutine(PlayAnimation(0, "idle_nwp", true));
		}

		public void Move(Tile tile)
		{
			if (transform == null)
			{
				return;
			}

			transform.position = tile.transform.position;

			origin = tile;
		}

		public void Move(Vector3 position)
		{
			if (transform == null)
			{
				return;
			}

			// A free position has no tile, so origin is cleared and z is flattened to 0.
			origin = null;

			transform.position = new Vector3(position.x, position.y, 0f);
		}

		public void ResetTile()
		{
			if (m_OldTile != null)
			{
				Move(m_OldTile);
			}
		}

		public void Unplaced()
		{
			// The tile is captured before Stop so that ResetTile can return to it.
			m_OldTile = origin;

			Stop();
			m_Skeleton.gameObject.GetComponent<Renderer>().sortingLayerName = UNPLACED_LAYER;
			PlayIdleAnimation();
			DisableBubble();
		}

		public void Place()
		{
			m_Sorter.SortUnit(this);
			CheckState();
		}

		private void CheckState()
		{
			CheckResource();
			CheckInteractive();
			CheckFriendResource();
			CheckHappy();
		}

		public void Idle(bool noDelay = false)
		{
			m_Skeleton.gameObject.GetComponent<Renderer>().sortingLayerName = PLACED_LAYER;

			// noDelay is used after a furniture interaction, giving a 0.5 second pause instead of
			// 2 to 4 seconds.
			var idleTime = noDelay ? 0.5f : Random.Range(IDLE_MIN, IDLE_MAX);
			m_Sequence = DOTween.Sequence();
			m_Sequence.PrependCallback(() => { StartCoroutine(PlayAnimation(0, "idle_nwp", true)); })
				.AppendInterval(idleTime)
				.AppendCallback(() => { Walk(); });
		}

		public void Walk(bool isExplicit = false)
		{
			// isExplicit allows a step to reverse the last heading and lets GetPath search up to 9
			// tiles away when boxed in.
			var step = Random.Range(STEP_MIN, STEP_MAX);
			m_PathList = GetPath(step, isExplicit);
			WalkPath(m_PathList);
		}

		public void Reroute(List<Tile> tileList)
		{
			// If the character's own tile is now blocked, it must escape, so it walks with
			// reversal allowed. Otherwise a normal rewalk happens only when a planned path tile
			// was hit.
			if (tileList.Contains(origin))
			{
				Stop();
				Walk(true);
				return;
			}

			foreach (var path in m_PathList)
			{
				if (tileList.Contains(path.tile))
				{
					Stop();
					Walk();
					break;
				}
			}
		}

		public void ShowInteractive()
		{
			// Toggles the indicator: hiding kills its scale tween and zeroes the scale, while
			// showing pops it in from its current scale.
			if (m_IsShowInteractive)
			{
				DOTween.Kill(interactiveObj.transform);
				interactiveObj.transform.localScale = Vector3.zero;
				interactiveObj.SetActive(false);
			}
			else
			{
				interactiveObj.SetActive(true);
				interactiveObj.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack);
			}

			m_IsShowInteractive = !m_IsShowInteractive;
		}

		private void CheckHappy()
		{
			if (m_IsInteractive)
			{
				StartCoroutine(PlayAnimation(0, "happy", false));
			}
			else
			{
				CheckInteractiveFurniture();
			}
		}

		/// <summary>
		/// Builds the path one step at a time from tempPos. Each step looks at free neighbours one
		/// tile away, excluding a reversal of the current heading.
		/// </summary>
		private List<Path> GetPath(int steps, bool isExplicit)
		{
			var pathList = new List<Path>();

			var tempPos = transform.localPosition;

			var pct = SAME_DIRECTION_PCT;

			var firstDirection = m_Direction;

			while (steps > 0)
			{
				var depth = 1;

				var tileDic = GetTiles(tempPos, firstDirection, depth);

				// This fallback runs only in explicit mode when no free neighbour was found. It
				// retries depths 1 to 9 with reversal allowed and takes the first depth that finds
				// any tile. A chosen tile further away makes the path skip over the tiles between.
				if (tileDic.Count == 0 && isExplicit)
				{
					while (depth < 10)
					{
						tileDic = GetTiles(tempPos, firstDirection, depth, true);
						depth++;

						if (tileDic.Count > 0)
						{
							break;
						}
					}
				}
				else if (tileDic.Count == 0 && !isExplicit && pathList.Count == 0 && origin.IsBlock)
				{
					while (depth < 10)
					{
						tileDic = GetTiles(tempPos, firstDirection, depth, true);
						depth++;

						if (tileDic.Count > 0)
						{
							break;
						}
					}
				}
				else if (tileDic.Count == 0 && !isExplicit && pathList.Count == 0)
				{
					while (depth < 2)
					{
						tileDic = GetTiles(tempPos, firstDirection, depth, true);
						depth++;

						if (tileDic.Count > 0)
						{
							break;
						}
					}
				}

				var dirList = new List<CharacterDirection>();

				// Keeps the heading with pct chance when other options exist. Example: with pct
				// 90, a roll of 40 keeps the heading and pct drops to 85.
				if (tileDic.ContainsKey(firstDirection) && tileDic.Count > 1 && Random.Range(0, 100) < pct)
				{
					dirList.Add(firstDirection);

					pct -= STEP_DECREASE_PCT;
				}
				else if (tileDic.ContainsKey(firstDirection) && tileDic.Count == 1)
				{
					dirList.Add(firstDirection);
				}
				else
				{
					// No free tile even after the fallbacks, so the path ends early with fewer
					// steps than asked.
					if (tileDic.Count == 0)
					{
						break;
					}

					// Reached when the heading is blocked or the roll failed. Either way at least
					// one other direction exists, so the list is not empty.
					pct = SAME_DIRECTION_PCT;

					foreach (var direction in tileDic.Keys)
					{
						if (direction != firstDirection)
						{
							dirList.Add(direction);
						}
					}
				}

				if (dirList.Count > 0)
				{
					steps--;

					firstDirection = dirList[Random.Range(0, dirList.Count)];

					// The next search starts from the chosen tile's position scaled by 0.35, the
					// same value stored as the waypoint.
					tempPos = tileDic[firstDirection].Position * 0.35f;

					var path = new Path(tileDic[firstDirection], tempPos, firstDirection);

					pathList.Add(path);
				}
			}

			return pathList;
		}

		private void WalkPath(List<Path> pathList)
		{
			// With nothing to walk, the character idles, and Idle will try Walk again after the
			// pause.
			if (pathList.Count == 0)
			{
				Idle();
				return;
			}

			StartCoroutine(PlayAnimation(0, "move", true));

			var waypoints = new Vector3[pathList.Count];

			for (var i = 0; i < waypoints.Length; i++)
			{
				waypoints[i] = pathList[i].position;
			}

			// Moves at 1.2 seconds per waypoint in straight lines. For example, 4 waypoints take
			// 4.8 seconds.
			transform.DOLocalPath(waypoints, waypoints.Length * 1.2f, PathType.Linear, PathMode.Full3D, 10, Color.red)
				.SetEase(Ease.Linear)
				.OnWaypointChange(index =>
				{
					// Guards the index so that only entries in pathList are read, then updates the
					// tile, the draw order and the facing for that waypoint.
					if (index < pathList.Count)
					{
						UpdateTile(pathList[index].tile);
						m_Sorter.SortUnit(this);
						CheckDirection(pathList[index].direction);
					}
				})
				.OnComplete(() => { CheckState(); });
		}

		private void CheckFriendResource()
		{
			if (RoomManager.Instance.IsProcessing)
			{
				return;
			}

			// Applies only when visiting another player's room. The bubble appears if that
			// player's house reports can_receive.
			if (RoomManager.Instance.IsPlayer)
			{
				return;
			}

			var playerHouse = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Player_House();

			if (playerHouse.can_receive)
			{
				ShowBubble();
			}
		}

		private void CheckResource()
		{
			if (RoomManager.Instance.IsProcessing)
			{
				return;
			}

			// Resource timers are armed only in the owner's room and outside both edit modes.
			if (!RoomManager.Instance.IsPlayer || RoomManager.Instance.IsEditChar ||
			    RoomManager.Instance.IsEditFurniture)
			{
				return;
			}

			if (m_IsResourceReady || m_UnitData == null || m_HasSetResourceTimer)
			{
				return;
			}

			if (m_ResourceSequence != null && m_ResourceSequence.IsPlaying())
			{
				m_ResourceSequence.Kill();
			}

			// The countdown is the reward timestamp minus the current UTC timestamp, passed to
			// AppendInterval as seconds. Remaining reward_times show the bubble at once regardless
			// of the countdown.
			var countdown = m_UnitData.reward_times_surplus_timestamp - Utility.GetUtcTimestamp();
			var surplus = m_UnitData.reward_times;

			if (countdown <= 0 || surplus > 0)
			{
				ShowBubble();
			}
			else
			{
				m_HasSetResourceTimer = true;

				m_ResourceSequence = DOTween.Sequence();
				m_ResourceSequence.AppendInterval(countdown).AppendCallback(() => { ShowBubble(); });
			}
		}

		public void RefreshInteractive()
		{
			// Clears the flags so that CheckInteractive re-evaluates from scratch.
			m_HasSetInteractiveTimer = false;
			m_IsInteractive = false;
			CheckInteractive();
		}

		private void CheckInteractive()
		{
			if (RoomManager.Instance.IsProcessing)
			{
				return;
			}

			if (!RoomManager.Instance.IsPlayer || RoomManager.Instance.IsEditChar ||
			    RoomManager.Instance.IsEditFurniture)
			{
				return;
			}

			if (m_UnitData == null || m_HasSetInteractiveTimer || m_IsInteractive)
			{
				return;
			}

			if (m_InteractSequence != null && m_InteractSequence.IsPlaying())
			{
				m_InteractSequence.Kill();
			}

			// The countdown runs to the next midnight of the date given by ReturnTimestamp. For
			// example, at 22:30 it is 5400 seconds.
			var dt = Utility.ReturnTimestamp(Utility.GetUtcTimestamp());

			dt = dt.AddDays(1);
			var newDt = new System.DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0);

			var reTime = newDt.Subtract(Utility.ReturnTimestamp(Utility.GetUtcTimestamp()));

			float countdown = (float) reTime.TotalSeconds;

			var house = MonoBehaviourSingleton<GameAPI>.Instance.GetHouse_Get_Me_House();

			List<string> interactList = house.interacted_units != null && house.interacted_units.Length > 0
				? new List<string>(house.interacted_units)
				: new List<string>();

			// The unit can interact if it is not yet in today's interacted list and the list is
			// still below total_interactive_times.
			var totalSurplus = !interactList.Contains(m_ID) && interactList.Count < house.total_interactive_times;

			if (countdown <= 0 || totalSurplus)
			{
				m_IsInteractive = true;
				UpdateInteractiveObj();
			}
			else
			{
				// Otherwise the heart turns grey and a timer turns it back on at midnight.
				m_IsInteractive = false;
				UpdateInteractiveObj();
				m_HasSetInteractiveTimer = true;

				m_InteractSequence = DOTween.Sequence();
				m_InteractSequence.AppendInterval(countdown).AppendCallback(() =>
				{
					m_IsInteractive = true;
					UpdateInteractiveObj();
				});
			}
		}

		private void UpdateInteractiveObj()
		{
			// The heart background is white when interaction is available and grey when it is not.
			SpriteRenderer heartBg = Utility.GetComponent<SpriteRenderer>(interactiveObj, "Interact_Btn");
			heartBg.color = m_IsInteractive ? Color.white : Color.grey;
		}

		private void ShowBubble()
		{
			m_IsResourceReady = true;
			bubbleObj.SetActive(true);

			if (m_BubbleSequence != null)
			{
				m_BubbleSequence.Kill();
			}

			m_BubbleSequence = DOTween.Sequence();

			for (int i = 0; i < bubbleTransforms.Length; i++)
			{
				// The index is copied so that each callback closure sees its own value rather than
				// the final loop value.
				int index = i;
				var bubbleTransform = bubbleTransforms[i];
				bubbleTransform.localScale = Vector3.zero;

				// The second bubble gets a random x between 0 and 0.6 at a fixed y of 0.55.
				if (index == 1)
				{
					bubbleTransform.localPosition = new Vector3(Random.Range(0f, 0.6f), 0.55f, 0f);
				}

				DOTween.Kill(bubbleTransform);

				// The intervals add up in one sequence, so the gaps before the pops are 0, 0.1,
				// 0.2 and so on seconds. The bobbing loop starts after the last pop.
				m_BubbleSequence.AppendInterval(i * 0.1f)
					.Append(bubbleTransform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack)).AppendCallback(() =>
					{
						if (index == bubbleTransforms.Length - 1)
						{
							BubbleAnimation();
						}
					});
			}
		}

		public void DisableBubble()
		{
			// Killing the bubble sequence also stops the endless loop, because BubbleAnimation
			// stores the loop in this same field.
			m_BubbleSequence.Kill();
			bubbleObj.SetActive(false);
			m_HasSetResourceTimer = false;
			m_IsResourceReady = false;
		}

		public void RefreshResource()
		{
			// Nulling first means a unit that is no longer found leaves m_UnitData null, so
			// CheckResource and CheckInteractive skip it.
			m_UnitData = null;
			RefreshData();
		}

		private void BubbleAnimation()
		{
			// Replaces the pop sequence with an endless bob lasting 1 second per cycle. Bubble 0
			// dips twice while bubble 1 rises and settles in parallel. At least two bubble
			// transforms are required.
			m_BubbleSequence = DOTween.Sequence();

			m_BubbleSequence.Append(bubbleTransforms[0].DOLocalMoveY(-0.15f, 0.25f))
				.Join(bubbleTransforms[1].DOLocalMoveY(0.65f, 0.5f)).Append(bubbleTransforms[0].DOLocalMoveY(-0.25f, 0.25f))
				.Join(bubbleTransforms[1].DOLocalMoveY(0.55f, 0.5f)).SetLoops(-1);
		}


		private void CheckInteractiveFurniture()
		{
			var fDic = GetInteractiveFurniture();

			if (fDic.Count <= 0)
			{
				Idle();
			}
			else
			{
				var index = Random.Range(0, fDic.Count);

				// There is an even chance to use one randomly picked adjacent piece of furniture.
				// Otherwise the character idles.
				if (Random.Range(0, 100) >= 50)
				{
					Furniture furniture = fDic.ElementAt(index).Value;
					// The furniture is marked occupied first so that other characters'
					// GetInteractiveFurniture skips it.
					furniture.SetOccupyState(true);

					Move(furniture.origin);
					m_Sorter.SortUnit(this);
					// The character faces opposite to the furniture's direction.
					CheckDirection(furniture.CurrentDirection == CharacterDirection.Right
						? CharacterDirection.Left
						: CharacterDirection.Right);

					StartCoroutine(PlayAnimation(0, furniture.InteractAction, false));

					// Mirrors the anchor's x according to facing: -1 when facing Right, +1
					// otherwise.
					float direction = m_Direction == CharacterDirection.Right ? -1 : +1;

					Sequence seq = DOTween.Sequence();

					Vector3 anchorPos =
						furniture.actionAnchorTransform != null
							? furniture.actionAnchorTransform.localPosition
							: Vector3.zero;

					// Lay down action
					if (furniture.InteractAction == "sleep")
					{
						// For "sleep" the skeleton rises to 2.8 times the anchor height and then
						// settles at the anchor over 0.5 seconds.
						Vector3[] waypoints = new[]
						{
							new Vector3(direction * anchorPos.x, anchorPos.y * 2.8f),
							new Vector3(direction * anchorPos.x, anchorPos.y)
						};

						seq.Append(m_Skeleton.transform.DOLocalPath(waypoints, 0.5f, PathType.Linear, PathMode.Full3D, 10));
					}
					else
					{
						// This move is not added to seq, so the 2 to 5 second wait below starts
						// immediately, whereas after "sleep" it waits for the path.
						m_Skeleton.transform.DOLocalMove(anchorPos, 0.25f);
					}

					seq.AppendInterval(Random.Range(2f, 5f)).AppendCallback(() =>
					{
						// Clears the skeleton offset, idles with the short delay and frees the
						// furniture for others.
						m_Skeleton.transform.DOLocalMove(Vector3.zero, 0f);
						Idle(true);
						furniture.SetOccupyState(false);
					});
				}
				else
				{
					Idle();
				}
			}
		}

		private void CheckDirection(CharacterDirection direction)
		{
			m_Direction = direction;

			// Only Left flips the skeleton; Top, Down and Right draw unflipped.
			m_Skeleton.skeleton.FlipX = m_Direction == CharacterDirection.Left ||
			                            m_Direction == CharacterDirection.Left;
		}

		private Dictionary<CharacterDirection, Furniture> GetInteractiveFurniture()
		{
			Dictionary<CharacterDirection, Furniture> fDic = new Dictionary<CharacterDirection, Furniture>();

			var tempPos = TileManager.Instance.GetCoordinateByPosition(transform.localPosition);

			// Top and Down shift the x coordinate while Left and Right shift y. Only blocked floor
			// tiles holding interactive, unoccupied furniture qualify.
			foreach (CharacterDirection direction in System.Enum.GetValues(typeof(CharacterDirection)))
			{
				int _x = (int) tempPos.x;
				int _y = (int) tempPos.y;

				switch (direction)
				{
					case CharacterDirection.Top:
						_x += 1;
						break;
					case CharacterDirection.Down:
						_x -= 1;
						break;
					case CharacterDirection.Right:
						_y += 1;
						break;
					case CharacterDirection.Left:
						_y -= 1;
						break;
				}

				var newTile = TileManager.Instance.GetTileByCoordinate(_x, _y, TileType.Floor);

				if (newTile != null && newTile.IsBlock)
				{
					Furniture tileFurniture = newTile.CurrentFurniture;

					if (tileFurniture.IsInteractive && !tileFurniture.IsOccupied)
					{
						fDic.Add(direction, tileFurniture);
					}
				}
			}

			return fDic;
		}

		private Dictionary<CharacterDirection, Tile> GetTiles(Vector2 tempPos, CharacterDirection lastDirection,
			int depth, bool isExplicit = false)
		{
			var tileDic = new Dictionary<CharacterDirection, Tile>();

			// Converts the local position into grid coordinates before offsetting by depth.
			tempPos = TileManager.Instance.GetCoordinateByPosition(tempPos);

			foreach (CharacterDirection direction in System.Enum.GetValues(typeof(CharacterDirection)))
			{
				int _x = (int) tempPos.x;
				int _y = (int) tempPos.y;

				bool check = false;

				switch (direction)
				{
					case CharacterDirection.Top:
						_x += depth;
						// Unless isExplicit is set, each direction is skipped when it would
						// reverse lastDirection. For example, after moving Top, Down is not
						// offered.
						check = isExplicit || lastDirection != CharacterDirection.Down;
						break;
					case CharacterDirection.Down:
						_x -= depth;
						check = isExplicit || lastDirection != CharacterDirection.Top;
						break;
					case CharacterDirection.Left:
						_y -= depth;
						check = isExplicit || lastDirection != CharacterDirection.Right;
						break;
					case CharacterDirection.Right:
						_y += depth;
						check = isExplicit || lastDirection != CharacterDirection.Left;
						break;
				}

				if (check)
				{
					var newTile = TileManager.Instance.GetTileByCoordinate(_x, _y, TileType.Floor);

					// Only existing floor tiles that are not blocked become candidates.
					if (newTile != null && !newTile.IsBlock)
					{
						tileDic.Add(direction, newTile);
					}
				}
			}

			return tileDic;
		}

		private IEnumerator PlayAnimation(int layer, string name, bool isLoop)
		{
			// Waits until the skeleton has loaded, because Idle or Walk may run before the
			// SetCharacter callback.
			yield return new WaitUntil(() => m_Skeleton.AnimationState != null);

			// Skips restarting an animation that is already current, so repeated idle calls do not
			// reset it.
			if (m_Skeleton.AnimationName != name)
			{
				m_Skeleton.AnimationState.SetAnimation(layer, name, isLoop);
			}
		}

		void OnAnimationComplete(TrackEntry entry)
		{
			// Looping animations also raise Complete, but only "happy" is handled, and it hands on
			// to the furniture check.
			switch (entry.Animation.Name)
			{
				case "happy":
					CheckInteractiveFurniture();
					break;
			}
		}
	}
}
