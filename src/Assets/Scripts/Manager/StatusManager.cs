using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.UI;
using ElneRo;
using DG.Tweening;

public class StatusManager : MonoBehaviourSingleton<StatusManager> {
	#region Variables

	/// <summary>
	/// The values are compared against EffectData.type, an int taken from the effect master data,
	/// so they must match those numbers exactly.
	/// </summary>
	public enum StatusType {
		Passive = 0,
		Buff = 3,
		Debuff = 4,
		DOTDmg = 7,
		DOTHeal = 8,
		DOTRemoveStatusN = 9,
		DOTRemoveStatusP = 13,
		Entry = 14,
	}

	/// <summary>
	/// Status master rows keyed by status ID, loaded in OnAwake. AddStatus, CastEffect and
	/// GetStatusData index it directly, so an unknown ID throws KeyNotFoundException.
	/// </summary>
	private Dictionary<string, MasterClass.Status_Data> m_StatusData = null;
	/// <summary>
	/// Master tables loaded here, handed back to MasterDataManager in OnDestroy.
	/// </summary>
	private List<ENUM.MasterData> m_ResetList = new List<ENUM.MasterData>();

	/// <summary>
	/// Per AI, each status ID maps to its stacked entries. An ID key is removed once its list
	/// empties, so a present key normally means at least one entry.
	/// </summary>
	private Dictionary<BasicAI, Dictionary<string, List<EffectData>>> m_StatusList = new Dictionary<BasicAI, Dictionary<string, List<EffectData>>>();
	/// <summary>
	/// Per AI, the looping particle effect shown for each status ID. A slot may hold null when no
	/// effect was spawned or an intro effect is still playing.
	/// </summary>
	private Dictionary<BasicAI, Dictionary<string, Effect>> m_EffectList = new Dictionary<BasicAI, Dictionary<string, Effect>>();
	/// <summary>
	/// Running duration sequences, kept so OnSpeed can rescale them. Each sequence removes itself
	/// from this list when it kills itself.
	/// </summary>
	private List<Sequence> m_SequenceList = new List<Sequence>();
    #endregion
    #region Unity Functions

    private readonly Color BURN = new Color(253/255f, 134/255f, 46/255f, 255/255f);
    private readonly Color POISON = new Color(148/255f, 25/255f, 208/255f, 255/255f);

    /// <summary>
    /// Master data is released only outside application quit.
    /// </summary>
    protected override void OnDestroy() {
		if (GameManager.IsQuitting == false) {
			MasterDataManager.Instance.ResetMasterData(m_ResetList);
		}

		base.OnDestroy();
	}

	/// <summary>
	/// Speed changes are only subscribed in the two gameplay scenes; elsewhere sequences keep the
	/// time scale they started with.
	/// </summary>
	protected override void OnAwake() {
		Scene activeScene = SceneManager.GetActiveScene();

		if (activeScene.name == "Gameplay" || activeScene.name == "GameplayPrologue") {
			GameplayManager.Instance.onSpeed += OnSpeed;
		}

		// Passing m_ResetList lets the loader record the table so OnDestroy can reset it.
		m_StatusData = MasterDataManager.Instance.GetMaster_Data<Dictionary<string, MasterClass.Status_Data>>(ENUM.MasterData.status_data, m_ResetList);
	}

	#endregion
	#region Event Function

	/// <summary>
	/// Applies a new game speed to every live sequence. Their OnUpdate timers multiply deltaTime by
	/// timeScale, so durations and ticks speed up or slow down too.
	/// </summary>
	private void OnSpeed(float speed) {
		for(int i=0;i<m_SequenceList.Count;i++) {
			if(m_SequenceList[i] != null) { 
				m_SequenceList[i].timeScale = speed;
			}
		}
	}

    #endregion
    #region Getter

    public Dictionary<BasicAI, Dictionary<string, List<EffectData>>> StatusList {
		get { return m_StatusList; }
	}

	/// <summary>
	/// Net flat value for a stat: the total of the first status ID paired with the stat in
	/// CONST.StatStatusDict minus the total of the second. Stats with no pair give 0. For example,
	/// totals of 30 and 10 return 20.
	/// </summary>
	public float GetBuffValue(BasicAI targetAI, ENUM.StatType type, bool shouldCheck = true) {
		if(targetAI == null) {
			return 0;
		}

		// With shouldCheck true, each StatusValue call consumes any duration -2 entries it reads,
		// so the same one-shot value is not counted twice.
		if(CONST.StatStatusDict.ContainsKey(type)) {
			return (StatusValue(CONST.StatStatusDict[type][0], targetAI, shouldCheck) - StatusValue(CONST.StatStatusDict[type][1], targetAI, shouldCheck));
		}

		return 0;
	}

	public float GetBuffRate(BasicAI targetAI, ENUM.StatType type, bool shouldCheck = true) {
		if (targetAI == null) {
			return 0;
		}

		if (CONST.StatStatusDict.ContainsKey(type)) {
			return (StatusRate(CONST.StatStatusDict[type][0], targetAI, shouldCheck) - StatusRate(CONST.StatStatusDict[type][1], targetAI, shouldCheck));
		}

		return 0;
	}

	public float GetBuffStat(BasicAI targetAI, ENUM.StatType type, bool shouldCheck = true) {
		if (targetAI == null) {
			return 0;
		}

		if (CONST.StatStatusDict.ContainsKey(type)) {
			return (StatusBuffStat(CONST.StatStatusDict[type][0], targetAI, shouldCheck) - StatusBuffStat(CONST.StatStatusDict[type][1], targetAI, shouldCheck));
		}

		return 0;
	}

