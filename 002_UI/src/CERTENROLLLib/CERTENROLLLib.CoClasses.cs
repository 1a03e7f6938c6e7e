/*
 * Declares the CertEnroll COM interfaces and coclasses, with the enum values they take, so that C#
 * code can create a private key, build and encode a self-signed certificate request, and install
 * or export the result. An interface marked CoClass can be created with new on the interface name,
 * which creates the coclass named in the attribute. Interfaces without that attribute cannot be
 * created with new and are reached through a property or a cast.
 */
using System;
using System.Runtime.InteropServices;

// The rest of the CertEnroll (certenroll.dll) declarations Crypto.CreateSelfSignedCertificate
// uses, with only the members it calls. The interfaces are called through IDispatch, by member
// name, so they need no vtable layout; COM is not here, so they are compiled, not run.
namespace CERTENROLLLib
{
  /// <summary>
  /// Zero, the single value declared, is the plain default for the distinguished-name string flags.
  /// </summary>
  public enum X500NameFlags
  {
    XCN_CERT_NAME_STR_NONE = 0,
  }

  /// <summary>
  /// The values are separate bits and can be joined with |: for example 1 | 2 gives 3, which allows
  /// both export and plaintext export of the key.
  /// </summary>
  public enum X509PrivateKeyExportFlags
  {
    XCN_NCRYPT_ALLOW_EXPORT_NONE = 0,
    XCN_NCRYPT_ALLOW_EXPORT_FLAG = 1,
    XCN_NCRYPT_ALLOW_PLAINTEXT_EXPORT_FLAG = 2,
  }

  /// <summary>
  /// BASE64HEADER (0) wraps the Base64 text in BEGIN/END lines; BASE64 (1) is the bare text.
  /// </summary>
  public enum EncodingType
  {
    XCN_CRYPT_STRING_BASE64HEADER = 0,
    XCN_CRYPT_STRING_BASE64 = 1,
  }

  [ComImport, Guid("728AB303-217D-11DA-B2A4-000E7BBB2B09"), CoClass(typeof(CX500DistinguishedNameClass))]
  public interface CX500DistinguishedName : IX500DistinguishedName
  {
  }

  [ComImport, Guid("884E2003-217D-11DA-B2A4-000E7BBB2B09")]
  public class CX500DistinguishedNameClass
  {
  }

  /// <summary>
  /// The properties are set on the key before Create, which generates the key with those values;
  /// MachineContext chooses the machine store over the user's.
  /// </summary>
  [ComImport, Guid("728AB30C-217D-11DA-B2A4-000E7BBB2B09"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), CoClass(typeof(CX509PrivateKeyClass))]
  public interface CX509PrivateKey
  {
    string ProviderName { get; set; }
    bool MachineContext { get; set; }
    int Length { get; set; }
    X509KeySpec KeySpec { get; set; }
    X509PrivateKeyExportFlags ExportPolicy { get; set; }
    void Create();
  }

  [ComImport, Guid("884E200C-217D-11DA-B2A4-000E7BBB2B09")]
  public class CX509PrivateKeyClass
  {
  }

  [ComImport, Guid("728AB300-217D-11DA-B2A4-000E7BBB2B09"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), CoClass(typeof(CObjectIdClass))]
  public interface CObjectId
  {
    void InitializeFromAlgorithmName(ObjectIdGroupId GroupId, ObjectIdPublicKeyFlags KeyFlags, AlgorithmFlags AlgFlags, [MarshalAs(UnmanagedType.BStr)] string strAlgorithmName);
    void InitializeFromValue([MarshalAs(UnmanagedType.BStr)] string strValue);
  }

  [ComImport, Guid("884E2000-217D-11DA-B2A4-000E7BBB2B09")]
  public class CObjectIdClass
  {
  }

  /// <summary>
  /// A collection of object identifiers, filled with Add and handed to
  /// CX509ExtensionEnhancedKeyUsage.InitializeEncode.
  /// </summary>
  [ComImport, Guid("728AB301-217D-11DA-B2A4-000E7BBB2B09"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), CoClass(typeof(CObjectIdsClass))]
  public interface CObjectIds
  {
    void Add(CObjectId pVal);
  }

