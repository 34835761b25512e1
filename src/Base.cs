/*
 * Keeps every created object in one static list in creation order. executeLayers runs each
 * object's execute. renderLayers draws the objects layer by layer, so a later layer draws over an
 * earlier one and, within a layer, the older object draws first. kill and cleanup take objects out
 * of the list.
 */
using System.Collections.Generic;

//---------------------------------------------------------------------------------

public enum RenderLayer { Layer0, Layer1, Layer2, Layer3, Layer4, Layer5, Layer6, Layer7, Layer8, Layer9, Layer10 }
public enum ExecuteLayer { Layer0 }

// everything a stage shows
public class Base
{
	protected static List<Base> mBases = new List<Base>();
	RenderLayer mLayer;

	public Base( ExecuteLayer aExecuteLayer, RenderLayer aRenderLayer )
	{
		mLayer = aRenderLayer;
		mBases.Add( this );
	}

	public virtual void execute()
	{
	}

	public virtual void render()
	{
	}

	public RenderLayer getLayer()
	{
		return mLayer;
	}

	public static bool isActiveLayer( RenderLayer aLayer )
	{
		foreach( Base b in mBases )
		{
			if( b.mLayer == aLayer ) return true;
		}
		return false;
	}

	// there is only the one execute layer
	public static void executeLayers()
	{
		// The loop reads Count on every pass, so an object added during execute also runs in this
		// pass.
		for( int i = 0; i < mBases.Count; i++ )
		{
			mBases[ i ].execute();
		}
	}

	// layers 1 up to and including aUpTo, in that order
	public static void renderLayers( RenderLayer aUpTo )
	{
		// The loop starts at Layer1, so Layer0 is never drawn.
		for( RenderLayer l = RenderLayer.Layer1; l <= aUpTo && l <= RenderLayer.Layer10; l++ )
		{
			foreach( Base b in mBases )
			{
				if( b.mLayer == l ) b.render();
			}
		}
	}

	public static void kill( Base aBase )
	{
		mBases.Remove( aBase );
	}

	public static void cleanup()
	{
		mBases.Clear();
	}
}