    /// <summary>
    /// Counts as present only when the ID key exists and its list is non-empty.
    /// </summary>
    public bool HasStatus(String id, BasicAI targetAI) {
		if (targetAI == null) {
			return false;
		}

		if (m_StatusList.ContainsKey(targetAI)) {
			return m_StatusList[targetAI].ContainsKey(id) && m_StatusList[targetAI][id].Count > 0;
		}

		return false;
	}

	/// <summary>
	/// True when any of the four listed status IDs is active. AddStatus stops the AI for three of
	/// them.
	/// </summary>
	public bool HasDisableStatus(BasicAI targetAI) {
		if (targetAI == null) {
			return false;
		}

		if (HasStatus("101", targetAI) || HasStatus("104", targetAI) || HasStatus("114", targetAI) || HasStatus("115", targetAI)) {
			return true;
		}

		return false;
	}

    /// <summary>
    /// Checks whether CastEffect has already recorded an effect slot for this status on the target.
    /// The slot can exist while holding null.
    /// </summary>
    public bool HasStatusEffect(String id, BasicAI targetAI) {
		if(m_EffectList.ContainsKey(targetAI)) {
			return m_EffectList[targetAI].ContainsKey(id) && m_StatusList[targetAI][id] != null;
		}

		return false;
	}

	/// <summary>
	/// Returns the live list, so changes to it change the manager's state. A missing target or ID
	/// gives a new empty list instead of null.
	/// </summary>
	public List<EffectData> StatusEffect(string id, BasicAI targetAI) {
		if(m_StatusList.ContainsKey(targetAI) && m_StatusList[targetAI].ContainsKey(id)) {
			return m_StatusList[targetAI][id];
		}

		return new List<EffectData>();
	}

    /// <summary>
    /// Spends deduction across the entries' value fields in list order, then removes every entry
    /// brought to zero. For example, values [30, 50] and deduction 40: the first entry drops to 0
    /// with 10 left over, the second becomes 40, and the first is removed.
    /// </summary>
    public void CheckStatus(String id, BasicAI targetAI, int deduction) {
		if(m_StatusList.ContainsKey(targetAI) && m_StatusList[targetAI].ContainsKey(id)) {
            float count = deduction;
			for(int i=0;i<m_StatusList[targetAI][id].Count;i++) {
				// A remainder of exactly zero takes the else branch, which also zeroes this entry
				// and stops.
				if(count - m_StatusList[targetAI][id][i].value > 0) {
					count -= m_StatusList[targetAI][id][i].value;
					m_StatusList[targetAI][id][i].value = 0;
				}
				else {
					m_StatusList[targetAI][id][i].value -= count;
					count = 0;
					break;
				}
			}
            // A copy is walked because RemoveStatus changes the list being enumerated.
            foreach (EffectData data in new List<EffectData>(m_StatusList[targetAI][id])) {
				if(data.value <= 0) {
					RemoveStatus(data, targetAI);
				}
			}
        }
	}

    /// <summary>
    /// Sums value over the target's entries for the ID, skipping Passive-type (0) entries. Entries
    /// with duration -2 act as one-shots: with shouldCheck they are counted once and then removed.
    /// </summary>
    public float StatusValue(String id, BasicAI targetAI, bool shouldCheck = true) {
		if (targetAI == null) {
			return 0;
		}

		if (m_StatusList.ContainsKey(targetAI) && m_StatusList[targetAI].ContainsKey(id)) {
			float count = 0;

			for(int i=0;i<m_StatusList[targetAI][id].Count;i++) {
                if (m_StatusList[targetAI][id][i].type != 0) {
					count += m_StatusList[targetAI][id][i].value;

					// Removing shifts later entries down one place. i-- revisits the same index,
					// and the loop stops if the removal emptied and deleted the whole ID.
					if (m_StatusList[targetAI][id][i].duration == -2 && shouldCheck) {
                        EffectData entry = m_StatusList[targetAI][id][i];
                        RemoveStatus(entry, targetAI);

						if(!m_StatusList.ContainsKey(targetAI) || !m_StatusList[targetAI].ContainsKey(id)) {
							break;
						}

						// RemoveStatus refuses Entry-type entries, so an entry may still be in the
						// list; then the index must not step back.
						if (!m_StatusList[targetAI][id].Contains(entry)) {
							i--;
						}
                    }
				}
			}

			return count;
		}

		return 0;
	}

    /// <summary>
    /// Same walk as StatusValue, summing the rate field and consuming duration -2 entries the same
    /// way.
    /// </summary>
    public float StatusRate(String id, BasicAI targetAI, bool shouldCheck = true) {
		if (targetAI == null) {
			return 0;
		}

		if (m_StatusList.ContainsKey(targetAI) && m_StatusList[targetAI].ContainsKey(id)) {
			float count = 0;

			for(int i=0;i<m_StatusList[targetAI][id].Count;i++) {
                if (m_StatusList[targetAI][id][i].type != 0) {
					count += m_StatusList[targetAI][id][i].rate;

					if (m_StatusList[targetAI][id][i].duration == -2 && shouldCheck) {
                        EffectData entry = m_StatusList[targetAI][id][i];
                        RemoveStatus(entry, targetAI);

						if(!m_StatusList.ContainsKey(targetAI) || !m_StatusList[targetAI].ContainsKey(id)) {
							break;
						}

						if (!m_StatusList[targetAI][id].Contains(entry)) {
							i--;
						}
                    }
				}
			}

			return count;
		}

		return 0;
	}

