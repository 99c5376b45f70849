// Stand-in for the ni framework's BaseObject: a MonoBehaviour on its own GameObject with named children, active state, destroy handlers and JSON (un)serialization.
using System;
using System.Collections.Generic;
using ni.events;
using ni.serialization;
using ni.utils.str;
using UnityEngine;

namespace ni.game.based
{
	public partial class BaseObject : MonoBehaviour
	{
		private readonly List<HookHandler> myDestroyHandlers = new List<HookHandler>();
		private bool myIsDestroyed;

		/// <summary>Creates an object of type T on a new GameObject (Awake runs at once), under parent if given, then calls onCreated.</summary>
		public static T createObject<T>(BaseObject parent = null, bool isActive = true) where T : BaseObject
		{
			return (T)createObject(typeof(T), parent, isActive, true);
		}

		public static BaseObject createObject(Type type, BaseObject parent, bool isActive, bool callOnCreated)
		{
			var go = new GameObject(type.Name);
			var obj = (BaseObject)go.AddComponent(type);
			if (parent != null)
			{
				obj.transform.parent = parent.transform;
			}
			obj.setActive(isActive);
			if (callOnCreated)
			{
				obj.onCreated();
			}
			return obj;
		}

		protected virtual void onCreated()
		{
		}

		/// <summary>Unity's per-frame Update, called by the player loop while the object is active.</summary>
		public virtual void Update()
		{
		}

		public void setActive(bool isActive)
		{
			gameObject.SetActive(isActive);
		}

		public bool isActive()
		{
			return gameObject.activeSelf;
		}

		/// <summary>Active itself and all its parents.</summary>
		public bool isActiveDeeply()
		{
			return gameObject.activeInHierarchy;
		}

		public bool isAlive()
		{
			return !myIsDestroyed;
		}

		public BaseObject getParent()
		{
			var parent = transform.parent;
			return parent == null ? null : parent.gameObject.GetComponent<BaseObject>();
		}

		public void addChild(BaseObject child)
		{
			child.transform.parent = transform;
		}

		public void addChild(BaseObject child, Vector3 localPosition, bool keepWorldPosition = false)
		{
			child.transform.parent = transform;
			child.transform.localPosition = localPosition;
		}

		/// <summary>Direct children that are BaseObjects, in order.</summary>
		public List<BaseObject> getChildren()
		{
			var result = new List<BaseObject>();
			for (int i = 0; i < transform.childCount; i++)
			{
				var child = transform.GetChild(i).gameObject.GetComponent<BaseObject>();
				if (child != null)
				{
					result.Add(child);
				}
			}
			return result;
		}

		/// <summary>The first descendant with that name and type, searched breadth first; null where absent.</summary>
		public T getChildByName<T>(string childName) where T : class
		{
			var queue = new Queue<BaseObject>(getChildren());
			while (queue.Count > 0)
			{
				var child = queue.Dequeue();
				if (child.name == childName && child is T found)
				{
					return found;
				}
				foreach (var grandChild in child.getChildren())
				{
					queue.Enqueue(grandChild);
				}
			}
			return null;
		}

		public void addDestroyHandler(HookHandler handler)
		{
			myDestroyHandlers.Add(handler);
		}

		/// <summary>Destroys the object and its children; destroy handlers run once.</summary>
		public virtual void destroy()
		{
			if (myIsDestroyed)
			{
				return;
			}
			myIsDestroyed = true;
			foreach (var child in getChildren())
			{
				child.destroy();
			}
			foreach (var handler in myDestroyHandlers.ToArray())
			{
				handler();
			}
			myDestroyHandlers.Clear();
			UnityEngine.Object.Destroy(gameObject);
		}

		/// <summary>Listens to events of type T for as long as this object lives.</summary>
		public IListenerHolder listenEvents<T>(EventCallback<T> callback) where T : AbstractEvent
		{
			var holder = Gameplay.GameContext.eventsManager.registerListener(callback);
			addDestroyHandler(() => holder.unlisten());
			return holder;
		}

		public virtual void serialize(JsonSerializer js)
		{
			js.add("type", GetType().Name);
			if (!string.IsNullOrEmpty(name))
			{
				js.add("name", name);
			}
		}

		/// <summary>Reads the object's fields from data; an object initialized that way gets its onCreated afterwards.</summary>
		protected virtual void _unSerializeImpl(JsonSerializer js, bool isInitializedFromAwake)
		{
			var objName = js.getString("name", null);
			if (objName != null)
			{
				name = objName;
			}
			if (isInitializedFromAwake)
			{
				onCreated();
			}
		}

		public void unSerialize(JsonSerializer js)
		{
			_unSerializeImpl(js, true);
		}
	}
}
