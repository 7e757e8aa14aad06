// The host's player: starts the game in "LoginGUI" and carries out the typed commands that stand in for touches and the screen.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Player
{
	public const string FirstScene = "LoginGUI";

	public const string Help = @"Commands:
  frames N            run N frames (50 a second)
  click PATH          tap the button, toggle or object at PATH (a name, or a path from a root object: Canvas/Panel/Button;
                      NAME#2 at any step is the second of that name among its siblings: Canvas/Grid/Item#2/Text)
  type PATH TEXT      type TEXT into the input field at PATH and end editing
  toggle PATH on|off  set the toggle at PATH
  joystick X Y        hold the on-screen joystick at X (left -1 to right 1) and Y (back -1 to forward 1); 0 0 lets go
  joystick tap        tap the stage's on-screen joystick (twice in a row: its double tap, the tank turns about)
  tap PATH|X,Y,Z      tap the stage at the object at PATH, or at a world point, on the screen's tap-to-attack area
  drag PATH PATH...   touch the stage at the first object and drag over the others, then lift
  show                print the active objects, with their texts and controls
  scene               print the active scene
  peer ...            a second device in the multiplayer room (peer help)
  help                print this
  quit                stop";

	/// Resets the engine into the data folder, registers the scenes and loads the first one.
	public static void Start(string dataPath)
	{
		Engine.Reset(dataPath);
		StageEvents.ResetListenerCache(); // a new start: no window of an earlier run listens
		heldStick = null;
		Joystick(0f, 0f);
		Scenes.Register();
		if (Engine.HasScene(FirstScene)) Engine.LoadSceneNow(FirstScene);
		else SceneManager.LoadScene(FirstScene);
		Engine.Step();
	}

	/// Carries out one typed command; false when the command is quit.
	public static bool Command(string line, TextWriter output)
	{
		string[] parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0) return true;
		try
		{
			switch (parts[0])
			{
				case "quit": case "exit": return false;
				case "help": output.WriteLine(Help); break;
				case "frames": case "f": Engine.Run(parts.Length > 1 ? int.Parse(parts[1]) : 1); break;
				case "scene": output.WriteLine(SceneManager.GetActiveScene().name); break;
				case "show": output.Write(Show()); break;
				case "click": Click(Find(Rest(parts, 1))); Engine.Step(); break;
				case "type": Type(Find(parts[1]), parts.Length > 2 ? parts[2] : ""); Engine.Step(); break;
				case "toggle": Toggle(Find(parts[1]), parts.Length < 3 || parts[2] != "off"); Engine.Step(); break;
				case "peer": MultiplayerScenes.Peer(Rest(parts, 1), output); Engine.Step(); break;
				case "joystick" when parts.Length == 2 && parts[1] == "tap": JoystickTap(); Engine.Step(); break;
				case "joystick": Joystick(float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture)); break;
				case "tap": Tap(Rest(parts, 1)); Engine.Step(); break;
				case "drag": Drag(Rest(parts, 1).Split(' ', StringSplitOptions.RemoveEmptyEntries)); Engine.Step(); break;
				default: output.WriteLine("Unknown command '" + parts[0] + "'. Type 'help'."); break;
			}
		}
		catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
		{
			output.WriteLine(e.Message);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
		return true;
	}

	static global::Joystick heldStick;

	/// Holds the joystick: in a stage, the HUD's on-screen stick, touched at its centre and dragged to X, Y of its range, which
	/// sets the virtual axes that the tank's input source reads (0 0 lifts the finger), and none while the stick is not shown;
	/// elsewhere the axes themselves.
	public static void Joystick(float x, float y)
	{
		global::Joystick stick = UnityEngine.Object.FindObjectOfType<global::Joystick>();
		if (stick == null || !stick.isActiveAndEnabled)
		{
			if (Stage.instance != null && (x != 0f || y != 0f)) throw new ArgumentException("No joystick on the screen.");
			UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.SetAxis("Horizontal", x);
			UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.SetAxis("Vertical", y);
			return;
		}
		var data = new PointerEventData(EventSystem.current) { position = Vector2.zero };
		if (x == 0f && y == 0f)
		{
			if (heldStick == stick) ExecuteEvents.Execute(stick.gameObject, data, ExecuteEvents.pointerUpHandler);
			heldStick = null;
			return;
		}
		if (heldStick != stick) ExecuteEvents.Execute(stick.gameObject, data, ExecuteEvents.pointerDownHandler);
		heldStick = stick;
		data.position = new Vector2(x, y) * stick.MovementRange;
		ExecuteEvents.Execute(stick.gameObject, data, ExecuteEvents.dragHandler);
	}

	/// A short tap on the HUD's stick (two in a row are its double tap).
	public static void JoystickTap()
	{
		global::Joystick stick = UnityEngine.Object.FindObjectOfType<global::Joystick>();
		if (stick == null || !stick.isActiveAndEnabled) throw new ArgumentException("No joystick on the screen.");
		var data = new PointerEventData(EventSystem.current) { position = Vector2.zero };
		ExecuteEvents.Execute(stick.gameObject, data, ExecuteEvents.pointerDownHandler);
		ExecuteEvents.Execute(stick.gameObject, data, ExecuteEvents.pointerUpHandler);
		heldStick = null;
	}

	static string Rest(string[] parts, int from) => string.Join(" ", parts.Skip(from));

	/// The active object at a path from a root, or else the first active object with that name; "NAME#N" at any step is the Nth
	/// of that name among its siblings.
	public static GameObject Find(string path)
	{
		string[] steps = path.Split('/');
		GameObject go = null;
		for (int i = 0; i < steps.Length; i++)
		{
			int hash = steps[i].LastIndexOf('#'), n = 1;
			string name = hash > 0 && int.TryParse(steps[i].Substring(hash + 1), out n) ? steps[i].Substring(0, hash) : steps[i];
			GameObject anywhere = steps.Length > 1 ? null : GameObject.Find(name) ?? Engine.RootObjects().SelectMany(r => r.GetComponentsInChildren<Transform>()).Select(t => t.gameObject).FirstOrDefault(g => g.name == name && g.activeInHierarchy);
			Transform parent = i > 0 ? go.transform : anywhere?.transform.parent;
			go = (parent != null ? parent.Cast<Transform>().Select(t => t.gameObject) : Engine.RootObjects()).Where(g => g.name == name && g.activeInHierarchy).ElementAtOrDefault(Math.Max(n, 1) - 1);
			if (go == null) throw new ArgumentException("No active object '" + path + "'.");
		}
		return go;
	}

	/// A tap: pointer down, up and click, each sent to the nearest handler from the object upwards, as the EventSystem does.
	public static void Click(GameObject go)
	{
		var data = new PointerEventData(EventSystem.current) { pointerPress = go, pointerEnter = go };
		ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
		ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
		if (ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler) == null)
			throw new ArgumentException("Nothing to tap at '" + go.name + "'.");
	}

	/// A touch on the stage: pointer down, up and click at the screen point where the game camera sees the object or point.
	public static void Tap(string at)
	{
		GameObject area = TapArea();
		var data = new PointerEventData(EventSystem.current) { pointerPress = area, position = ScreenPoint(at) };
		ExecuteEvents.ExecuteHierarchy(area, data, ExecuteEvents.pointerDownHandler);
		ExecuteEvents.ExecuteHierarchy(area, data, ExecuteEvents.pointerUpHandler);
		ExecuteEvents.ExecuteHierarchy(area, data, ExecuteEvents.pointerClickHandler);
	}

	/// A finger put down at the first object or point, dragged over the others and lifted (no click).
	public static void Drag(string[] over)
	{
		if (over.Length == 0) throw new ArgumentException("drag needs at least one object or point.");
		GameObject area = TapArea();
		var data = new PointerEventData(EventSystem.current) { pointerPress = area, position = ScreenPoint(over[0]) };
		ExecuteEvents.ExecuteHierarchy(area, data, ExecuteEvents.pointerDownHandler);
		foreach (string at in over.Skip(1))
		{
			data.position = ScreenPoint(at);
			ExecuteEvents.ExecuteHierarchy(area, data, ExecuteEvents.dragHandler);
		}
		ExecuteEvents.ExecuteHierarchy(area, data, ExecuteEvents.pointerUpHandler);
	}

	static GameObject TapArea()
	{
		TapToAttackControl area = UnityEngine.Object.FindObjectOfType<TapToAttackControl>();
		if (area == null || Stage.instance == null) throw new ArgumentException("No stage to tap.");
		return area.gameObject;
	}

	/// Where the game camera shows an object (its collider's centre) or a world point "x,y,z".
	static Vector2 ScreenPoint(string at)
	{
		string[] xyz = at.Split(',');
		Vector3 world;
		if (xyz.Length == 3) world = new Vector3(float.Parse(xyz[0], CultureInfo.InvariantCulture), float.Parse(xyz[1], CultureInfo.InvariantCulture), float.Parse(xyz[2], CultureInfo.InvariantCulture));
		else
		{
			GameObject go = Find(at);
			Collider collider = go.GetComponentInChildren<Collider>();
			world = collider != null ? collider.bounds.center : go.transform.position;
		}
		return Stage.instance.gameCamera.WorldToScreenPoint(world);
	}

	public static void Type(GameObject go, string text)
	{
		InputField field = go.GetComponent<InputField>() ?? throw new ArgumentException("'" + go.name + "' is no input field.");
		field.Type(text);
	}

	public static void Toggle(GameObject go, bool on)
	{
		UnityEngine.UI.Toggle toggle = go.GetComponent<UnityEngine.UI.Toggle>() ?? throw new ArgumentException("'" + go.name + "' is no toggle.");
		if (toggle.isOn != on) Click(go);
	}

	/// The screen as text: every active object, indented by depth, with its texts and controls.
	public static string Show()
	{
		var sb = new StringBuilder();
		sb.AppendLine("[scene " + SceneManager.GetActiveScene().name + "]");
		foreach (GameObject root in Engine.RootObjects().Where(g => g.activeInHierarchy)) Show(root.transform, 0, sb);
		return sb.ToString();
	}

	static void Show(Transform t, int depth, StringBuilder sb)
	{
		if (!t.gameObject.activeInHierarchy) return;
		sb.Append(new string(' ', depth * 2)).Append(t.name);
		foreach (Component c in t.GetComponents<Component>())
		{
			switch (c)
			{
				case Text text when text.enabled: sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"'); break;
				case Button button: sb.Append(button.IsInteractable() ? " [button]" : " [button, off]"); break;
				case UnityEngine.UI.Toggle toggle: sb.Append(toggle.isOn ? " [toggle on]" : " [toggle off]"); break;
				case InputField field: sb.Append(" [input \"").Append(field.text).Append("\"]"); break;
				case Slider slider: sb.Append(" [slider ").Append(slider.value).Append(']'); break;
			}
		}
		sb.AppendLine();
		foreach (Transform child in t) Show(child, depth + 1, sb);
	}
}
