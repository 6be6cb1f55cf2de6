using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Text;
using UnityEngine;

/// <summary>
/// The example's commands, each one line: wait SECONDS, tap, drag DY, back, press Type.Method [args],
/// touch OBJECT, trigger OBJECT OTHER [exit|stay], offline, online, show. Press acts on the first active
/// object of the type in hierarchy order, or the N-th with Type#N.Method; a static method is called as is.
/// An argument is a number, a word, an enum value, x,y for a Vector2 or an object's name for a component.
/// </summary>
public static class Commands
{
	static readonly Assembly s_game = typeof(LevelManager).Assembly;

	public static string Execute(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (words[0])
		{
			case "wait":
				float seconds = float.Parse(words[1], CultureInfo.InvariantCulture);
				EngineHost.Run(seconds);
				return "waited " + seconds + " s";
			case "tap":
				Vector3 centre = ScreenCentre();
				EngineHost.MouseDown(centre);
				EngineHost.Step();
				EngineHost.MouseUp(centre);
				EngineHost.Step();
				return "tapped";
			case "drag":
				// The pointer pressed at the centre moves DY pixels up (down if negative) over ten
				// frames and is let go; the screens under it get OnDrag each frame, as the event
				// system sends it.
				float dy = float.Parse(words[1], CultureInfo.InvariantCulture);
				Vector3 point = ScreenCentre();
				EngineHost.MouseDown(point);
				EngineHost.Step();
				for (int i = 0; i < 10; i++)
				{
					point.y += dy / 10f;
					EngineHost.MouseMove(point);
					foreach (GameObject screen in EngineHost.LiveObjects().Where(g => g.activeInHierarchy && g.GetComponent<UI.Screen>() != null))
					{
						screen.SendMessage("OnDrag", null, SendMessageOptions.DontRequireReceiver);
					}
					EngineHost.Step();
				}
				EngineHost.MouseUp(point);
				EngineHost.Step();
				return "dragged " + dy;
			case "back":
				// The device's back button: the Escape key down for a frame.
				EngineHost.KeyDown(KeyCode.Escape);
				EngineHost.Step();
				return "back";
			case "press":
				return Press(words[1], words.Skip(2).ToArray());
			case "touch":
				Named(words[1]).First().SendMessage("OnMouseDown");
				EngineHost.Step();
				return "touched " + words[1];
			case "trigger":
				string message = words.Length > 3 && words[3] == "exit" ? "OnTriggerExit2D" : words.Length > 3 && words[3] == "stay" ? "OnTriggerStay2D" : "OnTriggerEnter2D";
				GameObject target = Named(words[1]).First();
				int count = 0;
				foreach (GameObject other in Named(words[2]).ToList())
				{
					target.SendMessage(message, other.GetComponent<Collider2D>());
					count++;
				}
				EngineHost.Step();
				return message + " of " + words[1] + " by " + count + " x " + words[2];
			case "offline":
				EngineHost.InternetReachability = NetworkReachability.NotReachable;
				return "offline";
			case "online":
				EngineHost.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
				return "online";
			case "show":
				return Show();
			default:
				throw new ArgumentException("unknown command " + words[0]);
		}
	}

