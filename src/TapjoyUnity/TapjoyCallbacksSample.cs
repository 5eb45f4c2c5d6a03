using System;
using UnityEngine;
using System.Runtime.CompilerServices;

namespace TapjoyUnity
{
	/// <summary>
	/// The sample implementation of <see cref="TapjoyRuntimeCallbacks"/>.
	/// </summary>
	public class TapjoyCallbacksSample : TapjoyRuntimeCallbacks
	{
		/// <summary>
		/// This sample supplies no user identifier. A real implementation returns its own.
		/// </summary>
		public override string GetFyberUserId ()
		{
			return String.Empty;
		}
	}
}
