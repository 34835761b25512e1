using UnityEngine;
using System.Collections.Generic;

//---------------------------------------------------------------------------------

// shows one page at a time, its area centred between x0 and x1 and its top at y; a finger that
// moves more than the swipe distance across and lifts turns the page
public class Scroller
{
	int mSwipe;
	int mPages;
	int mPage;
	VectF mPos;
	List<ScrollElement> mList;
	float[] mDownX = new float[ 10 ];

	public Scroller( float aX0, float aX1, int aSwipe, int aPages, VectF aArea, float aY, List<ScrollElement> aList )
	{
		mSwipe = aSwipe;
		mPages = aPages;
		mPos = new VectF( ( aX0 + aX1 - aArea.mX ) / 2, aY );
		mList = aList;
	}

	public void execute()
	{
		for( int i = 0; i < Game.mGame.mInput.Length; i++ )
		{
			TouchInput t = Game.mGame.mInput[ i ];
			if( t.mState == TouchEvent.Down ) mDownX[ i ] = t.mPos.mX;
			float dx = t.mPos.mX - mDownX[ i ];
			if( t.mState == TouchEvent.Up && Mathf.Abs( dx ) > mSwipe )
			{
				mPage = Mathf.Clamp( mPage + ( ( dx < 0 ) ? 1 : -1 ), 0, mPages - 1 );
				return;
			}
		}
		mList[ mPage ].execute( mPos );
	}

	public void render()
	{
		mList[ mPage ].render( mPos );
	}
}
