/// <summary>
/// Marker type the licence code uses to find its own assembly (written from its callers).
/// </summary>
internal interface ILLicenseModule
{
}
