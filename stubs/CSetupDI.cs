// Stand-in for CSetupDI, the native wrapper of Windows' SetupDi device API. The service only holds
// a pointer to it, so it is an empty struct.

/// <summary>
/// Stand-in for the native SetupDi device wrapper; it has no members.
/// </summary>
public struct CSetupDI
{
}