	/// <summary>
	/// Same walk as StatusValue, summing the statValue field.
	/// </summary>
	public float StatusBuffStat(String id, BasicAI targetAI, bool shouldCheck = true) {
		if (targetAI == null) {
			return 0;
		}

		if (m_StatusList.ContainsKey(targetAI) && m_StatusList[targetAI].ContainsKey(id)) {
            float count = 0;
			for(int i=0;i<m_StatusList[targetAI][id].Count;i++) {
                if (m_StatusList[targetAI][id][i].type != 0) {
					count += m_StatusList[targetAI][id][i].statValue;

					if (m_StatusList[targetAI][id][i].duration == -2 && shouldCheck) {
						EffectData entry = m_StatusList[targetAI][id][i];
						RemoveStatus(entry, targetAI);

						if(!m_StatusList.ContainsKey(targetAI) || !m_StatusList[targetAI].ContainsKey(id)) {
							break;
						}

						if (!m_StatusList[targetAI][id].Contains(entry)) {
							i--;
						}
                    }
				}
			}

			return count;
		}

		return 0;
	}

	/// <summary>
	/// True if any active entry of any status on the target lists id in its status_target array.
	/// </summary>
	public bool HasAgainstStatus(String id, BasicAI targetAI) {
		if (m_StatusList.ContainsKey(targetAI)) {
            foreach (String statusID in m_StatusList[targetAI].Keys) {
                for (int i=0;i<m_StatusList[targetAI][statusID].Count;i++) {
                    foreach (string skillID in m_StatusList[targetAI][statusID][i].status_target) {
                        if (skillID == id) {
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }

    #endregion
    #region Status

    /// <summary>
    /// data layout: [0] rate, [1] value, [2] statValue, [3] duration. Missing or unparsable items
    /// fall back to 0 through Utility.LoadFloat. AddBuffStatus and AddDebuffStatus build the entry
    /// the same way.
    /// </summary>
    public void AddEntryStatus(string statusID, MasterClass.Effect_Data effectData, BasicAI fromAI, BasicAI targetAI, object[] data, SkillManager.SkillCastType castType) {
		if (targetAI.IsDead) {
			return;
		}

		EffectData effect = new EffectData();

		effect.id = statusID;
		effect.type = effectData.skill_type;
		effect.status_target = (effectData.status_target == null ? new string[0] : effectData.status_target);
		effect.rate = Utility.LoadFloat(data[0], 0);
		effect.value = Utility.LoadFloat(data[1], 0);
		effect.statValue = Utility.LoadFloat(data[2], 0);
		effect.duration = Utility.LoadFloat(data[3], 0);
		effect.fromAI = fromAI;
		effect.castType = castType;

		AddStatus(statusID, effect, fromAI, targetAI);
	}

	public void AddBuffStatus(string statusID, MasterClass.Effect_Data effectData, BasicAI fromAI, BasicAI targetAI, object[] data, SkillManager.SkillCastType castType) {
		if (targetAI.IsDead) {
			return;
		}

		EffectData effect = new EffectData();

		effect.id = statusID;
		effect.type = effectData.skill_type;
		effect.status_target = (effectData.status_target == null ? new string[0] : effectData.status_target);
		effect.rate = Utility.LoadFloat(data[0], 0);
		effect.value = Utility.LoadFloat(data[1], 0);
		effect.statValue = Utility.LoadFloat(data[2], 0);
		effect.duration = Utility.LoadFloat(data[3], 0);
		effect.fromAI = fromAI;
		effect.castType = castType;

		AddStatus(statusID, effect, fromAI, targetAI);
	}

	public void AddDebuffStatus(string statusID, MasterClass.Effect_Data effectData, BasicAI fromAI, BasicAI targetAI, object[] data, SkillManager.SkillCastType castType) {
		if (targetAI.IsDead) {
			return;
		}

		EffectData effect = new EffectData();

		effect.id = statusID;
		effect.type = effectData.skill_type;
		effect.status_target = (effectData.status_target == null ? new string[0] : effectData.status_target);
		effect.rate = Utility.LoadFloat(data[0],0);
		effect.value = Utility.LoadFloat(data[1],0);
		effect.statValue = Utility.LoadFloat(data[2],0);
		effect.duration = Utility.LoadFloat(data[3],0);
		effect.fromAI = fromAI;
		effect.castType = castType;

		AddStatus(statusID, effect, fromAI, targetAI);
	}

	/// <summary>
	/// data layout: [0] damage per tick, [1] tick interval, [2] duration. A duration of -2 deals
	/// the damage once, right away, and stores no entry.
	/// </summary>
	public void AddDOTDmg(string statusID, MasterClass.Effect_Data effectData, BasicAI fromAI, BasicAI targetAI, object[] data, SkillManager.SkillCastType castType) {
		if (targetAI.IsDead) {
			return;
		}

		EffectData effect = new EffectData();

		effect.id = statusID;
		effect.type = effectData.skill_type;
		effect.status_target = (effectData.status_target == null ? new string[0] : effectData.status_target);
		effect.value = Utility.LoadFloat(data[0], 0);
		effect.tick = Utility.LoadFloat(data[1], 0);
		effect.duration = Utility.LoadFloat(data[2], 0);
		effect.fromAI = fromAI;
		effect.castType = castType;

		// Any duration other than -2 is stored. Values of 0 or below other than -2 get no timer in
		// AddStatus and stay until something removes them.
		if (effect.duration != -2) {
			AddStatus(statusID, effect, fromAI, targetAI);
		}
        else {
			if (targetAI.IsDead) {
				return;
			}

			Damage(targetAI, Mathf.RoundToInt(effect.value), TextColor(statusID));
        }
	}

	/// <summary>
	/// data layout as in AddDOTDmg. A duration of -2 heals once, right away, and stores no entry.
	/// </summary>
	public void AddDOTHeal(string statusID, MasterClass.Effect_Data effectData, BasicAI fromAI, BasicAI targetAI, object[] data, SkillManager.SkillCastType castType) {
		if (targetAI.IsDead) {
			return;
		}

		EffectData effect = new EffectData();

		effect.id = statusID;
		effect.type = effectData.skill_type;
		effect.status_target = (effectData.status_target == null ? new string[0] : effectData.status_target);
		effect.value = Utility.LoadFloat(data[0], 0);
		effect.tick = Utility.LoadFloat(data[1], 0);
		effect.duration = Utility.LoadFloat(data[2], 0);
		effect.fromAI = fromAI;
		effect.castType = castType;

		if (effect.duration != -2) {
			AddStatus(statusID, effect, fromAI, targetAI);
		}
        else {
			Heal(targetAI, Mathf.RoundToInt(effect.value));
        }
	}

	/// <summary>
	/// data layout: [0] removal chance passed to StatusRemoval, [1] count, [2] duration. The target
	/// IDs or category codes come from status_target.
	/// </summary>
	public void AddDOTRemoveStatus(string statusID, MasterClass.Effect_Data effectData, BasicAI fromAI, BasicAI targetAI, object[] data, SkillManager.SkillCastType castType) {
		if (targetAI.IsDead) {
			return;
		}

		EffectData effect = new EffectData();

		effect.id = statusID;
		effect.type = effectData.skill_type;
		effect.status_target = (effectData.status_target == null ? new string[0] : effectData.status_target);
		effect.rate = Utility.LoadFloat(data[0], 0);
		effect.value = Utility.LoadFloat(data[1], 0);
		effect.duration = Utility.LoadFloat(data[2], 0);
		effect.fromAI = fromAI;
		effect.castType = castType;

		if (effect.duration != -2) {
            AddStatus(statusID, effect, fromAI, targetAI);
        }
        else {
			// Immediate form: one removal roll for each listed target.
			for (int i = 0; i < effect.status_target.Length; i++) {
				StatusRemoval(targetAI, effect.status_target[i], effect.rate, Mathf.RoundToInt(effect.value));
			}
		}
	}

	/// <summary>
	/// Stores the entry and starts its effects and timer. A full stack is ignored, not refreshed:
	/// with status_count 2 and two counted entries present, a third add returns here.
	/// </summary>
	private void AddStatus(string statusID, EffectData effectData, BasicAI fromAI, BasicAI targetAI) {
		MasterClass.Status_Data statusData = m_StatusData[statusID];

		// StatusCount leaves out Entry and Passive entries, so those never fill the cap.
		if (m_StatusList.ContainsKey(targetAI) && m_StatusList[targetAI].ContainsKey(statusID) && StatusCount(statusID, targetAI) >= statusData.status_count) {
			return;
		}

		if (m_StatusList.ContainsKey(targetAI) == false) {
			m_StatusList.Add(targetAI, new Dictionary<string, List<EffectData>>());
		}

		if (m_StatusList[targetAI].ContainsKey(statusID) == false) {
			m_StatusList[targetAI].Add(statusID, new List<EffectData>());
		}

		// The entry is stored before onStatus and the switch below run, so handlers can already
		// see it through HasStatus.
		m_StatusList[targetAI][statusID].Add(effectData);

		if (targetAI.onStatus != null) {
			targetAI.onStatus(statusID, false);
		}

		// CastEffect spawns a visual only when no slot exists for this status yet, so stacking an
		// existing status does not duplicate effects.
		CastEffect(statusID, fromAI, targetAI, effectData.castType);

		StatusType type = (StatusType)effectData.type;

        // These three IDs halt the target and put it in the Debuff state. ResetState is called
        // when any status ID empties.
        switch(statusID) {
			case "101":
			case "104":
			case "115":
				targetAI.Stop();
				targetAI.ChangeState(BasicAI.State.Debuff);
				break;
        }

		// Recomputed after every add or removal so max HP follows the current status lists.
		MaxHPCheck(targetAI);

        // Passive entries and entries with duration 0 or below get no sequence; they last until an
        // explicit removal.
        if (type != StatusType.Passive && effectData.duration > 0) {
            float timer = 0;
			// Starting at float.MaxValue makes the first update apply a tick at once. With tick 1
			// and duration 3 at speed 1, ticks land at about 0, 1 and 2 seconds before removal.
			float tick = float.MaxValue;

			Sequence tempSequence = DOTween.Sequence();
			// Starts at the current game speed; later changes arrive through OnSpeed.
			tempSequence.timeScale = GameplayManager.Instance.TimeScale;

			m_SequenceList.Add(tempSequence);

			// The interval is only an outer bound. The extra 5 gives the manual timer in OnUpdate
			// room to reach duration and remove the entry before the sequence ends on its own.
			tempSequence.AppendInterval(effectData.duration + 5).OnUpdate(() => { 
				// Stops the sequence if the entry was removed elsewhere (dispel, RemoveAI), so no
				// tick or removal runs for an entry that is gone.
				if (!m_StatusList.ContainsKey(targetAI) || !m_StatusList[targetAI].ContainsKey(statusID) || !m_StatusList[targetAI][statusID].Contains(effectData)) {
					if (m_SequenceList.Contains(tempSequence)) {
						m_SequenceList.Remove(tempSequence);
					}

					tempSequence.Kill(false);
					return;
				}

				// Only entries with a positive tick interval apply periodic effects; the default
				// tick of -1 skips this block.
				if (effectData.tick > 0) {
					if (tick >= effectData.tick) {
						DOT(targetAI, statusID, effectData);
						tick = 0;
					}

					tick += Time.deltaTime * tempSequence.timeScale;
				}
                        
				// Scaled deltaTime is used so pausing or speeding the game changes how long the
				// entry lasts.
				if (timer < effectData.duration) {
                    timer += Time.deltaTime * tempSequence.timeScale;
                }
                else {
                    RemoveStatus(effectData, targetAI);

					if (m_SequenceList.Contains(tempSequence)) {
						m_SequenceList.Remove(tempSequence);
					}

					tempSequence.Kill(false);
				}
			});
        }
    }

	/// <summary>
	/// Damage number colour for ticks: BURN for ID 102, POISON for 103, white for the rest.
	/// </summary>
	private Color TextColor(string statusID) {
		switch (statusID) {
			default:
				return Color.white;
			case "102":
				return BURN;
			case "103":
				return POISON;
		}
	}

	/// <summary>
	/// One periodic tick, chosen by entry type: damage, heal, or a removal roll for each
	/// status_target item. Other types do nothing.
	/// </summary>
	private void DOT(BasicAI targetAI, string statusID, EffectData effectData) {
        switch ((StatusType)effectData.type) {
			case StatusType.DOTDmg:
				if (targetAI.IsDead) {
					return;
				}

				Damage(targetAI, Mathf.RoundToInt(effectData.value), TextColor(statusID));
				break;
			case StatusType.DOTHeal:
				Heal(targetAI, Mathf.RoundToInt(effectData.value));
				break;
			case StatusType.DOTRemoveStatusN:
			case StatusType.DOTRemoveStatusP:
	            for (int i = 0; i < effectData.status_target.Length; i++) {
                    StatusRemoval(targetAI, effectData.status_target[i], effectData.rate, Mathf.RoundToInt(effectData.value));
                }
                break;
        }
	}

	private void Heal(BasicAI targetAI, int value) {
		HPManager.Instance.Heal(targetAI, value);
	}

	private void Damage(BasicAI targetAI, int value, Color color) {
		HPManager.Instance.Damage(targetAI, value, color, false, true);
	}

	/// <summary>
	/// Rolls once against rate, then removes by code: 0 removes positive statuses and heal DOTs, 1
	/// removes negative statuses and damage DOTs, 2 removes both kinds of status and both DOTs, 3
	/// removes only heal DOTs, 4 removes only damage DOTs. Any other string is treated as a status
	/// ID and loses up to count entries.
	/// </summary>
	public void StatusRemoval(BasicAI targetAI, string statusID, float rate, int count) {
        rate *= 100;

        // Random.Range on ints excludes 10000, so rolls run 0 to 9999. A rate of 50 becomes 5000
        // and passes on 5001 of the 10000 possible rolls; a rate of 100 or more always passes.
        if (UnityEngine.Random.Range(0, 10000) <= rate) {
            switch (statusID) {
                case "0":
					RemovePositiveStatus(targetAI);
					RemovePositiveDOT(targetAI);
					break;
                case "1":
                    RemoveNegativeStatus(targetAI);
                    RemoveNegativeDOT(targetAI);
                    break;
                case "2":
					RemoveAllStatus(targetAI);
					RemovePositiveDOT(targetAI);
					RemoveNegativeDOT(targetAI);
					break;
				case "3":
					RemovePositiveDOT(targetAI);
					break;
                case "4":
                    RemoveNegativeDOT(targetAI);
                    break;
                default:
                    // Each call takes at most one entry per ID list, so count sets how many stacks
                    // are stripped.
                    for (int i = 0; i < count; i++) {
                        RemoveSingleStatus(statusID, targetAI);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Removes entries with this id whose duration is exactly 600, leaving timed and other entries
    /// of the same ID alone.
    /// </summary>
    public void RemovePassiveStatus(String statusID, BasicAI targetAI) {
        if (m_StatusList.ContainsKey(targetAI)) {
			try { 
			    foreach(String id in m_StatusList[targetAI].Keys) {
					List<EffectData> removeTargets = new List<EffectData>();
					for (int i = 0; i < m_StatusList[targetAI][id].Count; i++) {
                        // Passive-type (0) entries are never removed here, even when they match.
                        if (m_StatusList[targetAI][id][i].id == statusID && m_StatusList[targetAI][id][i].type != 0 && m_StatusList[targetAI][id][i].duration == 600f) {
                            removeTargets.Add(m_StatusList[targetAI][id][i]);
                        }
					}

					foreach (EffectData data in removeTargets) {
						if (m_StatusList[targetAI][id].Contains(data)) {
							m_StatusList[targetAI][id].Remove(data);
						}
					}

					MaxHPCheck(targetAI);

					if (m_StatusList[targetAI][id].Count <= 0) {
						m_StatusList[targetAI].Remove(id);
						RemoveEffect(id, targetAI);

						if (targetAI.onStatus != null) {
							targetAI.onStatus(id, true);
						}

						targetAI.ResetState();
						// Keys is being enumerated, so the walk must stop after deleting a key or
						// the next step throws; the catch only logs such failures.
						break;
					}
                }
			}
			catch {
				Utility.DebugLog("Status does not exist");
			}
        }
    }

    /// <summary>
    /// Removes this exact entry instance from whichever ID list holds it. Passive (0) and Entry
    /// (14) entries are never removed this way.
    /// </summary>
    public void RemoveStatus(EffectData target, BasicAI targetAI) {
        if (m_StatusList.ContainsKey(targetAI)) {
			try { 
			    foreach(String id in m_StatusList[targetAI].Keys) {
                    // The key is checked again because the loop may have deleted it; after a
                    // deletion the loop breaks to keep the key enumeration valid.
                    if (m_StatusList.ContainsKey(targetAI) && m_StatusList[targetAI].ContainsKey(id) && m_StatusList[targetAI][id].Contains(target) && target.type != 0 && target.type != 14) {
						m_StatusList[targetAI][id].Remove(target);

						MaxHPCheck(targetAI);

						if (m_StatusList[targetAI][id].Count <= 0) {
							m_StatusList[targetAI].Remove(id);
							RemoveEffect(id, targetAI);

							if (targetAI.onStatus != null) {
								targetAI.onStatus(id, true);
							}

							targetAI.ResetState();
							break;
                        }
                    }
                }
			}
			catch {
				Utility.DebugLog("Status does not exist");
			}
        }
    }

    /// <summary>
    /// Removes every non-Passive, non-Entry entry whose id field matches, list by list, stopping
    /// after the first list that empties, because Keys is being enumerated.
    /// </summary>
    public void RemoveStatus(String statusID, BasicAI targetAI) {
        if (m_StatusList.ContainsKey(targetAI)) {
			try { 
				foreach(String id in m_StatusList[targetAI].Keys) {
					List<EffectData> removeTargets = new List<EffectData>();
					for (int i = 0; i < m_StatusList[targetAI][id].Count; i++) {
                        if (m_StatusList[targetAI][id][i].id == statusID && m_StatusList[targetAI][id][i].type != 0 && m_StatusList[targetAI][id][i].type != 14) {
                            removeTargets.Add(m_StatusList[targetAI][id][i]);
                        }
					}

					foreach (EffectData data in removeTargets) {
						if (m_StatusList[targetAI][id].Contains(data)) {
							m_StatusList[targetAI][id].Remove(data);
						}
					}

					MaxHPCheck(targetAI);

					if (m_StatusList[targetAI][id].Count <= 0) {
						m_StatusList[targetAI].Remove(id);
						RemoveEffect(id, targetAI);

						if (targetAI.onStatus != null) {
							targetAI.onStatus(id, true);
						}

						targetAI.ResetState();
						break;
					}
                }
			}
			catch {
				Utility.DebugLog("Status does not exist");
			}
        }
    }

	/// <summary>
	/// Like RemoveStatus(string) but takes only the first match in each list. StatusRemoval calls
	/// it count times.
	/// </summary>
	private void RemoveSingleStatus(String statusID, BasicAI targetAI) {
		if (m_StatusList.ContainsKey(targetAI)) {
			try { 
				foreach(String id in m_StatusList[targetAI].Keys) {
					List<EffectData> removedTargets = new List<EffectData>();
                    for (int i = 0; i < m_StatusList[targetAI][id].Count; i++) {
                        if (m_StatusList[targetAI][id][i].id == statusID && m_StatusList[targetAI][id][i].type != 0 && m_StatusList[targetAI][id][i].type != 14) {
                            removedTargets.Add(m_StatusList[targetAI][id][i]);
                            // Stops the scan at the first matching entry in this list.
                            break;
                        }
                    }

					foreach (EffectData data in removedTargets) {
						if (m_StatusList[targetAI][id].Contains(data)) {
							m_StatusList[targetAI][id].Remove(data);
						}
					}

					MaxHPCheck(targetAI);

					if (m_StatusList[targetAI][id].Count <= 0) {
						m_StatusList[targetAI].Remove(id);
						RemoveEffect(id, targetAI);

						if (targetAI.onStatus != null) {
							targetAI.onStatus(id, true);
						}

						targetAI.ResetState();
						break;
					}
                }
			}
			catch {
				Utility.DebugLog("Status does not exist");
			}
		}
	}

	/// <summary>
	/// Destroys the spawned effect for the status if one exists, then clears the slot so CastEffect
	/// can spawn again later.
	/// </summary>
	private void RemoveEffect(string statusID, BasicAI targetAI) {
		if (m_EffectList.ContainsKey(targetAI) && m_EffectList[targetAI].ContainsKey(statusID)) {
			if (m_EffectList[targetAI][statusID] != null) {
				m_EffectList[targetAI][statusID].Destroy();
			}

			m_EffectList[targetAI].Remove(statusID);
		}
	}

	/// <summary>
	/// Drops all status entries for the AI. Running sequences notice the missing key on their next
	/// update and kill themselves.
	/// </summary>
	public void RemoveAI(BasicAI targetAI) {
		if (m_StatusList.ContainsKey(targetAI)) {
			m_StatusList.Remove(targetAI);
		}
	}

    #endregion
    #region Destroy

	/// <summary>
	/// Removes Buff and DOTRemoveStatusP entries from every status ID on the target.
	/// </summary>
	private void RemovePositiveStatus(BasicAI targetAI) {
        if (m_StatusList.ContainsKey(targetAI)) {
			try { 
				// Walks a copy of the keys, so emptied IDs can be deleted without breaking out,
				// unlike the single-ID removers above.
				foreach(String id in new List<String>(m_StatusList[targetAI].Keys)) {
					List<EffectData> removeTargets = new List<EffectData>();
					for (int i=0;i<m_StatusList[targetAI][id].Count;i++) {
                        if (m_StatusList[targetAI][id][i].type == (int)StatusType.Buff || m_StatusList[targetAI][id][i].type == (int)StatusType.DOTRemoveStatusP) {
                            removeTargets.Add(m_StatusList[targetAI][id][i]);
                        }
					}

					foreach (EffectData data in removeTargets) {
						if (m_StatusList[targetAI][id].Contains(data)) {
							m_StatusList[targetAI][id].Remove(data);
						}
					}

					MaxHPCheck(targetAI);

					if (m_StatusList[targetAI][id].Count <= 0) {
						RemoveEffect(id, targetAI);
						m_StatusList[targetAI].Remove(id);

						if (targetAI.onStatus != null) {
							targetAI.onStatus(id, true);
						}

						targetAI.ResetState();
					}
                }
			}
			catch {
				Utility.DebugLog("Status does not exist");
			}
        }
	}

    /// <summary>
    /// Removes Debuff and DOTRemoveStatusN entries from every status ID on the target, the same way
    /// as RemovePositiveStatus.
    /// </summary>
    public void RemoveNegativeStatus(BasicAI targetAI) {
        if (m_StatusList.ContainsKey(targetAI)) {
			try { 
				foreach(String id in new List<String>(m_StatusList[targetAI].Keys)) {
					List<EffectData> removeTargets = new List<EffectData>();
					for (int i = 0; i < m_StatusList[targetAI][id].Count; i++) {
                        if (m_StatusList[targetAI][id][i].type == (int)StatusType.Debuff || m_StatusList[targetAI][id][i].type == (int)StatusType.DOTRemoveStatusN) {
                            removeTargets.Add(m_StatusList[targetAI][id][i]);
                        }
					}

					foreach (EffectData data in removeTargets) {
						if (m_StatusList[targetAI][id].Contains(data)) {
							m_StatusList[targetAI][id].Remove(data);
						}
					}

					MaxHPCheck(targetAI);

					if (m_StatusList[targetAI][id].Count <= 0) {
						RemoveEffect(id, targetAI);
						m_StatusList[targetAI].Remove(id);

						if (targetAI.onStatus != null) {
							targetAI.onStatus(id, true);
						}

						targetAI.ResetState();
					}
                }
			}
			catch {
				Utility.DebugLog("Status does not exist");
			}
        }
    }

    /// <summary>
    /// Removes Buff, Debuff and both removal-DOT entries, deleting in place and stepping the index
    /// back after each removal.
    /// </summary>
    public void RemoveAllStatus(BasicAI targetAI) {
        if (m_StatusList.ContainsKey(targetAI)) {
			try { 
				foreach(String id in new List<String>(m_StatusList[targetAI].Keys)) {
					for (int i = 0; i < m_StatusList[targetAI][id].Count; i++) {
                        if (m_StatusList.ContainsKey(targetAI) && m_StatusList[targetAI].ContainsKey(id)) {
                            if (m_StatusList[targetAI][id][i].type == (int)StatusType.Buff || m_StatusList[targetAI][id][i].type == (int)StatusType.Debuff || m_StatusList[targetAI][id][i].type == (int)StatusType.DOTRemoveStatusP || m_StatusList[targetAI][id][i].type == (int)StatusType.DOTRemoveStatusN) {
                                // Remove shifts the next entry into index i, so i-- keeps it from
                                // being skipped. The break below leaves the loop once the list and
                                // key are gone.
                                m_StatusList[targetAI][id].Remove(m_StatusList[targetAI][id][i]);
                                i--;

								MaxHPCheck(targetAI);

								if (m_StatusList[targetAI][id].Count <= 0) {
									RemoveEffect(id, targetAI);
									m_StatusList[targetAI].Remove(id);

									if (targetAI.onStatus != null) {
										targetAI.onStatus(id, true);
									}

									targetAI.ResetState();
									break;
								}
                            }
                        }
                    }
				}
			}
			catch {
				Utility.DebugLog("Status does not exist");
			}
        }
    }

	/// <summary>
	/// Removes DOTHeal entries. Unlike the status removers it does not recompute max HP.
	/// </summary>
	private void RemovePositiveDOT(BasicAI targetAI) {
		if (m_StatusList.ContainsKey(targetAI)) {
			try { 
				foreach(String id in new List<String>(m_StatusList[targetAI].Keys)) {
					if (m_StatusList.ContainsKey(targetAI) && m_StatusList[targetAI].ContainsKey(id)) {
						for (int i = 0; i < m_StatusList[targetAI][id].Count; i++) {
							if (m_StatusList[targetAI][id][i].type == (int)StatusType.DOTHeal) {
								m_StatusList[targetAI][id].Remove(m_StatusList[targetAI][id][i]);
								i--;

								if (m_StatusList[targetAI][id].Count <= 0) {
									RemoveEffect(id, targetAI);
									m_StatusList[targetAI].Remove(id);

									if (targetAI.onStatus != null) {
										targetAI.onStatus(id, true);
									}

									targetAI.ResetState();
									break;
								}
							}
						}
					}
				}
			}
			catch {
				Utility.DebugLog("Status does not exist");
			}
        }
    }

    /// <summary>
    /// Removes DOTDmg entries, in the same pattern as RemovePositiveDOT.
    /// </summary>
    public void RemoveNegativeDOT(BasicAI targetAI) {
        if (m_StatusList.ContainsKey(targetAI)) {
			try { 
				foreach(String id in new List<String>(m_StatusList[targetAI].Keys)) {
					if (m_StatusList.ContainsKey(targetAI) && m_StatusList[targetAI].ContainsKey(id)) {
						for (int i = 0; i < m_StatusList[targetAI][id].Count; i++) {
							if (m_StatusList[targetAI][id][i].type == (int)StatusType.DOTDmg) {
								m_StatusList[targetAI][id].Remove(m_StatusList[targetAI][id][i]);
								i--;

								if (m_StatusList[targetAI][id].Count <= 0) {
									RemoveEffect(id, targetAI);
									m_StatusList[targetAI].Remove(id);

									if (targetAI.onStatus != null) {
										targetAI.onStatus(id, true);
									}

									targetAI.ResetState();
									break;
								}
							}
						}
					}
				}
			}
			catch {
				Utility.DebugLog("Status does not exist");
			}
        }
    }

	#endregion

	/// <summary>
	/// Rebuilds the AI's stat data through CharacterStatManager and applies the rounded max HP.
	/// </summary>
	private void MaxHPCheck(BasicAI targetAI) {
		CharacterStatManager.Data data = CharacterStatManager.Instance.ConvertToData(targetAI);
		float maxHP = CharacterStatManager.Instance.MaxHP(data);

		targetAI.SetMaxHP(Mathf.RoundToInt(maxHP));
	}

	/// <summary>
	/// Counts the stacked entries that count toward status_count, leaving out Entry and Passive
	/// types. The caller must make sure the target and ID keys exist.
	/// </summary>
	private int StatusCount(string statusID, BasicAI targetAI) {
		int count = 0;
		foreach (EffectData data in m_StatusList[targetAI][statusID]) {
			if (data.type != (int)StatusType.Entry && data.type != (int)StatusType.Passive) {
				++count;
			}
		}

		return count;
	}

	/// <summary>
	/// Plays the status visuals for cast types other than the four listed; those four never spawn
	/// visuals here.
	/// </summary>
	private void CastEffect(string statusID, BasicAI fromAI, BasicAI targetAI, SkillManager.SkillCastType castType) {
		switch(castType) {
			case SkillManager.SkillCastType.Entry:
			case SkillManager.SkillCastType.BattleDebuff:
			case SkillManager.SkillCastType.None:
			case SkillManager.SkillCastType.Passive:
				break;
			default:
				// Only the first application of a status ID spawns visuals; the slot stays until
				// RemoveEffect clears it.
				if(!HasStatusEffect(statusID, targetAI)) {
					MasterClass.Status_Data status = m_StatusData[statusID];
					Effect effect = null;

					// With an intro effect, the looping effect is spawned from the intro's
					// completion callback. It is stored only if the slot still exists, so a status
					// removed meanwhile gets no slot back. The slot is null until then.
					if (Utility.StringCheck(status.status_effect_ere)) {
						EffectManager.Instance.CastParticleEffect(status.status_effect_ere, fromAI, targetAI, string.Empty, false, () => {
							if (Utility.StringCheck(status.status_effect)) {
								effect = EffectManager.Instance.CastParticleEffect(status.status_effect, fromAI, targetAI, string.Empty, true);

								// The slot check also prevents a late callback from re-creating an
								// entry that RemoveEffect already deleted.
								if (m_EffectList.ContainsKey(targetAI) && m_EffectList[targetAI].ContainsKey(statusID)) {
									m_EffectList[targetAI][statusID] = effect;
								}
							}
						});
					}
					else if (Utility.StringCheck(status.status_effect)) {
						effect = EffectManager.Instance.CastParticleEffect(status.status_effect, fromAI, targetAI, string.Empty, true);
					}

					// The slot is created even when no effect was spawned, so later stacks of this
					// status skip CastEffect's spawn step.
					if (!m_EffectList.ContainsKey(targetAI)) {
						m_EffectList.Add(targetAI, new Dictionary<string, Effect>());
					}

					if (!m_EffectList[targetAI].ContainsKey(statusID)) {
						m_EffectList[targetAI].Add(statusID, null);
					}

					m_EffectList[targetAI][statusID] = effect;
				}
				break;
		}
	}

	/// <summary>
	/// Throws KeyNotFoundException for an ID missing from the status master data.
	/// </summary>
	public MasterClass.Status_Data GetStatusData(string id) {
		return m_StatusData[id];
	}

    #region Data Struct

    /// <summary>
    /// One stacked application of a status on one target. The same instance is used as a key in
    /// removals and in the sequence closure, so identity matters more than field values.
    /// </summary>
    public class EffectData {
		public string id;
		public int type;
		public float value;
		public float rate;
		public float statValue;
        public float duration;
        public float tick;
        public string[] status_target;

        public SkillManager.SkillCastType castType;
        public BasicAI fromAI;

		public EffectData() {
            id = String.Empty;

			// -1 matches no StatusType, so an entry whose type is never set matches no category
			// removal and no DOT branch.
			type = -1;

            value = 0f;
			rate = 0f;
			statValue = 0f;
			
			// Duration 0 or below gets no timer. -2 marks a one-shot: the DOT adders apply it at
			// once, and the Status* getters consume it when read.
			duration = -1;
            // A tick of 0 or below turns off periodic application in the AddStatus sequence.
            tick = -1;

            status_target = new string[] { };
			castType = SkillManager.SkillCastType.None;
		}
	}

    #endregion
}
