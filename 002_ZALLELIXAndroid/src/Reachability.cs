using Android.Content;
using Android.Net;

namespace ZALLELIX.Android
{
	/// <summary>
	/// Rechability class : helper to check the current network connectivity
	/// 
	/// -IsOnline : test if the smartphone is connected to a network
	/// 
	/// </summary>
	public static class Reachability
	{
		/// <summary>
		/// Determines whether this instance is online the specified context.
		/// </summary>
		/// <returns><c>true</c> if this instance is online the specified context; otherwise, <c>false</c>.</returns>
		/// <param name="context">Context.</param>
		public static bool IsOnline(Context context)
		{
			// Obtained on each call, so the answer reflects the state at call time rather than a
			// cached value.
			ConnectivityManager cm = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
			NetworkInfo networkInfo = cm.ActiveNetworkInfo;
			// No active network yields a null NetworkInfo, which counts as offline; a network that
			// exists but is still connecting also returns false.
			return networkInfo != null && networkInfo.IsConnected;
		}
	}

}
