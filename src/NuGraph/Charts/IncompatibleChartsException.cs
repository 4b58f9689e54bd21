using System;
using System.Runtime.Serialization;

using i2.Notebook.NuGraph.Exceptions;

namespace i2.Notebook.NuGraph.Charts
{
  /// <summary>
  /// The exception that is thrown when a layout or action cannot be performed on a
  /// chart because it is incompatible with another chart.
  /// </summary>
  [
    Serializable
  ]
  public class IncompatibleChartsException : NuGraphException
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="IncompatibleChartsException"/>
    /// class with default properties.
    /// </summary>
    public IncompatibleChartsException()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="IncompatibleChartsException"/>
    /// class with a specified error message.
    /// </summary>
    /// <param name="message">
    /// A <see cref="string"/> message value describing the cause of this exception.
    /// </param>
    public IncompatibleChartsException(string message) : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="IncompatibleChartsException"/>
    /// class with a specified error message and a reference
    /// to the inner exception that is the cause of this exception.
    /// </summary>
    /// <param name="message">
    /// A <see cref="string"/> message value describing the cause of this exception.
    /// </param>
    /// <param name="inner">
    /// A reference to an <see cref="Exception"/> instance that is the cause of this
    /// exception.
    /// </param>
    public IncompatibleChartsException(string message, Exception inner) :
      base(message, inner)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="IncompatibleChartsException"/>
    /// class with serialized data.
    /// </summary>
    /// <param name="info">
    /// A <see cref="SerializationInfo"/> instance.
    /// </param>
    /// <param name="context">
    /// A <see cref="StreamingContext"/> instance.
    /// </param>
    public IncompatibleChartsException(SerializationInfo info,
                                       StreamingContext context) :
      base(info, context)
    {
    }
  }
}
