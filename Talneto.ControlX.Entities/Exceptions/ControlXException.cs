/*
 * Defines the application's base exception and a more specific one for project loading, each with
 * the usual set of constructors, the serialization one included.
 */
using System.Runtime.Serialization;

namespace Talneto.ControlX.Entities.Exceptions;

public class ControlXException : Exception
{
    public ControlXException() 
    {
    }

    public ControlXException(string message)
        : base(message)
    {
    }

    public ControlXException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    protected ControlXException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {

    }
}

/// <summary>
/// Thrown by AlbeDorProject.Load when info.json is missing or unreadable, or when the project file
/// deserializes to null.
/// </summary>
public class LoadProjectException : ControlXException
{
    public LoadProjectException()
    {
    }

    public LoadProjectException(string message)
        : base(message)
    {
    }

    public LoadProjectException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    protected LoadProjectException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {

    }
}
