using UnityEngine;

namespace ElneRo
{
    /// <summary>
    /// Base of the game's list items and sub-views.
    /// </summary>
    public class MonoBehaviourExtend : MonoBehaviour
    {
    }
}
