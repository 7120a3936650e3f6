/*
 * Declares a WCF service contract with one operation that takes a byte array and returns a byte
 * array.
 */
using System.ServiceModel;
using System.Reflection;

[Obfuscation(Exclude = true, StripAfterObfuscation = false)]
[ServiceContract]
public interface ILicenseService
{
    [Obfuscation(Exclude = true, StripAfterObfuscation = false)]
    [OperationContract]
    byte[] ExchangeBytes(byte[] data);
}
