/*
 * Keeps a list of pooled slot GameObjects that are spawned from one template object under one pool
 * tag, and creates, looks up and returns them through the PoolManager singleton. The tag and
 * template given to the constructor are reused by every spawn and despawn call here. The list is
 * handed to the pool manager both on create and on teardown. The two index lookups catch any
 * exception, log a warning and return null instead of throwing.
 */
using System;

namespace ElneRo
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using Object = UnityEngine.Object;

    /// <summary>
    /// OneSlot管理
    /// </summary>    
    public class IOne_Slot
    {
        private string ONESLOT_TAG;
        private GameObject oneSlot_obj;
        private List<GameObject> oneSlot_list = new List<GameObject>();
        public IOne_Slot(string tag_name, GameObject target_obj)
        {
            ONESLOT_TAG = tag_name;
            oneSlot_obj = target_obj;
        }

        /// <summary>
        /// OnSlot物件list
        /// </summary>
        public List<GameObject> m_oneSlot_list => oneSlot_list;

        /// <summary>
        /// 取得oneSlot_list中第?個物件中的特定Component
        /// </summary>
        public T GetOneSlotComponent<T>(int index) where T : Component
        {
            try
            {
                // An index outside the list throws, and the catch below turns that into a warning
                // and null; a slot that simply lacks a T yields null without reaching the catch.
                return oneSlot_list[index].GetComponent<T>();
            }
            catch
            {
                Debug.LogWarning($"not find Component!");
            }

            return null;
        }

        /// <summary>
        /// 取得oneSlot_list中第?個物件
        /// </summary>
        public GameObject GetOneSlotGameObject(int index)
        {
            try
            {
                return oneSlot_list[index];
            }
            catch
            {
                Debug.LogWarning($"not find gameObject!");
            }

            return null;
        }

        /// <summary>
        /// 在list中新增物件
        /// </summary>
        public void OnCreate(bool isShowOnCreate, UnityAction action = null)
        {
            // The tracked list is passed to SpawnInList, so how the list changes on spawn is left
            // to the pool manager.
            GameObject temp = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ONESLOT_TAG, oneSlot_obj, oneSlot_list);

            //設定Component
            action?.Invoke();

            //物件顯示控制
            temp.SetActive(isShowOnCreate);
        }

        /// <summary>
        /// 從list中移除物件
        /// </summary>
        public void RemoveItem(GameObject item)
        {
            // The item is returned to the pool under the same tag it was spawned with before it
            // leaves the list; an item not in the list is still despawned, and Remove then just
            // returns false.
            MonoBehaviourSingleton<PoolManager>.Instance.Despawn(ONESLOT_TAG, item);
            oneSlot_list.Remove(item);
        }

        public void OnDestroy()
        {
            // Hands the whole tracked list to the pool manager under the stored tag in one call.
            MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ONESLOT_TAG, oneSlot_list);
        }
    }
}
