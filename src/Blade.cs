using UnityEngine;

//---------------------------------------------------------------------------------

public enum BladeType { Guillotine, Knife, Scissor, Clockwork }
public enum BladeState { Free, Locked }

// a bar from its pivot, mW long along its angle and mH thick
public class Blade : Base
{
	public ControlData mControlData = new ControlData();
	public BladeState mState;
	BladeType mType;
	Sprite mSprite;
	VectF mStart;
	VectF mPos;
	float mW;
	float mH;
	float mStartAngle;
	float mAngle;
	float mRange;
	// how far the blade has moved from its start: px, or degrees for the turning ones
	float mTravel;
	ushort mLink;
	TouchInput mTouch;
	VectF mLastTouch = new VectF();

	static bool mTurned;
	static bool mSpinOn;

	public Blade( ushort aId, ExecuteLayer aExecuteLayer, RenderLayer aRenderLayer ) : base( aExecuteLayer, aRenderLayer )
	{
		mControlData.mId = aId;
	}

	public void buildIt( BladeType aType, BladeDesc aDesc )
	{
		mType = aType;
		mState = ( aType == BladeType.Clockwork ) ? BladeState.Locked : BladeState.Free;

		mSprite = new Sprite();
		mSprite.loadSprite( aType.ToString().ToLower(), 0 );
		mSprite.setScale( aDesc.mW / mSprite.mWidth, aDesc.mH / mSprite.mHeight );
		mSprite.setOffset( 0, mSprite.mHeight / 2 );
	}

	public void setup( BladeDesc aDesc )
	{
		mStart = aDesc.mPos;
		mPos = new VectF( mStart );
		mW = aDesc.mW;
		mH = aDesc.mH;
		mStartAngle = mAngle = aDesc.mAngle;
		mRange = aDesc.mRange;
		mLink = aDesc.mLink;
	}

	// sets the travel, within 0 to mRange unless a clockwork turns, and gives back how far it moved
	float moveTo( float aTravel )
	{
		float moved = -mTravel;
		mTravel = ( mType == BladeType.Clockwork ) ? aTravel : Mathf.Clamp( aTravel, 0, mRange );
		moved += mTravel;

		mPos.set( mStart );
		mAngle = mStartAngle;
		if( mType == BladeType.Guillotine )
		{
			mPos.mY += mTravel;
		}
		else
		if( mType == BladeType.Knife )
		{
			mPos.mX += mTravel;
		}
		else
		{
			mAngle += mTravel;
		}
		return moved;
	}

	void sendLink()
	{
		if( mLink != 0 )
		{
			ControlData cd = new ControlData();
			cd.mId = mLink;
			cd.mEvent = 1;
			cd.mValue = 100 * mTravel / mRange;
			RouteManager.mRouteManager.processEvent( cd );
		}
	}

	// event 1: the blade that drives this one moved to mValue percent of its range
	public void processEvent( ControlData aData )
	{
		if( aData.mEvent == 1 )
		{
			moveTo( aData.mValue * mRange / 100 );
			sendLink();
		}
	}

	public void handleInput( TouchInput aTouch )
	{
		if( aTouch.mState == TouchEvent.Down )
		{
			// a finger that a blade on a higher layer took already is not taken again
			foreach( Base b in mBases )
			{
				if( b is Blade && ( (Blade)b ).mTouch == aTouch ) return;
			}
			if( mState != BladeState.Locked && isIn( aTouch.mPos ) )
			{
				mTouch = aTouch;
				mLastTouch.set( aTouch.mPos );
			}
		}
		else
		if( aTouch == mTouch )
		{
			if( aTouch.mState == TouchEvent.Up )
			{
				mTouch = null;
				return;
			}

			// the finger's travel along the blade's own way
			float travel = aTouch.mPos.mY - mLastTouch.mY;
			float px = 1;
			if( mType == BladeType.Knife )
			{
				travel = aTouch.mPos.mX - mLastTouch.mX;
			}
			else
			if( mType == BladeType.Scissor )
			{
				travel = ( angleTo( aTouch.mPos ) - angleTo( mLastTouch ) + 540 ) % 360 - 180;
				px = mW * Mathf.Deg2Rad;
			}
			mLastTouch.set( aTouch.mPos );

			BladeGame.mBladeGame.setSlideSFX( Mathf.Abs( moveTo( mTravel + travel ) ) * px );
			sendLink();
		}
	}

	float angleTo( VectF aPos )
	{
		return Mathf.Atan2( aPos.mY - mPos.mY, aPos.mX - mPos.mX ) * Mathf.Rad2Deg;
	}

	//----------------------------------------------------
	//-- SHAPE
	//----------------------------------------------------

	// how far aPos lies from the bar's middle line
	float getDistance( VectF aPos )
	{
		float dx = aPos.mX - mPos.mX;
		float dy = aPos.mY - mPos.mY;
		float c = Mathf.Cos( mAngle * Mathf.Deg2Rad );
		float s = Mathf.Sin( mAngle * Mathf.Deg2Rad );
		float along = dx * c + dy * s;
		float across = dy * c - dx * s;
		along -= Mathf.Clamp( along, 0, mW );
		return Mathf.Sqrt( along * along + across * across );
	}

	public bool isIn( VectF aPos )
	{
		return getDistance( aPos ) <= mH / 2;
	}

	// no point of the segment aP0-aP1 comes within aRadius of the bar: tested a pixel apart
	public bool checkCircleClear( VectF aP0, VectF aP1, float aRadius )
	{
		float dx = aP1.mX - aP0.mX;
		float dy = aP1.mY - aP0.mY;
		int steps = 1 + (int)Mathf.Sqrt( dx * dx + dy * dy );
		VectF p = new VectF();
		for( int i = 0; i <= steps; i++ )
		{
			p.set( aP0.mX + dx * i / steps, aP0.mY + dy * i / steps );
			if( getDistance( p ) < aRadius + mH / 2 ) return false;
		}
		return true;
	}

	//----------------------------------------------------
	//-- EXECUTE / RENDER
	//----------------------------------------------------

	// a clockwork turns by itself, mRange degrees a second
	public override void execute()
	{
		if( mType == BladeType.Clockwork )
		{
			moveTo( mTravel + mRange * Game.DT );
			mTurned = true;
		}
	}

	public override void render()
	{
		mSprite.setRotation( mAngle * Mathf.Deg2Rad );
		mSprite.render( mPos );
	}

	public static void checkSpinSfx()
	{
		if( mTurned && !mSpinOn )
		{
			mSpinOn = true;
			Game.mGame.playSFX( SFX.Spin );
		}
		else
		if( !mTurned && mSpinOn )
		{
			stopSpinSfx();
		}
		mTurned = false;
	}

	public static void stopSpinSfx()
	{
		mSpinOn = false;
		Game.mGame.stopSFX( SFX.Spin );
	}
}
