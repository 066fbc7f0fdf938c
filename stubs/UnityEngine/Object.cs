// Stand-in for the Unity engine's UnityEngine.Object, GameObject, Component, Behaviour and
// MonoBehaviour: only the members the game calls. Components are kept on their GameObject;
// coroutines started on a MonoBehaviour advance one step a frame (stepped by the framework).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Object {
		internal bool destroyed_;

		public static void Destroy(Object obj) {
			if (obj != null) {
				obj.destroyed_ = true;
			}
		}
	}

	public class GameObject : Object {
		private readonly List<Component> components_ = new List<Component>();
		public string name;

		public GameObject() : this("GameObject") {
		}

		public GameObject(string name) {
			this.name = name;
		}

		public T GetComponent<T>() where T : Component {
			foreach (Component c in components_) {
				if (c is T t) {
					return t;
				}
			}
			return null;
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = new T();
			c.gameObject = this;
			components_.Add(c);
			return c;
		}
	}

	public class Component : Object {
		public GameObject gameObject;
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class Camera : Behaviour {
	}

	public class MonoBehaviour : Behaviour {
		private static readonly List<KeyValuePair<MonoBehaviour, IEnumerator>> running_ = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();

		public object StartCoroutine(IEnumerator routine) {
			lock (running_) {
				running_.Add(new KeyValuePair<MonoBehaviour, IEnumerator>(this, routine));
			}
			return routine;
		}

		/// <summary>Advances every running coroutine by one step (called once a frame by the framework).</summary>
		public static void StepCoroutines() {
			KeyValuePair<MonoBehaviour, IEnumerator>[] list;
			lock (running_) {
				list = running_.ToArray();
			}
			foreach (var p in list) {
				bool alive = !p.Key.destroyed_ && (p.Key.gameObject == null || !p.Key.gameObject.destroyed_) && p.Value.MoveNext();
				if (!alive) {
					lock (running_) {
						running_.Remove(p);
					}
				}
			}
		}
	}

	public class WaitForEndOfFrame {
	}
}
