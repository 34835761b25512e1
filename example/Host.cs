using UnityEngine;
using System.Collections.Generic;

//---------------------------------------------------------------------------------

// the short host: does what the Unity player does for the game, frame by frame, with the touches,
// back key and shake of the commands that it reads, one a line (see README.md)
public static class Host
{
	static Game mGame;
	static Dictionary<int, Touch> mFingers = new Dictionary<int, Touch>();

	public static void Main()
	{
		Run( System.Console.In );
	}

	public static void Run( System.IO.TextReader aInput )
	{
		Application.isQuitting = false;
		mFingers.Clear();
		mGame = new GameObject().AddComponent<Game>();
		mGame.Start();

		string line;
		while( !Application.isQuitting && ( line = aInput.ReadLine() ) != null )
		{
			string[] a = line.Split( ' ', System.StringSplitOptions.RemoveEmptyEntries );
			if( a.Length == 0 ) continue;
			float[] v = new float[ a.Length ];
			for( int i = 1; i < a.Length; i++ ) v[ i ] = float.Parse( a[ i ], System.Globalization.CultureInfo.InvariantCulture );

			switch( a[ 0 ] )
			{
				case "down": touch( (int)v[ 1 ], TouchPhase.Began, v[ 2 ], v[ 3 ] ); frame(); break;
				case "move": touch( (int)v[ 1 ], TouchPhase.Moved, v[ 2 ], v[ 3 ] ); frame(); break;
				case "up": touch( (int)v[ 1 ], TouchPhase.Ended, 0, 0 ); frame(); break;
				case "tap": touch( 0, TouchPhase.Began, v[ 1 ], v[ 2 ] ); frame(); touch( 0, TouchPhase.Ended, 0, 0 ); frame(); break;
				case "wait": for( int i = 0; i < v[ 1 ] * 60 && !Application.isQuitting; i++ ) frame(); break;
				case "back": Input.keyUp = KeyCode.Escape; frame(); Input.keyUp = KeyCode.None; break;
				case "shake": Input.acceleration = new Vector3( 3, 0, 0 ); frame(); Input.acceleration = new Vector3(); break;
				case "draw": foreach( string s in GUI.drawn ) System.Console.WriteLine( "draw " + s ); break;
				case "quit": Application.Quit(); break;
			}
		}
		// the player keeps the preferences when the game stops
		PlayerPrefs.Save();
	}

	// a finger lands (y down on screen, y up for the game), moves or lifts where it was
	static void touch( int aFinger, TouchPhase aPhase, float aX, float aY )
	{
		Touch t = mFingers.GetValueOrDefault( aFinger );
		t.fingerId = aFinger;
		t.phase = aPhase;
		if( aPhase != TouchPhase.Ended ) t.position = new Vector2( aX, Screen.height - aY );
		mFingers[ aFinger ] = t;
	}

	// one frame of 1/60 s; then lifted fingers leave and the others stay where they are
	static void frame()
	{
		Time.deltaTime = 1 / 60.0f;
		Input.touches = new List<Touch>( mFingers.Values ).ToArray();
		mGame.Update();
		GUI.drawn.Clear();
		mGame.OnGUI();

		foreach( Touch t in Input.touches )
		{
			Touch s = t;
			s.phase = TouchPhase.Stationary;
			if( t.phase == TouchPhase.Ended ) mFingers.Remove( t.fingerId );
			else mFingers[ t.fingerId ] = s;
		}
	}
}
