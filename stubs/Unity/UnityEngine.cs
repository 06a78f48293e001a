// Stand-in for the Unity engine (UnityEngine, .UI, .Events, .SceneManagement): only the members that the
// app's scripts and its host call. The host (example/) builds the scenes, sets the input and runs Engine.Frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		public static implicit operator bool(Object o)
		{
			return o != null && !o.destroyed;
		}

		//A copy of the prefab with new components of the same types
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			GameObject prefab = original as GameObject;
			// Unity's Instantiate copies field values and children. This stub instead makes fresh
			// components of the prefab's types with default fields and no children, and it ignores
			// worldPositionStays.
			GameObject copy = new GameObject(prefab.name + "(Clone)", prefab.components.Select(c => c.GetType()).ToArray());
			copy.transform.SetParent(parent);
			return copy as T;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return Engine.Active<T>().FirstOrDefault();
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		public bool activeSelf = true;

		//A Transform type among the components becomes the transform, as a RectTransform does in Unity
		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			Engine.objects.Add(this);
			AddComponent(types.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform));
			foreach (Type type in types.Where(t => !typeof(Transform).IsAssignableFrom(t))) {
				AddComponent(type);
			}
		}

		public Transform transform { get { return (Transform)components[0]; } }

		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		//Skips inactive objects
		public static GameObject Find(string name)
		{
			return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		}

		public void SetActive(bool value)
		{
			// Only sets the flag. Unity would also call OnEnable or OnDisable.
			activeSelf = value;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		Component AddComponent(Type type)
		{
			Component component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			component.name = name;
			components.Add(component);
			// Here Awake runs for every added component, even on an inactive object. Unity waits
			// until that object becomes active.
			Engine.Call(component, "Awake");
			return component;
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool started;

		public void StartCoroutine(IEnumerator routine)
		{
			Engine.Resume(this, routine);
		}

		public void StopAllCoroutines()
		{
			Engine.waiting.RemoveAll(w => w.owner == this);
		}
	}

	public class Transform : Component, IEnumerable
	{
		Transform m_Parent;
		List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);

		public Transform parent { get { return m_Parent; } set { SetParent(value); } }

		public void SetParent(Transform parent)
		{
			m_Parent?.children.Remove(this);
			m_Parent = parent;
			parent?.children.Add(this);
		}

		//Reaches inactive children too: "A/B" is the child B of the child A
		public Transform Find(string path)
		{
			Transform found = this;
			foreach (string part in path.Split('/')) {
				found = found?.children.FirstOrDefault(c => c.gameObject.name == part);
			}
			return found;
		}

		public IEnumerator GetEnumerator()
		{
			return children.GetEnumerator();
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
	}

	public class Camera : Component
	{
		/// <summary>
		/// Returns the first active Camera whatever its tag, while Unity's Camera.main needs the
		/// MainCamera tag.
		/// </summary>
		public static Camera main { get { return FindObjectOfType<Camera>(); } }

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray();
		}
	}

	public struct Ray { }

	public struct RaycastHit { }

	public static class Physics
	{
		//The active object that the host touched this frame
		public static GameObject touched;

		/// <summary>
		/// The ray is ignored. A hit only means that the host touched an object that is still
		/// active, while Unity casts against colliders.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit();
			return touched && touched.activeInHierarchy;
		}
	}

	public struct Vector2
	{
		public float x, y;
		public static Vector2 zero = new Vector2(0f, 0f);

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public struct Quaternion
	{
		public Vector3 eulerAngles;

		public static Quaternion Euler(float x, float y, float z)
		{
			return new Quaternion { eulerAngles = new Vector3(x, y, z) };
		}
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	//No decoder: a texture only holds the bytes it was made of
	public class Texture2D : Object
	{
		public int width, height;
		public byte[] data;
	}

	public class Sprite : Object
	{
		public Texture2D texture;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture };
		}
	}

	public class SerializeField : Attribute { }

	public enum KeyCode { None, Escape, Home }

	public enum RuntimePlatform { LinuxPlayer, Android }

	public static class Input
	{
		//Set by the host for one frame
		public static KeyCode keyDown;
		public static bool mouseDown;
		public static Vector3 mousePosition;

		public static bool GetKeyDown(KeyCode key)
		{
			return key == keyDown;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && mouseDown;
		}
	}

	public static class Application
	{
		public static string persistentDataPath;
		public static RuntimePlatform platform;

		public static void Quit()
		{
			Engine.quit = true;
		}

		public static void OpenURL(string url)
		{
			// Prints the URL instead of opening it as Unity does.
			Console.WriteLine("OpenURL " + url);
		}
	}

	public static class Screen
	{
		public static int width = 1920, height = 1080, sleepTimeout;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public static class Resources
	{
		//Prefabs the host registered, kept out of the scene
		public static Dictionary<string, Object> prefabs = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			// A name that was never registered throws KeyNotFoundException here, while Unity's
			// Resources.Load gives null.
			return prefabs[path];
		}
	}

	public static class JsonUtility
	{
		//Fills the public and private fields of [Serializable] classes
		static JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new DefaultContractResolver { IgnoreSerializableAttribute = false } };

		public static T FromJson<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json, settings);
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	//Finished at once: a GET through one HttpClient (which honours http_proxy), or a file:// read
	public class WWW : IDisposable
	{
		static HttpClient client = new HttpClient();
		public string error;
		public byte[] bytes;

		/// <summary>
		/// The request finishes inside the constructor and blocks, while Unity's WWW downloads in
		/// the background.
		/// </summary>
		public WWW(string url)
		{
			try {
				if (url.StartsWith("file://")) {
					bytes = File.ReadAllBytes(url.Substring(7));
				} else {
					HttpResponseMessage response = client.GetAsync(url).Result;
					bytes = response.Content.ReadAsByteArrayAsync().Result;
					if (!response.IsSuccessStatusCode) {
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			} catch (Exception e) {
				error = e.GetBaseException().Message;
			}
		}

		public string text { get { return bytes == null ? null : Encoding.UTF8.GetString(bytes); } }

		public Texture2D texture { get { return bytes == null || bytes.Length == 0 ? null : new Texture2D { data = bytes }; } }

		public void Dispose()
		{
			bytes = null;
		}
	}

	//The host's side: the loaded scene's objects, the clock, the scenes it can build and the frame loop
	public static class Engine
	{
		public static List<GameObject> objects = new List<GameObject>();
		public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		public static float time;
		public static bool quit;
		internal static string sceneToLoad;
		internal static List<(MonoBehaviour owner, IEnumerator routine, float due)> waiting = new List<(MonoBehaviour, IEnumerator, float)>();

		internal static IEnumerable<T> Active<T>()
		{
			return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();
		}

		internal static void Call(object target, string message)
		{
			target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(target, null);
		}

		//Runs a coroutine up to its next wait: null waits a frame, WaitForSeconds the clock, WWW nothing
		internal static void Resume(MonoBehaviour owner, IEnumerator routine)
		{
			while (routine.MoveNext()) {
				if (routine.Current is WWW) {
					continue;
				}
				waiting.Add((owner, routine, time + ((routine.Current as WaitForSeconds)?.seconds ?? 0f)));
				return;
			}
		}

		//Start before the first Update, Update while active, then the coroutines that are due and the scene load
		public static void Frame()
		{
			var due = waiting.Where(w => w.due <= time).ToList();
			StartAll();
			foreach (MonoBehaviour behaviour in Active<MonoBehaviour>()) {
				Call(behaviour, "Update");
			}
			foreach (var w in due) {
				waiting.Remove(w);
				if (w.owner) {
					Resume(w.owner, w.routine);
				}
			}
			Input.keyDown = KeyCode.None;
			Input.mouseDown = false;
			Physics.touched = null;
			if (sceneToLoad != null) {
				foreach (Component component in objects.SelectMany(o => o.components)) {
					component.destroyed = true;
					component.gameObject.destroyed = true;
					Call(component, "OnDestroy");
				}
				objects.Clear();
				waiting.Clear();
				string scene = sceneToLoad;
				sceneToLoad = null;
				scenes[scene]();
				StartAll();
			}
		}

		static void StartAll()
		{
			MonoBehaviour behaviour;
			while ((behaviour = Active<MonoBehaviour>().FirstOrDefault(b => !b.started)) != null) {
				behaviour.started = true;
				Call(behaviour, "Start");
			}
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		//At the end of the frame the old scene's objects go and the new one is built
		public static void LoadScene(string sceneName)
		{
			Engine.sceneToLoad = sceneName;
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	public class UnityEvent
	{
		UnityAction calls;

		public void AddListener(UnityAction call) { calls += call; }

		public void Invoke() { calls?.Invoke(); }
	}

	public class UnityEvent<T0>
	{
		UnityAction<T0> calls;

		public void AddListener(UnityAction<T0> call) { calls += call; }

		public void Invoke(T0 arg0) { calls?.Invoke(arg0); }
	}

	public class UnityEvent<T0, T1, T2>
	{
		UnityAction<T0, T1, T2> calls;

		public void AddListener(UnityAction<T0, T1, T2> call) { calls += call; }

		public void Invoke(T0 arg0, T1 arg1, T2 arg2) { calls?.Invoke(arg0, arg1, arg2); }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Text : Component
	{
		public string text;
	}

	public class Image : Component
	{
		public Sprite sprite;
	}

	public class Button : Component
	{
		public UnityEvent onClick = new UnityEvent();
	}

	//Setting a new value calls onValueChanged
	public class Slider : Component
	{
		float m_Value;
		public UnityEvent<float> onValueChanged = new UnityEvent<float>();

		public float value
		{
			get { return m_Value; }
			set {
				// Unlike Unity's Slider, the value is not clamped to the slider's range.
				if (value != m_Value) {
					m_Value = value;
					onValueChanged.Invoke(value);
				}
			}
		}
	}
}
