/*
 * Spawns pooled battle effects, either Spine animations or particle systems, and places them on a
 * source AI, a target AI, a bone, an offset or a fixed point; Spine effects are then flown toward
 * their goal with DOTween sequences. Each Cast method gets a per-id template from GenerateObj,
 * spawns a copy through PoolManager, adds or reuses an Effect component, and hands it this
 * manager's animation and event callbacks. It then runs a start-up action at once, or passes it to
 * LoadResource when the component was just added. A Spine flight ends by playing "end": the start
 * of that animation triggers the skill hit check, and its completion destroys the effect.
 * Sequences held in m_SequenceList take their time scale from the game speed through the onSpeed
 * subscription.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using ElneRo;
using System;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

public class EffectManager : MonoBehaviourSingleton<EffectManager>
{
    /// <summary>
    /// Chosen by casting the int `type` argument of the Spine cast methods, so the order sets the
    /// meaning of each number: 0 None, 1 Straight, 2 Curve, 3 Above, 4 Reflect, 5 Below. None, or
    /// any number with no matching case, leaves the effect where it spawned, because neither
    /// projectile switch handles it.
    /// </summary>
    public enum ProjectileType
    {
        None,
        Straight,
        Curve,
        Above,
        Reflect,
        Below,
    }

    public EffectManager() { }
    /// <summary>
    /// Handed to PoolManager.SpawnInList on every spawn; its contents are filled and managed by the
    /// pool, not by this class.
    /// </summary>
    private List<GameObject> m_EffectObjList = new List<GameObject>();
    /// <summary>
    /// Caches one inactive template GameObject per effect id, which GenerateObj builds on first use
    /// and returns on every later call.
    /// </summary>
    private Dictionary<string, GameObject> m_EffectDict = new Dictionary<string, GameObject>();
    /// <summary>
    /// Sequences whose timeScale OnSpeed keeps in step with the game speed; entries are added and
    /// removed only through AddSequence and RemoveSequence.
    /// </summary>
    private List<Sequence> m_SequenceList = new List<Sequence>();

    protected override void OnAwake()
    {
        // GameplayManager must already have an instance when this Awake runs, because its speed
        // event is subscribed here; nothing in this class unsubscribes.
        MonoBehaviourSingleton<GameplayManager>.Instance.onSpeed += OnSpeed;
    }

    void OnSpeed(float speed)
    {
        // Null entries are skipped rather than removed, so they stay in the list.
        foreach (Sequence item in m_SequenceList)
        {
            if (item != null)
            {
                item.timeScale = speed;
            }
        }
    }

    /// <summary>
    /// Returns null when placement throws, for example when an AI or bone is no longer there.
    /// Callers must therefore check the result. `type` picks the ProjectileType flight; with no
    /// boneName the effect starts on targetAI, with one it starts at that bone on fromAI.
    /// </summary>
    public Effect CastSpineEffect(string id, BasicAI fromAI, BasicAI targetAI, string animationName, string boneName = null, int type = 0, string skillID = null, UnityAction action = null)
    {
        GameObject effectObj = GenerateObj(id);

        // The template only supplies the RectTransform shape. Whether `obj` already carries an
        // Effect component depends on whether the pool reused an earlier copy, and the check
        // against null further down relies on that.
        GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(id, effectObj, m_EffectObjList);
        obj.name = id;
        Effect tempEffect = obj.GetComponent<Effect>();
        ProjectileType tempType = (ProjectileType)type;


        // Facing sign: a player source gives 1, a missing source also gives 1, and any other
        // source gives -1. The sign is applied as the x scale below, which mirrors the Spine
        // effect for enemy casters.
        int direction = fromAI != null && fromAI.IsPlayer ? 1 : fromAI == null ? 1 : -1;

        try
        {

            // Without a bone, the effect starts at the target's origin; Above instead starts 1000
            // local units above the target so it can drop onto it.
            if (string.IsNullOrEmpty(boneName))
            {
                obj.transform.SetParent(targetAI.transform);
                obj.transform.localPosition = Vector3.zero;

                if (tempType == ProjectileType.Above)
                {
                    obj.transform.localPosition = new Vector3(0, 1000, 0);
                }
            }
            else
            {
                obj.transform.SetParent(fromAI.transform);
                Spine.Bone bone = fromAI.GetBone(boneName);
                // Writes back to the caster's own skeleton bone, forcing its local Y to be
                // non-negative; it changes the character, not only this effect.
                bone.Y = Mathf.Abs(bone.Y);
                // Bone world coordinates are scaled by 100 to get this transform's local units.
                // For example, a bone at (1.2, 0.8) places the effect at (120, 80) relative to the
                // caster.
                obj.transform.localPosition = new Vector3(bone.WorldX * 100, bone.WorldY * 100, 0);
            }

            obj.transform.localScale = new Vector3(direction, 1, 1);
            // Reparenting keeps the world position (Unity's default), so the spot worked out under
            // the AI survives the move into the shared Effect container. Doing this before the
            // local positioning would place the effect relative to the container instead.
            obj.transform.SetParent(GetEffectTransform());
            obj.layer = LayerMask.NameToLayer("Battle");
        }
        catch
        {
            Utility.DebugLog("AI is probably dead");
            MonoBehaviourSingleton<PoolManager>.Instance.Despawn(id, obj, true);
            return null;
        }

        bool isFirst = false;

        // A pooled object without an Effect component has never been set up, so one is added and
        // its resources must load before it can play; a reused object is played at once.
        if (tempEffect == null)
        {
            tempEffect = Effect.Add(obj);
            isFirst = true;
        }

        tempEffect.SetID(id);
        tempEffect.SetIsSpine(true);
        tempEffect.SetSkillID(skillID);
        tempEffect.gameObject.SetActive(true);
        // The effect draws one order above whichever AI it was placed on: the target when there is
        // no bone, the caster when there is one.
        if (string.IsNullOrEmpty(boneName))
        {
            tempEffect.SetSortingOrder(targetAI.SortingOrder + 1);
        }
        else
        {
            tempEffect.SetSortingOrder(fromAI.SortingOrder + 1);
        }
        

        tempEffect.SetAI(fromAI, targetAI);
        // These handlers move the effect from "start" to "move", fire the hit check when "end"
        // begins and destroy the effect when "end" completes.
        tempEffect.onAnimationComplete = OnAnimationComplete;
        tempEffect.onAnimationStart = OnAnimationStart;
        tempEffect.onEvent = OnEvent;
        tempEffect.SetTargetAction(action);


        // Start-up shared by both paths: make the effect visible, match the caster's speed (or the
        // saved game speed when there is no caster), play the named animation once, then launch
        // the flight.
        UnityAction tempAction = () =>
        {
            tempEffect.SetAlpha(1);
            tempEffect.gameObject.SetActive(true);
            if (fromAI != null)
            {
                tempEffect.SetSpeed(fromAI.TimeScale);
            }
            else
            {
                tempEffect.SetSpeed(MonoBehaviourSingleton<GameplayManager>.Instance.GetSaveSpeed());
            }

            tempEffect.PlaySpineAnimation(0, animationName, false);
            Projectile(tempEffect, targetAI, tempType);
        };

        // For a new component, LoadResource is given tempAction to run, so play and flight wait
        // for it; for a reused one they happen before this method returns.
        if (isFirst)
        {
            tempEffect.LoadResource(id, tempAction);
        }
        else
        {
            tempAction.Invoke();
        }
        
        return tempEffect;
    }

    /// <summary>
    /// Same flow as CastSpineEffect, but the flight goes to a fixed point at the given
    /// sortingOrder, and placement uses fromAI in both branches. fromAI therefore has to be
    /// present: if it is missing, the exception is caught and the method returns null.
    /// </summary>
    public Effect CastSpineEffectWithPos(string id, BasicAI fromAI, Vector2 targetPos, int sortingOrder, string animationName, string boneName, int type, string skillID, UnityAction action = null)
    {
        GameObject effectObj = GenerateObj(id);

        GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(id, effectObj, m_EffectObjList);
        obj.name = id;
        Effect tempEffect = obj.GetComponent<Effect>();
        ProjectileType tempType = (ProjectileType)type;


        int direction = fromAI != null && fromAI.IsPlayer ? 1 : fromAI == null ? 1 : -1;

        try
        {
            if (string.IsNullOrEmpty(boneName))
            {
                obj.transform.SetParent(fromAI.transform);
                obj.transform.localPosition = Vector3.zero;

                if (tempType == ProjectileType.Above)
                {
                    obj.transform.localPosition = new Vector3(0, 1000, 0);
                }
            }
            else
            {
                obj.transform.SetParent(fromAI.transform);
                Spine.Bone bone = fromAI.GetBone(boneName);
                // Scaled by 100 like the target version, but without first making the bone's Y
                // non-negative.
                obj.transform.localPosition = new Vector3(bone.WorldX * 100, bone.WorldY * 100, 0);
            }

            obj.transform.localScale = new Vector3(direction, 1, 1);
            obj.transform.SetParent(GetEffectTransform());
            obj.layer = LayerMask.NameToLayer("Battle");
        }
        catch
        {
            Utility.DebugLog("AI is probably dead");
            MonoBehaviourSingleton<PoolManager>.Instance.Despawn(id, obj, true);
            return null;
        }

        bool isFirst = false;

        if (tempEffect == null)
        {
            tempEffect = Effect.Add(obj);
            isFirst = true;
        }

        tempEffect.SetID(id);
        tempEffect.SetIsSpine(true);
        tempEffect.SetSkillID(skillID);
        tempEffect.gameObject.SetActive(true);
        if (string.IsNullOrEmpty(boneName))
        {
            tempEffect.SetSortingOrder(sortingOrder);
        }
        else
        {
            tempEffect.SetSortingOrder(sortingOrder);
        }


        // No target AI is recorded, so the hit handlers later receive null for the target of this
        // effect.
        tempEffect.SetAI(fromAI, null);
        tempEffect.onAnimationComplete = OnAnimationComplete;
        tempEffect.onAnimationStart = OnAnimationStart;
        tempEffect.onEvent = OnEvent;


        UnityAction tempAction = () =>
        {
            tempEffect.SetAlpha(1);
            // Here the target action is attached only once start-up runs, whereas CastSpineEffect
            // attaches it before loading.
            tempEffect.SetTargetAction(action);
            tempEffect.gameObject.SetActive(true);
            if (fromAI != null)
            {
                tempEffect.SetSpeed(fromAI.TimeScale);
            }
            else
            {
                tempEffect.SetSpeed(MonoBehaviourSingleton<GameplayManager>.Instance.GetSaveSpeed());
            }

            tempEffect.PlaySpineAnimation(0, animationName, false);
            ProjectileWithPos(tempEffect, targetPos, sortingOrder, tempType);
        };

        if (isFirst)
        {
            tempEffect.LoadResource(id, tempAction);
        }
        else
        {
            tempAction.Invoke();
        }

        return tempEffect;
    }

    /// <summary>
    /// Flies a Spine effect toward a living target. Each case registers its sequence on the Effect,
    /// and each plays "end" when it finishes, which hands off to OnAnimationStart and
    /// OnAnimationComplete. A target that is missing or already dead destroys the effect without
    /// flight.
    /// </summary>
    void Projectile(Effect targetEffect, BasicAI targetAI, ProjectileType type)
    {
        if (targetEffect == null)
        {
            return;
        }
        if (targetAI == null || targetAI.IsDead)
        {
            targetEffect.Destroy();
            return;
        }

        switch (type)
        {
            case ProjectileType.Reflect:
                // Bounces are counted from horizontal distance at one per 200 units, rounded. For
                // example, 640 units gives 3.2, so 3 bounces of height 100 over one second, ending
                // half a tenth of the skeleton height above the target's feet.
                float reflectXDistance = Mathf.Abs(targetEffect.Position.x - targetAI.Position.x);
                int reflectTime = Mathf.RoundToInt(reflectXDistance / 200.0f);
                int reflectTargetSortingOrder = Mathf.RoundToInt(targetAI.SortingOrder);
                // Drawn one above the target with the sign removed: order 7 becomes 8 and order -3
                // becomes 2.
                targetEffect.SetSortingOrder(Mathf.Abs(reflectTargetSortingOrder + 1));

                Sequence reflectSequence = DOTween.Sequence();
                targetEffect.AddSequence(reflectSequence);

                // Linear ease keeps the bounces evenly spaced; the destination is read once, so a
                // target that moves afterward is not followed.
                reflectSequence.Append(targetEffect.SelfRect.DOLocalJump(new Vector2(targetAI.Position.x, targetAI.Position.y + (targetAI.Skeleton.SkeletonData.Height / 10 / 2)), 100f, reflectTime, 1).SetEase(Ease.Linear))
                    .AppendCallback(delegate
                    {
                        targetEffect.PlaySpineAnimation(0, "end", false);
                        targetEffect.RemoveSequence(reflectSequence);
                    });
                break;
            case ProjectileType.Curve:
                float curveXDistance = Mathf.Abs(targetEffect.Position.x - targetAI.Position.x);
                // Unlike Reflect, the jump count is clamped to 0 or 1. 640 units gives 3, clamped
                // to 1 arc of height 200; 90 units gives 0.45, which rounds to 0 jumps, a flat
                // one-second slide.
                int curveTime = Mathf.Clamp(Mathf.RoundToInt(curveXDistance / 200.0f), 0, 1);
                int curveTargetSortingOrder = Mathf.RoundToInt(targetAI.SortingOrder);
                targetEffect.SetSortingOrder(Mathf.Abs(curveTargetSortingOrder + 1));

                Sequence curveSequence = DOTween.Sequence();
                targetEffect.AddSequence(curveSequence);

                // Uses the default ease, so the arc's pace differs from Reflect's linear bounce.
                curveSequence.Append(targetEffect.SelfRect.DOLocalJump(new Vector2(targetAI.Position.x, targetAI.Position.y + (targetAI.Skeleton.SkeletonData.Height / 10 / 2)), 200f, curveTime, 1))
                    .AppendCallback(delegate
                    {
                        targetEffect.PlaySpineAnimation(0, "end", false);
                        targetEffect.RemoveSequence(curveSequence);
                    });
                break;
            case ProjectileType.Above:
                Sequence aboveSequence = DOTween.Sequence();
                targetEffect.AddSequence(aboveSequence);

                // The 100-second interval only serves as a per-frame host for OnUpdate; the effect
                // is moved manually and the sequence is killed on arrival. Kill(false) ends it
                // without firing completion.
                aboveSequence.AppendInterval(100).OnUpdate(delegate
                {
                    // Homing ends when the vertical position matches the target point, or when the
                    // target dies or is deactivated; in every one of these cases "end" plays on
                    // the spot.
                    if (targetEffect.Position.y != targetAI.Position.y && targetAI.IsDead == false && targetAI.gameObject.activeSelf)
                    {
                        int targetSortingOrder = Mathf.RoundToInt(targetAI.SortingOrder);
                        targetEffect.SetSortingOrder(Mathf.Abs(targetSortingOrder + 1));

                        Vector2 targetPos = new Vector2(targetAI.Position.x, targetAI.Position.y + (targetAI.Skeleton.SkeletonData.Height / 10 / 2));
                        // Steps 2000 units per second of the effect's own delta time; with a
                        // DeltaTime of 0.016 that is 32 units per frame. MoveTowards lands exactly
                        // on the target once it is in reach, so the exact float comparison above
                        // can succeed.
                        targetEffect.Position = Vector2.MoveTowards(targetEffect.Position, targetPos, 2000 * targetEffect.DeltaTime);
                    }
                    else
                    {
                        targetEffect.PlaySpineAnimation(0, "end", false);
                        targetEffect.RemoveSequence(aboveSequence);
                        aboveSequence.Kill(false);
                    }
                });
                break;
            case ProjectileType.Straight:
                Sequence straightSequence = DOTween.Sequence();
                targetEffect.AddSequence(straightSequence);
                straightSequence.AppendInterval(100).OnUpdate(delegate
                {
                    // Only the horizontal position is compared, so arrival counts once x matches,
                    // even if y has not yet caught up.
                    if (targetEffect.Position.x != targetAI.Position.x && targetAI.IsDead == false && targetAI.gameObject.activeSelf)
                    {
                        int targetSortingOrder = Mathf.RoundToInt(targetAI.SortingOrder);
                        targetEffect.SetSortingOrder(Mathf.Abs(targetSortingOrder + 1));

                        Vector2 targetPos = new Vector2(targetAI.Position.x, targetAI.Position.y + (targetAI.Skeleton.SkeletonData.Height / 10 / 2));
                        targetEffect.Position = Vector2.MoveTowards(targetEffect.Position, targetPos, 2000 * targetEffect.DeltaTime);
                    }
                    else
                    {
                        targetEffect.PlaySpineAnimation(0, "end", false);
                        targetEffect.RemoveSequence(straightSequence);
                        straightSequence.Kill(false);
                    }
                });
                break;
            case ProjectileType.Below:
                Sequence belowSequence = DOTween.Sequence();
                targetEffect.AddSequence(belowSequence);
                belowSequence.AppendInterval(100).OnUpdate(delegate
                {
                    // Moves to the target's origin with no height offset, and keeps homing on a
                    // deactivated target as long as it is not dead.
                    if (targetEffect.Position.x != targetAI.Position.x && targetAI.IsDead == false)
                    {
                        int targetSortingOrder = Mathf.RoundToInt(targetAI.SortingOrder);
                        targetEffect.SetSortingOrder(Mathf.Abs(targetSortingOrder + 1));

                        targetEffect.Position = Vector2.MoveTowards(targetEffect.Position, targetAI.Position, 2000 * targetEffect.DeltaTime);
                    }
                    else
                    {
                        targetEffect.PlaySpineAnimation(0, "end", false);
                        targetEffect.RemoveSequence(belowSequence);
                        belowSequence.Kill(false);
                    }
                });
                break;
        }
    }

    /// <summary>
    /// The fixed-point version of Projectile. There are no target-life checks, and the given
    /// sortingOrder is used instead of a target's order plus one.
    /// </summary>
    void ProjectileWithPos(Effect targetEffect, Vector2 targetPos, int sortingOrder, ProjectileType type)
    {
        switch (type)
        {
            case ProjectileType.Reflect:
                float xDistance = Mathf.Abs(targetEffect.Position.x - targetPos.x);
                // Same bounce count as the AI version: 640 units gives 3 bounces, but targetPos is
                // used as given, with no height offset, and the ease is left at its default.
                int reflectTime = Mathf.RoundToInt(xDistance / 200.0f);

                // The sign is removed but nothing is added, so order -4 draws at 4.
                targetEffect.SetSortingOrder(Mathf.Abs(sortingOrder));

                Sequence sequence = DOTween.Sequence();
                targetEffect.AddSequence(sequence);

                sequence.Append(targetEffect.SelfRect.DOLocalJump(targetPos, 100f, reflectTime, 1))
                    .AppendCallback(delegate
                    {
                        targetEffect.PlaySpineAnimation(0, "end", false);
                        targetEffect.RemoveSequence(sequence);
                    });
                break;
            case ProjectileType.Curve:
                float curveXDistance = Mathf.Abs(targetEffect.Position.x - targetPos.x);
                // Clamped to 0 or 1 jumps as in the AI version; a point under 100 units away
                // rounds to 0 and slides straight there.
                int curveTime = Mathf.Clamp(Mathf.RoundToInt(curveXDistance / 200.0f), 0, 1);

                targetEffect.SetSortingOrder(Mathf.Abs(sortingOrder));

                Sequence curveSequence = DOTween.Sequence();
                targetEffect.AddSequence(curveSequence);

                curveSequence.Append(targetEffect.SelfRect.DOLocalJump(targetPos, 200f, curveTime, 1))
                    .AppendCallback(delegate
                    {
                        targetEffect.PlaySpineAnimation(0, "end", false);
                        targetEffect.RemoveSequence(curveSequence);
                    });
                break;
            case ProjectileType.Above:
                Sequence aboveSequence = DOTween.Sequence();
                targetEffect.AddSequence(aboveSequence);

                aboveSequence.AppendInterval(100).OnUpdate(delegate
                {
                    // Loops until the vertical coordinate matches targetPos; MoveTowards reaches
                    // it exactly, so this ends once the point is in reach.
                    if (targetEffect.Position.y != targetPos.y)
                    {
                        targetEffect.SetSortingOrder(Mathf.Abs(sortingOrder));
                        targetEffect.Position = Vector2.MoveTowards(targetEffect.Position, targetPos, 2000 * targetEffect.DeltaTime);
                    }
                    else
                    {
                        targetEffect.PlaySpineAnimation(0, "end", false);
                        targetEffect.RemoveSequence(aboveSequence);
                        aboveSequence.Kill(false);
                    }
                });
                break;
            case ProjectileType.Straight:
                Sequence straightSequence = DOTween.Sequence();
                targetEffect.AddSequence(straightSequence);
                straightSequence.AppendInterval(100).OnUpdate(delegate
                {
                    if (targetEffect.Position.x != targetPos.x)
                    {
                        // Straight and Below pass sortingOrder through with its sign kept, unlike
                        // Above, Reflect and Curve.
                        targetEffect.SetSortingOrder(sortingOrder);
                        targetEffect.Position = Vector2.MoveTowards(targetEffect.Position, targetPos, 2000 * targetEffect.DeltaTime);
                    }
                    else
                    {
                        targetEffect.PlaySpineAnimation(0, "end", false);
                        targetEffect.RemoveSequence(straightSequence);
                        straightSequence.Kill(false);
                    }
                });
                break;
            case ProjectileType.Below:
                Sequence belowSequence = DOTween.Sequence();
                targetEffect.AddSequence(belowSequence);
                belowSequence.AppendInterval(100).OnUpdate(delegate
                {
                    if (targetEffect.Position.x != targetPos.x)
                    {
                        targetEffect.SetSortingOrder(sortingOrder);
                        targetEffect.Position = Vector2.MoveTowards(targetEffect.Position, targetPos, 2000 * targetEffect.DeltaTime);
                    }
                    else
                    {
                        targetEffect.PlaySpineAnimation(0, "end", false);
                        targetEffect.RemoveSequence(belowSequence);
                        belowSequence.Kill(false);
                    }
                });
                break;
        }

    }

    /// <summary>
    /// Places a particle effect on targetAI, or at a bone on fromAI when boneName is given, and
    /// plays the first child's ParticleSystem. A missing target returns the spawned object to the
    /// pool and gives null. hitAction runs as part of start-up, right before the particle is shown.
    /// </summary>
    public Effect CastParticleEffect(string id, BasicAI fromAI, BasicAI targetAI, string boneName = null, bool isLoop = false, UnityAction hitAction = null, UnityAction action = null)
    {
        GameObject effectObj = GenerateObj(id);

        GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(id, effectObj, m_EffectObjList);
        obj.name = id;
        Effect tempEffect = obj.GetComponent<Effect>();

        if (targetAI == null)
        {
            MonoBehaviourSingleton<PoolManager>.Instance.Despawn(id, obj, true);
            return null;
        }

        // Provisional placement on the target; the try block below sets the final parent and
        // position, depending on whether a bone is given.
        obj.transform.SetParent(targetAI.transform);
        obj.transform.localPosition = Vector3.zero;

        int sortingOrder = 0;
        // A player source or no source gives 1, an enemy source -1; particles are mirrored by a
        // 180° yaw below rather than by a negative scale.
        int direction = fromAI != null && fromAI.IsPlayer ? 1 : fromAI == null ? 1 : -1;

        if (targetAI == null)
        {
            return null;
        }

        try
        {
            if (string.IsNullOrEmpty(boneName))
            {
                sortingOrder = targetAI.SortingOrder + 1;

                obj.transform.SetParent(targetAI.transform);
                obj.transform.localPosition = Vector3.zero;
            }
            else
            {
                sortingOrder = fromAI.SortingOrder + 1;

                obj.transform.SetParent(fromAI.transform);
                Spine.Bone bone = fromAI.GetBone(boneName);
                // Sets anchoredPosition instead of localPosition, so the result is measured from
                // the RectTransform anchors; bone world units are scaled by 100 as in the Spine
                // casts.
                obj.GetComponent<RectTransform>().anchoredPosition = new Vector3(bone.WorldX * 100, bone.WorldY * 100, 0);
            }

            obj.transform.localRotation = direction == 1 ? Quaternion.Euler(Vector3.zero) : Quaternion.Euler(new Vector3(0, -180, 0));
            // Reset to unit scale so a reused pooled object does not keep an earlier scale. The
            // effect stays parented to the AI and is not moved into the Effect container.
            obj.transform.localScale = new Vector3(1, 1, 1);
            obj.layer = LayerMask.NameToLayer("Battle");
        }
        catch
        {
            Utility.DebugLog("AI is probably dead");
            MonoBehaviourSingleton<PoolManager>.Instance.Despawn(id, obj, true);
            return null;
        }


        bool isFirst = false;

        if (tempEffect == null)
        {
            tempEffect = Effect.Add(obj);
            isFirst = true;
        }

        tempEffect.SetID(id);
        tempEffect.SetIsSpine(false);
        tempEffect.SetAI(fromAI, targetAI);
        tempEffect.onAnimationComplete = OnAnimationComplete;
        // No onAnimationStart handler is set, so particle effects never trigger the "end" hit
        // check that Spine effects use.
        tempEffect.onEvent = OnEvent;


        UnityAction tempAction = () =>
        {
            // Any exception during start-up is logged and swallowed, so the caller still gets the
            // Effect, which may not be playing.
            try
            {
                tempEffect.SetTargetAction(action);
                if (hitAction != null)
                {
                    hitAction.Invoke();
                }
                
                tempEffect.gameObject.SetActive(true);
                if (fromAI != null)
                {
                    tempEffect.SetSpeed(fromAI.TimeScale);
                }
                else
                {
                    tempEffect.SetSpeed(MonoBehaviourSingleton<GameplayManager>.Instance.TimeScale);
                }

                tempEffect.SetSortingOrder(sortingOrder);

                // Only a first child's ParticleSystem is played; an effect with no children is
                // activated and sorted but plays nothing.
                if (tempEffect.transform.childCount > 0)
                {
                    tempEffect.PlayParticle(tempEffect.transform.GetChild(0).gameObject.GetComponent<ParticleSystem>(), isLoop);
                }
            }
            catch
            {
                Utility.DebugLog("Effect is null");
            }
        };

        if (isFirst)
        {
            tempEffect.LoadResource(id, tempAction);
        }
        else
        {
            tempAction.Invoke();
        }

        return tempEffect;
    }

    /// <summary>
    /// Places the particle at a point anchored under the enemy container, not the Effect container,
    /// using the given sortingOrder. There is no target, so fromAI only sets facing and speed and
    /// may be null.
    /// </summary>
    public Effect CastParticleEffectWithPos(string id, BasicAI fromAI, Vector2 targetPos, int sortingOrder, bool isLoop, UnityAction hitAction = null, UnityAction action = null)
    {
        GameObject effectObj = GenerateObj(id);

        GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(id, effectObj, m_EffectObjList);
        obj.name = id;
        Effect tempEffect = obj.GetComponent<Effect>();
        obj.transform.SetParent(GameplayManager.Instance.GetEnemyTransform());
        obj.GetComponent<RectTransform>().anchoredPosition = targetPos;
        
        int direction = fromAI != null && fromAI.IsPlayer ? 1 : fromAI == null ? 1 : -1;

        obj.transform.localRotation = direction == 1 ? Quaternion.Euler(Vector3.zero) : Quaternion.Euler(new Vector3(0, -180, 0));
        obj.transform.localScale = new Vector3(1, 1, 1);
        obj.layer = LayerMask.NameToLayer("Battle");

        bool isFirst = false;

        if (tempEffect == null)
        {
            tempEffect = Effect.Add(obj);
            isFirst = true;
        }

        tempEffect.SetID(id);
        tempEffect.SetIsSpine(false);
        tempEffect.SetAI(fromAI, null);
        tempEffect.onAnimationComplete = OnAnimationComplete;
        tempEffect.onEvent = OnEvent;


        UnityAction tempAction = () =>
        {
            try
            {
                tempEffect.SetTargetAction(action);
                if (hitAction != null)
                {
                    hitAction.Invoke();
                }
                
                tempEffect.gameObject.SetActive(true);
                if (fromAI != null)
                {
                    tempEffect.SetSpeed(fromAI.TimeScale);
                }
                else
                {
                    tempEffect.SetSpeed(MonoBehaviourSingleton<GameplayManager>.Instance.TimeScale);
                }

                tempEffect.SetSortingOrder(sortingOrder);
                // Assumes at least one child; with none, GetChild throws, the catch logs a
                // warning, and the effect stays active without playing.
                tempEffect.PlayParticle(tempEffect.transform.GetChild(0).gameObject.GetComponent<ParticleSystem>(), isLoop);
            }
            catch
            {
                Debug.LogWarning("Effect is null");
            }
           
        };

        if (isFirst)
        {
            tempEffect.LoadResource(id, tempAction);
        }
        else
        {
            tempAction.Invoke();
        }

        return tempEffect;
    }

    /// <summary>
    /// Places the particle at a local position inside the shared Effect container. Its sorting is
    /// offset by the caster's order, so a null fromAI throws inside start-up and the particle does
    /// not play.
    /// </summary>
    public Effect CastParticleEffectWithPos(string id, BasicAI fromAI, Vector3 targetPos, bool isLoop = false, UnityAction hitAction = null, UnityAction action = null)
    {
        GameObject effectObj = GenerateObj(id);

        GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(id, effectObj, m_EffectObjList);
        obj.name = id;
        Effect tempEffect = obj.GetComponent<Effect>();
        obj.transform.SetParent(GetEffectTransform());
        obj.transform.localPosition = targetPos;

        int direction = fromAI != null && fromAI.IsPlayer ? 1 : fromAI == null ? 1 : -1;

        obj.transform.localRotation = direction == 1 ? Quaternion.Euler(Vector3.zero) : Quaternion.Euler(new Vector3(0, -180, 0));
        obj.transform.localScale = new Vector3(1, 1, 1);
        obj.layer = LayerMask.NameToLayer("Battle");

        bool isFirst = false;

        if (tempEffect == null)
        {
            tempEffect = Effect.Add(obj);
            isFirst = true;
        }

        tempEffect.SetID(id);
        tempEffect.SetIsSpine(false);
        tempEffect.SetAI(fromAI, null);
        tempEffect.onAnimationComplete = OnAnimationComplete;
        tempEffect.onEvent = OnEvent;


        UnityAction tempAction = () =>
        {
            try
            {
                tempEffect.SetTargetAction(action);
                if (hitAction != null)
                {
                    hitAction.Invoke();
                }

                tempEffect.gameObject.SetActive(true);
                if (fromAI != null)
                {
                    tempEffect.SetSpeed(fromAI.TimeScale);
                }
                else
                {
                    tempEffect.SetSpeed(MonoBehaviourSingleton<GameplayManager>.Instance.TimeScale);
                }

                // Adds the caster's order to the effect's own sorting instead of replacing it, as
                // the other particle casts do.
                tempEffect.AdditiveSortingOrder(fromAI.SortingOrder);
                tempEffect.PlayParticle(tempEffect.transform.GetChild(0).gameObject.GetComponent<ParticleSystem>(), isLoop);
            }
            catch
            {
                Debug.LogWarning("Effect is null");
            }

        };

        if (isFirst)
        {
            tempEffect.LoadResource(id, tempAction);
        }
        else
        {
            tempAction.Invoke();
        }

        return tempEffect;
    }

    /// <summary>
    /// Attaches the particle to the caster at the given local offset, so it follows the caster.
    /// fromAI is used before any check and must not be null, or the call throws to the caller.
    /// </summary>
    public Effect CastParticleEffectWithOffset(string id, BasicAI fromAI, Vector3 offset, bool isLoop, UnityAction hitAction = null, UnityAction action = null)
    {
        GameObject effectObj = GenerateObj(id);

        GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(id, effectObj, m_EffectObjList);
        obj.name = id;
        Effect tempEffect = obj.GetComponent<Effect>();
        obj.transform.SetParent(fromAI.transform);
        obj.transform.localPosition = Vector3.zero;
        // The offset is added after resetting to zero, because a reused pooled object may keep an
        // earlier local position.
        obj.transform.localPosition += offset;

        int direction = fromAI != null && fromAI.IsPlayer ? 1 : fromAI == null ? 1 : -1;

        obj.transform.localRotation = direction == 1 ? Quaternion.Euler(Vector3.zero) : Quaternion.Euler(new Vector3(0, -180, 0));
        obj.transform.localScale = new Vector3(1, 1, 1);
        obj.layer = LayerMask.NameToLayer("Battle");

        bool isFirst = false;

        if (tempEffect == null)
        {
            tempEffect = Effect.Add(obj);
            isFirst = true;
        }

        tempEffect.SetID(id);
        tempEffect.SetIsSpine(false);
        tempEffect.SetAI(fromAI, null);
        tempEffect.onAnimationComplete = OnAnimationComplete;
        tempEffect.onEvent = OnEvent;


        UnityAction tempAction = () =>
        {
            try
            {
                tempEffect.SetTargetAction(action);
                if (hitAction != null)
                {
                    hitAction.Invoke();
                }

                tempEffect.gameObject.SetActive(true);
                if (fromAI != null)
                {
                    tempEffect.SetSpeed(fromAI.TimeScale);
                }
                else
                {
                    tempEffect.SetSpeed(MonoBehaviourSingleton<GameplayManager>.Instance.TimeScale);
                }

                tempEffect.AdditiveSortingOrder(fromAI.SortingOrder);
                tempEffect.PlayParticle(tempEffect.transform.GetChild(0).gameObject.GetComponent<ParticleSystem>(), isLoop);
            }
            catch
            {
                Debug.LogWarning("Effect is null");
            }

        };

        if (isFirst)
        {
            tempEffect.LoadResource(id, tempAction);
        }
        else
        {
            tempAction.Invoke();
        }

        return tempEffect;
    }

    /// <summary>
    /// Looks the container up by path on every call; if it is missing, GetComponent runs on null
    /// and throws. In the Spine casts that exception is caught and turns the cast into a null
    /// result.
    /// </summary>
    public Transform GetEffectTransform()
    {
        return GameObject.Find("MainCamera/Gameplay_Canvas/Effect").GetComponent<Transform>();
    }

    /// <summary>
    /// Hands the object back to the pool under its id, with the same flag that the failure paths
    /// use.
    /// </summary>
    public void DespawnEffect(string id, GameObject obj)
    {
        MonoBehaviourSingleton<PoolManager>.Instance.Despawn(id, obj, true);
    }

    /// <summary>
    /// Starts the sequence at the current game time scale, and guards against duplicates, so
    /// OnSpeed updates each sequence once.
    /// </summary>
    void AddSequence(Sequence targetSequence)
    {
        targetSequence.timeScale = MonoBehaviourSingleton<GameplayManager>.Instance.TimeScale;
        if (!m_SequenceList.Contains(targetSequence))
        {
            m_SequenceList.Add(targetSequence);
        }
    }

    void RemoveSequence(Sequence targetSequence)
    {
        if (m_SequenceList.Contains(targetSequence))
        {
            m_SequenceList.Remove(targetSequence);
        }
    }

    /// <summary>
    /// On the first request for an id, creates an inactive GameObject with only a RectTransform and
    /// caches it; every later request returns that same template. Templates are never removed from
    /// the cache.
    /// </summary>
    GameObject GenerateObj(string id)
    {
        GameObject effectObj = null;
        if (m_EffectDict.ContainsKey(id))
        {
            effectObj = m_EffectDict[id];
        }
        else
        {
            effectObj = new GameObject(id);
            effectObj.AddComponent<RectTransform>();
            // Kept inactive so that the template itself never shows or runs in the scene.
            effectObj.SetActive(false);
            m_EffectDict.Add(id, effectObj);
        }

        return effectObj;
    }

    /// <summary>
    /// Handles the end of an animation. When "start" finishes on a skill effect, "move" loops,
    /// unless "end" is already playing because the flight arrived first. When "end" finishes, the
    /// effect is destroyed. Names other than these three are ignored.
    /// </summary>
    void OnAnimationComplete(Effect effect, BasicAI fromAI, BasicAI targetAI, string animationName)
    {
        switch (animationName)
        {
            case "start":
                if (!string.IsNullOrEmpty(effect.SkillID) && effect.IsPlaying("end") == false)
                {
                    effect.PlaySpineAnimation(0, "move", true);
                }
                break;
            case "move":
                break;
            case "end":
                effect.Destroy();
                break;
        }
    }

    /// <summary>
    /// Applies the skill's hit when "end" begins, which is when a projectile arrives or homing
    /// stops. Effects with a null skill ID still make this call.
    /// </summary>
    void OnAnimationStart(Effect effect, BasicAI fromAI, BasicAI targetAI, string animationName)
    {
        switch (animationName)
        {
            case "end":
                SkillManager.Instance.CheckOnHitEffectWithID(fromAI, targetAI, effect.SkillID);
                break;
        }
    }

    /// <summary>
    /// Three animation event names route to the same completion check. Whether anything happens
    /// depends on the effect's id, not on which event fired.
    /// </summary>
    void OnEvent(Effect effect, BasicAI fromAI, BasicAI targetAI, string eventName)
    {
        switch (eventName)
        {
            case "spawn":
                CheckEffectComplete(effect, targetAI);
                break;
            case "death":
                CheckEffectComplete(effect, targetAI);
                break;
            case "end":
                CheckEffectComplete(effect, targetAI);
                break;
        }
    }

    /// <summary>
    /// Only three effect ids react to those events: each runs its target action, if one is set,
    /// before destroying the effect. Any other id leaves the effect running until its own "end"
    /// completes.
    /// </summary>
    void CheckEffectComplete(Effect effect, BasicAI targetAI)
    {
        switch (effect.ID)
        {
            case "battle_spawn_0":
                if (effect.TargetAction != null)
                {
                    effect.TargetAction.Invoke();
                }
                effect.Destroy();
                break;
            case "battle_death_0":
                if (effect.TargetAction != null)
                {
                    effect.TargetAction.Invoke();
                }
                effect.Destroy();
                break;
            case "pre_special":
                if (effect.TargetAction != null)
                {
                    effect.TargetAction.Invoke();
                }
                effect.Destroy();
                break;
        }
    }
}
