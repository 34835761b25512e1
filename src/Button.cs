/*
 * Keeps one screen's buttons in a list and watches the touch slots for them. executeAll records
 * presses, getPressedId gives the first pressed id in list order, and clearAllPressed resets them,
 * so a press stays set until it is cleared.
 */
using UnityEngine;
using System.Collections.Generic;

//---------------------------------------------------------------------------------

public class Button
{
	int mId;
	Sprite mUp;
	Sprite mDown;
	VectF mPosUp = new VectF();
	VectF mPosDown = new VectF();
	bool mToggleButton;
	bool mToggle;
	bool mPressed;
	// the slot of the finger that landed on the button, -1 for none
	int mFinger = -1;

	public static Button AddNew( List<Button> aList, string aUp, string aDown, string aThird, int aId )
	{
		Button b = new Button();
		b.mId = aId;
		b.mUp = load( aUp );
		// Without a down picture, both states draw the same sprite.
		b.mDown = ( aDown != null ) ? load( aDown ) : b.mUp;
		aList.Add( b );
		return b;
	}

	static Sprite load( string aName )
	{
		Sprite s = new Sprite();
		s.loadSprite( aName, 0 );
		s.setOffsetCenter();
		return s;
	}

	public void setPositions( VectF aUp, VectF aDown )
	{
		mPosUp.set( aUp );
		mPosDown.set( aDown );
	}

	public void setToggleButton( bool aToggle )
	{
		mToggleButton = aToggle;
	}

	public static void setToggle( List<Button> aList, int aId, bool aOn )
	{
		foreach( Button b in aList )
		{
			if( b.mId == aId ) b.mToggle = aOn;
		}
	}

	public void setRotation( float aRotation )
	{
		mUp.setRotation( aRotation );
		mDown.setRotation( aRotation );
	}

	bool isIn( VectF aPos )
	{
		// The hit box is the up picture's unscaled size, centred on the up position to match its
		// centre offset.
		return Mathf.Abs( aPos.mX - mPosUp.mX ) <= mUp.mWidth / 2 && Mathf.Abs( aPos.mY - mPosUp.mY ) <= mUp.mHeight / 2;
	}

	// a finger that lands on the button and lifts on it presses it
	void execute()
	{
		for( int i = 0; i < Game.mGame.mInput.Length; i++ )
		{
			TouchInput t = Game.mGame.mInput[ i ];
			// A finger that lands inside claims the button and replaces any earlier finger.
			if( t.mState == TouchEvent.Down && isIn( t.mPos ) ) mFinger = i;
			if( mFinger == i && t.mState != TouchEvent.Down && t.mState != TouchEvent.Move )
			{
				// Up inside sets the press, while Cancel or Up outside only release the button;
				// the |= keeps an earlier press until clearAllPressed.
				mPressed |= t.mState == TouchEvent.Up && isIn( t.mPos );
				mFinger = -1;
			}
		}
	}

	void render()
	{
		// The button shows its down picture while a finger holds it or while its toggle is on.
		if( mFinger >= 0 || ( mToggleButton && mToggle ) )
		{
			mDown.render( mPosDown );
		}
		else
		{
			mUp.render( mPosUp );
		}
	}

	//----------------------------------------------------
	//-- LISTS
	//----------------------------------------------------

	public static void executeAll( List<Button> aList )
	{
		foreach( Button b in aList ) b.execute();
	}

	public static int getPressedId( List<Button> aList )
	{
		foreach( Button b in aList )
		{
			if( b.mPressed ) return b.mId;
		}
		// 0 stands for no press, so a button with id 0 can't be told apart from none.
		return 0;
	}

	public static void clearAllPressed( List<Button> aList )
	{
		foreach( Button b in aList ) b.mPressed = false;
	}

	public static void renderAll( List<Button> aList )
	{
		foreach( Button b in aList ) b.render();
	}

	public static void deleteAll( List<Button> aList )
	{
		aList.Clear();
	}
}
