/*
 * Builds stages from a text table. init splits each line at its first colon into a name and an
 * item list and files the list under that name. createStage parses the named list item by item,
 * making a FinalButton for each F and passing each blade's id, type and BladeDesc to
 * BladeGame.createBlade. init must run before getStagecount or createStage.
 */
using System.Collections.Generic;

//---------------------------------------------------------------------------------

public class StageCreator
{
	// one line a stage: its name, then items separated by ';': "F x y" is a final button and
	// "T id layer x y w h angle range link" a blade, T being G, K, S or C (see BladeDesc)
	public static readonly string[] mStageTable = new string[] {
		"Dumb:F 960 540",
		"Tutorial Move:F 960 540;G 1 2 700 540 520 40 0 240 0",
		"One Guillotine:F 960 600;G 1 2 660 580 600 60 0 260 0",
		"One Knife:F 960 540;K 1 2 960 280 520 40 90 260 0",
		"Two Guillotines one Blade:F 960 540;G 1 2 700 525 520 40 0 240 0;G 2 3 700 555 520 40 0 240 0;K 3 4 960 280 520 40 90 260 0",
		"Two Scissors:F 960 540;S 1 2 960 780 480 40 270 90 0;S 2 3 720 540 480 40 0 90 0",
		"Scissor Two Buttons:F 660 540;F 1260 540;S 1 2 400 540 1120 40 0 90 0",
		"Linked:F 960 540;G 1 2 300 200 400 40 0 300 2;K 2 3 960 280 520 40 90 260 0",
		"Four Blades:F 960 540;G 1 2 700 520 520 40 0 260 0;G 2 3 700 560 520 40 0 240 0;K 3 4 940 280 520 40 90 260 0;K 4 5 980 280 520 40 90 240 0",
		"Scissor Clockwork:F 960 540;S 1 2 960 780 480 40 270 90 0;C 2 3 300 300 200 30 0 60 0",
		"Six Ball:F 560 340;F 960 340;F 1360 340;F 560 740;F 960 740;F 1360 740;G 1 2 300 340 1320 40 0 200 0;G 2 3 300 740 1320 40 0 200 0",
		"Linked Two:F 660 540;F 1260 540;G 1 2 300 150 400 40 0 300 2;K 2 3 660 280 520 40 90 260 3;K 3 4 1260 280 520 40 90 260 0",
		"Radial:F 960 540;S 1 2 660 540 520 40 0 90 0;S 2 3 960 240 520 40 90 90 0",
		"Four Blades Cross:F 960 540;G 1 2 660 540 600 40 0 240 0;K 2 3 960 240 600 40 90 240 0;S 3 4 700 280 520 40 45 90 0;S 4 5 1220 280 520 40 135 90 0",
		"Blende B:F 960 540;S 1 2 660 240 600 40 45 90 0;S 2 3 1260 240 600 40 135 90 0;S 3 4 1260 840 600 40 225 90 0;S 4 5 660 840 600 40 315 90 0",
		"Four Blades Rot:F 960 540;S 1 2 660 540 520 40 0 90 0;S 2 3 960 240 520 40 90 90 0;S 3 4 1260 540 520 40 180 90 0;S 4 5 960 840 520 40 270 90 0",
		"Two Scissors Clockwork:F 960 540;S 1 2 960 780 480 40 270 90 0;S 2 3 720 540 480 40 0 90 0;C 3 4 1600 250 200 30 0 90 0",
		"Five Blades:F 960 540;G 1 2 700 500 520 40 0 260 0;G 2 3 700 580 520 40 0 220 0;K 3 4 920 280 520 40 90 260 0;K 4 5 1000 280 520 40 90 220 0;S 5 6 960 800 500 40 270 90 0",
		"Cross 4:F 960 240;F 660 540;F 1260 540;F 960 840;G 1 2 400 540 1120 40 0 180 0;K 2 3 960 100 880 40 90 200 0",
		"Marocco:F 960 540;S 1 2 560 540 800 40 0 90 0;S 2 3 1360 540 800 40 180 90 0;G 3 4 660 500 600 40 0 240 0",
		"Six Fun:F 960 540;G 1 2 700 520 520 40 0 260 0;G 2 3 700 560 520 40 0 240 0;K 3 4 940 280 520 40 90 260 0;K 4 5 980 280 520 40 90 240 0;S 5 6 660 240 600 40 45 90 0;S 6 7 1260 240 600 40 135 90 0",
		"Grid B:F 660 540;F 1260 540;G 1 2 400 540 1120 40 0 220 0;K 2 3 660 280 520 40 90 240 0;K 3 4 1260 280 520 40 90 240 0",
		"Pendulum:F 960 540;S 1 2 960 100 600 40 90 90 0;G 2 3 700 560 520 40 0 240 0",
		"What:F 960 540;K 1 2 960 280 520 40 90 260 0;G 2 3 700 540 520 40 0 240 0",
		"slowMotion:F 960 540;G 1 2 700 540 520 40 0 240 0;C 2 3 300 800 200 30 0 20 0",
		"nine:F 960 540;G 1 2 700 500 520 40 0 280 0;G 2 3 700 540 520 40 0 260 0;G 3 4 700 580 520 40 0 240 0;K 4 5 920 280 520 40 90 280 0;K 5 6 960 280 520 40 90 260 0;K 6 7 1000 280 520 40 90 240 0;S 7 8 660 240 600 40 45 90 0;S 8 9 1260 240 600 40 135 90 0;S 9 10 960 840 500 40 270 90 0",
		"sixPin:F 560 540;F 960 540;F 1360 540;K 1 2 560 280 520 40 90 200 0;K 2 3 960 280 520 40 90 200 0;K 3 4 1360 280 520 40 90 200 0",
		"wiper:F 760 540;F 1160 540;S 1 2 400 540 1000 40 0 90 0;C 2 3 960 150 150 30 0 90 0",
		"Ep1_Intro:F 960 540;G 1 2 700 540 520 40 0 240 0",
		"Ep1_Flower:F 960 540;S 1 2 700 540 480 40 0 90 0;S 2 3 960 280 480 40 90 90 0;S 3 4 1220 540 480 40 180 90 0;S 4 5 960 800 480 40 270 90 0",
		"Ep1_FindOut:F 960 540;G 1 2 300 150 400 40 0 300 2;G 2 3 700 540 520 40 0 240 0",
		"Ep1P_OpenBits:F 660 540;F 1260 540;K 1 2 660 280 520 40 90 240 0;K 2 3 1260 280 520 40 90 240 0",
		"Ep1_Blende:F 960 540;S 1 2 660 240 600 40 45 90 0;S 2 3 1260 840 600 40 225 90 0",
		"Ep1_Fan:F 960 540;S 1 2 960 900 500 40 270 90 0;S 2 3 960 900 500 40 260 100 0",
		"Ep1_Order:F 960 540;K 1 2 960 280 520 40 90 260 2;G 2 3 700 540 520 40 0 240 0",
		"Ep1_Chaos:F 960 540;G 1 2 700 540 520 40 0 240 0;C 2 3 1600 200 150 30 0 90 0"
	};
	/// <summary>
	/// Maps a name to its item list; a name given twice keeps its later line, and calling init
	/// again only rewrites the same entries.
	/// </summary>
	static Dictionary<string, string> mStages = new Dictionary<string, string>();

