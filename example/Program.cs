// Does Unity's part for the scripts in src/ and no more: builds a scene's objects and fills the
// fields the way the scene file and the inspector would, runs the frames, and turns typed commands
// into a touch, the back key or a UI button. Started as: dotnet run --project example -- Stage07
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Holds the scene being played, its manager and, for stages, its dial and light. Load builds a
/// scene and Do plays one typed command; both end with Run and then Show, which prints only what
/// changed since the last snapshot.
/// </summary>
public class Play {
	// Array lengths: the highest index the code uses, plus one.
	static readonly Dictionary<string, int> sizes = new Dictionary<string, int> {
		{ "st07_up_leaflet", 2 }, { "st07_box_open", 2 }, { "st07_basket_lock", 2 }, { "st07_up_bottle", 2 },
		{ "st07_handle", 6 }, { "st07_input_btn", 3 }, { "st07_handle_screw_dummy", 2 }, { "st08_box_open", 3 },
		{ "st08_radio", 4 }, { "st08_radiotexts", 4 }, { "st08_radiotexts2", 4 }, { "st08_letter", 4 },
		{ "st08_up_letter", 4 }, { "st08_letters", 2 }, { "st08_doors", 2 }, { "st08_steam", 2 },
		{ "st08_tableletter", 2 }, { "sc07_mist", 2 }, { "ending_text", 3 }, { "letter_texts", 6 }, { "input_objs", 3 },
	};
	// Where the scene names an object otherwise than its field: the names Gimmic answers to.
	static readonly Dictionary<string, string> names = new Dictionary<string, string> {
		{ "st07_basket_lock[0]", "St07_Basket_LockOpen" }, { "st07_remove_water", "St07_RemoveWater" },
		{ "st07_set_stepladder_sub", "St07_Set_Sub" }, { "st08_key_01", "St08_Key" }, { "st08_radio[3]", "Sc06_Up_Radio" },
		{ "st08_up_tape", "Up_Tape_01" }, { "st08_set_battery", "Sc07_Mist_Battery" }, { "st08_shelf_key", "St08_Shelf_key" },
		{ "st08_safe_open", "St08_Open_Safe" }, { "st08_shelf_open", "St08_Open_Shelf" }, { "sc00_shelf", "St08_Letter" },
		{ "st08_letters[1]", "St08_Up_Letter_05" },
	};
	// What the code only ever shows starts hidden (a field alone stands for all its elements).
	static readonly string [] hidden = {
		"obj", "blocker", "letter_obj", "letter_label", "opening_hero", "opening_bba",
		"st07_plate", "st07_front_open", "st07_bike", "st07_bike_front", "st07_up_leaflet[1]", "st07_up_bottle[1]",
		"st07_handle_screw", "st07_handle_screw_dummy", "st07_handle[1]", "st07_handle[4]", "st07_box_open[1]",
		"st08_box_open[0]", "st08_box_open[2]", "st08_empty", "st08_radio[1]", "st08_radio[2]", "st08_steam",
		"st08_mist_light", "sc07_mist[0]", "st08_safe_open", "st08_safe_open_dummy", "st08_shelf_open", "st08_letter",
		"st08_letters", "st08_tableletter", "st08_doors[0]", "fade_white",
		"ending_obj", "result_obj", "result_base", "result_thanks", "result_frame",
	};
	// A collider that the code only ever enables starts off.
	static readonly string [] collider_off = { "st07_box_open[1]", "st07_handle[3]", "st08_radio[3]", "st08_up_tape", "st08_safe_open" };
	/// <summary>
	/// Load gives each kind a table of 25 texts of the form "&lt;Kind i&gt;", so TextShow("Item",
	/// 3) puts "&lt;Item 3&gt;" on the label.
	/// </summary>
	static readonly string [] text_kinds = { "Opening", "Intro", "Item", "Stage", "Common", "Clear", "Letter" };
	/// <summary>
	/// Wire hands this to the Stage07 dial as its answer_text.
	/// </summary>
	public const string answer07 = "213";
	public const string answer08 = "302";

	public GameManager manager;
	public St08_Input dial;
	public St08_MistLight light;
	public string scene;
	public bool ended;
	/// <summary>
	/// Holds each object's State as of the last Show; Show compares against it.
	/// </summary>
	Dictionary<GameObject, string []> snapshot = new Dictionary<GameObject, string []>();
	/// <summary>
	/// Holds the last value printed under each label, so Line prints a label only when its value
	/// changes.
	/// </summary>
	readonly Dictionary<string, string> lines = new Dictionary<string, string>();

