// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement, UnityEngine.SocialPlatforms):
// time, input, application, player prefs, resources, screen capture, the scene, the social platform
// and the built-in components. Not the engine; a small replacement so the scripts run under dotnet.
// The renderer, the audio device and the sign-in service are not here: meshes, materials, particles
// and animators only keep their state, sounds are silent, and the local user is never signed in.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.IO.Hashing;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public enum KeyCode { None, Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch { public TouchPhase phase; }

	// The host sets the mouse, the axes and the keys before each frame (EngineHost).
	public static class Input
	{
		internal static bool held, heldBefore;
		internal static Vector2 axes;
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
		/// <summary>
		/// Only button 0 is read: any other index reads as up, where Unity also reports the right
		/// and middle buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && held && !heldBefore; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !held && heldBefore; }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
		public static float GetAxis(string axisName)
		{
			if (axisName == "Mouse X") return axes.x;
			if (axisName == "Mouse Y") return axes.y;
			throw new ArgumentException("Input Axis " + axisName + " is not setup.");
		}
	}

	public static class Application
	{
		/// <summary>
		/// This is fixed to true here, where Unity gives true only inside the editor.
		/// </summary>
		public static bool isEditor { get { return true; } }
		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(EngineHost.dataPath);
				return EngineHost.dataPath;
			}
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
	}

	// Kept in PlayerPrefs.json under persistentDataPath.
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;
		static string loadedFrom;

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				string mFile = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				if (values == null || loadedFrom != mFile)
				{
					loadedFrom = mFile;
					values = File.Exists(mFile) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(mFile)) : new Dictionary<string, JsonElement>();
				}
				return values;
			}
		}

		internal static void Forget() { values = null; }

		public static int GetInt(string key, int defaultValue = 0)
		{
			JsonElement v;
			return Values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
		}
		public static string GetString(string key, string defaultValue = "")
		{
			JsonElement v;
			return Values.TryGetValue(key, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
		}
		public static void SetInt(string key, int value) { Values[key] = JsonSerializer.SerializeToElement(value); }
		public static void SetString(string key, string value) { Values[key] = JsonSerializer.SerializeToElement(value); }
		public static void Save() { File.WriteAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), JsonSerializer.Serialize(Values)); }
	}

	public class TextAsset : Object { public string text { get; internal set; } }
	public class Sprite : Object { }
	public class AudioClip : Object { }
	public class RuntimeAnimatorController : Object { }

	// Text assets are the game's data files under Resources/ beside the game's assembly; models,
	// sprites and clips are blank placeholders, one per path, as the art is not here.
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		internal static void Forget() { loaded.Clear(); }

		public static T Load<T>(string path) where T : Object
		{
			string mKey = typeof(T).Name + ":" + path;
			Object mAsset;
			if (!loaded.TryGetValue(mKey, out mAsset))
			{
				string mName = path.Substring(path.LastIndexOf('/') + 1);
				if (typeof(T) == typeof(TextAsset))
				{
					string mFile = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
					mAsset = File.Exists(mFile) ? new TextAsset { name = mName, text = File.ReadAllText(mFile) } : null;
				}
				else if (typeof(T) == typeof(GameObject))
				{
					mAsset = EngineHost.Asset(new GameObject(mName, typeof(Animator)));
				}
				else
				{
					// Any other type gives a new blank asset for every path, even one with no file
					// behind it, where Unity's Resources.Load gives null for a missing asset.
					mAsset = (Object)Activator.CreateInstance(typeof(T));
					mAsset.name = mName;
				}
				loaded[mKey] = mAsset;
			}
			return mAsset as T;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// These are plain fields set to 540 by 960 that any code may overwrite; Unity's width and
		/// height are read-only and follow the real window.
		/// </summary>
		public static int width = 540;
		public static int height = 960;
	}

	// The renderer is not here: the capture is a blank (black) PNG of the screen's size.
	public static class ScreenCapture
	{
		public static void CaptureScreenshot(string filename, int superSize = 1)
		{
			int mWidth = Screen.width * Math.Max(1, superSize), mHeight = Screen.height * Math.Max(1, superSize);
			MemoryStream mPng = new MemoryStream();
			mPng.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] mHeader = new byte[13];
			BigEndian(mHeader, 0, mWidth);
			BigEndian(mHeader, 4, mHeight);
			mHeader[8] = 8;
			mHeader[9] = 2;
			Chunk(mPng, "IHDR", mHeader);
			MemoryStream mPixels = new MemoryStream();
			using (ZLibStream mZip = new ZLibStream(mPixels, CompressionLevel.Fastest, true))
			{
				byte[] mRow = new byte[1 + mWidth * 3];
				for (int i = 0; i < mHeight; i++) mZip.Write(mRow, 0, mRow.Length);
			}
			Chunk(mPng, "IDAT", mPixels.ToArray());
			Chunk(mPng, "IEND", new byte[0]);
			File.WriteAllBytes(filename, mPng.ToArray());
		}

		static void BigEndian(byte[] mBuffer, int mOffset, int mValue)
		{
			for (int i = 0; i < 4; i++) mBuffer[mOffset + i] = (byte)(mValue >> (24 - 8 * i));
		}

		static void Chunk(Stream mStream, string mType, byte[] mData)
		{
			byte[] mHead = new byte[8];
			BigEndian(mHead, 0, mData.Length);
			Encoding.ASCII.GetBytes(mType, 0, 4, mHead, 4);
			mStream.Write(mHead, 0, 8);
			mStream.Write(mData, 0, mData.Length);
			Crc32 mCrc = new Crc32();
			mCrc.Append(new ReadOnlySpan<byte>(mHead, 4, 4));
			mCrc.Append(mData);
			byte[] mSum = new byte[4];
			BigEndian(mSum, 0, (int)mCrc.GetCurrentHashAsUInt32());
			mStream.Write(mSum, 0, 4);
		}
	}

	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Vector2[] uv = new Vector2[0];
		/// <summary>
		/// Both are empty here; Unity computes the bounds and the normals from the vertices.
		/// </summary>
		public void RecalculateBounds() { }
		public void RecalculateNormals() { }

		// Unity's cube: 24 vertices, 4 a face, and 12 triangles.
		internal static Mesh Cube()
		{
			// The triangles and uvs are filled in, but every vertex stays at the origin, where
			// Unity's cube spans -0.5 to 0.5 on each axis.
			Mesh mMesh = new Mesh { name = "Cube", vertices = new Vector3[24], uv = new Vector2[24], triangles = new int[36] };
			for (int i = 0; i < 6; i++)
			{
				int[] mQuad = { 0, 2, 3, 0, 3, 1 };
				for (int j = 0; j < 6; j++) mMesh.triangles[i * 6 + j] = i * 4 + mQuad[j];
				mMesh.uv[i * 4 + 1] = new Vector2(1, 0);
				mMesh.uv[i * 4 + 2] = new Vector2(0, 1);
				mMesh.uv[i * 4 + 3] = new Vector2(1, 1);
			}
			return mMesh;
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Material() { }
		public Material(Material source) { name = source.name; color = source.color; }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		/// <summary>
		/// This returns the shared mesh itself, where Unity's mesh getter first gives the filter
		/// its own copy.
		/// </summary>
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public class MeshRenderer : Component
	{
		public Material sharedMaterial = new Material();
		[NonSerialized] bool ownMaterial;
		// As in Unity, the first read gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (!ownMaterial)
				{
					sharedMaterial = new Material(sharedMaterial);
					ownMaterial = true;
				}
				return sharedMaterial;
			}
		}
	}

	public class ParticleSystem : Component { }
	public class Camera : Behaviour { }
	public class Rigidbody : Component { }

	public class Collider : Component { }

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
	}

	public class Animator : Behaviour
	{
		public bool applyRootMotion = true;
		public RuntimeAnimatorController runtimeAnimatorController;
	}

	// Silent: it keeps the state that a caller reads.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		[NonSerialized] public AudioClip lastOneShot;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public void UnPause() { isPlaying = clip != null; }
		public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f) { lastOneShot = oneShot; }
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal System.Collections.IEnumerator routine;
		internal int readyFrame;
		internal float readyTime;
		internal bool done;
	}

	public static class Social
	{
		public static SocialPlatforms.ILocalUser localUser { get { return SocialPlatforms.LocalUser.instance; } }

		// Never signed in: every report fails.
		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (callback != null) callback(localUser.authenticated);
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		string userName { get; }
	}

	internal sealed class LocalUser : ILocalUser
	{
		internal static readonly LocalUser instance = new LocalUser();
		public bool authenticated { get { return false; } }
		public string userName { get { return string.Empty; } }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene { name = EngineHost.sceneName }; }
	}
}
