/*
 * Runs the game as a Unity component. Start sets up the statics, ten touch slots and one audio
 * source per sound, then creates BladeGame and calls its onStart. Each Update turns the player's
 * touches into slot states and calls BladeGame.execute, and OnGUI calls BladeGame.render. The
 * other members are helpers reached through mGame for sound, play time and saving.
 */
using UnityEngine;

//---------------------------------------------------------------------------------

public enum SFX { Slide, Huss, Squish, Laf, Pain1, Pain2, Cheer2, Menu, Spin }
public enum GameMode { TittleScreen }
public enum GameModePhase { Init }

public class Game : MonoBehaviour
{
	//----------------------------------------------------
	//-- CREATION
	//----------------------------------------------------

	public static Game mGame;
	public static int mScreenX;
	public static int mScreenY;
	/// <summary>
	/// Seconds of the current frame, copied from Time.deltaTime at the start of each Update.
	/// </summary>
	public static float DT;
	public static SavedData mSavedData;
	static System.Random mRandom = new System.Random();

	// the pages that startFacebook and startDex open (set in the inspector)
	public string mFacebookURL = "https://www.facebook.com/";
	public string mDexURL = "market://details";

	public TouchInput[] mInput;
	public AudioSource[] mSFX;
	public GameMode mGameMode = GameMode.TittleScreen;
	public GameModePhase mGameModePhase = GameModePhase.Init;
	float mPartSec;

	public void Start()
	{
		mGame = this;
		mScreenX = Screen.width;
		mScreenY = Screen.height;
		mSavedData = new SavedData();

		// Slots are indexed by the player's finger id, so finger ids 0 to 9 each get a slot.
		mInput = new TouchInput[ 10 ];
		for( int i = 0; i < mInput.Length; i++ )
		{
			mInput[ i ] = new TouchInput();
		}

		// one source a sound; the clip has the sound's name in lower case
		mSFX = new AudioSource[ 9 ];
		for( int i = 0; i < mSFX.Length; i++ )
		{
			// The index is cast to SFX, so slot i holds the sound whose enum value is i.
			SFX sfx = (SFX)i;
			mSFX[ i ] = gameObject.AddComponent<AudioSource>();
			mSFX[ i ].clip = Resources.Load<AudioClip>( sfx.ToString().ToLower() );
			mSFX[ i ].loop = sfx == SFX.Slide || sfx == SFX.Menu || sfx == SFX.Spin;
		}

		new BladeGame();
		BladeGame.mBladeGame.onStart();
	}

	public void Update()
	{
		DT = Time.deltaTime;

		// a slot is Down on the frame its finger lands, Move while it stays, Up on the frame it
		// lifts and Cancel after that; a freed slot stays Cancel until its finger lifts
		foreach( TouchInput ti in mInput )
		{
			// Clearing last frame's Up first makes Up last one frame: a finger lifted on frame n
			// is Up on n and Cancel from n+1.
			if( ti.mState == TouchEvent.Up ) ti.mState = TouchEvent.Cancel;
		}
		foreach( Touch t in Input.touches )
		{
			TouchInput ti = mInput[ t.fingerId ];
			// Unity counts y up from the bottom and the game counts down from the top: on a 1080
			// px screen, a touch at y 1000 becomes 80.
			ti.mPos.set( t.position.x, mScreenY - t.position.y );
			if( t.phase == TouchPhase.Began )
			{
				ti.mState = TouchEvent.Down;
			}
			else
			if( ti.mState != TouchEvent.Cancel )
			{
				// Moved and Stationary become Move, while Ended and Canceled become Up; a slot at
				// Cancel stays there until a new Began.
				ti.mState = ( t.phase >= TouchPhase.Ended ) ? TouchEvent.Up : TouchEvent.Move;
			}
		}

		BladeGame.mBladeGame.execute();
	}

	public void OnGUI()
	{
		BladeGame.mBladeGame.render();
	}

	public static int rnd()
	{
		return mRandom.Next();
	}

	public static void freeMemory()
	{
		System.GC.Collect();
	}

	//----------------------------------------------------
	//-- INPUT
	//----------------------------------------------------

	public void freeAllInput()
	{
		// Fingers still held now count as gone, and their slots stay idle until the fingers land
		// again.
		foreach( TouchInput ti in mInput )
		{
			ti.mState = TouchEvent.Cancel;
		}
	}

	public bool isTouch()
	{
		foreach( TouchInput ti in mInput )
		{
			if( ti.mState != TouchEvent.Cancel ) return true;
		}
		return false;
	}

	//----------------------------------------------------
	//-- SFX
	//----------------------------------------------------

	public void playSFX( SFX aSfx )
	{
		mSFX[ (int)aSfx ].Play();
	}

	public void setSFXVolume( SFX aSfx, float aVolume )
	{
		mSFX[ (int)aSfx ].volume = aVolume;
	}

	public void stopSFX( SFX aSfx )
	{
		mSFX[ (int)aSfx ].Stop();
	}

	//----------------------------------------------------
	//-- STATS / SAVE
	//----------------------------------------------------

	// the analytics service is not rebuilt: each event goes to the log
	public void FlurryLog( string aText )
	{
		Debug.Log( aText );
	}

	public void countPlayedSec()
	{
		mPartSec += DT;
		// The leftover fraction carries over: 0.99 plus a DT of 0.0167 adds one second and keeps
		// 0.0067.
		while( mPartSec >= 1.0f )
		{
			mPartSec -= 1.0f;
			mSavedData.mPlayedSec++;
		}
	}

	public void initPlayedSec()
	{
		mPartSec = 0;
	}

	public void resetGameStat( bool aSave )
	{
		mSavedData.mPlayedSec = 0;
		mSavedData.mFingerLost = 0;
		if( aSave ) save();
	}

	public void save()
	{
		// BladeGame fills the saved data before it is written and flushed.
		BladeGame.mBladeGame.prepareSave();
		mSavedData.save();
		PlayerPrefs.Save();
	}

	public void SetGutter()
	{
		save();
	}

	//----------------------------------------------------
	//-- LINKS
	//----------------------------------------------------

	public void startFacebook()
	{
		Application.OpenURL( mFacebookURL );
	}

	public void startDex()
	{
		Application.OpenURL( mDexURL );
	}

	public void startScore()
	{
		Social.ShowLeaderboardUI();
	}
}
