// Stand-in for the Unity engine, which is not rebuilt here: only the members that src/ and the host
// call. Drawing and sound show and play nothing: GUI keeps a list of what the last frame drew and
// AudioSource prints a line when it starts a clip. Resources.Load gives blank placeholders (no art
// ships). PlayerPrefs keeps its values in a plain text file in the current folder.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		public string name;
	}

	public class Component : Object
	{
		public GameObject gameObject;
	}

	public class MonoBehaviour : Component
	{
	}

	public class GameObject : Object
	{
		/// <summary>
		/// The new component only gets a back reference; the GameObject keeps no list of it, unlike
		/// Unity, which attaches the component to the object.
		/// </summary>
		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			return c;
		}
	}

	public class Texture2D : Object
	{
		public int width = 64;
		public int height = 64;
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Component
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1;
		public bool isPlaying;

		/// <summary>
		/// Prints the clip name instead of playing sound, and isPlaying stays true until Stop is
		/// called, while in Unity it turns false when a clip without loop ends.
		/// </summary>
		public void Play()
		{
			isPlaying = true;
			System.Console.WriteLine( "Play " + clip.name );
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}

	public static class Resources
	{
		/// <summary>
		/// Always returns a fresh object named aName, where Unity gives null for an asset it cannot
		/// find; textures are always 64 by 64.
		/// </summary>
		public static T Load<T>( string aName ) where T : Object, new()
		{
			T t = new T();
			t.name = aName;
			return t;
		}
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2( float aX, float aY ) { x = aX; y = aY; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3( float aX, float aY, float aZ ) { x = aX; y = aY; z = aZ; }
		public float magnitude { get { return Mathf.Sqrt( x * x + y * y + z * z ); } }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect( float aX, float aY, float aW, float aH ) { x = aX; y = aY; width = aW; height = aH; }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color( float aR, float aG, float aB, float aA ) { r = aR; g = aG; b = aB; a = aA; }
	}

	public static class GUI
	{
		public static Color color;
		// the turn that GUIUtility.RotateAroundPivot gives what is drawn, in degrees
		public static float rotation;
		// what the last frame drew: texture name, rectangle, frame of the strip, rotation
		public static List<string> drawn = new List<string>();

		/// <summary>
		/// Draws nothing; it only appends a line to drawn.
		/// </summary>
		public static void DrawTextureWithTexCoords( Rect aPosition, Texture2D aImage, Rect aTexCoords )
		{
			drawn.Add( string.Format( "{0} {1:0.#} {2:0.#} {3:0.#} {4:0.#} {5:0} {6:0.#}", aImage.name, aPosition.x, aPosition.y,
				aPosition.width, aPosition.height, aTexCoords.x / aTexCoords.width, rotation ) );
		}
	}

	public static class GUIUtility
	{
		/// <summary>
		/// The pivot is ignored and the angle is only added to GUI.rotation, while Unity turns
		/// GUI.matrix around the pivot.
		/// </summary>
		public static void RotateAroundPivot( float aAngle, Vector2 aPivot )
		{
			GUI.rotation += aAngle;
		}
	}

	public static class Mathf
	{
		public const float Deg2Rad = (float)System.Math.PI / 180;
		public const float Rad2Deg = 180 / (float)System.Math.PI;
		public static float Sqrt( float f ) { return (float)System.Math.Sqrt( f ); }
		public static float Acos( float f ) { return (float)System.Math.Acos( f ); }
		public static float Atan2( float y, float x ) { return (float)System.Math.Atan2( y, x ); }
		public static float Sin( float f ) { return (float)System.Math.Sin( f ); }
		public static float Cos( float f ) { return (float)System.Math.Cos( f ); }
		public static float Abs( float f ) { return System.Math.Abs( f ); }
		public static float Clamp( float f, float aMin, float aMax ) { return System.Math.Clamp( f, aMin, aMax ); }
		public static int Clamp( int i, int aMin, int aMax ) { return System.Math.Clamp( i, aMin, aMax ); }
	}

	public static class Random
	{
		static System.Random mRandom = new System.Random();
		public static float Range( float aMin, float aMax ) { return aMin + (float)mRandom.NextDouble() * ( aMax - aMin ); }
	}

	public static class Time
	{
		public static float deltaTime;
	}

	public static class Screen
	{
		public static int width = 1920;
		public static int height = 1080;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public enum KeyCode { None, Escape }

	public static class Input
	{
		public static Touch[] touches = new Touch[ 0 ];
		public static Vector3 acceleration;
		// the key that went up in this frame
		public static KeyCode keyUp;
		public static bool GetKeyUp( KeyCode aKey ) { return aKey == keyUp; }
	}

	public enum RuntimePlatform { Android }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.Android;
		// set by Quit, for the host to stop
		public static bool isQuitting;
		public static void Quit() { isQuitting = true; }
		public static void OpenURL( string aUrl ) { System.Console.WriteLine( "OpenURL " + aUrl ); }
	}

	public static class Handheld
	{
		public static void Vibrate() { System.Console.WriteLine( "Vibrate" ); }
	}

	public static class Debug
	{
		public static void Log( object aMessage ) { System.Console.WriteLine( aMessage ); }
	}

	public static class Social
	{
		public static void ShowLeaderboardUI() { System.Console.WriteLine( "ShowLeaderboardUI" ); }
	}

	/// <summary>
	/// Values live in a text file of key=value lines in the current folder, not in Unity's
	/// per-platform storage.
	/// </summary>
	public static class PlayerPrefs
	{
		const string FileName = "playerprefs.txt";
		static Dictionary<string, string> mPrefs;

		static Dictionary<string, string> prefs()
		{
			if( mPrefs == null )
			{
				mPrefs = new Dictionary<string, string>();
				if( System.IO.File.Exists( FileName ) )
				{
					foreach( string l in System.IO.File.ReadAllLines( FileName ) )
					{
						int i = l.IndexOf( '=' );
						mPrefs[ l.Substring( 0, i ) ] = l.Substring( i + 1 );
					}
				}
			}
			return mPrefs;
		}

		public static int GetInt( string aKey, int aDefault ) { return int.Parse( GetString( aKey, aDefault.ToString() ) ); }
		public static void SetInt( string aKey, int aValue ) { prefs()[ aKey ] = aValue.ToString(); }
		public static string GetString( string aKey, string aDefault ) { string v; return prefs().TryGetValue( aKey, out v ) ? v : aDefault; }
		public static void SetString( string aKey, string aValue ) { prefs()[ aKey ] = aValue; }

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach( KeyValuePair<string, string> p in prefs() ) lines.Add( p.Key + "=" + p.Value );
			System.IO.File.WriteAllLines( FileName, lines );
		}

		public static void DeleteAll()
		{
			mPrefs = new Dictionary<string, string>();
			System.IO.File.Delete( FileName );
		}
	}
}
