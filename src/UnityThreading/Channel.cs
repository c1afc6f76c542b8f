namespace UnityThreading
{
	/// <summary>
	/// Inherits from Channel and defines an arbitrary channel in which objects travel.
	/// </summary>
	public class Channel : Channel<object>
	{
		/// <summary>
		/// Initializes a new instance of the Channel class.
		/// </summary>
		public Channel()
		{
		}
	}
}
