//---------------------------------------------------------------------------------

// a round button: holding every one of them at once wins the stage
public class FinalButton : Base
{
	/// <summary>
	/// Counts the constructed buttons; the win test compares mActiveButtons with this count.
	/// </summary>
	public static int mButtons;
	public static int mActiveButtons;
	const float Radius = 80;

	VectF mPos;
	Sprite mSprite;
	TouchInput mTouch;

	public FinalButton( VectF aPos ) : base( ExecuteLayer.Layer0, RenderLayer.Layer1 )
	{
		mPos = aPos;
		mSprite = new Sprite();
		mSprite.loadSprite( "finalbutton", 0 );
		// The picture is scaled to 2 × Radius = 160 px across, the same circle the touch test
		// uses.
		mSprite.setScale( 2 * Radius / mSprite.mWidth, 2 * Radius / mSprite.mHeight );
		mSprite.setOffsetCenter();
		mButtons++;
	}

	public override void execute()
	{
		if( mTouch == null )
		{
			foreach( TouchInput t in Game.mGame.mInput )
			{
				float dx = t.mPos.mX - mPos.mX;
				float dy = t.mPos.mY - mPos.mY;
				// Only a Down inside the circle takes a finger: its squared distance must be at
				// most 6400 (80²).
				if( t.mState == TouchEvent.Down && dx * dx + dy * dy <= Radius * Radius )
				{
					mTouch = t;
					break;
				}
			}
			if( mTouch == null ) return;
			mActiveButtons++;
		}
		else
		if( mTouch.mState != TouchEvent.Move )
		{
			// Up or Cancel frees the button and removes it from the held count.
			mTouch = null;
			mActiveButtons--;
			return;
		}

		// pressed or held while a blade lies over it: the finger is cut
		if( !BladeGame.mBladeGame.isAllBladeGone( mPos, mTouch.mPos, Radius ) )
		{
			BladeGame.mBladeGame.gameOver( true, mTouch.mPos, new VectF( 0, 1 ) );
		}
		else
		if( mActiveButtons == mButtons )
		{
			// Winning needs no blade over this button and every counted button held on this frame.
			BladeGame.mBladeGame.gameOver( false, null, null );
		}
	}

	public override void render()
	{
		mSprite.render( mPos );
	}
}
