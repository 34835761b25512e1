/*
 * Passes ControlData to the blade whose id it names. Until processInitEvents runs, events are only
 * queued; after that, events for unknown ids are dropped.
 */
using System.Collections.Generic;

//---------------------------------------------------------------------------------

// hands events to the blades; the events of the stage set-up wait for processInitEvents
public class RouteManager
{
	public static RouteManager mRouteManager;
	List<ControlData> mInitEvents = new List<ControlData>();

	public RouteManager()
	{
		mRouteManager = this;
	}

	public void processEvent( ControlData aData )
	{
		if( mInitEvents != null )
		{
			mInitEvents.Add( aData );
			return;
		}

		Blade b = BladeGame.mBladeGame.getBlade( aData.mId );
		if( b != null ) b.processEvent( aData );
	}

	public void processInitEvents()
	{
		List<ControlData> events = mInitEvents;
		// The list is set to null before the replay, so replayed events reach the blades instead
		// of queueing again.
		mInitEvents = null;
		foreach( ControlData cd in events ) processEvent( cd );
	}
}
