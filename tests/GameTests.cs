/*
 * Drives the whole game through Host.Run with text scripts of taps, touches, waits, draws and key
 * presses, then checks what the stubs printed: played clips, opened links, saved prefs and, for
 * each draw command, a "draw name x y w h frame rotation" line per texture. Play clears or keeps
 * the saved prefs and captures the console, Stage and the constants build scripts, and Drawn and
 * Lines pull fields and lines back out of the output. Some tests also set or read statics such as
 * Game.mGame, BladeGame.mRequestedStage or PlayerPrefs before or after a run, so they rely on the
 * state the last run left.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Xunit;

//---------------------------------------------------------------------------------

// each test plays a command script through the host and looks at what it printed; the tests share
// static state, so they stay in this one class, which xunit runs one test at a time
public class GameTests
{
	/// <summary>
	/// Taps the point that starts a new game from stage 0 and waits 3 seconds.
	/// </summary>
	const string NewGame = "tap 960 151\nwait 3\n";
	/// <summary>
	/// After a new game, a tap at the screen centre clears stage 0, the Dumb stage.
	/// </summary>
	const string WinDumb = NewGame + "tap 960 540\nwait 3\n";
	/// <summary>
	/// Drags finger 0 200 pixels to the left, which turns the level select one page on.
	/// </summary>
	const string SwipeLeft = "down 0 1200 500\nmove 0 1000 500\nup 0\n";

	/// <summary>
	/// aFresh false keeps the prefs file of the previous run, so a test can check what was saved.
	/// The console is pointed at a new StringWriter, so every line the game and the stubs print
	/// during this run is returned.
	/// </summary>
	static string Play( string aScript, bool aFresh = true )
	{
		if( aFresh ) PlayerPrefs.DeleteAll();
		System.IO.StringWriter output = new System.IO.StringWriter();
		System.Console.SetOut( output );
		Host.Run( new System.IO.StringReader( aScript ) );
		return output.ToString();
	}

	// opens a stage through the level select of a fresh main menu
	static string Stage( int aStage )
	{
		// The tap opens the level select. Each page holds 12 tiles in 3 columns and 4 rows, so
		// stage 13 needs one swipe and tile 1, the middle of the top row: x 775 + 185 = 960, y
		// 201. Stage 16 gives tile 4, x 960, y 201 + 226 = 427.
		string s = "tap 960 323\nwait 0.3\n";
		for( int i = 0; i < aStage / 12; i++ ) s += SwipeLeft;
		int tile = aStage % 12;
		return s + $"tap {775 + tile % 3 * 185} {201 + tile / 3 * 226}\n";
	}

	// for each draw whose background is aBackground: a field (2 x, 3 y, 6 frame, 7 rotation) of each aName drawn
	static List<string> Drawn( string aOutput, string aBackground, string aName, int aField )
	{
		// Splitting on the background line and skipping the first part leaves one chunk per draw
		// of that background. The fields of each matching line are joined with no separator, so a
		// frame with no such texture gives "" and the frames 0, 0 and 1 of a numbers strip give
		// "001".
		return aOutput.Split( "draw " + aBackground ).Skip( 1 ).Select( d => string.Concat(
			d.Split( '\n' ).Where( l => l.StartsWith( "draw " + aName + " " ) ).Select( l => l.Split( ' ' )[ aField ] ) ) ).ToList();
	}

	//----------------------------------------------------
	//-- MAIN MENU
	//----------------------------------------------------

	[Fact]
	public void StartOpensMainMenu()
	{
		// The fresh run opens the main menu at once, with no Continue button because nothing is
		// saved yet.
		string o = Play( "wait 0.1\ndraw" );
		Assert.Contains( "showInterstitial", o );
		Assert.Contains( "Main Menu", o );
		foreach( string name in new[] { "mainmenu", "newgame-up", "level-up", "score-up", "f2", "vibe" } ) Assert.Contains( "draw " + name + " ", o );
		Assert.DoesNotContain( "conti-up", o );
	}

	[Fact]
	public void VibrationToggleIsSaved()
	{
		// The drag that starts on the vibration button must not toggle it: only the later tap
		// prints a Vibration line.
		string o = Play( "down 0 1835 1006\nmove 0 1500 1006\nup 0\nwait 0.3\ntap 1835 1006\nwait 0.3\ndraw" );
		Assert.Single( Lines( o, "Vibration" ) );
		Assert.Contains( "Vibration0", o );
		Assert.Contains( "draw vibe_off", o );
		// Kept prefs: the next run starts with vibration off, and a tap turns it on and gives a
		// vibration at once.
		o = Play( "wait 0.1\ndraw\ntap 1835 1006\nwait 0.3", false );
		Assert.Contains( "draw vibe_off", o );
		Assert.Contains( "Vibrate\nVibration1", o );
	}

	static string[] Lines( string aOutput, string aStart )
	{
		return aOutput.Split( '\n' ).Where( l => l.StartsWith( aStart ) ).ToArray();
	}

	[Fact]
	public void FacebookAndScoreOpenTheirPages()
	{
		string o = Play( "tap 960 910\nwait 0.3\ntap 960 495\nwait 0.3\n" + NewGame );
		Assert.Contains( "FaceBook\nOpenURL https://www.facebook.com/", o );
		Assert.Contains( "Score\nShowLeaderboardUI", o );
		Assert.Contains( "Start Level: 0 Dumb", o );
	}

	[Fact]
	public void PromoRisesFallsAndOpensOnce()
	{
		// Field 3 is y, so a smaller y means the promo rose on screen; after the shake it has
		// fallen more than 60 pixels.
		string o = Play( "wait 3\ndraw\nwait 1\ndraw\nshake\nwait 1\ndraw" );
		float[] y = Drawn( o, "mainmenu", "DexterSlice", 3 ).Select( float.Parse ).ToArray();
		Assert.True( y[ 1 ] < y[ 0 ] && y[ 2 ] > y[ 1 ] + 60 );

		o = Play( "wait 5\ntap 960 1062\nwait 0.3" );
		Assert.Contains( "DexPressed\nOpenURL market://details", o );
		// Once the promo has been opened, a later run with the same prefs no longer shows it.
		Assert.DoesNotContain( "DexterSlice", Play( "wait 5\ndraw", false ) );
	}

	[Fact]
	public void BackKeyQuits()
	{
		// Back in the main menu quits, and the host draws nothing afterwards.
		string o = Play( "back\nwait 1\ndraw" );
		Assert.True( Application.isQuitting );
		Assert.DoesNotContain( "draw", o );
	}

	[Fact]
	public void ProgressIsSaved()
	{
		Play( WinDumb );
		// After stage 0 is won, the main menu shows Continue, which starts stage 1.
		string o = Play( "wait 0.1\ndraw\ntap 960 323\nwait 0.3", false );
		Assert.Contains( "draw conti-up", o );
		Assert.Contains( "Continue\nStart Level: 1 Tutorial Move", o );
	}

	//----------------------------------------------------
	//-- STAGES AND PLAY
	//----------------------------------------------------

	[Fact]
	public void NewGameShowsTheLayersOneAfterTheOther()
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetInt( "PlayedSec", 500 );
		// Starting a new game sets the saved played seconds back to 0.
		Assert.Contains( "New Game\nStart Level: 0 Dumb", Play( NewGame, false ) );
		Assert.Equal( 0, Game.mSavedData.mPlayedSec );

		string o = Play( Stage( 13 ) + "wait 2.1\ndraw\nwait 3\ndraw" );
		// Stage 13 is on the second page of the level select. Five huss clips play after it
		// starts; the knife is missing from the draw at 2.1 seconds and is drawn turned 90 degrees
		// at 5.1 seconds.
		Assert.Equal( 5, Lines( o.Substring( o.IndexOf( "Start Level: 13" ) ), "Play huss" ).Length );
		Assert.Equal( new[] { "", "90" }, Drawn( o, "table", "knife", 7 ) );
	}

	[Fact]
	public void BladesMoveWithinTheirRange()
	{
		// the guillotine slides down, the knife (over the guillotine, on a higher layer) across
		// and a scissor turns, each no further than its range
		string o = Play( Stage( 13 ) + "wait 5\ndown 1 1200 540\nmove 1 1200 900\nup 1\ndown 1 960 800\nmove 1 1400 800\nup 1\ndown 2 1053 633\nmove 2 217 409\ndraw" );
		Assert.Contains( "draw guillotine 660 760 600 40 0 0", o );
		Assert.Contains( "draw knife 1200 220 600 40 0 90", o );
		Assert.Contains( "draw scissor 700 260 520 40 0 135", o );
		// Moving a blade leaves the slide sound audible.
		Assert.True( Game.mGame.mSFX[ (int)SFX.Slide ].volume > 0 );
	}

	[Fact]
	public void LinkedAndClockworkBladesMove()
	{
		// On stage 7, dragging one point moves the knife to x 1090.
		Assert.Contains( "draw knife 1090 ", Play( Stage( 7 ) + "wait 5\ndown 0 500 200\nmove 0 500 350\ndraw" ) );

		string o = Play( Stage( 9 ) + "wait 5\ndraw\nwait 0.5\ndraw" );
		Assert.Contains( "Play spin", o );
		List<string> turn = Drawn( o, "table", "clockwork", 7 );
		Assert.NotEqual( turn[ 0 ], turn[ 1 ] );
		// Leaving stage 9 with the back key must stop the spin sound that its clockwork started.
		Play( Stage( 9 ) + "wait 5\nback\nwait 0.1" );
		Assert.False( Game.mGame.mSFX[ (int)SFX.Spin ].isPlaying );
	}

	[Fact]
	public void HoldingTheClearButtonsWins()
	{
		string o = Play( WinDumb + "draw" );
		Assert.Contains( "Level Win\nPlay cheer2", o );
		// Bits keeps one bit per won stage as a number: only stage 0 is won, so it is "1".
		Assert.Equal( "1", PlayerPrefs.GetString( "Bits", "0" ) );
		Assert.Equal( new[] { "001" }, Drawn( o, "gamemenu", "numbers", 6 ) );
		foreach( string name in new[] { "clock-digit", "conti-up", "replay-up", "main-up" } ) Assert.Contains( "draw " + name + " ", o );
	}

	[Fact]
	public void PressingACoveredButtonLoses()
	{
		// On stage 1 a tap at the centre hits a covered button. Only one of the two later draws
		// shows the table, with bloodFrom at x 978; the menu after the stage offers Replay and
		// Main Menu but not Continue.
		string o = Play( Stage( 1 ) + "wait 5\ntap 960 540\nwait 2\ndraw\nwait 2\ndraw" );
		Assert.Contains( "Level Lost\nPlay squish", o );
		Assert.Contains( "Vibrate", o );
		Assert.Equal( 1, PlayerPrefs.GetInt( "FingerLost", 0 ) );
		Assert.Equal( new[] { "978" }, Drawn( o, "table", "bloodFrom", 2 ) );
		Assert.Contains( "draw replay-up", o );
		Assert.Contains( "draw main-up", o );
		Assert.DoesNotContain( "conti-up", o );
	}

	[Fact]
	public void ABladeReachingAHeldButtonLoses()
	{
		// the scissor turns off both buttons, one is held and the scissor turns back over it
		string clear = Stage( 6 ) + "wait 5\ndown 0 900 540\nmove 0 400 1040\ndown 1 660 540\n";
		// Holding the second button only loses once finger 0 turns the scissor back over it.
		Assert.DoesNotContain( "Level Lost", Play( clear ) );
		Assert.Contains( "Level Lost", Play( clear + "move 0 900 540" ) );
	}

	[Fact]
	public void AfterStageMenuContinuesReplaysAndLeaves()
	{
		// Replay after the first stage is won plays it again; Main Menu after a lost stage
		string o = Play( WinDumb + "tap 942 712\nwait 3\ntap 960 540\nwait 3\ntap 960 540\nwait 3\ntap 960 540\nwait 5\ntap 960 712\nwait 0.3" );
		// Substring(13) cuts "Start Level: " off, so the list reads stage 0 won, stage 0 replayed
		// and stage 1 reached through Continue.
		Assert.Equal( new[] { "0 Dumb", "0 Dumb", "1 Tutorial Move" }, Lines( o, "Start Level: " ).Select( l => l.Substring( 13 ) ) );
		// The output ends with a line break, so the last split part is empty and [^2] is the last
		// printed line.
		Assert.Equal( "Main Menu", Lines( o, "" )[ ^2 ] );
	}

	[Fact]
	public void BackKeyInPlayOpensTheMenuOfThatStage()
	{
		string o = Play( WinDumb + "tap 960 540\nwait 3\nback\nwait 0.1\ndraw\ntap 942 712\nwait 3\nback\nwait 0.1\nback\nwait 0.1" );
		// The back key on stage 1 opens that stage's menu, which shows 002; replaying it and
		// pressing back twice ends in the main menu.
		Assert.Equal( new[] { "002" }, Drawn( o, "gamemenu", "numbers", 6 ) );
		Assert.Equal( 2, Lines( o, "Start Level: 1 " ).Length );
		Assert.Equal( "Main Menu", Lines( o, "" )[ ^2 ] );
	}

	[Fact]
	public void WinningTheLastStageWrapsAndEndsTheRound()
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetInt( "ActStage", 35 );
		PlayerPrefs.SetInt( "FingerLost", 3 );
		// (1 << 35) - 1 marks stages 0 to 34 as won, and ActStage 35 makes Continue open the last
		// stage.
		PlayerPrefs.SetString( "Bits", ( ( 1L << 35 ) - 1 ).ToString() );
		string o = Play( "tap 960 323\nwait 5\ndown 1 1150 540\nmove 1 1150 900\nup 1\ntap 960 540\nwait 0.1", false );
		Assert.Contains( "Start Level: 35 Ep1_Chaos", o );
		Assert.Contains( "Level Win\nAll Level Done", o );
		// Winning the last stage with all others won ends the round: the current stage, the lost
		// fingers and the played seconds all go back to 0.
		Assert.Equal( 0, PlayerPrefs.GetInt( "ActStage", -1 ) );
		Assert.Equal( 0, PlayerPrefs.GetInt( "FingerLost", -1 ) );
		Assert.Equal( 0, PlayerPrefs.GetInt( "PlayedSec", -1 ) );
	}

	[Fact]
	public void EveryStageIsCoveredAndCanBeCleared()
	{
		// The empty script runs the host once before the stage table and the statics are used
		// directly.
		Play( "" );
		Assert.Equal( BladeGame.mStages.Length, StageCreator.getStagecount() );
		foreach( string name in BladeGame.mStages )
		{
			// Each stage line reads "name:item;item;...". Items starting with F are buttons, whose
			// x and y are the second and third space-separated fields; every other item counts as
			// one blade, with ids from 1 up.
			string[] items = StageCreator.mStageTable.First( l => l.StartsWith( name + ":" ) ).Substring( name.Length + 1 ).Split( ';' );
			VectF[] buttons = items.Where( i => i[ 0 ] == 'F' ).Select( i => new VectF( float.Parse( i.Split( ' ' )[ 1 ] ), float.Parse( i.Split( ' ' )[ 2 ] ) ) ).ToArray();
			new RouteManager();
			StageCreator.createStage( name );
			RouteManager.mRouteManager.processInitEvents();
			// Before anything moves, only the Dumb stage has its buttons clear of blades within 80
			// pixels.
			foreach( VectF b in buttons ) Assert.True( BladeGame.mBladeGame.isAllBladeGone( b, b, 80 ) == ( name == "Dumb" ), name );
			for( int id = 1; id <= items.Length - buttons.Length; id++ )
			{
				ControlData cd = new ControlData();
				cd.mId = (ushort)id;
				cd.mEvent = 1;
				cd.mValue = 100;
				// Event 1 with value 100 is sent to every blade; afterwards every button must be
				// clear.
				BladeGame.mBladeGame.getBlade( cd.mId ).processEvent( cd );
			}
			foreach( VectF b in buttons ) Assert.True( BladeGame.mBladeGame.isAllBladeGone( b, b, 80 ), name );
			// These statics carry over between stages, so they are reset before the next stage is
			// built.
			BladeGame.mBladeGame.removeAllBlade();
			Base.cleanup();
			FinalButton.mButtons = 0;
		}
	}

	//----------------------------------------------------
	//-- LEVEL SELECT
	//----------------------------------------------------

	[Fact]
	public void LevelSelectTurnsItsThreePages()
	{
		const string SwipeRight = "down 0 1000 500\nmove 0 1200 500\nup 0\ndraw\n";
		string o = Play( "tap 960 323\nwait 0.3\ndraw\n" + SwipeLeft + "draw\n" + SwipeLeft + "draw\n" + SwipeLeft + "draw\n"
			+ SwipeRight + SwipeRight + SwipeRight + "down 0 1000 60\nmove 0 1034 60\nup 0\ndraw" );
		// Each page's tile numbers are the frames of its numbers strip, joined with no separator,
		// such as 1 to 12 on the first page.
		string[] pages = { "123456789101112", "131415161718192021222324", "252627282930313233343536" };
		// Three swipes left stop on the last page and three right go back to the first; the final
		// 34-pixel drag turns no page.
		Assert.Equal( new[] { 0, 1, 2, 2, 1, 0, 0, 0 }.Select( p => pages[ p ] ), Drawn( o, "mainmenu", "numbers", 6 ) );
	}

	[Fact]
	public void TileTapPlaysItsStage()
	{
		Assert.Contains( "Start Level: 16 Two Scissors Clockwork", Play( Stage( 16 ) + "wait 0.1" ) );
	}

	[Fact]
	public void MenuButtonAndBackKeyLeaveTheLevelSelect()
	{
		string o = Play( "tap 960 323\nwait 0.3\ntap 1888 32\nwait 0.3\ndraw\ntap 960 323\nwait 0.3\nback\nwait 0.3\ndraw" );
		// Three main menus: the start, the return by the menu button and the return by the back
		// key.
		Assert.Equal( 3, Lines( o, "Main Menu" ).Length );
		Assert.Equal( 2, Lines( o, "draw newgame-up" ).Length );

		// a request of 1000 or more loads no stage and goes back to the main menu too
		Play( "tap 960 323\nwait 0.3" );
		// Update and OnGUI are called directly, without the host, to handle this request before
		// the menu is drawn.
		BladeGame.mRequestedStage = 1000;
		Game.mGame.Update();
		Game.mGame.OnGUI();
		Assert.Contains( GUI.drawn, d => d.StartsWith( "newgame-up " ) );
	}
}
