// Stand-in for the Chartboost ad service, which is not rebuilt here: it shows no ad, and so no ad
// is ever open to take the back key.
namespace Chartboost
{
	public class CBBinding
	{
		public static void showInterstitial( string aLocation )
		{
			System.Console.WriteLine( "showInterstitial: no ad shown" );
		}

		public static bool onBackPressed()
		{
			return false;
		}
	}
}
