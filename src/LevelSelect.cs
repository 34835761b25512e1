//---------------------------------------------------------------------------------

// a page of the level select: 12 stage tiles, 3 columns by 4 rows of the 554 x 904 area
public class LevelSelect : ScrollElement
{
	const float CellW = 554 / 3.0f;
	const float CellH = 904 / 4.0f;

	int mFirst;
	Sprite mNumbers;
	// the tile that each finger landed on
	int[] mDownTile = new int[ 10 ];

	public void setup( int aPage, int aPack, bool aLocked )
	{
		mFirst = aPage * 12;
		mNumbers = new Sprite();
		mNumbers.loadSprite( "numbers", 0 );
		mNumbers.setAnimHorizontalTiled( 10 );
		mNumbers.setOffset( 0, mNumbers.mHeight / 2 );
	}

	int getTile( VectF aPos, VectF aTouch )
	{
		float x = aTouch.mX - aPos.mX;
		float y = aTouch.mY - aPos.mY;
		if( x < 0 || y < 0 || x >= 3 * CellW || y >= 4 * CellH ) return -1;
		return (int)( y / CellH ) * 3 + (int)( x / CellW );
	}

	// a finger that lands on a tile and lifts on it asks for that stage
	public override void execute( VectF aPos )
	{
		for( int i = 0; i < Game.mGame.mInput.Length; i++ )
		{
			TouchInput t = Game.mGame.mInput[ i ];
			int tile = getTile( aPos, t.mPos );
			if( t.mState == TouchEvent.Down )
			{
				mDownTile[ i ] = tile;
			}
			else
			if( t.mState == TouchEvent.Up && tile >= 0 && tile == mDownTile[ i ] )
			{
				BladeGame.mRequestedStage = mFirst + tile;
			}
		}
	}

	// each tile shows its stage number at the centre of its cell
	public override void render( VectF aPos )
	{
		for( int k = 0; k < 12; k++ )
		{
			string number = ( mFirst + k + 1 ).ToString();
			VectF pos = new VectF( aPos.mX + ( k % 3 + 0.5f ) * CellW - number.Length * mNumbers.mWidth / 2, aPos.mY + ( k / 3 + 0.5f ) * CellH );
			foreach( char c in number )
			{
				mNumbers.setFrame( c - '0' );
				mNumbers.render( pos );
				pos.mX += mNumbers.mWidth;
			}
		}
	}
}
