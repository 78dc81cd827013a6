/*
 * Holds one audio entry: a short name, an AudioClip and two float values, _loopSTime and
 * _loopETime, kept in serialized private fields so they can be set in the Inspector, and exposed
 * only through read-only properties.
 */
using UnityEngine;

namespace ElneRo
{
    [System.Serializable]
    public class AudioDefine
    {
        [SerializeField]
        private string _shortName;
        [SerializeField]
        private AudioClip _clip;
        [SerializeField]
        private float _loopSTime;
        [SerializeField]
        private float _loopETime;
        /// <summary>
        /// Unity's serializer uses this parameterless constructor; the fields then hold their
        /// defaults (null name and clip, zero floats) until serialized data fills them.
        /// </summary>
        public AudioDefine()
        { }
        public AudioDefine(string shortName, AudioClip clip, float loopSTime, float loopETime)
        {
            _shortName = shortName;
            _clip = clip;
            _loopSTime = loopSTime;
            _loopETime = loopETime;
        }
        public string shortName
        {
            get
            {
                return _shortName;
            }
        }
        public AudioClip clip
        {
            get
            {
                return _clip;
            }
        }
        public float loopSTime
        {
            get
            {
                return _loopSTime;
            }
        }
        public float loopETime
        {
            get
            {
                return _loopETime;
            }
        }

    }
}
