/*
 * Keeps pools of inactive GameObjects keyed by string so they can be reused instead of
 * instantiated again. A pooled object's name is set to its key, and that name is how
 * ReturnPoolObject finds its pool. Idle objects sit under one persistent parent and objects in use
 * sit under another, which lets ReturnPoolObjectAll find every object handed out. When a pool runs
 * empty it is refilled one object at a time from the prefab stored when the pool was created.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPoolManager
{
	/// <summary>
	/// Both parents are created by the constructor and survive scene loads, and every pooled object
	/// is parented under one of them.
	/// </summary>
	static GameObject m_parentEnable = null;
	static GameObject m_parentDisable = null;

	/// <summary>
	/// Holds idle objects only. Objects handed out are removed from this list until they are
	/// returned.
	/// </summary>
	Dictionary<string, List<GameObject>> m_pooledObjects = new Dictionary<string, List<GameObject>>();
	Dictionary<string, Vector3> m_pooledObjectScale = new Dictionary<string, Vector3>();
	Dictionary<string, UnityEngine.Object> m_prefabs = new Dictionary<string, UnityEngine.Object>();

	/// <summary>
	/// The constructor is private, so the lazy Instance getter is the only way one is created.
	/// </summary>
	ObjectPoolManager()
	{
		m_parentEnable = new GameObject("ObjectPoolEnable");
		m_parentDisable = new GameObject("ObjectPoolDisable");
		GameObject.DontDestroyOnLoad(m_parentEnable);
		GameObject.DontDestroyOnLoad(m_parentDisable);
	}

	private static ObjectPoolManager m_instance = null;

	public static ObjectPoolManager Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = new ObjectPoolManager();
			}
			return m_instance;
		}
	}

	/// <summary>
	/// 오브젝트 풀 키에 따른 오브젝트 추가
	/// </summary>
	public bool AddObjectPool(string objectKey, UnityEngine.Object prefab, int count, bool justAdd)
	{
		// With justAdd false, an existing key is refused so the pool is not filled twice. With
		// justAdd true, objects are added to the existing pool.
		if (m_pooledObjects.ContainsKey(objectKey) == false)
			m_pooledObjects.Add(objectKey, new List<GameObject>());
		else if (justAdd == false)
			return false;

		List<GameObject> list = m_pooledObjects[objectKey];
		if (list == null)
			return false;

		for (int i = 0; i < count; ++i)
		{
			GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
			go.SetActive(false);
			go.name = objectKey;
			go.transform.parent = m_parentDisable.transform;
			list.Add(go);
			// The first instance's local scale is recorded once per key and put back on each
			// object when it is handed out.
			if( i == 0 && !m_pooledObjectScale.ContainsKey(objectKey))
			{
				m_pooledObjectScale.Add(objectKey, go.transform.localScale);
			}
		}

		// The first prefab given for a key is kept, and this is what lets GetPoolObject grow the
		// pool later.
		if (m_prefabs.ContainsKey(objectKey) == false)
			m_prefabs.Add(objectKey, prefab);

		return true;
	}

	/// <summary>
	/// 오브젝트 풀에서 오브젝트 하나 꺼내기
	/// </summary>
	public GameObject GetPoolObject(string objectKey)
	{
		return GetPoolObject(objectKey, true);
	}

	public GameObject GetPoolObject(string objectKey, bool bAllowInitiate)
	{
		if (m_pooledObjects.ContainsKey(objectKey) == false)
			return null;

		List<GameObject> list = m_pooledObjects[objectKey] as List<GameObject>;
		if (list.Count > 0)
		{
			GameObject go = list[0] as GameObject;
			// Objects are taken from the front of the list, while returned objects are added at
			// the end.
			list.RemoveAt(0);
			go.name = objectKey;
			go.transform.parent = m_parentEnable.transform;
			go.transform.localScale = m_pooledObjectScale[objectKey];
			go.SetActive(true);
			return go;
		}
		else 
		{
			if (bAllowInitiate)
			{
				//풀수가 모자르면 추가해서 반환한다.
				UnityEngine.Object prefab = m_prefabs[objectKey];
				// Adds one new instance and then calls again to hand it out. That second call
				// allows instantiation again, but the pool now holds an object.
				if (AddObjectPool(objectKey, prefab, 1, true))
				{
					return GetPoolObject(objectKey);	//다시 한번.
				}
			}
			else
			{
				return null;
			}
		}

		return null;
	}

	/// <summary>
	/// 오브젝트 풀에 오브젝트 반납
	/// </summary>
	public void ReturnPoolObject(GameObject go)
	{
		// The pool is found by the object's name, so renaming a pooled object stops it from
		// returning. An object whose key is unknown is left active.
		string objectKey = go.name;
		if (m_pooledObjects.ContainsKey(objectKey) == false)
			return;

		List<GameObject> list = m_pooledObjects[objectKey] as List<GameObject>;
		go.SetActive(false);
		go.transform.parent = m_parentDisable.transform;
		list.Add(go);
	}

    /// <summary>
    /// 오브젝트 풀이 관리하는 모든 오브젝트 반납
    /// </summary>
    public void ReturnPoolObjectAll()
    {
        // The array is taken before any objects are reparented, so moving objects during the loop
        // does not disturb it. It also holds the parent itself, which the parent check skips along
        // with deeper descendants.
        Transform[] trList = m_parentEnable.transform.GetComponentsInChildren<Transform>();
        foreach (Transform tr in trList)
		{
			if (tr.parent == m_parentEnable.transform)
            { 
            	ReturnPoolObject(tr.gameObject);
			}
        }
    }

	public Vector3 GetObjectDefaultScale(string objectName)
	{
		if( m_pooledObjectScale.ContainsKey(objectName))
		{
			return m_pooledObjectScale[objectName];
		}
		// Unknown names get unit scale.
		return Vector3.one;
	}
}
