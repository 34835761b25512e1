//---------------------------------------------------------------------------------

public enum TouchEvent { Down, Move, Up, Cancel }

public class TouchInput
{
	/// <summary>
	/// A new slot starts free, as Cancel.
	/// </summary>
	public TouchEvent mState = TouchEvent.Cancel;
	public VectF mPos = new VectF();
}
