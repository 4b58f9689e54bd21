/*
 * The base exception for NuGraph, with the usual constructors; the protected one rebuilds an
 * exception from serialized data for the Serializable attribute.
 */
using System;
using System.Runtime.Serialization;

namespace i2.Notebook.NuGraph.Exceptions
{
	/// <summary>
	/// The base of the exceptions NuGraph throws.
	/// </summary>
	[Serializable]
	public class NuGraphException : Exception
	{
		public NuGraphException()
		{
		}

		public NuGraphException(string message)
			: base(message)
		{
		}

		public NuGraphException(string message, Exception inner)
			: base(message, inner)
		{
		}

		protected NuGraphException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
