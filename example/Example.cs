// The engine's part of the app, as the Unity player does it: builds the scenes "BookShelf" and "RwAR",
// registers the prefab "book", and runs one frame after each command typed by the user.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using EasyAR;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Example
{
	/// <summary>
	/// The first argument is the data folder, and a second argument "android" selects that
	/// platform. Commands are read one per line until a script calls Application.Quit or input
	/// ends.
	/// </summary>
	static void Main(string[] args)
	{
		Start(args[0], args.Length > 1 && args[1] == "android");
		string line;
		while (!Engine.quit && (line = Console.ReadLine()) != null) {
			Console.Write(Do(line));
		}
	}

	public static void Start(string dataPath, bool android)
	{
		Application.persistentDataPath = dataPath;
		Application.platform = android ? RuntimePlatform.Android : RuntimePlatform.LinuxPlayer;
		Engine.quit = false;
		Engine.scenes["BookShelf"] = BuildBookShelf;
		Engine.scenes["RwAR"] = BuildRwAR;
		GameObject book = new GameObject("book", typeof(RectTransform), typeof(Image), typeof(Button));
		// The GameObject constructor puts every object into Engine.objects. Removing the prefab
		// keeps it out of Show and FindObjectOfType, and stops a scene load from destroying it.
		Engine.objects.Remove(book);
		Resources.prefabs["book"] = book;
		// LoadScene only records the name. The Frame after it builds BookShelf and runs the Start
		// of its behaviours, so the shelf is ready before the first command.
		SceneManager.LoadScene("BookShelf");
		Engine.Frame();
	}

	static GameObject Add(string name, GameObject parent, params Type[] types)
	{
		GameObject gameObject = new GameObject(name, types);
		// A null parent leaves the object at the root of the scene.
		gameObject.transform.SetParent(parent?.transform);
		return gameObject;
	}

	static void BuildBookShelf()
	{
		GameObject canvas = Add("ShelfCanvas", null);
		GameObject tips = Add("TipsPanel", canvas);
		Add("TipText", Add("InfoPanel", tips), typeof(Text));
		// While TipsPanel is inactive, neither it nor TipText appears in Show or Find.
		tips.SetActive(false);
		Add("PrivacyPanel", canvas);
		for (int i = 1; i <= 4; i++) {
			Add("Panel" + i, canvas);
		}
		// Added last because Awake runs inside AddComponent. Every other object of the scene
		// therefore already exists when BookShelf's Awake runs.
		Add("BookShelf", null, typeof(BookShelf));
	}

	static void BuildRwAR()
	{
		Add("RealityPlane", Add("Main Camera", null, typeof(Camera)));
		Add("CameraDevice", null, typeof(CameraDeviceBehaviour));
		Add("ImageTracker", null, typeof(ImageTrackerBaseBehaviour));
		Add("VideoPlane", null);
		Add("BlackPlane", null);
		Add("LoadingPanel", null);
		Add("AvProVideoMediaPlayer", null, typeof(MediaPlayer));
		GameObject canvas = Add("BtnCanvas", null);
		Add("CloseBtn", Add("NoticePanel", canvas), typeof(Button));
		foreach (string button in new[] { "HelpBtn", "DetailBtn", "BackBtn", "GoShelfBtn", "FullScreenGoBack" }) {
			Add(button, canvas, typeof(Button));
		}
		// Transform.Find reaches inactive children too, and Show skips FullScreenGoBack until
		// something activates it.
		canvas.transform.Find("FullScreenGoBack").gameObject.SetActive(false);
		Add("VideoSlider", canvas, typeof(Slider)).SetActive(false);
		// RwAR's three behaviours are added last for the same reason as BookShelf: their Awake
		// runs once the whole scene exists.
		Add("RwAR", null, typeof(RwAR), typeof(RwARBtnAction), typeof(PlaneBehavior));
	}

	//The active objects, each before its children, with their paths
	static IEnumerable<(string path, GameObject gameObject)> Active(string path, IEnumerable<GameObject> gameObjects)
	{
		// An inactive object hides its whole subtree, since the recursion only descends into
		// active ones. The order is depth-first, giving paths such as
		// BtnCanvas/NoticePanel/CloseBtn.
		foreach (GameObject gameObject in gameObjects.Where(o => o.activeSelf)) {
			string name = path + gameObject.name;
			yield return (name, gameObject);
			foreach (var child in Active(name + "/", gameObject.transform.Cast<Transform>().Select(t => t.gameObject))) {
				yield return child;
			}
		}
	}

	static IEnumerable<(string path, GameObject gameObject)> Scene()
	{
		// Roots are the objects without a parent, in the order they were created.
		return Active("", Engine.objects.Where(o => o.transform.parent == null));
	}

	static GameObject Find(string name, int n)
	{
		// This picks the n-th active match in Show's order, or null if there are fewer. For
		// example, "click book(Clone) 1" picks the second cover.
		return Scene().Where(a => a.gameObject.name == name).Select(a => a.gameObject).ElementAtOrDefault(n);
	}

	//Runs a command, then one frame; returns what it prints
	public static string Do(string line)
	{
		string[] words = line.Split(' ');
		string arg = words.Length > 1 ? words[1] : "";
		string output = "";
		// slide drags the VideoSlider; click and tap name their object
		string name = words[0] == "slide" ? "VideoSlider" : arg;
		// Every command looks up an object, so "wait 10" searches for one named 10 without harm. A
		// third word that is not an integer makes int.Parse throw.
		GameObject target = Find(name, words.Length > 2 ? int.Parse(words[2]) : 0);
		// Fetched before the switch so that "video" matches only when a player exists. Otherwise
		// it falls through to the help text.
		MediaPlayer player = UnityEngine.Object.FindObjectOfType<MediaPlayer>();
		switch (words[0]) {
		case "click":
			target?.GetComponent<Button>().onClick.Invoke();
			break;
		case "tap":
			// The touched object and the mouse press last for one frame, because Engine.Frame
			// clears them after Update.
			Physics.touched = target;
			Input.mouseDown = true;
			break;
		case "key":
			Input.keyDown = Enum.Parse<KeyCode>(arg);
			break;
		case "see":
		case "lose":
			// Forwarded to the tracker of every active object, which passes it to its loaded
			// targets of that name.
			ARBuilder.Instance.ImageTrackerBehaviours.ForEach(t => t.Track(arg, words[0] == "see"));
			break;
		case "slide":
			// Invariant culture makes "0.52" parse the same under any locale. Setting the value
			// raises onValueChanged only when it differs.
			target?.GetComponent<Slider>().value = float.Parse(arg, CultureInfo.InvariantCulture);
			break;
		case "video" when player != null:
			MediaPlayerEvent.EventType type = Enum.Parse<MediaPlayerEvent.EventType>(arg);
			// An error stops the stream, as a network failure would
			if (type == MediaPlayerEvent.EventType.Error) {
				player.Pause();
			}
			player.Events.Invoke(player, type, type == MediaPlayerEvent.EventType.Error ? ErrorCode.LoadFailed : ErrorCode.None);
			break;
		case "wait":
			// The clock only moves here. Coroutines and video positions that depend on it catch up
			// in the Frame below.
			Engine.time += float.Parse(arg, CultureInfo.InvariantCulture);
			break;
		case "show":
			output = Show();
			break;
		default:
			output = "commands: click NAME [N], tap NAME, key KEY, see NAME, lose NAME, slide VALUE, video EVENT, wait SECONDS, show\n";
			break;
		}
		// A missing target replaces any other output for click, tap and slide, but the frame still
		// runs.
		if (words[0] is "click" or "tap" or "slide" && target == null) {
			output = "no active object " + name + "\n";
		}
		// A frame runs after every command, even an unknown one.
		Engine.Frame();
		return output;
	}

	//Each active object by its path, with what it shows
	public static string Show()
	{
		StringBuilder show = new StringBuilder();
		foreach (var (path, gameObject) in Scene()) {
			show.Append(path);
			RectTransform rect = gameObject.transform as RectTransform;
			if (rect != null) {
				// Only the x of the scale is printed, for example "size 0x0 scale 1".
				show.Append(" size " + rect.sizeDelta.x + "x" + rect.sizeDelta.y + " scale " + rect.localScale.x);
			}
			Text text = gameObject.GetComponent<Text>();
			if (text != null) {
				show.Append(" text \"" + text.text + "\"");
			}
			// The null-conditional covers objects without an Image.
			if (gameObject.GetComponent<Image>()?.sprite != null) {
				show.Append(" sprite set");
			}
			Slider slider = gameObject.GetComponent<Slider>();
			if (slider != null) {
				// "0.###" keeps up to three decimals: 0.5 prints as 0.5, and one third as 0.333.
				show.Append(" value " + slider.value.ToString("0.###", CultureInfo.InvariantCulture));
			}
			MediaPlayer player = gameObject.GetComponent<MediaPlayer>();
			if (player != null) {
				// The position comes from the player's clock, for example "video v21 playing at
				// 10000 ms".
				show.Append(" video " + player.m_VideoPath + (player.IsPlaying() ? " playing" : " paused") + " at " + player.GetCurrentTimeMs() + " ms");
			}
			CameraDeviceBehaviour camera = gameObject.GetComponent<CameraDeviceBehaviour>();
			if (camera != null) {
				show.Append(camera.opened ? " open" : " closed");
			}
			ImageTargetBaseBehaviour imageTarget = gameObject.GetComponent<ImageTargetBaseBehaviour>();
			if (imageTarget != null) {
				show.Append(" target " + imageTarget.targetName);
			}
			show.Append('\n');
		}
		return show.ToString();
	}
}
