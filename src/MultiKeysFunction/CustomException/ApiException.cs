using System;

namespace MultiKeysFunction.CustomException;

/// <summary>
/// A failed call to the upgrade server; the message is the Error text of the reply.
/// </summary>
public class ApiException : Exception
{
    public ApiException(string message) : base(message)
    {
    }
}
