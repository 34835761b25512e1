//---------------------------------------------------------------------------------

// an event for the blade with the id mId; event 1 carries a travel in percent of the range
public class ControlData
{
	public ushort mId;
	public int mEvent;
	public float mValue;
}
