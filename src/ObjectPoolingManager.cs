/*
 * Keeps one pool of reusable effects per prefab, creating a pool the first time a prefab is
 * requested. Each pool instantiates copies under the manager's transform and hands back an idle or
 * freshly built copy, placed at a target transform and optionally following it. When the screen
 * goes black during a scene transition, CleanPools destroys every child of the manager, which
 * includes the pooled instances, and empties the pool lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPoolingManager : PersistentSingleton<ObjectPoolingManager> {
	private Dictionary<GameObject, VFXPool> generalPools;

	public ObjectPoolingManager() {
	}

	protected override void Awake() {
		base.Awake();
		generalPools = new Dictionary<GameObject, VFXPool>(20);
	}

	private void OnEnable() {
		ScreenTransitionManager.OnTransitionBlackScreen += OnBlackScreen;
	}

	private void OnDisable() {
		ScreenTransitionManager.OnTransitionBlackScreen -= OnBlackScreen;
	}

	private void OnBlackScreen(string newSceneName) {
		CleanPools();
	}

	public void CleanPools() {
		// Remove stuff on the root
		for (int childIdx = 0, childCount = transform.childCount; childIdx < childCount; childIdx++) {
			Destroy(transform.GetChild(childIdx).gameObject);
		}

		// Remove pools
		foreach(var generalPool in generalPools.Values) {
			// Clearing the lists is enough here because the instances themselves are the children
			// destroyed above.
			generalPool.CleanAll();
		}
	}

	public static bool IsReusable(GameObject obj) {
		return obj.GetComponentInChildren<IReusable>() != null;
	}

	public IReusable GetFromPool(GameObject prefab, Vector3 specificPosition, Quaternion specificRotation, Transform where, bool follow) {
		if (!generalPools.ContainsKey(prefab)) {
			// 20 becomes both the list's initial capacity and the number of nodes
			// CleanNonPersistent keeps.
			generalPools.Add(prefab, new VFXPool(transform, prefab, 20));
		}

		return generalPools[prefab].GetFromPool(where, specificPosition, specificRotation, follow).Reusable;
	}

	public IReusable GetFromPool(GameObject prefab, Transform where, bool follow) {
		if (!generalPools.ContainsKey(prefab)) {
			generalPools.Add(prefab, new VFXPool(transform, prefab, 20));
		}

		return generalPools[prefab].GetFromPool(where, follow).Reusable;
	}

	private class VFXPool {

		public int persistentObjects;
		private int oldestObject;
		private GameObject prefab;
		private Transform poolParent;

		private List<VFXPoolNode> pool;

		public VFXPool(Transform poolParent, GameObject prefab, int persistent) {
			this.poolParent = poolParent;
			this.prefab = prefab;
			ResetPool(persistent);
		}

		public void ResetPool(int persistent) {
			// persistentObjects only grows: a call with 10 after 20 keeps 20.
			persistentObjects = Mathf.Max(persistentObjects, persistent);
			if (pool == null) {
				pool = new List<VFXPoolNode>(persistentObjects);
			}
			else {
				pool.Capacity = Mathf.Max(persistentObjects, pool.Capacity);
			}
		}

		private bool IsDead(VFXPoolNode node) {
			// Unity's null check is true for a destroyed Transform, so this catches instances
			// destroyed by CleanPools or elsewhere.
			return node.transform == null;
		}

		private bool IsActive(VFXPoolNode node) {
			return node.Reusable.IsPlaying();
		}

		// instance comes ACTIVE
		public VFXPoolNode GetFromPool(Transform where, Vector3 position, Quaternion rotation, bool follow) {
			var node = GetFromPool(where, follow);
			node.transform.rotation = rotation;
			node.transform.position = position;
			return node;
		}

		/// <summary>
		/// Scans in list order and takes the first usable slot: a destroyed or component-less node
		/// gets a fresh instance in place, an idle node is replayed, and a new node is appended
		/// only when every node is still playing.
		/// </summary>
		public VFXPoolNode GetFromPool(Transform where, bool follow) {
			foreach(var node in pool) {
				if (IsDead(node)) {
					return ReuseNode(node, where, follow);
				}

				// Equals(null) catches a component whose object was destroyed while the cached
				// reference remains.
				if (node.Reusable == null || node.Reusable.Equals(null)) {
					return ReuseNode(node, where, follow);
				}

				if (!IsActive(node)) {
					Activate(node, where, follow);
					return node;
				}
			}
			return CreateNew(where, follow);
		}

		private VFXPoolNode ReuseNode(VFXPoolNode node, Transform where, bool follow) {
			Transform newInstance = Instantiate(prefab, poolParent).transform;

			// Clearing the cached components forces Reusable and Follower to be looked up again on
			// the new instance.
			node.ReuseNode(newInstance);
			if (node.Reusable == null) {
				return null;
			}
			Activate(node, where, follow);
			return node;
		}

		private VFXPoolNode CreateNew(Transform where, bool follow) {
			Transform newInstance = Instantiate(prefab, poolParent).transform;
			VFXPoolNode newPoolObj = new VFXPoolNode();
			newPoolObj.transform = newInstance;
			// Reusable searches the new instance's children, inactive ones included; a prefab
			// without an IReusable is not added to the pool.
			if (newPoolObj.Reusable == null) {
				return null;
			}
			Activate(newPoolObj, where, follow);
			pool.Add(newPoolObj);
			return newPoolObj;
		}

		private void Activate(VFXPoolNode instance, Transform where, bool follow) {
			// The position is set before Play so the effect starts at the target; the overload
			// that takes a position and rotation overwrites them afterwards.
			instance.transform.position = where.position;
			IReusable reusable = instance.Reusable;
			// Without follow a reused node drops the target it followed for an earlier request.
			instance.Follower.Follow(follow ? where : null);
			if (!reusable.Equals(null)) {
				reusable.MakeItReusable();
				reusable.Play();
			}
		}

		private void PrepareToRemove(VFXPoolNode instance) {
			if (instance.transform != null) {
				instance.transform.SetParent(null);
				instance.transform.gameObject.SetActive(false);
			}
		}

		public void CleanNonPersistent() {
			if (persistentObjects < pool.Count) {
				// Example: with persistentObjects 20 and 25 nodes, nodes 20 to 24 are detached and
				// deactivated, then RemoveRange(20, 5) drops them.
				for (int i = persistentObjects; i < pool.Count; i++) {
					PrepareToRemove(pool[i]);
				}
				pool.RemoveRange(persistentObjects, pool.Count - persistentObjects);
			}
		}

		public void CleanAll() {
			pool.Clear();
		}

		public class VFXPoolNode {
			public Transform transform;

			private IReusable _reusable;
			private FollowTransform _follow;

			public IReusable Reusable {
				get {
					if (_reusable != null) {
						return _reusable;
					}

					if (transform == null) {
						return null;
					}
					_reusable = transform.GetComponentInChildren<IReusable>(true);
					return _reusable;
				}
			}

			public FollowTransform Follower {
				get {
					// The FollowTransform is added on first use if the instance lacks one, and
					// then cached.
					if (_follow == null) {
						_follow = transform.GetComponent<FollowTransform>();
						if (_follow == null) {
							_follow = transform.gameObject.AddComponent<FollowTransform>();
						}
					}
					return _follow;
				}
			}

			public void ReuseNode(Transform newInstance) {
				transform = newInstance;
				_reusable = null;
				_follow = null;
			}
		}
	}
}
