namespace MultiKeysFunction.CustomException;

/// <summary>
/// The JSON body the server sends with a non-success status.
/// </summary>
public class RemoteServiceErrorResponse
{
    public string Error { get; set; }
}
