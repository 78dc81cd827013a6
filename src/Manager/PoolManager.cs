/*
 * Keeps a queue of inactive GameObjects for each caller-chosen key so they can be reused. Spawn
 * takes an object from the key's queue, or instantiates a template object or a Resources prefab
 * when the queue is empty. It then places the object under the template's parent or a given
 * target. Despawn resets an object through IReset, deactivates it and queues it, but only for keys
 * Spawn has already created. Spawn never calls SetActive, so reused objects come back inactive
 * until the caller activates them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ElneRo;

public class PoolManager : MonoBehaviourSingleton<PoolManager>
{
    /// <summary>
    /// The same key must be used for Spawn and Despawn, or objects are never queued.
    /// </summary>
    private Dictionary<string, Queue<GameObject>> m_PoolDict = new Dictionary<string, Queue<GameObject>>();

    /// <summary>
    /// Records the spawned object in the list so DespawnList can return all of them at once.
    /// </summary>
    public GameObject SpawnInList(string type, GameObject obj, List<GameObject> list)
    {
        var spawnObject = Spawn(type, obj);
        list.Add(spawnObject);
        return spawnObject;
    }

    public GameObject SpawnInList(string type, string path, List<GameObject> list)
    {
        var spawnObject = Spawn(type, path);
        list.Add(spawnObject);
        return spawnObject;
    }

    public GameObject Spawn(string type, GameObject obj)
    {
        GameObject go = null;

        if (!m_PoolDict.ContainsKey(type))
        {
            Queue<GameObject> queue = new Queue<GameObject>();
            m_PoolDict.Add(type, queue);
        }

        if (m_PoolDict[type].Count > 0)
        {
            go = m_PoolDict[type].Dequeue();
            // A pooled object destroyed elsewhere compares equal to null in Unity and is replaced
            // by a new instance.
            if (go == null)
            {
                go = Instantiate(obj);
            }
        }
        else
        {
            go = Instantiate(obj);
        }

        if (go != null)
        {
            // Copies parent, local position and scale from the template.
            go.transform.SetParent(obj.transform.parent);
            go.transform.localPosition = obj.transform.localPosition;
            go.transform.localScale = obj.transform.localScale;

            // Exceptions here are swallowed. For example, a template without a RectTransform makes
            // the sizeDelta read throw, leaving the size unchanged.
            try
            {
                if (go.GetComponent<RectTransform>() == null)
                {
                    go.AddComponent<RectTransform>();
                }

                go.GetComponent<RectTransform>().sizeDelta = obj.GetComponent<RectTransform>().sizeDelta;
            }
            catch
            {

            }
        }

        return go;
    }

    public GameObject Spawn(string type, string path, Transform target = null)
    {
        GameObject go = null;

        if (!m_PoolDict.ContainsKey(type))
        {
            Queue<GameObject> queue = new Queue<GameObject>();
            m_PoolDict.Add(type, queue);
        }

        if (m_PoolDict[type].Count > 0)
        {
            go = m_PoolDict[type].Dequeue();
            if (go == null)
            {
                // If the path does not load a GameObject, prefab is null and Instantiate throws.
                GameObject prefab = Resources.Load(path) as GameObject;
                go = Instantiate(prefab);
            }
        }
        else
        {
            GameObject prefab = Resources.Load(path) as GameObject;
            go = Instantiate(prefab);
        }

        // Without a target, the object keeps its prefab or previous placement.
        if (go != null && target != null)
        {
            go.transform.SetParent(target);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = new Vector3(1, 1, 1);
        }

        return go;
    }

    public void Despawn(string type, GameObject obj, bool backToParent = true)
    {
        // For an unknown key the object is left as is: it is neither queued nor deactivated.
        // Despawning the same object twice queues it twice.
        if (m_PoolDict.ContainsKey(type))
        {
            m_PoolDict[type].Enqueue(obj);

            if (obj.GetComponent<IReset>() != null)
            {
                // The reset runs before deactivation.
                obj.GetComponent<IReset>().Reset();
            }

            obj.SetActive(false);

            if (backToParent)
            {
                obj.transform.SetParent(transform);
            }
        }
    }

    public void DespawnList(string type, List<GameObject> list)
    {
        foreach (var item in list)
        {
            Despawn(type, item);
        }
        // The list is emptied after every item has been despawned.
        list.Clear();
    }

    /// <summary>
    /// Only the queues are forgotten; pooled objects are not destroyed and stay in the scene.
    /// </summary>
    public void ClearAll()
    {
        m_PoolDict.Clear();
    }
}