  [ComImport, Guid("884E2001-217D-11DA-B2A4-000E7BBB2B09")]
  public class CObjectIdsClass
  {
  }

  [ComImport, Guid("728AB30D-217D-11DA-B2A4-000E7BBB2B09"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface CX509Extension
  {
  }

  /// <summary>
  /// Reached through CX509CertificateRequestCertificate.X509Extensions, which has no setter, so
  /// extensions are added to the collection it returns.
  /// </summary>
  [ComImport, Guid("728AB30E-217D-11DA-B2A4-000E7BBB2B09"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface IX509Extensions
  {
    void Add(CX509Extension pVal);
  }

  [ComImport, Guid("728AB310-217D-11DA-B2A4-000E7BBB2B09"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), CoClass(typeof(CX509ExtensionEnhancedKeyUsageClass))]
  public interface CX509ExtensionEnhancedKeyUsage
  {
    void InitializeEncode(CObjectIds pValue);
  }

  [ComImport, Guid("884E2010-217D-11DA-B2A4-000E7BBB2B09")]
  public class CX509ExtensionEnhancedKeyUsageClass
  {
  }

  /// <summary>
  /// InitializeFromPrivateKey comes first; Subject, Issuer, the validity dates, the hash algorithm
  /// and the extensions are set after it, and Encode builds the request from them.
  /// </summary>
  [ComImport, Guid("728AB343-217D-11DA-B2A4-000E7BBB2B09"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), CoClass(typeof(CX509CertificateRequestCertificateClass))]
  public interface CX509CertificateRequestCertificate
  {
    void InitializeFromPrivateKey(X509CertificateEnrollmentContext Context, CX509PrivateKey pPrivateKey, [MarshalAs(UnmanagedType.BStr)] string strTemplateName);
    CX500DistinguishedName Subject { get; set; }
    CX500DistinguishedName Issuer { get; set; }
    DateTime NotBefore { get; set; }
    DateTime NotAfter { get; set; }
    IX509Extensions X509Extensions { get; }
    CObjectId HashAlgorithm { get; set; }
    void Encode();
  }

  [ComImport, Guid("884E2043-217D-11DA-B2A4-000E7BBB2B09")]
  public class CX509CertificateRequestCertificateClass
  {
  }

  /// <summary>
  /// Call order: InitializeFromRequest, then CreateRequest, whose returned text goes to
  /// InstallResponse, then CreatePFX to export the installed certificate with its key under a
  /// password.
  /// </summary>
  [ComImport, Guid("728AB350-217D-11DA-B2A4-000E7BBB2B09"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface IX509Enrollment2
  {
    void InitializeFromRequest(CX509CertificateRequestCertificate pRequest);
    string CertificateFriendlyName { get; set; }
    [return: MarshalAs(UnmanagedType.BStr)]
    string CreateRequest(EncodingType Encoding);
    void InstallResponse(InstallResponseRestrictionFlags Restrictions, [MarshalAs(UnmanagedType.BStr)] string strResponse, EncodingType Encoding, [MarshalAs(UnmanagedType.BStr)] string strPassword);
    [return: MarshalAs(UnmanagedType.BStr)]
    string CreatePFX([MarshalAs(UnmanagedType.BStr)] string strPassword, PFXExportOptions ExportOptions, EncodingType Encoding);
  }

  /// <summary>
  /// Declares no members of its own, so an object created through it is cast to IX509Enrollment2 to
  /// reach the enrollment methods; the cast queries the COM object for that interface.
  /// </summary>
  [ComImport, Guid("728AB346-217D-11DA-B2A4-000E7BBB2B09"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), CoClass(typeof(CX509EnrollmentClass))]
  public interface CX509Enrollment
  {
  }

  [ComImport, Guid("884E2046-217D-11DA-B2A4-000E7BBB2B09")]
  public class CX509EnrollmentClass
  {
  }
}
