using System;

namespace LANLAREL.SDK {
	/// <summary>
	/// The Torritix Foundation Services can't be reached.
	/// </summary>
	public class LANLARELUnavailableException : Exception {
	}
}