	public static void init()
	{
		foreach( string line in mStageTable )
		{
			// The first colon splits the line, so a name can't contain one; a line with no colon
			// makes IndexOf return -1 and Substring throw.
			int i = line.IndexOf( ':' );
			mStages[ line.Substring( 0, i ) ] = line.Substring( i + 1 );
		}
	}

	/// <summary>
	/// Counts distinct names, and is 0 before init.
	/// </summary>
	public static int getStagecount()
	{
		return mStages.Count;
	}

	public static void createStage( string aName )
	{
		// An unknown name throws KeyNotFoundException.
		foreach( string item in mStages[ aName ].Split( ';' ) )
		{
			// Fields are split on single spaces, so two spaces in a row would give an empty field
			// and shift the rest.
			string[] v = item.Split( ' ' );
			// For F x y, only the position is read.
			if( v[ 0 ] == "F" )
			{
				new FinalButton( new VectF( float.Parse( v[ 1 ] ), float.Parse( v[ 2 ] ) ) );
				continue;
			}

			BladeDesc d = new BladeDesc();
			// For "K 1 2 960 280 520 40 90 260 0" this reads Layer2, pivot (960, 280), length 520,
			// thickness 40, angle 90, range 260 and link 0.
			d.mLayer = (RenderLayer)int.Parse( v[ 2 ] );
			d.mPos = new VectF( float.Parse( v[ 3 ] ), float.Parse( v[ 4 ] ) );
			d.mW = float.Parse( v[ 5 ] );
			d.mH = float.Parse( v[ 6 ] );
			d.mAngle = float.Parse( v[ 7 ] );
			d.mRange = float.Parse( v[ 8 ] );
			// 0 means no link, since Blade.sendLink then sends nothing; "G 1 2 300 200 400 40 0
			// 300 2" makes blade 1 drive blade 2.
			d.mLink = ushort.Parse( v[ 9 ] );
			// The letter's place in "GKSC" picks the BladeType, whose members are in that order: K
			// gives 1, Knife. A letter outside the four gives -1, which is not a member.
			BladeGame.mBladeGame.createBlade( int.Parse( v[ 1 ] ), (BladeType)"GKSC".IndexOf( v[ 0 ] ), d );
		}
	}
}
