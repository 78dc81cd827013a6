// Stand-in for spine-unity, namespace Spine.Unity: SkeletonDataAsset, the SkeletonGraphic (UI) and SkeletonAnimation
// components, whose Update advances their AnimationState over the engine's game time, and the attributes and
// extensions that src uses. Skeleton data is a blank placeholder (see Spine.SkeletonData) named after its skeleton
// (the asset's name without "_SkeletonData"), with the animation events the game ships in Resources/Spine/events.txt:
// lines "skeleton/animation: event@seconds, event@seconds" ("*" for the skeleton: any skeleton's animation of that name).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        private const string EVENTS_PATH = "Spine/events";
        private const string ASSET_SUFFIX = "_SkeletonData";

        private SkeletonData m_SkeletonData;

        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (m_SkeletonData == null)
            {
                string skeletonName = name != null && name.EndsWith(ASSET_SUFFIX) ? name.Substring(0, name.Length - ASSET_SUFFIX.Length) : name;
                m_SkeletonData = new SkeletonData(skeletonName);
                AddEvents(m_SkeletonData);
            }
            return m_SkeletonData;
        }

        /// <summary>Gives the skeleton data the events that Resources/Spine/events.txt lists for its skeleton or for "*".</summary>
        private static void AddEvents(SkeletonData data)
        {
            TextAsset file = Resources.Load<TextAsset>(EVENTS_PATH);
            if (file == null)
            {
                return;
            }
            foreach (string line in file.text.Split('\n'))
            {
                int colon = line.IndexOf(':');
                int slash = line.IndexOf('/');
                if (line.TrimStart().StartsWith("#") || colon < 0 || slash < 0 || slash > colon)
                {
                    continue;
                }
                string skeleton = line.Substring(0, slash).Trim();
                if (skeleton != "*" && skeleton != data.Name)
                {
                    continue;
                }
                string animation = line.Substring(slash + 1, colon - slash - 1).Trim();
                foreach (string item in line.Substring(colon + 1).Split(','))
                {
                    string[] parts = item.Split('@');
                    if (parts.Length == 2)
                    {
                        data.AddEvent(animation, parts[0].Trim(), float.Parse(parts[1].Trim(), System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
            }
        }
    }

    /// <summary>What SkeletonGraphic and SkeletonAnimation share: a skeleton and its AnimationState built from the data asset.</summary>
    internal sealed class SkeletonPlayer
    {
        public Skeleton m_Skeleton;
        public AnimationState m_State;

        public bool IsValid
        {
            get { return m_Skeleton != null && m_State != null; }
        }

        public void Build(SkeletonDataAsset asset, bool flipX, string startingAnimation, bool startingLoop)
        {
            SkeletonData data = asset != null ? asset.GetSkeletonData(false) : new SkeletonData(string.Empty);
            m_Skeleton = new Skeleton(data);
            m_Skeleton.FlipX = flipX;
            m_State = new AnimationState(data);
            if (!string.IsNullOrEmpty(startingAnimation))
            {
                m_State.SetAnimation(0, startingAnimation, startingLoop);
            }
        }

        public void Clear()
        {
            m_Skeleton = null;
            m_State = null;
        }
    }

    public class SkeletonGraphic : MaskableGraphic
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string startingAnimation;
        public bool startingLoop;
        public float timeScale = 1f;
        public bool freeze;
        public bool initialFlipX;

        private readonly SkeletonPlayer m_Player = new SkeletonPlayer();

        public AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return m_Player.m_State;
            }
        }

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return m_Player.m_Skeleton;
            }
        }

        public SkeletonData SkeletonData
        {
            get { return Skeleton.Data; }
        }

        /// <summary>Builds the skeleton and its AnimationState (again if overwrite), starting startingAnimation if set.</summary>
        public void Initialize(bool overwrite)
        {
            if (m_Player.IsValid && !overwrite)
            {
                return;
            }
            m_Player.Build(skeletonDataAsset, initialFlipX, startingAnimation, startingLoop);
        }

        public void Clear()
        {
            m_Player.Clear();
        }

        protected override void Awake()
        {
            base.Awake();
            Initialize(false);
        }

        protected virtual void Update()
        {
            if (freeze || !m_Player.IsValid)
            {
                return;
            }
            m_Player.m_State.Update(Time.deltaTime * timeScale);
        }
    }

    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public bool loop;

        [SerializeField]
        private string _animationName;

        private readonly SkeletonPlayer m_Player = new SkeletonPlayer();

        public AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return m_Player.m_State;
            }
        }

        public Skeleton skeleton
        {
            get
            {
                Initialize(false);
                return m_Player.m_Skeleton;
            }
        }

        /// <summary>The animation playing on track 0; setting it plays that animation (looping as loop says).</summary>
        public string AnimationName
        {
            get
            {
                TrackEntry entry = AnimationState.GetCurrent(0);
                return entry == null ? null : entry.Animation.Name;
            }
            set
            {
                _animationName = value;
                if (string.IsNullOrEmpty(value))
                {
                    AnimationState.ClearTrack(0);
                }
                else
                {
                    AnimationState.SetAnimation(0, value, loop);
                }
            }
        }

        public void Initialize(bool overwrite)
        {
            if (m_Player.IsValid && !overwrite)
            {
                return;
            }
            m_Player.Build(skeletonDataAsset, false, _animationName, loop);
        }

        protected virtual void Awake()
        {
            Initialize(false);
        }

        protected virtual void Update()
        {
            if (!m_Player.IsValid)
            {
                return;
            }
            m_Player.m_State.Update(Time.deltaTime);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineBone : PropertyAttribute
    {
        public SpineBone(string startsWith = "", string dataField = "")
        {
        }
    }

    public static class SkeletonExtensions
    {
        public static void SetLocalPosition(this Bone bone, Vector2 position)
        {
            bone.X = position.x;
            bone.Y = position.y;
        }

        // A blank skeleton's bones hang from its root at the origin: skeleton space is each bone's local space.
        public static void SetPositionSkeletonSpace(this Bone bone, Vector2 skeletonSpacePosition)
        {
            bone.SetLocalPosition(skeletonSpacePosition);
        }
    }
}
