/*
 * Runs a touch blade game as one instance that a static field exposes, switching each frame
 * between the main menu (with its level select), a pause and result menu, and play. execute and
 * render check mMainMenuOn, then mMenuOn, then the play phases, so only one of these runs in a
 * frame. A stage leaves through gameOver, which saves progress and advances or keeps mAct_Stage. A
 * fade and a timer then open the result menu, whose buttons reload a stage through stopMenu and
 * loadStage. Button presses only record an action id and start a short timer; the action runs
 * about 0.2 seconds later.
 */
using UnityEngine;
using System.Collections.Generic;

//---------------------------------------------------------------------------------

public class BladeGame
{
	//----------------------------------------------------
	//-- CREATION / DESTRUCTION
	//----------------------------------------------------

	public static BladeGame mBladeGame;
	
	/// <summary>
	/// Stage names, indexed by mAct_Stage and passed to StageCreator.createStage by loadStage; the
	/// list holds 36 names, which matches mPack0.
	/// </summary>
	public static readonly string[] mStages = new string[] { "Dumb",  "Tutorial Move",  "One Guillotine",  "One Knife",  "Two Guillotines one Blade",  "Two Scissors",  "Scissor Two Buttons",  "Linked",  "Four Blades",  "Scissor Clockwork",  "Six Ball",  "Linked Two",  "Radial",  "Four Blades Cross",  "Blende B",  "Four Blades Rot",  "Two Scissors Clockwork",  "Five Blades",  "Cross 4",  "Marocco",  "Six Fun",  "Grid B",  "Pendulum", "What", "slowMotion", "nine", "sixPin", "wiper", "Ep1_Intro", "Ep1_Flower", "Ep1_FindOut", "Ep1P_OpenBits", "Ep1_Blende", "Ep1_Fan", "Ep1_Order", "Ep1_Chaos" };
	public static int mStageMax = 0;
	/// <summary>
	/// Number of stages used for progression and completion: stages 0 to mPack0 - 1 are counted in
	/// gameOver, and getNextLevel never moves past index mPack0 - 1.
	/// </summary>
	int mPack0 = 36;
	/// <summary>
	/// Stage asked for from the level select; -1 means no request, and values of 1000 or more mean
	/// return to the main menu. It is public static and reset to -1 in startLevelselect, so other
	/// code makes the request by setting it.
	/// </summary>
	public static int mRequestedStage = -1;

	/// <summary>
	/// Blades of the current stage, filled by createBlade and emptied by removeAllBlade; input,
	/// lookups and the clearance tests all walk this list.
	/// </summary>
	List< Blade > mBladeRoot = new List<Blade>();
	// button lists
	List< Button > mRootMainMenu = new List<Button>();
	List< Button > mRootMenu = new List<Button>();

	/// <summary>
	/// Scratch buffer for writeNumber's digits, least significant first; 20 slots are more than the
	/// ten decimal digits an int can have.
	/// </summary>
	int[] mNum = new int[ 20 ];
	/// <summary>
	/// Skin the blood sprites were last loaded for; -1 makes the first loadStage load them.
	/// </summary>
	int mPrevSkin = -1;

	bool mMainMenuOn;
	float mMainMenuCnt;
	/// <summary>
	/// 0 shows the main menu buttons, 1 shows the level select; set by startMainMenu and
	/// startLevelselect.
	/// </summary>
	int mMainMenuType;
	Sprite mMenuBackground;
	/// <summary>
	/// Id of the pressed menu button; it is acted on once the menu timer passes 0.2 seconds.
	/// </summary>
	int mMenuAction;
	Sprite mNumbersC;
	Sprite mTable;
	Sprite mBlood;
	Sprite mBloodFrom;
	Sprite mNumbers;
	Sprite mFade;
	bool mGameOver;
	float mGameOverCnt;
	VectF mGameOverPos;
	VectF mGameOverDir;
	float mSlideVolume;
	float mPrevSlideVolume;
	bool mRenderBlood;
	float mPulse;
	/// <summary>
	/// mAct_Stage is the stage to load next; mPrev_Stage holds the stage that just ended or was
	/// paused, and the result menu shows it.
	/// </summary>
	int mAct_Stage;
	int mPrev_Stage;
	bool mMenuOn;
	float mMenuCnt;
	/// <summary>
	/// Nonzero enables Handheld.Vibrate on a loss; kept in PlayerPrefs under "vibration" and
	/// toggled by main menu button 9.
	/// </summary>
	int mVibration;
	Sprite mMFDummy;
	
	public BladeGame()
	{
		// Publishes the instance statically so other code can call gameOver, setSlideSFX,
		// createBlade and getBlade.
		mBladeGame = this;

		mTable = null;
		mBlood = null;
		mBloodFrom = null;
		mFade = null;
		mGameOver = false;
		mGameOverCnt = 0.0f;
		mRenderBlood = false;
		// Default blood origin is the screen centre, pointing along +y; gameOver overwrites both
		// when it gets a position.
		mGameOverPos = new VectF( Game.mScreenX / 2, Game.mScreenY / 2 );
		mGameOverDir = new VectF( 0, 1 );
				
		mAct_Stage = 0;

		mFadeAlpha = 0.0f;
		mFadeOn = 0;

		mShowBlades = false;
		mShowBladesCnt = 0.0f;
		// 11 is past the last blade layer (10), so every layer renders until startShowBlades
		// lowers it.
		mShowBladesLayer = 11;
		mPulse = 0.0f;

		mWasLoadStage = 0;
		
		// StageCreator must be initialised before its stage count is read and before any loadStage
		// call.
		StageCreator.init();
		mStageMax = StageCreator.getStagecount();
		
		mMenuBackground = null;
		mMenuOn = false;
		mMainMenuOn = false;
	}
	