	static Vector3 ScreenCentre()
	{
		return new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, 0f);
	}

	/// <summary>
	/// Calls a button handler or animation event on the active object of that type.
	/// </summary>
	static string Press(string typeAndMethod, string[] args)
	{
		int dot = typeAndMethod.LastIndexOf('.');
		string typeName = typeAndMethod.Substring(0, dot);
		string methodName = typeAndMethod.Substring(dot + 1);
		int which = 1;
		if (typeName.Contains('#'))
		{
			which = int.Parse(typeName.Substring(typeName.IndexOf('#') + 1));
			typeName = typeName.Substring(0, typeName.IndexOf('#'));
		}
		Type type = s_game.GetTypes().First(t => t.Name == typeName || t.FullName == typeName);
		// The stand-ins under stubs/ are not the game's: only their public members are the host's to call.
		MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
			.FirstOrDefault(m => m.Name == methodName && (m.IsPublic || !StandIn(m)) && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length);
		if (method == null)
		{
			throw new ArgumentException(typeName + " has no " + methodName + " that press may call");
		}
		// A static method is the device or system reporting in (a permission answer).
		Component component = method.IsStatic ? null : EngineHost.LiveObjects()
			.Where(go => go.transform.parent == null && go.activeInHierarchy)
			.SelectMany(go => go.GetComponentsInChildren<Component>(false).Where(c => type.IsInstanceOfType(c)))
			.Skip(which - 1)
			.FirstOrDefault();
		if (component == null && !method.IsStatic)
		{
			throw new ArgumentException("no active " + typeName + " number " + which);
		}
		ParameterInfo[] parameters = method.GetParameters();
		object[] values = new object[parameters.Length];
		for (int i = 0; i < parameters.Length; i++)
		{
			values[i] = i < args.Length ? Convert(args[i], parameters[i].ParameterType) : parameters[i].DefaultValue;
		}
		method.Invoke(component, values);
		EngineHost.Step();
		return "pressed " + typeAndMethod;
	}

	static MetadataReader s_sources;

	/// <summary>
	/// Whether the method's source lies under stubs/, as the game's symbols (Game.pdb) record it.
	/// </summary>
	static bool StandIn(MethodInfo method)
	{
		s_sources = s_sources ?? MetadataReaderProvider.FromPortablePdbStream(File.OpenRead(Path.ChangeExtension(s_game.Location, ".pdb"))).GetMetadataReader();
		DocumentHandle document = s_sources.GetMethodDebugInformation(MetadataTokens.MethodDefinitionHandle(method.MetadataToken)).Document;
		return document.IsNil || s_sources.GetString(s_sources.GetDocument(document).Name).Replace('\\', '/').Contains("/stubs/");
	}

	static object Convert(string text, Type type)
	{
		if (type.IsEnum)
		{
			return Enum.Parse(type, text, true);
		}
		if (typeof(Component).IsAssignableFrom(type))
		{
			return Named(text).First().GetComponent(type);
		}
		if (type == typeof(Vector2))
		{
			string[] xy = text.Split(',');
			return new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
		}
		return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	static IEnumerable<GameObject> Named(string name)
	{
		List<GameObject> found = EngineHost.LiveObjects()
			.Where(go => go.activeInHierarchy && (go.name == name || go.name == name + "(Clone)"))
			.ToList();
		if (found.Count == 0)
		{
			throw new ArgumentException("no active object named " + name);
		}
		return found;
	}

	/// <summary>
	/// The active screens and popups with their visible texts, then the key game state.
	/// </summary>
	public static string Show()
	{
		StringBuilder text = new StringBuilder();
		foreach (GameObject go in EngineHost.LiveObjects().Where(g => g.activeInHierarchy))
		{
			if (go.GetComponent<UI.Screen>() != null || go.GetComponent<Core.Utils.PopupBase>() != null)
			{
				text.AppendLine("[" + go.name + "]");
				foreach (string visible in VisibleTexts(go))
				{
					text.AppendLine("  " + visible);
				}
			}
		}
		LevelManager levelManager = LevelManager.Instance;
		text.Append("mode " + levelManager.GetGameMode() + ", level " + levelManager.GetCurrentLevelIndex());
		if (levelManager.GetGameMode() != LevelManager.GameMode.NUM && levelManager.GetGameMode() != LevelManager.GameMode.MENU)
		{
			Cup cup = EngineHost.LiveObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Cup>()).LastOrDefault(c => c != null);
			if (cup != null)
			{
				text.Append(", cup " + cup.Identifier + " holds " + cup.GetNumBallsInCup() + " balls");
			}
			text.Append(", " + EngineHost.LiveObjects().Count(g => g.activeInHierarchy && g.GetComponent<Shape>() != null) + " shapes");
			// Where the difficulty level applies: the balls' bounciness and the cup's centre of mass.
			Ball ball = EngineHost.LiveObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Ball>()).FirstOrDefault(b => b != null);
			if (cup != null && ball != null && ball.GetComponent<Collider2D>().sharedMaterial != null)
			{
				text.Append(", balls bounce " + ball.GetComponent<Collider2D>().sharedMaterial.bounciness.ToString(CultureInfo.InvariantCulture)
					+ ", cup centre of mass y " + cup.GetComponent<Rigidbody2D>().centerOfMass.y.ToString(CultureInfo.InvariantCulture));
			}
		}
		return text.ToString();
	}

	static IEnumerable<string> VisibleTexts(GameObject root)
	{
		foreach (UnityEngine.UI.Text label in root.GetComponentsInChildren<UnityEngine.UI.Text>(false))
		{
			if (label.enabled && !string.IsNullOrEmpty(label.text))
			{
				yield return label.gameObject.name + ": " + label.text;
			}
		}
		foreach (TMPro.TextMeshProUGUI label in root.GetComponentsInChildren<TMPro.TextMeshProUGUI>(false))
		{
			if (label.enabled && !string.IsNullOrEmpty(label.text))
			{
				yield return label.gameObject.name + ": " + label.text;
			}
		}
	}
}
