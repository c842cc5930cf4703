/*
 * Stand-in for the Unity engine (namespace UnityEngine), which cannot be had here. It holds only the
 * members the game's scripts call, in the form they call them, plus the Engine class through which a
 * host builds scenes, gives the player's input and runs the frames. It is not a renderer: what would
 * be drawn is recorded for the host to print.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// The host's side of the engine: the scene, its frames, the input of a frame and what GUI drew.
	/// </summary>
	public static class Engine
	{
		public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		public static Dictionary<string, Object> resources = new Dictionary<string, Object>();
		public static List<GameObject> objects = new List<GameObject>();
		public static string sceneName;
		public static int frameCount;
		public static bool quit;

		// The input of the current frame
		public static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		public static List<Touch> touches = new List<Touch>();
		public static Vector2? click;
		public static string typed;

		// What GUI drew in the current frame
		public static List<string> drawn = new List<string>();

		internal static string pendingLevel;
		internal static List<Object> pendingDestroy = new List<Object>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		public static float time { get { return frameCount * Time.deltaTime; } }

		/// Destroys the scene and builds the one registered under that name.
		public static void LoadScene(string name)
		{
			foreach (GameObject go in objects.ToArray())
			{
				Object.DestroyImmediate(go);
			}
			coroutines.Clear();
			pendingDestroy.Clear();
			pendingLevel = null;
			sceneName = name;
			scenes[name]();
		}

		/// Takes an object out of the scene: a prefab, which gets no messages.
		public static GameObject Prefab(GameObject go)
		{
			objects.Remove(go);
			return go;
		}

		/// Runs one frame: a level asked for in the last frame, Start, Update, coroutines, OnRenderObject, OnGUI.
		public static void Frame()
		{
			if (pendingLevel != null)
			{
				LoadScene(pendingLevel);
			}
			drawn.Clear();
			// Awake and OnEnable are never sent in this stub, whereas Unity calls Awake as a
			// component is added.
			foreach (MonoBehaviour b in Behaviours())
			{
				if (!b.started && b.enabled && b.alive)
				{
					b.started = true;
					Send(b, "Start");
				}
			}
			Broadcast("Update");
			foreach (Coroutine c in coroutines.ToArray())
			{
				// Only a yielded WWW is waited for. Any other yielded value, such as a
				// WaitForSeconds, resumes the routine on the next frame, unlike Unity.
				WWW waiting = c.routine.Current as WWW;
				if (!c.owner.alive)
				{
					coroutines.Remove(c);
				}
				else if (waiting == null || waiting.isDone)
				{
					Step(c);
				}
			}
			Broadcast("OnRenderObject");
			// OnGUI runs once a frame in this stub, while Unity calls it once per GUI event,
			// several times a frame. Here one call both draws a button and reports its click.
			Broadcast("OnGUI");
			foreach (Object o in pendingDestroy.ToArray())
			{
				Object.DestroyImmediate(o);
			}
			pendingDestroy.Clear();
			frameCount++;
		}

		/// The scene's components of a type.
		public static IEnumerable<T> Parts<T>()
		{
			return objects.SelectMany(o => o.components).OfType<T>();
		}

		internal static List<MonoBehaviour> Behaviours()
		{
			return objects.ToArray().SelectMany(o => o.components.ToArray()).OfType<MonoBehaviour>().ToList();
		}

		internal static void Broadcast(string message)
		{
			foreach (MonoBehaviour b in Behaviours())
			{
				if (b.started && b.enabled && b.alive)
				{
					Send(b, message);
				}
			}
		}

		/// Calls a message method of a behaviour, private ones included; an exception is logged and the frame goes on.
		internal static void Send(MonoBehaviour b, string message)
		{
			string key = b.GetType().FullName + "." + message;
			MethodInfo m;
			if (!methods.TryGetValue(key, out m))
			{
				for (Type t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				methods[key] = m;
			}
			if (m == null)
			{
				return;
			}
			try
			{
				m.Invoke(b, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.Log(e.InnerException);
			}
		}

		internal static void Step(Coroutine c)
		{
			bool more = false;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.Log(e);
			}
			if (!more)
			{
				coroutines.Remove(c);
			}
		}
	}

	public class Object
	{
		string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		internal virtual bool alive { get { return !destroyed; } }

		// A destroyed object compares equal to null
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || !a.alive;
			bool bNull = (object)b == null || !b.alive;
			return aNull || bNull ? aNull == bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static Object Instantiate(Object original)
		{
			Transform from = original is GameObject ? ((GameObject)original).transform : ((Component)original).transform;
			return Instantiate(original, from.position, from.rotation);
		}

		/// Copies a GameObject with its components into the scene; given a component, returns the copy's.
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Component part = original as Component;
			GameObject source = part != null ? part.gameObject : (GameObject)original;
			GameObject copy = new GameObject(source.name + "(Clone)");
			copy.tag = source.tag;
			copy.components.Clear();
			foreach (Component c in source.components)
			{
				// A shallow copy: a list field ends up shared by the original and the clone,
				// whereas Unity's Instantiate gives the clone its own copy of serialized lists.
				Component clone = (Component)c.MemberwiseClone();
				clone.gameObject = copy;
				clone.destroyed = false;
				if (clone is MonoBehaviour)
				{
					((MonoBehaviour)clone).started = false;
				}
				copy.components.Add(clone);
			}
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return part != null ? copy.components[source.components.IndexOf(part)] : copy;
		}

		/// Destroys at the end of the frame.
		public static void Destroy(Object obj)
		{
			Engine.pendingDestroy.Add(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj == null)
			{
				return;
			}
			GameObject go = obj as GameObject;
			List<Component> parts = go != null ? go.components : new List<Component> { obj as Component };
			foreach (MonoBehaviour b in parts.OfType<MonoBehaviour>())
			{
				Engine.Send(b, "OnDestroy");
			}
			if (go != null)
			{
				Engine.objects.Remove(go);
			}
			else if (obj is Component)
			{
				((Component)obj).gameObject.components.Remove((Component)obj);
			}
			obj.destroyed = true;
		}

		public override bool Equals(object o)
		{
			return ReferenceEquals(this, o);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public Transform transform { get { return GetComponent<Transform>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public T AddComponent<T>() where T : Component, new()
		{
			return (T)Add(new T());
		}

		public Component AddComponent(string className)
		{
			Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className) ?? a.GetType("UnityEngine." + className)).First(t => t != null);
			return Add((Component)Activator.CreateInstance(type));
		}

		Component Add(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)components.FirstOrDefault(c => c is T);
		}

		public Component GetComponent(string type)
		{
			return components.FirstOrDefault(c => c.GetType().Name == type);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		internal override bool alive { get { return !destroyed && ((object)gameObject == null || gameObject.alive); } }
		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public AudioSource audio { get { return gameObject.GetComponent<AudioSource>(); } }
		public string tag { get { return gameObject.tag; } }

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}

		public Component GetComponent(string type)
		{
			return gameObject.GetComponent(type);
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		/// Runs the routine to its first yield at once, then once a frame; a yielded WWW is waited for.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine();
			c.owner = this;
			c.routine = routine;
			Engine.coroutines.Add(c);
			Engine.Step(c);
			return c;
		}
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation = new Quaternion(0, 0, 0, 1);

		public void Translate(Vector3 translation)
		{
			position = position + translation;
		}

		public void Translate(float x, float y, float z)
		{
			Translate(new Vector3(x, y, z));
		}
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static implicit operator Vector3(Vector2 v)
		{
			return new Vector3(v.x, v.y, 0);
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

		public float this[int i] { get { return i == 0 ? x : i == 1 ? y : z; } }

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator *(Vector3 a, float f)
		{
			return new Vector3(a.x * f, a.y * f, a.z * f);
		}
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		/// <summary>
		/// A plain field that nothing keeps in step with x, y, z and w. In Unity it is derived from
		/// the rotation, and setting it changes the rotation.
		/// </summary>
		public Vector3 eulerAngles;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
			eulerAngles = new Vector3();
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			a = 1;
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

		public bool Contains(Vector2 p)
		{
			return p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
		}

		public override string ToString()
		{
			return string.Format("({0:0},{1:0},{2:0},{3:0})", x, y, width, height);
		}
	}

	public struct Bounds
	{
		public Vector3 center, size;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			this.size = size;
		}

		public Vector3 max { get { return center + size * 0.5f; } }
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction;
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public float distance;
	}

	public class Collider : Component
	{
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1, 1, 1);
	}

	public static class Physics
	{
		/// The nearest box collider the ray passes through.
		public static bool Raycast(Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit();
			foreach (BoxCollider box in Engine.Parts<BoxCollider>())
			{
				Vector3 min = box.transform.position + box.center - box.size * 0.5f;
				Vector3 max = min + box.size;
				float near = 0, far = float.MaxValue;
				for (int i = 0; i < 3 && near <= far; i++)
				{
					float o = ray.origin[i], d = ray.direction[i];
					if (d == 0)
					{
						far = o < min[i] || o > max[i] ? -1 : far;
						continue;
					}
					float t1 = (min[i] - o) / d, t2 = (max[i] - o) / d;
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				if (near <= far && (hit.collider == null || near < hit.distance))
				{
					hit.collider = box;
					hit.distance = near;
				}
			}
			return hit.collider != null;
		}
	}

	/// <summary>
	/// An orthographic camera; the first in the scene is the main one.
	/// </summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public Color backgroundColor;

		/// <summary>
		/// The first enabled camera in the scene, whatever its tag. Unity picks the first enabled
		/// camera tagged MainCamera.
		/// </summary>
		public static Camera main { get { return Engine.objects.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); } }
		public static Camera mainCamera { get { return main; } }

		public float GetScreenWidth()
		{
			return Screen.width;
		}

		float unit { get { return 2 * orthographicSize / Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / unit + Screen.width / 2f, (p.y - c.y) / unit + Screen.height / 2f, p.z - c.z);
		}

		public Ray ScreenPointToRay(Vector3 p)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), new Vector3(0, 0, 1));
		}
	}

	/// <summary>
	/// Its bounds are its transform's position and the size the scene gives it.
	/// </summary>
	public class Renderer : Component
	{
		public Vector3 size = new Vector3(1, 1, 1);
		public Material material = new Material();

		public Bounds bounds { get { return new Bounds(transform.position, size); } }
	}

	public class Material : Object
	{
		public Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public void SetTexture(string propertyName, Texture texture)
		{
			textures[propertyName] = texture;
		}
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}

	public class AudioClip : Object
	{
		public float length;
	}

	/// <summary>
	/// Plays its clip until Stop or until the clip's length has passed in game time.
	/// </summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		float start = -1;

		public bool isPlaying { get { return start >= 0 && Engine.time - start < clip.length; } }

		public void Play()
		{
			if (clip != null)
			{
				start = Engine.time;
			}
		}

		public void Stop()
		{
			start = -1;
		}
	}

	/// <summary>
	/// A file:// URL is read at once; an http:// one is requested at once and done when answered.
	/// </summary>
	public class WWW
	{
		string url;
		byte[] bytes;
		System.Threading.Tasks.Task<HttpResponseMessage> request;

		public WWW(string url)
		{
			this.url = url;
			if (url.StartsWith("file://"))
			{
				bytes = File.ReadAllBytes(url.Substring("file://".Length));
			}
			else
			{
				request = new HttpClient().GetAsync(url);
			}
		}

		public bool isDone { get { return request == null || request.IsCompleted; } }

		/// A clip whose length comes from the WAV header.
		public AudioClip audioClip
		{
			get
			{
				AudioClip clip = new AudioClip();
				clip.name = Path.GetFileName(url);
				int byteRate = 0;
				for (int i = 12; i + 8 <= bytes.Length; i += 8 + BitConverter.ToInt32(bytes, i + 4))
				{
					string chunk = Encoding.ASCII.GetString(bytes, i, 4);
					if (chunk == "fmt ")
					{
						byteRate = BitConverter.ToInt32(bytes, i + 16);
					}
					if (chunk == "data")
					{
						clip.length = (float)BitConverter.ToInt32(bytes, i + 4) / byteRate;
					}
				}
				return clip;
			}
		}
	}

	public static class Application
	{
		public static string dataPath { get { return Path.Combine(Directory.GetCurrentDirectory(), "Data"); } }

		/// The level is built once this frame is over, before the next one.
		public static void LoadLevel(string name)
		{
			Engine.pendingLevel = name;
		}

		public static void Quit()
		{
			Engine.Broadcast("OnApplicationQuit");
			Engine.quit = true;
		}
	}

	public static class Resources
	{
		public static Object Load(string path)
		{
			Object found;
			Engine.resources.TryGetValue(path, out found);
			return found;
		}
	}

	public static class Time
	{
		/// <summary>
		/// A fixed step in this stub; Unity measures it from frame to frame.
		/// </summary>
		public static float deltaTime = 1f / 60;
		public static float smoothDeltaTime { get { return deltaTime; } }
	}

	public enum KeyCode
	{
		/// <summary>
		/// The names match Unity's, but the numeric values do not, since Unity's Alpha0 is 48.
		/// </summary>
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, Q, W, E, R, T, Y, U
	}

	public enum TouchPhase
	{
		Began, Moved, Stationary, Ended, Canceled
	}

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		public static Touch[] touches { get { return Engine.touches.ToArray(); } }

		public static bool GetKeyDown(KeyCode key)
		{
			return Engine.keys.Contains(key);
		}
	}

	public static class Screen
	{
		public static int width = 800;
		public static int height = 600;
	}

	public enum ScaleMode
	{
		StretchToFill, ScaleAndCrop, ScaleToFit
	}

	public class GUIStyleState
	{
		public Texture2D background;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public bool stretchHeight, stretchWidth;
	}

	public class GUIText : Behaviour
	{
		public string text = string.Empty;
	}

	/// <summary>
	/// Records what it draws; a button is pressed when the frame's click falls inside its rect.
	/// </summary>
	public static class GUI
	{
		static void Draw(string kind, Rect position, string what)
		{
			Engine.drawn.Add(kind + " " + position + " " + what);
		}

		static string Name(Texture texture)
		{
			return texture == null ? string.Empty : texture.name;
		}

		public static void DrawTexture(Rect position, Texture image)
		{
			Draw("DrawTexture", position, Name(image));
		}

		/// <summary>
		/// The scale mode is ignored.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
		{
			DrawTexture(position, image);
		}

		public static void Label(Rect position, string text)
		{
			Draw("Label", position, text);
		}

		public static void Box(Rect position, Texture image)
		{
			Draw("Box", position, Name(image));
		}

		/// <summary>
		/// The style is ignored.
		/// </summary>
		public static void Box(Rect position, Texture image, GUIStyle style)
		{
			Box(position, image);
		}

		/// <summary>
		/// True in the frame whose click falls inside the rect. Unity's Button is true on the mouse
		/// release inside it.
		/// </summary>
		public static bool Button(Rect position, string text)
		{
			Draw("Button", position, text);
			return Engine.click != null && position.Contains(Engine.click.Value);
		}

		public static bool Button(Rect position, string text, GUIStyle style)
		{
			return Button(position, text == string.Empty ? Name(style.normal.background) : text);
		}

		public static bool Button(Rect position, Texture image, GUIStyle style)
		{
			return Button(position, Name(image));
		}

		/// The frame's typed text, if any, cut to maxLength; else the text it was given.
		public static string TextField(Rect position, string text, int maxLength)
		{
			if (Engine.typed != null)
			{
				text = Engine.typed.Length > maxLength ? Engine.typed.Substring(0, maxLength) : Engine.typed;
			}
			Draw("TextField", position, text);
			return text;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public static class SystemInfo
	{
		/// The machine's model, as a desktop names it.
		public static string deviceModel
		{
			get
			{
				string model = "/sys/class/dmi/id/product_name";
				return File.Exists(model) ? File.ReadAllText(model).Trim() : Environment.MachineName;
			}
		}
	}

	public static class Random
	{
		static System.Random random = new System.Random();

		/// <summary>
		/// Never returns max, since NextDouble is below 1, whereas Unity's float Range can return
		/// max.
		/// </summary>
		public static float Range(float min, float max)
		{
			return min + (float)random.NextDouble() * (max - min);
		}

		/// The max is exclusive.
		public static int Range(int min, int max)
		{
			return random.Next(min, max);
		}
	}

	public static class Mathf
	{
		public static int FloorToInt(float f)
		{
			return (int)Math.Floor(f);
		}
	}

	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}

	public class HideInInspector : Attribute
	{
	}
}
