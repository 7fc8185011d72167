namespace MultiKeysFunction;

/// <summary>
/// Bound from the top-level "Customer" setting into KeyboardHookerOptions.Customer.
/// </summary>
public enum ECustomer
{
}
