//---------------------------------------------------------------------------------

// what a Scroller pages through; aPos is the top left of the element's area on screen
public class ScrollElement
{
	public virtual void execute( VectF aPos )
	{
	}

	public virtual void render( VectF aPos )
	{
	}
}
