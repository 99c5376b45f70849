// Stand-in for Unity's object model: GameObject, Component, Transform and MonoBehaviour on a plain hierarchy, no rendering.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Object
	{
		private string myName;

		/// <summary>A component's name is its game object's, as in Unity.</summary>
		public string name
		{
			get { return this is Component c && c.gameObject != null ? c.gameObject.name : myName; }
			set
			{
				if (this is Component c && c.gameObject != null)
				{
					c.gameObject.name = value;
				} else
				{
					myName = value;
				}
			}
		}

		/// <summary>Every live component of type T, in creation order.</summary>
		public static T[] FindObjectsOfType<T>() where T : class
		{
			// Inactive objects are included here, while Unity by default skips them.
			var result = new List<T>();
			foreach (var go in GameObject.liveObjects)
			{
				foreach (var c in go.components)
				{
					if (c is T t)
					{
						result.Add(t);
					}
				}
			}
			return result.ToArray();
		}

		/// <summary>
		/// Destruction here is immediate, not deferred to the end of the frame as in Unity, and
		/// destroying a component destroys its whole game object, where Unity removes only that
		/// component.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (obj is GameObject go)
			{
				go.destroyed();
			} else if (obj is Component c && c.gameObject != null)
			{
				c.gameObject.destroyed();
			}
		}
	}

	public partial class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform => gameObject.transform;

		public T GetComponent<T>() where T : class
		{
			return gameObject.GetComponent<T>();
		}

		/// <summary>
		/// Inactive children are collected too, while Unity by default leaves them out.
		/// </summary>
		public T[] GetComponentsInChildren<T>() where T : class
		{
			var result = new List<T>();
			collect(transform, result);
			return result.ToArray();
		}

		private static void collect<T>(Transform node, List<T> result) where T : class
		{
			foreach (var c in node.gameObject.components)
			{
				if (c is T t)
				{
					result.Add(t);
				}
			}
			foreach (var child in node.children)
			{
				collect(child, result);
			}
		}
	}

	public partial class Behaviour : Component
	{
		public bool enabled = true;
	}

	public partial class MonoBehaviour : Behaviour
	{
	}

	public sealed partial class GameObject : Object
	{
		internal static readonly List<GameObject> liveObjects = new List<GameObject>();

		/// <summary>The live objects that have no parent, in creation order: the scene's roots.</summary>
		public static List<GameObject> roots => liveObjects.FindAll(go => go.transform.parent == null);

		internal readonly List<Component> components = new List<Component>();
		private bool myActiveSelf = true;
		public bool isDestroyed { get; private set; }

		public Transform transform { get; }

		public GameObject(string name = null, bool rect = false)
		{
			this.name = name;
			transform = rect ? new RectTransform() : new Transform();
			transform.gameObject = this;
			components.Add(transform);
			liveObjects.Add(this);
		}

		public bool activeSelf => myActiveSelf;

		public bool activeInHierarchy => myActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>
		/// Only the flag changes here: no OnEnable or OnDisable is called, unlike Unity.
		/// </summary>
		public void SetActive(bool value)
		{
			myActiveSelf = value;
		}

		/// <summary>Adds a component; a MonoBehaviour gets its Awake at once and its Start and Update from the player loop.</summary>
		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			var component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			component.name = name;
			components.Add(component);
			if (component is MonoBehaviour behaviour)
			{
				PlayerLoop.register(behaviour);
			}
			return component;
		}

		public T GetComponent<T>() where T : class
		{
			foreach (var c in components)
			{
				if (c is T t)
				{
					return t;
				}
			}
			return null;
		}

		internal void destroyed()
		{
			if (isDestroyed)
			{
				return;
			}
			isDestroyed = true;
			liveObjects.Remove(this);
			foreach (var child in transform.children.ToArray())
			{
				child.gameObject.destroyed();
			}
			transform.parent = null;
			foreach (var c in components)
			{
				if (c is MonoBehaviour behaviour)
				{
					PlayerLoop.unregister(behaviour);
				}
			}
		}
	}

	public partial class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		private Transform myParent;

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent
		{
			get { return myParent; }
			set
			{
				if (myParent != null)
				{
					myParent.children.Remove(this);
				}
				myParent = value;
				if (value != null)
				{
					value.children.Add(this);
				}
			}
		}

		public int childCount => children.Count;

		public Transform GetChild(int index)
		{
			return children[index];
		}

		/// <summary>World position: the parents' positions added up (the 2D scene has no rotated or scaled parents to account for).</summary>
		public Vector3 position
		{
			get { return myParent == null ? localPosition : myParent.position + localPosition; }
			set { localPosition = myParent == null ? value : value - myParent.position; }
		}
	}

	public partial class RectTransform : Transform
	{
		public Vector2 pivot;
		public Vector2 sizeDelta;
	}
}
