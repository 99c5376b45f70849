// The host's stand-in: does Unity's part for the game. Creates the boot manager as Unity would, steps frames,
// delivers input read from standard input and prints the screen.
// (The art of a shown object is printed as its mesh.) Commands: click NAME | hover NAME | leave NAME | effect NAME JSON | wait MS | screen | quit
using System;
using System.Text;
using dracula;
using ni.animation.mesh;
using ni.camera.effects;
using ni.core;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.serialization;
using UnityEngine;

public static class Program
{
	private static GameObject myCamera;

	public static void Main()
	{
		new GameObject("BootManager").AddComponent<DraculaBootManager>();
		wait(1000);
		string line;
		while (!BaseBootManager.isQuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			var parts = line.Trim().Split(' ', 2);
			var arg = parts.Length > 1 ? parts[1].Trim() : "";
			switch (parts[0])
			{
				case "click": withObject(arg, HostInput.click); break;
				case "hover": withObject(arg, HostInput.hover); break;
				case "leave": withObject(arg, HostInput.leave); break;
				case "effect": addEffect(arg); break;
				case "wait": wait(int.Parse(arg)); break;
				case "screen": Console.Write(screen()); break;
				case "": break;
				default: Console.WriteLine("? " + line); break;
			}
			wait(100);
		}
		Console.Write(screen());
	}

	/// <summary>Frames for that many milliseconds of the game's time.</summary>
	private static void wait(int ms)
	{
		for (int i = 0; i < Math.Max(1, ms * 30 / 1000); i++)
		{
			PlayerLoop.step();
		}
	}

	/// <summary>The input goes to the last active object of that name (the one on top); NAME@N: the N-th one as the screen lists them.</summary>
	private static void withObject(string name, Action<BaseObject> input)
	{
		BaseObject target = null;
		var at = name.Split('@');
		if (at.Length == 2)
		{
			var found = new System.Collections.Generic.List<BaseObject>();
			foreach (var root in GameObject.roots)
			{
				found.AddRange(Array.FindAll(root.transform.GetComponentsInChildren<BaseObject>(), obj => obj.name == at[0] && obj.isActiveDeeply()));
			}
			target = found.Count >= int.Parse(at[1]) ? found[int.Parse(at[1]) - 1] : null;
		}
		foreach (var obj in at.Length == 2 ? new BaseObject[0] : UnityEngine.Object.FindObjectsOfType<BaseObject>())
		{
			if (obj.name == name && obj.isActiveDeeply())
			{
				target = obj;
			}
		}
		if (target == null)
		{
			Console.WriteLine("no active object " + name);
			return;
		}
		input(target);
	}

	/// <summary>As a scene does: the effect CameraEffects.NAME placed on the host's camera, the JSON loaded into it.</summary>
	private static void addEffect(string arg)
	{
		var parts = arg.Split(' ', 2);
		var type = typeof(BaseCameraEffect).Assembly.GetType("CameraEffects." + parts[0]);
		if (type == null || !type.IsSubclassOf(typeof(BaseCameraEffect)))
		{
			Console.WriteLine("no camera effect " + parts[0]);
			return;
		}
		myCamera = myCamera ?? new GameObject("Camera");
		var effect = (BaseCameraEffect)myCamera.AddComponent(type);
		effect.unSerialize(JsonSerializer.parse(parts.Length > 1 ? parts[1] : "{}"));
	}

	/// <summary>The active objects as a tree by indentation: type, name, text, mesh, and disabled buttons.</summary>
	private static string screen()
	{
		var text = new StringBuilder("--- screen\n");
		foreach (var root in GameObject.roots)
		{
			print(root.transform, 0, text);
		}
		return text.ToString();
	}

	private static void print(Transform transform, int depth, StringBuilder text)
	{
		if (!transform.gameObject.activeSelf)
		{
			return;
		}
		var obj = transform.gameObject.GetComponent<BaseObject>();
		if (obj is MeshAnimator && transform.parent != null && transform.parent.gameObject.GetComponent<MeshAnimatorObject>() != null)
		{
			return;
		}
		if (obj is BaseCameraEffect)
		{
			foreach (var effect in transform.GetComponentsInChildren<BaseCameraEffect>())
			{
				text.Append(new string(' ', depth * 2)).Append(effect.GetType().Name).Append(' ').Append(effect.name).Append(" shader=").Append(effect.shader.name);
				foreach (var property in effect.material.properties)
				{
					text.Append(' ').Append(property.Key).Append('=').Append(property.Value);
				}
				text.Append('\n');
			}
			return;
		}
		if (obj != null)
		{
			text.Append(new string(' ', depth * 2)).Append(obj.GetType().Name).Append(' ').Append(obj.name);
			if (obj is TextObjectTMP label)
			{
				text.Append(" \"").Append(label.getText()).Append('"');
			}
			var mesh = obj is MeshAnimatorObject art ? art.getResName() : obj is MeshAnimator animator ? animator.getName() : null;
			if (mesh != null)
			{
				text.Append(" mesh=").Append(mesh);
			}
			if (obj is MeshAnimator entityArt && obj.transform.parent != null && obj.transform.parent.name == "GridgroundLayer")
			{
				var position = obj.transform.position;
				text.Append(" seq=").Append(entityArt.getCurrentSequenceName()).Append(" at=").Append(Math.Round(position.x, 1)).Append(',').Append(Math.Round(position.y, 1));
			}
			if (obj is NIButtonBaseMesh button && !button.isEnabled())
			{
				text.Append(" disabled");
			}
			text.Append('\n');
		}
		for (int i = 0; i < transform.childCount; i++)
		{
			print(transform.GetChild(i), depth + 1, text);
		}
	}
}
