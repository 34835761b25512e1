/*
 * Draws one texture, or one frame of a horizontal strip, with immediate-mode GUI. render places
 * the picture so that its offset point lands on the given position and applies the scale. It then
 * rotates the GUI matrix about that position for the draw and turns it back afterwards.
 */
using UnityEngine;

//---------------------------------------------------------------------------------

public class Sprite
{
	public float mWidth;
	public float mHeight;
	Texture2D mTexture;
	// the point of the picture (in picture pixels) that lands on the render position
	float mOffsetX;
	float mOffsetY;
	float mScaleX = 1;
	float mScaleY = 1;
	float mRotation;
	float mAlpha = 1;
	int mFrames = 1;
	int mFrame;

	public void loadSprite( string aName, int aType )
	{
		mTexture = Resources.Load<Texture2D>( aName );
		mWidth = mTexture.width;
		mHeight = mTexture.height;
	}

	// the picture holds aFrames frames side by side
	public void setAnimHorizontalTiled( int aFrames )
	{
		mFrames = aFrames;
		// This is integer division: a 205 px strip of 10 frames gives 20 px frames.
		mWidth = mTexture.width / aFrames;
	}

	public void setFrame( int aFrame )
	{
		mFrame = aFrame;
	}

	public void setOffset( float aX, float aY )
	{
		mOffsetX = aX;
		mOffsetY = aY;
	}

	public void setOffsetTopLeft()
	{
		setOffset( 0, 0 );
	}

	public void setOffsetBottomLeft()
	{
		setOffset( 0, mHeight );
	}

	public void setOffsetCenter()
	{
		setOffset( mWidth / 2, mHeight / 2 );
	}

	public void setScale( float aX, float aY )
	{
		mScaleX = aX;
		mScaleY = aY;
	}

	// radians, about the render position
	public void setRotation( float aRotation )
	{
		mRotation = aRotation;
	}

	public void setAlphaFade( float aAlpha )
	{
		mAlpha = aAlpha;
	}

	public void render( VectF aPos )
	{
		Vector2 pivot = new Vector2( aPos.mX, aPos.mY );
		float angle = mRotation * Mathf.Rad2Deg;
		// With a centre offset, a 100 × 50 picture scaled by 2 and drawn at (300, 200) fills (200,
		// 150) to (400, 250).
		Rect rect = new Rect( aPos.mX - mOffsetX * mScaleX, aPos.mY - mOffsetY * mScaleY, mWidth * mScaleX, mHeight * mScaleY );

		GUIUtility.RotateAroundPivot( angle, pivot );
		GUI.color = new Color( 1, 1, 1, mAlpha );
		// Frame 3 of 10 takes u from 0.3 to 0.4 of the texture.
		GUI.DrawTextureWithTexCoords( rect, mTexture, new Rect( (float)mFrame / mFrames, 0, 1.0f / mFrames, 1 ) );
		// Turning back by the same angle leaves later GUI draws unrotated.
		GUIUtility.RotateAroundPivot( -angle, pivot );
	}
}
