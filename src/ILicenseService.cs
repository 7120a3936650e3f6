using System.ServiceModel;
using ObfuscationSupport;

/// <summary>
/// WCF contract exchanging raw bytes.
/// </summary>
[Exclusion(Exclude = true, StripAfterObfuscation = false)]
[ServiceContract]
public interface ILicenseService
{
    [Exclusion(Exclude = true, StripAfterObfuscation = false)]
    [OperationContract]
    byte[] ExchangeBytes(byte[] data);
}