	public void onStart()
	{
		// tabletop
		mTable = new Sprite();
		mTable.loadSprite( "table", 1 );
		mTable.setOffsetTopLeft();
		
		mFade = new Sprite();
		mFade.loadSprite( "fade", 0 );
		mFade.setScale( Game.mScreenX / 32.0f, Game.mScreenY / 32.0f );
		mFade.setOffsetTopLeft();
		
		// configure lcd digit renderer
		mNumbers = new Sprite();
		mNumbers.loadSprite( "numbers", 0 );		
		mNumbers.setAnimHorizontalTiled( 10 );
		mNumbers.setOffsetBottomLeft();
	
		mNumbersC = new Sprite();
		mNumbersC.loadSprite( "clock-digit", 0 );		
		mNumbersC.setAnimHorizontalTiled( 14 );
		mNumbersC.setOffsetBottomLeft();
		
		// The slide sound starts once at volume 0 and keeps playing; execute only changes its
		// volume.
		mPrevSlideVolume = mSlideVolume = 0.0f;
		Game.mGame.playSFX( SFX.Slide );
		Game.mGame.setSFXVolume( SFX.Slide, mSlideVolume );
		
		// Resumes from the saved stage, so the main menu offers Continue when that index is above
		// 0.
		mAct_Stage = Game.mSavedData.mActStage;
		
		mMFDummy = new Sprite();
		mMFDummy.loadSprite( "fadeB", 0 );
		
		mVibration = PlayerPrefs.GetInt( "vibration", 1 );
		
		startMainMenu();
	}

