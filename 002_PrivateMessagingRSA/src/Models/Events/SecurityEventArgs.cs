/*
 * Carries the name of the failing SecurityController method and the caught exception to
 * ExceptionCaught subscribers.
 */
using System;

namespace PrivateMessaging.RSA.Models.Events
{
	public class SecurityEventArgs
	{
		public string Origin
		{
			get	{ return originValue; }
		}

		public Exception Exception
		{
			get { return exceptionValue; }
		}

		private string originValue = string.Empty;
		private Exception exceptionValue;

		public SecurityEventArgs(string Origin, Exception Ex)
		{
			originValue = Origin;
			exceptionValue = Ex;
		}
	}
}
