/*
 * Exception type for view-model errors that carries only a message.
 */
using System;

namespace SolriRex.Exceptions
{
	class ViewModelException : Exception
	{
		public ViewModelException(string message) : base(message)
		{
		}
	}
}