	/// <summary>
	/// True while mAct_Stage is below the last counted index. For example, with mPack0 = 36, stage
	/// 34 gives true and stage 35 gives false.
	/// </summary>
	bool isNextLevel()
	{
		if( mAct_Stage < mPack0 - 1 )
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Advances by one but stops at mPack0 - 1; gameOver calls this only when isNextLevel is true
	/// and wraps to stage 0 otherwise.
	/// </summary>
	void getNextLevel()
	{
		if( mAct_Stage < mPack0 - 1 )
		{
			mAct_Stage++;
		}
	}
	
	/// <summary>
	/// Per-frame update. The order matters: the main menu takes the whole frame, the fade then
	/// advances (so it also advances while the pause menu is open), the pause menu takes over, and
	/// then game over, the blade reveal and play follow. Only play reaches input handling and
	/// Base.executeLayers.
	/// </summary>
	public void execute()
	{
		Blade.checkSpinSfx();
		
		if( mMainMenuOn )
		{
			doMainMenu();
			return;
		}

		// fade
		if( mFadeOn == 1 )
		{
			if( mFadeAlpha < 1.0f )
			{
				mFadeAlpha += Game.DT * 0.7f;
				if( mFadeAlpha > 1.0f ) mFadeAlpha = 1.0f;
				mFade.setAlphaFade( mFadeAlpha );
			}
		}
		else
		if( mFadeOn == 2 )
		{
			if( mFadeAlpha > 0.0f )
			{
				mFadeAlpha -= Game.DT * 0.7f;
				if( mFadeAlpha < 0.0f )
				{
					mFadeAlpha = 0.0f;
					mFadeOn = 0;
				}
				mFade.setAlphaFade( mFadeAlpha );
			}
		}
		
		if( mMenuOn )
		{
			doMenu();
			return;
		}
		
		// On Android the back key pauses play by opening the menu, but not during game over, when
		// the result menu is already on its way.
		if( Application.platform == RuntimePlatform.Android )
		{
			if( Input.GetKeyUp( KeyCode.Escape ) && !mGameOver )
			{
				mPrev_Stage = mAct_Stage;
				startMenu();
				doSlideSFX();
				return;
			}
		}

		// After a loss with blood, the fade starts at 2.5 seconds and the menu opens once it is
		// opaque, about 3.9 seconds in. After a win, gameOver has already started the fade, so the
		// menu opens after about 1.43 seconds.
		if( mGameOver )
		{
			mGameOverCnt += Game.DT;
			
			if( mRenderBlood )
			{
				if( mGameOverCnt > 2.5f && mFadeOn == 0 ) fadeOn();
				if( mFadeAlpha >= 1.0f ) startMenu();
			}
			else
			{
				if( mFadeAlpha >= 1.0f ) startMenu();
			}

			doSlideSFX();
			return;
		}
		
		// Reveals blade layers one at a time: the first step comes 0.5 seconds after
		// startShowBlades, then one every 0.45 seconds. Inactive layers are skipped, and the
		// reveal ends at 11. It waits while mFadeOn is 1, but runs while mode 2 clears the fade.
		if( mShowBlades )
		{
			if( mFadeOn <= 0 )
			{
				mShowBladesCnt -= Game.DT;
				if( mShowBladesCnt <= 0 )
				{
					mShowBladesCnt = 0.45f;
					Game.mGame.playSFX( SFX.Huss );
					
					mShowBladesLayer++;
					while(	mShowBladesLayer < 11
							&&
							!Base.isActiveLayer( (RenderLayer)mShowBladesLayer ) )
					{
						mShowBladesLayer++;
					}
					
					if( mShowBladesLayer >= 11 )
					{
						mShowBladesLayer = 11;
						mShowBlades = false;
					}
				}
			}
			doSlideSFX();
			return;
		}

		// pass input
		Game.mGame.countPlayedSec();
		
		// Layers are visited from 10 down to 1, and each blade on an active layer gets every input
		// slot that is not cancelled; the reveal above must finish before any input is passed on.
		if( Game.mGame.isTouch() )
		{
			for( int i = 10; i > 0; i-- )
			{
				RenderLayer layer = (RenderLayer)i;
				if( Base.isActiveLayer( layer ) )
				{
					foreach( Blade b in mBladeRoot )
					{
						if( b.getLayer() == layer )
						{
							for( int j = 0; j < Game.mGame.mInput.Length; j++ )
							{
								if( Game.mGame.mInput[ j ].mState != TouchEvent.Cancel )
								{
									b.handleInput( Game.mGame.mInput[ j ] );
								}
							}
						}
					}
				}
			}
		}
		
		Base.executeLayers();

		// The mixer volume is set only when mSlideVolume changed since the last frame, which
		// avoids a setSFXVolume call every frame.
		if( mPrevSlideVolume != mSlideVolume )
		{
			mPrevSlideVolume = mSlideVolume;
			Game.mGame.setSFXVolume( SFX.Slide, mSlideVolume );
		}
		
		doSlideSFX();
	}
	
	/// <summary>
	/// Draw order is table, blade layers up to mShowBladesLayer, blood, then the fade overlay on
	/// top; menus replace the whole scene.
	/// </summary>
	public void render()
	{
		if( mMainMenuOn )
		{
			renderMainMenu();
			return;
		}
		
		if( mMenuOn )
		{
			renderMenu();
			return;
		}
		
		VectF p = new VectF( 0, 0 );

		mTable.render( p );
		mMFDummy.render( new VectF( -100, 0 ) );
		
		Base.renderLayers( (RenderLayer)mShowBladesLayer );

		if( mRenderBlood )
		{
			mBlood.render( p );
			
			// mPulse grows as 0.5 + 1.2 times itself each frame, starting from 0 at loadStage:
			// 0.5, 1.1, 1.82 and so on. The scale 0.25 + 0.03 * mPulse goes 0.265, 0.283, and
			// reaches the cap of 1 on the 14th frame, when mPulse is about 29.6.
			mPulse += 0.5f + 0.2f * mPulse;
			float s = 0.25f + 0.03f * mPulse;
			if( s > 1.0f ) s = 1.0f;
			mBloodFrom.setScale( s, s );
			mBloodFrom.render( mGameOverPos );
		}

		if( mFadeOn != 0 )
		{
			p.set( 0, 0 );
			mFade.render( p );
		}
	}
	
	//====================================================
	//-- SAVE
	//====================================================
	public void prepareSave()
	{
		// Copies the current stage into the saved data; mAct_Stage has already been advanced after
		// a win.
		Game.mSavedData.mActStage = mAct_Stage;
	}
	
	//====================================================
	//-- GAMEOVER
	//====================================================
	void PlayPain()
	{
		// Always plays the squish, then one extra sound: the first sound when bits 6 to 8 of a
		// random value are all zero, otherwise one of the two pain sounds chosen by bit 3 of a
		// second random value.
		Game.mGame.playSFX( SFX.Squish );
		int r = Game.rnd() >> 6;

		if( ( r & 7 ) == 0 )
		{
			Game.mGame.playSFX( SFX.Laf );
		}
		else
		{
			r = Game.rnd() >> 3;
			if( ( r & 1 ) == 0 )
			{
				Game.mGame.playSFX( SFX.Pain1 );
			}
			else
			{
				Game.mGame.playSFX( SFX.Pain2 );
			}
		}
		
		if( mVibration != 0 ) Handheld.Vibrate();
	}
	
	/// <summary>
	/// Ends the current attempt; aBlood true is a loss and false is a win. It records mPrev_Stage
	/// before mAct_Stage can advance, so Replay and the result menu still refer to the stage just
	/// played, and it saves in both cases.
	/// </summary>
	public void gameOver( bool aBlood, VectF aPos, VectF aDir )
	{
		Game.mGame.freeAllInput();
		mSlideVolume = 0;
				
		mPrev_Stage = mAct_Stage;
		mGameOver = true;
		mRenderBlood = aBlood;
					
		if( aPos != null )
		{
			mGameOverPos.set( aPos );
			mGameOverDir.set( aDir );
			// Acos of the x component gives 0 to π radians, so aDir is expected to be unit length
			// with mX in [-1, 1].
			float rot = Mathf.Acos( mGameOverDir.mX );
			mBloodFrom.setRotation( rot );
		}
		
		setSlideSFX( -9999 );
		
		if( aBlood )
		{
			Game.mGame.FlurryLog( "Level Lost" );
			Game.mSavedData.mFingerLost++;
			PlayPain();
		}
		else
		{
			Game.mGame.FlurryLog( "Level Win" );
			// A stage is counted only the first time it is won. When all bits 0 to mPack0 - 1 are
			// set, the game statistics are reset.
			if( !Game.mSavedData.isBit( mAct_Stage ) )
			{
				Game.mSavedData.setBit( mAct_Stage );
				int sum = 0;
				for( int i = 0; i < mPack0; i++ )
				{
					if( Game.mSavedData.isBit( i ) )
					{
						sum++;
					}
				}
				if( sum >= mPack0 )
				{
					Game.mGame.FlurryLog( "All Level Done" );
					Game.mGame.resetGameStat( true );
				}
			}
			Game.mGame.playSFX( SFX.Cheer2 );

			// After winning the last counted stage, play wraps to stage 0; otherwise it moves to
			// the next index.
			if( !isNextLevel() )
			{
				mAct_Stage = 0;
			}
			else
			{
				getNextLevel();
			}
					
			fadeOn();
		}
		
		Game.mGame.save();
	}
	
	/// <summary>
	/// True only if every blade is in BladeState.Locked, which includes an empty list.
	/// </summary>
	bool isAllBladeDone()
	{
		foreach( Blade b in mBladeRoot )
		{
			if( b.mState != BladeState.Locked ) return false;
		}
		return true;
	}
	
	/// <summary>
	/// Tests a square around aPos0 against every blade. It checks the centre and four corners
	/// offset by 0.625 * aRadius, then each corner-to-corner edge with checkCircleClear at radius
	/// aRadius / 8. For example, aRadius 80 gives corners at ±50 and an edge radius of 10. The
	/// first hit returns false.
	/// </summary>
	public bool isAllBladeGone( VectF aPos0, VectF aPos1, float aRadius )
	{
		foreach( Blade b in mBladeRoot )
		{
			if( b.isIn( aPos0 ) ) return false;
			
			float eye = aRadius / 8.0f;
			float mov = aRadius * 0.625f;
			VectF p = new VectF( aPos0 );
			
			p.mX -= mov;
			p.mY -= mov;
			if( b.isIn( p ) ) return false;

			VectF v = new VectF( aPos0 );
			v.mX += mov;
			v.mY -= mov;			
			if( b.isIn( v ) ) return false;
			
			if( !b.checkCircleClear( p, v, eye ) ) return false;
			
			VectF c = new VectF( aPos0 );
			c.mX += mov;
			c.mY += mov;
			if( b.isIn( c ) ) return false;
	
			if( !b.checkCircleClear( v, c, eye ) ) return false;

			VectF d = new VectF( aPos0 );
			d.mX -= mov;
			d.mY += mov;
			if( b.isIn( d ) ) return false;
			
			if( !b.checkCircleClear( c, d, eye ) ) return false;

			if( !b.checkCircleClear( d, p, eye ) ) return false;
		}

		return true;
	}
	
	/// <summary>
	/// Walks backwards so that removing an entry never shifts an entry not yet visited; each blade
	/// is killed in Base before it leaves the list.
	/// </summary>
	public void removeAllBlade()
	{
		for( int i = mBladeRoot.Count-1; i >= 0 ; i-- )
		{
			Base.kill( mBladeRoot[ i ] );
			mBladeRoot.Remove( mBladeRoot[ i ] );		
		}
	}
	
	/// <summary>
	/// Linear search by control id; returns null when no blade has that id.
	/// </summary>
	public Blade getBlade( ushort aId )
	{
		foreach( Blade b in mBladeRoot )
		{
			if( b.mControlData.mId == aId ) return b;
		}
		return null;
	}
	
	//====================================================
	//-- SFX
	//====================================================
	public void setSlideSFX( float aVal )
	{
		// Adds 2% of aVal and clamps to 0..1; for example, aVal 10 adds 0.2. Passing -9999
		// silences the slide sound at once.
		mSlideVolume += aVal * 0.02f;
		if( mSlideVolume < 0 ) mSlideVolume = 0;
		if( mSlideVolume > 1 ) mSlideVolume = 1;
	}

	//====================================================
	//-- BLADE
	//====================================================
	public void createBlade( int aUnicId, BladeType aType, BladeDesc aDesc )
	{
		// The blade joins mBladeRoot before buildIt and setup run, so it is already listed while
		// it is built.
		Blade b = new Blade( (ushort)aUnicId, ExecuteLayer.Layer0, aDesc.mLayer );
		if( b != null )
		{
			mBladeRoot.Add( b );
			b.buildIt( aType, aDesc );
			b.setup( aDesc );
		}
	}

	//====================================================
	//-- RESET
	//====================================================
	void reset()
	{
		// Returns to the title screen. It puts the game into game over with the counter already at
		// 3 seconds and starts clearing the fade, so no new fade or menu starts before the mode
		// change takes effect.
		mAct_Stage = 0;
		cleanupStage();

		mGameOver = true;
		mGameOverCnt = 3.0f;
		
		fadeOff();
		
		setSlideSFX( -9999 );

		Game.mGame.resetGameStat( true );
		
		Game.mGame.mGameMode = GameMode.TittleScreen;
		Game.mGame.mGameModePhase = GameModePhase.Init;
	}
	
	/// <summary>
	/// Clears everything a stage created: the static button counters, the blades, the Base layers
	/// and the route manager singleton. Both menus call it before loading a stage.
	/// </summary>
	void cleanupStage()
	{
		FinalButton.mButtons = 0;
		FinalButton.mActiveButtons = 0;
		removeAllBlade();

		Base.cleanup();
		RouteManager.mRouteManager = null;
	}
	
	//====================================================
	//-- LOADING
	//====================================================

	int mWasLoadStage = 0;
	/// <summary>
	/// Builds a stage from scratch. Blood sprites reload only when the skin changed. The new
	/// RouteManager must exist before createStage and sendInitEvent, because the static is then
	/// used without a check after cleanupStage cleared it. The played-seconds counter restarts
	/// last.
	/// </summary>
	void loadStage( int aStage )
	{
		Game.freeMemory();
		
		Blade.stopSpinSfx();
	
		mPulse = 0;

		mWasLoadStage++;
		mBladeGame.setSlideSFX( -9999 );
	
		if( mPrevSkin != Game.mSavedData.mSkin )
		{
			mPrevSkin = Game.mSavedData.mSkin;
			mBlood = new Sprite();
			mBlood.loadSprite( "blood", 0 );
			mBlood.setOffsetTopLeft();
		
			mBloodFrom = new Sprite();
			mBloodFrom.loadSprite( "bloodFrom", 0 );
			mBloodFrom.setOffset( -18, 36 );
		}
		
		Game.mGame.freeAllInput();
	
		mRenderBlood = false;

		// Starting the fade at alpha 1 in mode 2 makes the stage appear from an opaque overlay,
		// while the blade reveal begins at layer 1.
		fadeOff();

		startShowBlades();

		new RouteManager();
	
		StageCreator.createStage( BladeGame.mStages[ aStage ] );
	
		Game.mGame.FlurryLog( "Start Level: " + aStage + " " + BladeGame.mStages[ aStage ]  );
		sendInitEvent();

		RouteManager.mRouteManager.processInitEvents();
		
		Game.mGame.initPlayedSec();
	}
	
	/// <summary>
	/// Splits aNum into decimal digits, pads with zeros to 2 digits for the clock or 3 for the LCD,
	/// and draws them most significant first. For example, 7 on the LCD becomes 0, 0, 7, advancing
	/// 75 units per digit, while the clock advances 73. Zero still yields one digit, and longer
	/// numbers are drawn without padding.
	/// </summary>
	void writeNumber( VectF aPos, int aNum, bool aClock )
	{
		VectF pos = new VectF( aPos );
		int i = 0;
		
		if( !aClock )
		{
			// The LCD number is shifted left by 1.5 digit widths and by half a digit height from
			// aPos.
			pos.mX -= 1.5f * mNumbers.mWidth;
			pos.mY += 0.5f * mNumbers.mHeight;
		}
		
		do
		{
			mNum[ i++ ] = aNum % 10;
			aNum = aNum / 10;
		}
		while( aNum > 0 );
		
		
		if( aClock )
		{
			while( i < 2 )
			{
				mNum[ i++ ] = 0;
			}
			
			while( --i >= 0 )
			{
				mNumbersC.setFrame( mNum[ i ] );
				mNumbersC.render( pos );
				pos.mX += 73;
			}
		}
		else
		{
			while( i < 3)
			{
				mNum[ i++ ] = 0;
			}
			
			while( --i >= 0 )
			{
				mNumbers.setFrame( mNum[ i ] );
				mNumbers.render( pos );
				pos.mX += 75;
			}
		}
	}
	
	//====================================================
	//-- FADE
	//====================================================

	float mFadeAlpha = 0f;
	/// <summary>
	/// Fade mode: 0 means no overlay, 1 means darkening toward alpha 1, and 2 means clearing toward
	/// 0. render draws the overlay whenever the mode is not 0.
	/// </summary>
	int mFadeOn = 0;

	void fadeOn()
	{
		mFadeAlpha = 0.0f;
		mFadeOn = 1;
	}
	
	void fadeOff()
	{
		mFadeAlpha = 1.0f;
		mFadeOn = 2;
	}
	
	/// <summary>
	/// Hides the overlay at once without changing mFadeAlpha.
	/// </summary>
	void fadeDisable()
	{
		mFadeOn = 0;
	}
	
	//====================================================
	//-- SHOW BLADES
	//====================================================

	bool mShowBlades = false;
	float mShowBladesCnt = 0f;
	int mShowBladesLayer;
	/// <summary>
	/// Restarts the blade reveal at layer 1 with a 0.5 second delay before the first step.
	/// </summary>
	void startShowBlades()
	{
		mShowBlades = true;
		mShowBladesCnt = 0.5f;
		mShowBladesLayer = 1;
	}
	
	//====================================================
	//-- SLIDE SFX
	//====================================================
	void doSlideSFX()
	{
		if(mSlideVolume>0)
		{
			// Decays the volume by 0.05 plus 20% of its value each frame, so setSlideSFX has to
			// keep adding to keep the sound audible.
			mSlideVolume -= 0.05f + mSlideVolume * 0.2f;
		}
	}
	
	//====================================================
	//-- TIME
	//====================================================
	
	void writeTime( VectF aPos, int aNum )
	{
		VectF pos = new VectF( aPos );

		// Splits seconds into minutes and seconds; for example, 125 gives 02 and 05. Past 99
		// minutes the display holds at 99:59.
		int ss = aNum % 60;
		int mm = aNum / 60;
		
		if( mm > 99 )
		{
			mm = 99;
			ss = 59;
		}

		// Seconds are drawn at aPos, frame 11 of the clock strip 68 units to the left, and the
		// minutes a further 136 units left.
		writeNumber( pos, ss, true );
		
		pos.mX -= 68;
		mNumbersC.setFrame( 11 );
		mNumbersC.render( pos );

		pos.mX -= 136;
		writeNumber( pos, mm, true );
	}
	
	//====================================================
	//-- MENU
	//====================================================
	
	void doMenu()
	{
		// On Android, back closes the result menu without loading a stage and opens the main menu.
		if( Application.platform == RuntimePlatform.Android )
		{
			if( Input.GetKeyUp( KeyCode.Escape ) )
			{
				stopMenu( false );
				startMainMenu();
				return;
			}
		}

		// The 0.0001 set on a press makes this branch active; the action runs once more than 0.2
		// seconds have passed. Action 2 loads mAct_Stage, which is the next stage after a win or
		// the current one after a pause.
		if( mMenuCnt > 0 )
		{
			mMenuCnt += Game.DT;
	
			if( mMenuCnt > 0.2 )
			{
				if( mMenuAction == 1 )
				{
					Game.mGame.FlurryLog( "Replay" );
					// Replay after a win goes back to the stage that was won, because mAct_Stage
					// was already moved forward in gameOver. After a loss mAct_Stage never moved.
					if( !mRenderBlood ) mAct_Stage = mPrev_Stage;
					stopMenu( true );
				}
				else
				if( mMenuAction == 2)					
				{
					Game.mGame.FlurryLog( "Next Level" );
					stopMenu( true );
				}
				else
				if( mMenuAction == 3)					
				{
					stopMenu( false );
					startMainMenu();
				}
			}	
			return;
		}
			
		Button.executeAll( mRootMenu );
		int id = Button.getPressedId( mRootMenu );
		if( id > 0 )
		{
			Button.clearAllPressed( mRootMenu );
			Game.mGame.freeAllInput();
			Game.mGame.playSFX( SFX.Huss );
			mMenuCnt = 0.0001f;
			mMenuAction = id;
		}
	}
	
	/// <summary>
	/// Shows the stage that ended as a 1-based number and the saved total played time.
	/// </summary>
	void renderMenu()
	{	
		VectF pos = new VectF( Game.mScreenX / 2, Game.mScreenY / 2 );
		mMenuBackground.render( pos );
		
		pos.set( Game.mScreenX - 565 , Game.mScreenY / 2 + 40 - 17 + 5 );
		if( mAct_Stage < 0 ) pos.mY += 17;

		pos.set( Game.mScreenX / 2 , Game.mScreenY * 0.14f );
		writeNumber( pos, mPrev_Stage + 1, false );
		
		pos.mX = Game.mScreenX * 0.54f;
		pos.mY += Game.mScreenY * 0.246f;
		writeTime( pos, Game.mSavedData.mPlayedSec );
		
		Button.renderAll( mRootMenu );
	}
	
	/// <summary>
	/// Deletes the menu and always cleans up the stage; with aLoad it loads mAct_Stage and leaves
	/// game over.
	/// </summary>
	void stopMenu( bool aLoad )
	{
		mMenuBackground = null;
		mMenuOn = false;

		Button.deleteAll( mRootMenu );
		cleanupStage();
		
		if( aLoad )
		{
			loadStage( mAct_Stage );
			mGameOverCnt = 0;
			mGameOver = false;
		}
		
		Game.mGame.stopSFX( SFX.Menu );
	}
	
	/// <summary>
	/// Stops the blade spin sound and saves. Buttons stack down from half the screen height in
	/// steps of 0.16 of its height.
	/// </summary>
	void startMenu()
	{
		Blade.stopSpinSfx();
		
		mMenuOn = true;
		Game.freeMemory();
		
		Game.mGame.playSFX( SFX.Menu );

		mMenuBackground = new Sprite();
		mMenuBackground.loadSprite( "gamemenu", 1 );
		mMenuBackground.setOffsetCenter();
		
		Button b;
		VectF pos = new VectF();
		int posY0 = (int)( Game.mScreenY * 0.5f );
		int posYm = (int)( Game.mScreenY * 0.16f );
		
		// Continue (id 2) is offered unless the last attempt ended in blood, so a loss only offers
		// Replay and the main menu.
		if( !mRenderBlood )
		{
			b = Button.AddNew( mRootMenu, "conti-up", "conti-dn", null, 2 );
			pos.set( Game.mScreenX / 2, posY0 );
			if( b != null )	b.setPositions( pos, pos );
			posY0 += posYm;
		}
			
		b = Button.AddNew( mRootMenu, "replay-up", "replay-dn", null, 1 );
		pos.set( Game.mScreenX / 2 - 18, posY0 );
		if( b != null )	b.setPositions( pos, pos );
		posY0 += posYm;
		
		b = Button.AddNew( mRootMenu, "main-up", "main-dn", null, 3 );
		pos.set( Game.mScreenX / 2, posY0 );
		if( b != null )	b.setPositions( pos, pos );

		// configure
		mMenuCnt = 0;
		mMenuAction = 0;
		
		Game.mGame.save();
	}
	
	//====================================================
	//-- MAIN MENU
	//====================================================
	public void startMainMenu()
	{
		// Opens the main menu. Buttons stack down from 0.14 of the screen height: new game (1),
		// continue (2, only when mAct_Stage is above 0), level select (3) and score (4). Button 5
		// sits 170 units above the bottom and the vibration toggle (9) near the bottom-right
		// corner.
		mMainMenuOn = true;
		mMainMenuCnt = 0;
		mMenuAction = 0;
		mMainMenuType = 0;
		
		Chartboost.CBBinding.showInterstitial( null );

		Game.freeMemory();
		
		Game.mGame.playSFX( SFX.Menu );
		Game.mGame.FlurryLog( "Main Menu");

		mMenuBackground = new Sprite();
		mMenuBackground.loadSprite( "mainmenu", 1 );
		mMenuBackground.setOffsetCenter();
		
		StartDex();
		
		Button b;
		VectF pos = new VectF();
		int posY0 = (int)( Game.mScreenY * 0.14f );
		int posYm = (int)( Game.mScreenY * 0.16f );
		
		b = Button.AddNew( mRootMainMenu, "newgame-up", "newgame-dn", null, 1 );
		pos.set( Game.mScreenX / 2, posY0 );
		if( b != null )	b.setPositions( pos, pos );
		
		if( mAct_Stage > 0 )
		{
			posY0 += posYm;
			b = Button.AddNew( mRootMainMenu, "conti-up", "conti-dn", null, 2 );
			pos.set( Game.mScreenX / 2, posY0 );
			if( b != null )	b.setPositions( pos, pos );
		}
		
		posY0 += posYm;
		b = Button.AddNew( mRootMainMenu, "level-up", "level-dn", null, 3 );
		pos.set( Game.mScreenX / 2, posY0 );
		if( b != null )	b.setPositions( pos, pos );
		
		posY0 += posYm;
		b = Button.AddNew( mRootMainMenu, "score-up", "score-dn", null, 4 );
		pos.set( Game.mScreenX / 2, posY0 );
		if( b != null )	b.setPositions( pos, pos );
		
		posY0 += posYm;
		float dx = 85;
		float dy = 74;
		b = Button.AddNew( mRootMainMenu, "f2", null, null, 5 );
		pos.set( Game.mScreenX / 2, Game.mScreenY - 170 );
		if( b != null )	b.setPositions( pos, pos );

		b = Button.AddNew( mRootMainMenu, "vibe_off", "vibe", null, 9 );
		pos.set( Game.mScreenX - dx, Game.mScreenY - dy );
		if( b != null )
		{
			b.setToggleButton(true);
			Button.setToggle( mRootMainMenu, 9, mVibration != 0 ); 
			b.setPositions( pos, pos );
		}
	}

	void doMainMenu()
	{
		if( mMainMenuType == 1 )
		{
			doLevelselect();
			return;
		}
		
		if( Application.platform == RuntimePlatform.Android )
		{
			if( Input.GetKeyUp( KeyCode.Escape ) )
			{
				// Back is first offered to the interstitial binding, and the app quits only if
				// that call returns false.
				if( Chartboost.CBBinding.onBackPressed() ) return;

				Application.Quit();
			}
		}

		DoDex();
		
		// Actions that stay in the menu set the timer back to 0, which lets the buttons take input
		// again. New game and continue leave through stopMainMenu, and level select rebuilds the
		// buttons.
		if( mMainMenuCnt > 0 )
		{
			mMainMenuCnt += Game.DT;
			if( mMainMenuCnt > 0.2f )
			{
				if( mMenuAction == 1 )
				{
					Game.mGame.FlurryLog( "New Game");
					
					mAct_Stage = 0;
					Game.mGame.resetGameStat( true );
					stopMainMenu();
				}
				else
				if( mMenuAction == 2)					
				{
					Game.mGame.FlurryLog( "Continue");
					stopMainMenu();
				}
				else
				if( mMenuAction == 3)					
				{
					Game.mGame.FlurryLog( "Level Select");
					startLevelselect();
				}
				else
				if( mMenuAction == 4 )
				{
					Game.mGame.FlurryLog( "Score");
					Game.mGame.startScore();
					mMainMenuCnt = 0;
				}
				else
				if( mMenuAction == 5)					
				{
					Game.mGame.FlurryLog( "FaceBook");
					Game.mGame.startFacebook();
			        mMainMenuCnt = 0;
				}
				else
				if( mMenuAction == 9 )
				{
					// Turning vibration on vibrates once as feedback. The new value is stored in
					// PlayerPrefs and reflected on toggle 9.
					if( mVibration != 0 )
					{
						mVibration = 0;
					}
					else
					{
						mVibration = 1;
						Handheld.Vibrate();
					}
					
					PlayerPrefs.SetInt( "vibration", mVibration );
					Button.setToggle( mRootMainMenu, 9, mVibration != 0 ); 
					Game.mGame.FlurryLog( "Vibration" + mVibration );
					mMainMenuCnt = 0;
				}
				else
				if( mMenuAction == 10 )
				{
					// Toggles the low bit of the saved skin as 1 or 0. loadStage reloads the blood
					// sprites on the next stage because mPrevSkin no longer matches.
					if( ( Game.mSavedData.mSkin & 1 ) == 0 )
					{
						Game.mSavedData.mSkin = 1;
						Button.setToggle( mRootMainMenu, 11, false );
					}
					else
					{
						Game.mSavedData.mSkin = 0;
					}
					
					Game.mGame.SetGutter();
						
					mMainMenuCnt = 0;
				}
				else
				if( mMenuAction == 30 )
				{
					Game.mGame.FlurryLog( "DexPressed");
					mMainMenuCnt = 0;
					PressDex();
				}
			}	
			return;
		}
			
		Button.executeAll( mRootMainMenu );
		int id = Button.getPressedId( mRootMainMenu );
		if( id > 0 )
		{
			Button.clearAllPressed( mRootMainMenu );
			Game.mGame.freeAllInput();
			Game.mGame.playSFX( SFX.Huss );
			mMainMenuCnt = 0.0001f;
			mMenuAction = id;
		}
	}
	
	void renderMainMenu()
	{
		if( mMainMenuType == 1 )
		{
			renderLevelselect();
			return;
		}
		
		VectF pos = new VectF( Game.mScreenX / 2, Game.mScreenY / 2 );
		mMenuBackground.render( pos );
		
		Button.renderAll( mRootMainMenu );
	}
	
	/// <summary>
	/// Negative stages are clamped to 0 before loading. StopDex runs after Button.deleteAll has
	/// already removed its button from the list.
	/// </summary>
	void stopMainMenu()
	{
		mMenuBackground = null;
		mMainMenuOn = false;

		Button.deleteAll( mRootMainMenu );
		cleanupStage();

		if( mAct_Stage < 0 ) mAct_Stage = 0;
		loadStage( mAct_Stage );
		mGameOverCnt = 0;
		mGameOver = false;
		
		StopDex();
		
		Game.mGame.stopSFX( SFX.Menu );
	}
	
	//====================================================
	//-- DEX
	//====================================================
	
	Button mDex;
	/// <summary>
	/// State of the sliding button (id 30). Its mode 0 waits, 1 rises, 2 sinks, 3 falls with eased
	/// velocity and spin, and 9 is idle. The timings count frames, not Game.DT.
	/// </summary>
	VectF mDexPos;
	int mDexMode;
	int mDexCnt;
	float mDexTVX,mDexTVY,mDexTRot,mDexVX,mDexVY,mDexRot,mDexRotC;
	
	/// <summary>
	/// The sliding button is created only while the PlayerPrefs key "Dex" is 0, so once it has been
	/// pressed it stops appearing.
	/// </summary>
	void StartDex()
	{
		int dex = PlayerPrefs.GetInt( "Dex", 0 );
		if( dex == 0 )
		{
			mDexMode = 0;
			mDexCnt = 0;
			mDexPos = new VectF();
			mDex = Button.AddNew( mRootMainMenu, "DexterSlice", null, null, 30 );
			mDexPos.set( Game.mScreenX / 2, Game.mScreenY + DexPixel );
			mDex.setPositions( mDexPos, mDexPos );
		}
		else
		{
			mDex = null;
		}
	}
	
	/// <summary>
	/// Distance beyond mScreenY at which the sliding button is placed while hidden.
	/// </summary>
	const int DexPixel = 161;
	
	/// <summary>
	/// Mode 0 waits 121 frames. Mode 1 then moves the button toward smaller y by one unit per
	/// frame, and after 600 frames it falls. Mode 3 runs until y passes mScreenY + 322, then
	/// ResetDex parks it in mode 9.
	/// </summary>
	void DoDex()
	{
		if( mDex != null )
		{
			if( mDexMode == 0 )
			{
				if( (++mDexCnt) > 120 )
				{
					mDexMode++;
					mDexCnt = 0;
				}
			}
			else
			if( mDexMode == 1 )
			{
				mDexCnt++;
					
				mDexPos.mY--;
				mDex.setPositions( mDexPos, mDexPos );
				if( mDexCnt >= 600 )
				{
					FallDex();
				}
			}
			else
			if( mDexMode == 2 )
			{
				mDexCnt--;
					
				mDexPos.mY++;
				mDex.setPositions( mDexPos, mDexPos );
				if( mDexCnt <= 0 )
				{
					mDexMode = 0;
				}
			}
			else
			if( mDexMode == 3 )
			{
				// Velocity closes 5% of its gap to the random target each frame, and spin speed
				// 1%; the accumulated angle mDexRotC is what gets applied.
				mDexVX += ( mDexTVX - mDexVX ) * 0.05f;
				mDexVY += ( mDexTVY - mDexVY ) * 0.05f;
				mDexPos.mX += mDexVX;
				mDexPos.mY += mDexVY;
				
				mDexRot += ( mDexTRot - mDexRot ) * 0.01f;
				mDexRotC += mDexRot;
					
				mDex.setPositions( mDexPos, mDexPos );
				mDex.setRotation( mDexRotC );
				if( mDexPos.mY > Game.mScreenY + DexPixel * 2 )
				{
					ResetDex();
				}
			}
			
			// A device acceleration above 2.1 g while the button is rising or sinking starts the
			// fall early.
			if( mDexMode >= 1 && mDexMode <= 2 )
			{
				float mag = Input.acceleration.magnitude;
				if( mag > 2.1f )
				{
					FallDex();
				}
			}
		}
	}
	
	/// <summary>
	/// Puts the button back at its hidden start with no rotation. Mode 9 matches no branch in
	/// DoDex, so it stays there.
	/// </summary>
	void ResetDex()
	{
		mDexPos.set( Game.mScreenX / 2, Game.mScreenY + DexPixel );
		mDex.setPositions( mDexPos, mDexPos );
		mDexRotC = 0;
		mDex.setRotation( mDexRotC );
		mDexMode = 9;
	}
	
	/// <summary>
	/// Picks a random sideways drift in -3..3, a downward speed in 2.5..5 and a spin target, then
	/// starts every value from 0 so the fall eases in.
	/// </summary>
	void FallDex()
	{
		mDexMode = 3;
		mDexTVX = Random.Range( -3f, 3f );
		mDexTVY = Random.Range( 2.5f, 5f );
		mDexTRot = Random.Range( -0.025f, 0.025f );
		
		mDexVX = 0;
		mDexVY = 0;
		mDexRot = 0;
		mDexRotC = 0;
	}
	
	/// <summary>
	/// Stores the "Dex" flag so that StartDex skips the button on later visits to the menu.
	/// </summary>
	void PressDex()
	{
		if( mDex != null )
		{
			ResetDex();
			Game.mGame.startDex();
			
			PlayerPrefs.SetInt( "Dex", 1 );
		}
	}
	
	/// <summary>
	/// Moves the button to its hidden position and drops the reference; the button itself is
	/// removed with the menu's button list.
	/// </summary>
	void StopDex()
	{
		if( mDex != null )
		{
			mDexPos.mY = Game.mScreenY + DexPixel;
			mDex.setPositions( mDexPos, mDexPos );
			mDex = null;
		}
	}
	
	//====================================================
	//-- LEVELSELECT
	//====================================================

	Scroller mScroller;

	/// <summary>
	/// Replaces the main menu buttons with a back button (id 1) in the top-right corner and a
	/// scroller of three LevelSelect pages. It clears mRequestedStage so that an old request is not
	/// acted on.
	/// </summary>
	void startLevelselect()
	{
		Button.deleteAll( mRootMainMenu );
		Game.freeMemory();
		
		mMainMenuCnt = 0;
		mMenuAction = 0;
		mMainMenuType = 1;
		mRequestedStage = -1;
		
		Button b;
		VectF pos = new VectF();

		b = Button.AddNew( mRootMainMenu, "buttonMenu", null, null, 1 );
		pos.set( Game.mScreenX - 32, 32 );

		if( b != null )
		{
			b.setPositions( pos, pos );
		}
		
		List<ScrollElement> root = new List<ScrollElement>();
		int end = 1;
		
		LevelSelect le = new LevelSelect();
		root.Add( le );
		le.setup( 0, 0, false );
		
		for( int i = 0; i < 2; i++ )
		{
			le = new LevelSelect();
			root.Add( le );
			le.setup( 1 + i, 0, false );
			
			end++;
		}

		// The scroll area is 554 by 904 units, centred vertically on the screen.
		VectF area = new VectF( 554, 904 );
		mScroller = new Scroller( 0, Game.mScreenX, 34, end, area, ( Game.mScreenY - 904 ) / 2, root );
	}
	
	/// <summary>
	/// A pending stage request is handled before any button or scroller input. Stage numbers are
	/// clamped to 0 through mStages.Length - 1.
	/// </summary>
	void doLevelselect()
	{
		if( mRequestedStage >= 0 )
		{
			stopLevelselect();
			// A requested value of 1000 or more leaves the level select for the main menu without
			// loading a stage. Values below 1000 are clamped into the range of mStages before loading.
			if( mRequestedStage < 1000 )
			{
				mAct_Stage = mRequestedStage;
				if( mAct_Stage < 0 )
				{
					mAct_Stage = 0;
				}
				else
				if( mAct_Stage >= mStages.Length )
				{
					mAct_Stage = mStages.Length - 1;
				}
				stopMainMenu();
			}
			else
			{
				startMainMenu();
			}
			
			return;
		}
		
		Button.executeAll( mRootMainMenu );
		int id = Button.getPressedId( mRootMainMenu );
		// Back sets the timer straight to 1, which is already past 0.2, so it returns to the main
		// menu in this same frame.
		if( Application.platform == RuntimePlatform.Android )
		{
			if( Input.GetKeyUp( KeyCode.Escape ) )
			{
				mMainMenuCnt = 1f;
				mMenuAction = 1;
			}
		}
		
		if( mMainMenuCnt > 0 )
		{
			mMainMenuCnt += Game.DT;
			if( mMainMenuCnt > 0.2f )
			{
				if( mMenuAction == 1 )
				{
					stopLevelselect();
					startMainMenu();
				}
				// Once the delayed action fires, the scroller is not run for that frame.
				return;
			}
		}
		
		if( id > 0 )
		{
			Button.clearAllPressed( mRootMainMenu );
			Game.mGame.freeAllInput();
			Game.mGame.playSFX( SFX.Huss );
			mMainMenuCnt = 0.0001f;
			mMenuAction = id;
		}
	
		mScroller.execute();
	}
	
	void renderLevelselect()
	{
		VectF pos = new VectF( Game.mScreenX / 2, Game.mScreenY / 2 );
		mMenuBackground.render( pos );
		
		mScroller.render();
		Button.renderAll( mRootMainMenu );
	}
	
	void stopLevelselect()
	{
		Button.deleteAll( mRootMainMenu );
		mScroller = null;
	}
	
	/// <summary>
	/// Sends control id 1, event 1, value 0 to the route manager after the stage is created;
	/// loadStage then calls processInitEvents.
	/// </summary>
	void sendInitEvent()
	{
		ControlData cd = new ControlData();
		cd.mId = 1;
		cd.mEvent = 1;
		cd.mValue = 0;

		if( RouteManager.mRouteManager != null ) RouteManager.mRouteManager.processEvent( cd );
	}
}
