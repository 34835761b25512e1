//---------------------------------------------------------------------------------

public class VectF
{
	public float mX;
	public float mY;

	public VectF()
	{
	}

	public VectF( float aX, float aY )
	{
		set( aX, aY );
	}

	/// <summary>
	/// Copies the two values, so moving aPos later doesn't move this vector; Blade relies on this
	/// for mPos.
	/// </summary>
	public VectF( VectF aPos )
	{
		set( aPos );
	}

	public void set( float aX, float aY )
	{
		mX = aX;
		mY = aY;
	}

	public void set( VectF aPos )
	{
		set( aPos.mX, aPos.mY );
	}
}