	/// <summary>
	/// Also reaches private fields. GetField returns null when no such field exists, and SetValue
	/// on that null then throws.
	/// </summary>
	public static void Set (object target, string field, object value) {
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	/// <summary>
	/// Host.Clear drops the old scene's objects, behaviours and coroutines. loaded_scene must be
	/// reset, or Run would stop before its first frame.
	/// </summary>
	public void Load (string scene) {
		Console.WriteLine("scene: " + scene);
		Host.Clear();
		Host.loaded_scene = null;
		this.scene = scene;
		// "Opening" gives 0; otherwise the digits after "Stage" are parsed, so "Stage07" gives 7.
		GameEngine.stage_num = scene == "Opening" ? 0 : int.Parse(scene.Substring("Stage".Length));
		// Any scene other than "Opening" and "Stage07" gets Manager08.
		Type type = scene == "Opening" ? typeof(Opening) : scene == "Stage07" ? typeof(Manager07) : typeof(Manager08);
		manager = (GameManager)new GameObject(scene).AddComponent(type);
		// Fill must come first, because the lines below use main_camera, clear, screen.blocker and
		// the toolbars that it creates.
		Fill(manager, "");
		manager.main_camera.AddComponent<Camera>();
		manager.clear.server_url = "http://localhost:8080/clear";
		// The blocker's image covers the screen in black; the toolbars are faded out.
		foreach(GameObject fade in new [] { manager.screen.blocker, manager.ui.tool.top.obj, manager.ui.tool.bottom.obj }){
			fade.AddComponent<Image>().color = fade == manager.screen.blocker ? Color.black : new Color(1, 1, 1, 0);
			fade.AddComponent<ImageFade>();
		}
		manager.ui.text.tables = text_kinds.Select(kind => new GameManager.TextTable {
			kind = kind, texts = Enumerable.Range(0, 25).Select(i => "<" + kind + " " + i + ">").ToArray() }).ToArray();
		// Fill already made and filled st07_input, so its input_objs exist. sizes gives that array
		// 3 elements, so three digits each get ten sprites, "digit 0" to "digit 9".
		if(manager is Manager07 m07){
			dial = m07.st07_input;
			foreach(GameObject digit in Wire(dial, St08_Input.Mode.Sprite, 10, answer07, m07.InputClear)){
				digit.AddComponent<SpriteController>().sprites = Enumerable.Range(0, 10).Select(i => new Sprite { name = "digit " + i }).ToArray();
			}
			dial.autocheck = true;
		}
		if(manager is Manager08 m08){
			// The Stage08 dial is not a field of the manager, so it is made here. The key
			// "st08_input" is in neither list, so it starts shown with its collider on.
			dial = (St08_Input)Make(typeof(St08_Input), "st08_input", "St08_Input");
			foreach(GameObject digit in Wire(dial, St08_Input.Mode.TweenRotation, 4, answer08, m08.ClearInput)){
				digit.AddComponent<TweenRotation>();
			}
			// Holds one rotation per input value, in 90-degree steps, for the four values that
			// Wire allows.
			Set(dial, "change_transform", new [] { new Vector3(0, 0, 0), new Vector3(0, 0, 90), new Vector3(0, 0, -180), new Vector3(0, 0, -90) });
			light = new GameObject("St08_MistLight").AddComponent<St08_MistLight>();
			light.light_sprt = m08.st08_mist_light.GetComponent<SpriteRenderer>();
			light.light_color = new [] { new Color(1, 1, 1), new Color(1, 0.5f, 0.5f), new Color(0.5f, 0.5f, 1) };
			m08.st08_mist_light.AddComponent<TweenAlpha>();
			m08.st08_doors[1].AddComponent<TweenAlpha>();
			// The subtitle starts off, so Run prints "subtitle: off" until the stage enables it.
			m08.st08_radiotext.enabled = false;
			// The scene's white fade is one object, seen by the stage and by the ending.
			UnityEngine.Object.Destroy(m08.result_manager.fade_white.gameObject);
			m08.result_manager.fade_white = m08.fade_white.AddComponent<TweenAlpha>();
		}
		// The snapshot comes after all the wiring, so the first Show reports only what the first
		// frames (Start, the fades) changed.
		snapshot = Host.objects.ToDictionary(obj => obj, State);
		Run(1f);
		Show();
	}

	/// <summary>
	/// Puts on_clear into a new UnityEvent in the dial's clear field and sets mode, input_max and
	/// answer. It returns the dial's private input_objs, which Fill has already created.
	/// </summary>
	GameObject [] Wire (St08_Input input, St08_Input.Mode mode, int input_max, string answer, UnityAction on_clear) {
		UnityEvent clear = new UnityEvent();
		clear.AddListener(on_clear);
		Set(input, "clear", clear);
		Set(input, "mode", mode);
		input.input_max = input_max;
		input.answer_text = answer;
		return (GameObject [])input.GetType().GetField("input_objs", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(input);
	}

	// Fills the public and [SerializeField] fields that are still empty, as the inspector holds them.
	void Fill (object target, string path) {
		// Climbs from the runtime type through its base types. It stops at MonoBehaviour, so
		// engine fields such as enabled are left alone, or at object for plain nested classes.
		// DeclaredOnly reads each level's own private fields once.
		for(Type type = target.GetType(); type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType){
			foreach(FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)){
				// Only public or [SerializeField] fields are filled, the ones the inspector shows.
				if(!field.IsPublic && !field.IsDefined(typeof(SerializeField))) continue;
				Type field_type = field.FieldType;
				object value = field.GetValue(target);
				// The length comes from sizes, and a field missing there gets an empty array (size
				// stays 0). TextTable[] tables becomes empty this way, and Load replaces it.
				if(field_type.IsArray && value == null){
					sizes.TryGetValue(field.Name, out int size);
					Array array = Array.CreateInstance(field_type.GetElementType(), size);
					for(int i = 0; i < size; i++){
						array.SetValue(Make(field_type.GetElementType(), field.Name + "[" + i + "]", Name(path, field.Name, i)), i);
					}
					field.SetValue(target, array);
				}else if(field_type.IsNested && field_type.IsClass && value != null){
					Fill(value, path + field.Name + "_");
				}else if(value == null && field_type != typeof(string)){
					field.SetValue(target, Make(field_type, field.Name, Name(path, field.Name, -1)));
				}
			}
		}
	}

	/// <summary>
	/// Sprites and strings get readable names. Other non-engine types give null. Every GameObject,
	/// whatever it ends up holding, gets a Collider and a SpriteRenderer.
	/// </summary>
	object Make (Type type, string key, string name) {
		if(type == typeof(Sprite)) return new Sprite { name = name };
		if(type == typeof(string)) return "<" + name + ">";
		if(type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) return null;
		GameObject obj = new GameObject(name);
		obj.AddComponent<Collider>().enabled = !collider_off.Contains(key);
		// A sprite that marks a taken thing starts off.
		obj.AddComponent<SpriteRenderer>().enabled = false;
		// The key is checked as given and without its index, so "st08_letters" hides both
		// st08_letters[0] and st08_letters[1].
		obj.SetActive(!hidden.Contains(key) && !hidden.Contains(key.Split('[')[0]));
		if(type == typeof(GameObject)) return obj;
		// Asking for Collider, SpriteRenderer or Transform returns the one already added instead
		// of a second.
		Component component = obj.GetComponent(type) ?? obj.AddComponent(type);
		// A MonoBehaviour's own fields are named from their field names alone, with no path.
		if(component is MonoBehaviour) Fill(component, "");
		return component;
	}

	/// <summary>
	/// Entries in names win. Otherwise each underscore-separated part is capitalized and an index
	/// adds a two-digit 1-based suffix, so st07_handle at index 1 gives "St07_Handle_02".
	/// </summary>
	static string Name (string path, string field, int index) {
		if(names.TryGetValue(index < 0 ? field : field + "[" + index + "]", out string name)) return name;
		name = string.Join("_", (path + field).Split('_').Select(part => char.ToUpper(part[0]) + part.Substring(1)));
		return index < 0 ? name : name + "_" + (index + 1).ToString("00");
	}

	/// <summary>
	/// An empty line does nothing. An unknown command prints the help and runs no frames; every
	/// other command runs at least one second, or S seconds for "wait S".
	/// </summary>
	public void Do (string line) {
		string [] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if(words.Length == 0) return;
		float seconds = 1f;
		switch(words[0]){
			case "tap":
				// Host.touched lasts one frame: GetMouseButtonDown and Raycast read it, then Frame
				// clears it.
				Host.touched = Find(words[1]);
				if(Host.touched == null){
					// Only a view's art would hold it: a blank object that can be touched.
					Host.touched = new GameObject(words[1]);
					Host.touched.AddComponent<Collider>();
				}
				break;
			// Read by GetKeyDown in the next Update and ignored while bottom_limiter is set.
			case "back": Host.back = true; break;
			case "ok": manager.TapBtnAction(); break;
			case "next":
				if(manager is Manager07 m07) m07.St07_LetterNext();
				else ((Manager08)manager).St02_LetterNext();
				break;
			case "key":
				if(manager is Manager07 m7) m7.Input_Btn(int.Parse(words[1]));
				else dial.ToggleInput(int.Parse(words[1]));
				break;
			case "light": light.ChangeLight(); break;
			case "read": ((Manager08)manager).ReadLetter(); break;
			// Only the local y changes; x and z are kept.
			case "drag":
				Transform moved = Find(words[1]).transform;
				moved.localPosition = new Vector3(moved.localPosition.x, float.Parse(words[2]), moved.localPosition.z);
				break;
			case "wait": seconds = float.Parse(words[1]); break;
			default:
				Console.WriteLine("  commands: tap NAME, back, ok, next, key N, light, read, drag NAME Y, wait S");
				return;
		}
		Run(seconds);
		Show();
		// Frame has already cleared the old scene's objects, so Stage08 is built afresh. Load
		// resets loaded_scene.
		if(Host.loaded_scene == "Stage08"){
			Load(Host.loaded_scene);
		}else if(Host.loaded_scene != null){
			Console.WriteLine("scene: " + Host.loaded_scene + " (not in this program; the run ends)");
			ended = true;
		}
	}

	/// <summary>
	/// Returns the first object with that name, or null. Names can repeat, for example a tapped
	/// blank with the same name as a scene object.
	/// </summary>
	public static GameObject Find (string name) {
		return Host.objects.Find(obj => obj.name == name);
	}

	// Frames for at least the given seconds, then until no coroutine waits (two minutes at most).
	// The radio's subtitles come and go meanwhile, so they are printed as they change.
	void Run (float seconds) {
		// At 0.02 s a frame, one second is 50 frames. The loop then keeps going while any
		// coroutine is unfinished, for at most 120 s, and stops at once when a scene load is asked
		// for.
		float end = Time.time + seconds;
		float limit = Time.time + 120f;
		while((Time.time < end || Host.Waiting) && Time.time < limit && Host.loaded_scene == null){
			Host.Frame(0.02f);
			if(manager is Manager08 m08){
				Line("subtitle", m08.st08_radiotext.enabled ? m08.st08_radiotext.sprite2D.name : "off");
			}
		}
	}

	/// <summary>
	/// The parts sit in fixed positions, with "" where a component is missing, because Show
	/// compares them by index.
	/// </summary>
	static string [] State (GameObject obj) {
		SpriteRenderer sprite = obj.GetComponent<SpriteRenderer>();
		Collider collider = obj.GetComponent<Collider>();
		return new [] {
			obj.activeSelf ? "shown" : "hidden",
			collider == null ? "" : collider.enabled ? "collider on" : "collider off",
			sprite == null ? "" : sprite.enabled ? "sprite on" : "sprite off",
			sprite?.sprite == null ? "" : "sprite " + sprite.sprite.name,
			sprite == null ? "" : "color " + sprite.color,
			obj.GetComponent<TweenAlpha>() is TweenAlpha alpha ? "alpha " + alpha.value.ToString("0.##") : "",
			obj.GetComponent<Image>() is Image image ? "alpha " + image.color.a.ToString("0.##") : "",
			"rotation " + obj.transform.localEulerAngles,
			"position " + obj.transform.localPosition,
			obj.GetComponent<UILabel>() is UILabel label ? "text " + label.text : "",
		};
	}

	void Show () {
		foreach(KeyValuePair<GameObject, string []> pair in snapshot){
			string [] now = State(pair.Key);
			// For example, a collider switched on prints only "collider on".
			string [] changed = now.Where((part, i) => part != pair.Value[i]).ToArray();
			if(changed.Length > 0) Console.WriteLine("  " + pair.Key.name + ": " + string.Join(", ", changed));
		}
		// The new snapshot also takes in objects made since the last one.
		snapshot = Host.objects.ToDictionary(obj => obj, State);
		Line("up-screen", string.Join(", ", manager.up_screen.views.Select(view => view.name)));
		// An empty text_gimmic means the window is closed; otherwise its kind_num and label are
		// printed.
		Line("text", manager.ui.text.text_gimmic == "" ? "closed" : manager.ui.text.text_gimmic + " " + manager.ui.text.label.text);
		Line("items", string.Join(", ", manager.item.item_state));
	}

	void Line (string label, string value) {
		if(lines.TryGetValue(label, out string last) && last == value) return;
		lines[label] = value;
		Console.WriteLine("  " + label + ": " + value);
	}
}

/// <summary>
/// Takes the scene from the first argument, or "Opening" if none is given. It reads commands until
/// input ends or a scene outside this program is asked for, and echoes each one after "&gt; " so
/// the output reads as a transcript.
/// </summary>
static class Program {
	static void Main (string [] args) {
		Play play = new Play();
		play.Load(args.Length > 0 ? args[0] : "Opening");
		string line;
		while(!play.ended && (line = Console.ReadLine()) != null){
			Console.WriteLine("> " + line);
			play.Do(line);
		}
	}
}
