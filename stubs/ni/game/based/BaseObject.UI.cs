// Stand-in for the ni framework's BaseObject UI part: layout files that build an object's children, child iteration, placement data and the input the host delivers (click, hover).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using ni.animation;
using ni.events;
using ni.game.based.text;
using ni.game.based.ui;
using ni.serialization;
using ni.ui;
using ni.utils.str;
using UnityEngine;

namespace ni.game.based
{
	/// <summary>Where an object is heading (its lerp targets).</summary>
	public partial class TransformData
	{
		public bool isLerpEnabled;
		public float lerpSpeed;
		public float localTargetX;
		public float localTargetY;

		public void addLERP(float speed)
		{
			lerpSpeed = speed;
		}
	}

	public delegate bool ChildHandler(BaseObject child);

	public partial class BaseObject
	{
		private static readonly Dictionary<string, Type> myTypesByName = new Dictionary<string, Type>();
		private Str myLoadedLayout;
		private TransformData myTransformData;
		/// <summary>Made as a control by name: onCreated waits for its layout.</summary>
		internal bool isCreationPending;

		public TransformData TransformDataComponent => myTransformData ?? (myTransformData = new TransformData());

		public void addDestroyHandler(HookHandler handler, object owner)
		{
			addDestroyHandler(handler);
		}

		/// <summary>Calls the handler for every descendant of type T until it returns false.</summary>
		public bool forEachChildren<T>(ChildHandler handler) where T : class
		{
			foreach (var child in getChildren())
			{
				if (child is T && !handler(child))
				{
					return false;
				}
				if (!child.forEachChildren<T>(handler))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>Input from the host: a click on this object. Buttons override it.</summary>
		public virtual void click()
		{
		}

		public virtual void hoverEnter()
		{
		}

		public virtual void hoverLeave()
		{
		}

		/// <summary>An object of that type built from its layout file, onCreated last (as a prefab's instance).</summary>
		internal static BaseObject createFromLayout(Type type, Str path)
		{
			var obj = createObject(type, null, true, false);
			obj.loadFromFile(path);
			obj.onCreated();
			return obj;
		}

		/// <summary>Builds the children listed in the layout file Resources/&lt;path&gt;.json; a layout already loaded is not loaded twice.</summary>
		public void loadFromFile(Str path)
		{
			if (path == null || path == myLoadedLayout)
			{
				return;
			}
			var text = Resources.LoadText(path.String);
			if (text == null)
			{
				throw new ArgumentException("No layout file " + path);
			}
			myLoadedLayout = path;
			loadChildren(JsonNode.Parse(text) as JsonObject);
			if (isCreationPending)
			{
				isCreationPending = false;
				onCreated();
			}
		}

		private void loadChildren(JsonObject node)
		{
			if (node?["children"] is JsonArray children)
			{
				foreach (var child in children)
				{
					createLayoutChild((JsonObject)child);
				}
			}
		}

		/// <summary>One child of a layout: its class by name, then name, its own layout file ("layout"), position, mesh, size, part widths/heights, text, font style, action, its own children; then its own fields are read from its node (onCreated runs there, once its subtree exists).</summary>
		private void createLayoutChild(JsonObject node)
		{
			var typeName = (string)node["type"] ?? "BaseObject";
			var child = createObject(findType(typeName), this, true, false);
			child.name = (string)node["name"] ?? typeName;
			if (node["position"] is JsonArray p)
			{
				child.transform.localPosition = new Vector3((float)p[0], (float)p[1], p.Count > 2 ? (float)p[2] : 0f);
			}
			if (child is MeshAnimatorObject meshObject)
			{
				if (node["mesh"] != null)
				{
					meshObject.setMesh(Str.create((string)node["mesh"]));
				}
				if (node["size"] is JsonArray s)
				{
					meshObject.setSize(new Vector3((float)s[0], (float)s[1], 0f));
				}
			}
			if (child is Multiline multiline)
			{
				multiline.myWidths = node["widths"] is JsonArray w ? w.GetValues<float>().ToArray() : multiline.myWidths;
				multiline.myHeights = node["heights"] is JsonArray h ? h.GetValues<float>().ToArray() : multiline.myHeights;
				multiline.applyModifications();
			}
			if (node["action"] != null && child is NIButtonBaseMesh button)
			{
				button.BUTTON_ACTION = (string)node["action"];
			}
			child.loadFromFile(node["layout"] != null ? Str.create((string)node["layout"]) : null);
			child.loadChildren(node);
			child._unSerializeImpl(new JsonSerializer(node), true);
			if (node["fontStyle"] != null && child is TextObjectTMP styledText)
			{
				styledText.setFontStyle(Str.create((string)node["fontStyle"]));
			}
			if (node["text"] != null && child is TextObjectTMP textObject)
			{
				textObject.setText((string)node["text"]);
			}
			if (node["active"] != null && !(bool)node["active"])
			{
				child.setActive(false);
			}
		}

		/// <summary>A BaseObject class by its class name, as Unity's prefabs name their components.</summary>
		private static Type findType(string typeName)
		{
			lock (myTypesByName)
			{
				if (!myTypesByName.TryGetValue(typeName, out var type))
				{
					foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
					{
						foreach (var candidate in assembly.GetTypes())
						{
							if (candidate.Name == typeName && typeof(BaseObject).IsAssignableFrom(candidate) && !candidate.IsAbstract)
							{
								type = candidate;
							}
						}
					}
					myTypesByName[typeName] = type ?? throw new ArgumentException("Unknown layout type " + typeName);
				}
				return type;
			}
		}
	}

	/// <summary>Size of a mesh object: its art's bounds (a placeholder size where there is no art).</summary>
	public partial class MeshAnimatorObject
	{
		private Vector3 mySize = new Vector3(1f, 1f, 0f);

		public void setSize(Vector3 size)
		{
			mySize = size;
		}

		public Vector3 getAABBSize()
		{
			return mySize;
		}

		public Vector3 getBoundsSize()
		{
			return mySize;
		}
	}

	public static partial class PositionHelper
	{
		public static Vector3 setLocalPositionY(Vector3 position, float y)
		{
			return new Vector3(position.x, y, position.z);
		}

		public static void setLocalPositionY(Transform transform, float y)
		{
			transform.localPosition = setLocalPositionY(transform.localPosition, y);
		}

		public static Vector3 changePositionX(Vector3 position, float x)
		{
			return new Vector3(x, position.y, position.z);
		}

		public static Vector3 offsetX(Vector3 position, float dx)
		{
			return new Vector3(position.x + dx, position.y, position.z);
		}

		public static Vector3 withZ(Vector3 position, float z)
		{
			return new Vector3(position.x, position.y, z);
		}

		public static void setPosZ(Transform transform, float z)
		{
			transform.localPosition = withZ(transform.localPosition, z);
		}

		public static void setLocalPositionX(Transform transform, float x)
		{
			transform.localPosition = changePositionX(transform.localPosition, x);
		}

		public static void offsetLocalY(Transform transform, float dy)
		{
			var p = transform.localPosition;
			transform.localPosition = new Vector3(p.x, p.y + dy, p.z);
		}
	}
}
