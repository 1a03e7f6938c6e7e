/*
 * Declares COM interop types for the certificate enrollment library: enums that mirror its numeric
 * constants and one distinguished-name interface bound by GUID. Every type carries a
 * TypeIdentifier naming the same type library GUID, so the runtime can treat it as equivalent to
 * the matching library type.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CERTENROLLLib
{
  [TypeIdentifier("728ab348-217d-11da-b2a4-000e7bbb2b09", "CERTENROLLLib.AlgorithmFlags")]
  public enum AlgorithmFlags
  {
    AlgorithmFlagsNone,
    AlgorithmFlagsWrap,
  }

  [TypeIdentifier("728ab348-217d-11da-b2a4-000e7bbb2b09", "CERTENROLLLib.InstallResponseRestrictionFlags")]
  public enum InstallResponseRestrictionFlags
  {
    /// <summary>
    /// Values are distinct powers of two, so they can be combined with a bitwise OR; for example,
    /// AllowNoOutstandingRequest | AllowUntrustedRoot is 5.
    /// </summary>
    AllowNone = 0,
    AllowNoOutstandingRequest = 1,
    AllowUntrustedCertificate = 2,
    AllowUntrustedRoot = 4,
  }

  [TypeIdentifier("728ab348-217d-11da-b2a4-000e7bbb2b09", "CERTENROLLLib.ObjectIdGroupId")]
  public enum ObjectIdGroupId
  {
    XCN_CRYPT_ANY_GROUP_ID = 0,
    XCN_CRYPT_HASH_ALG_OID_GROUP_ID = 1,
    XCN_CRYPT_ENCRYPT_ALG_OID_GROUP_ID = 2,
    XCN_CRYPT_PUBKEY_ALG_OID_GROUP_ID = 3,
    XCN_CRYPT_SIGN_ALG_OID_GROUP_ID = 4,
    XCN_CRYPT_RDN_ATTR_OID_GROUP_ID = 5,
    XCN_CRYPT_EXT_OR_ATTR_OID_GROUP_ID = 6,
    XCN_CRYPT_ENHKEY_USAGE_OID_GROUP_ID = 7,
    XCN_CRYPT_POLICY_OID_GROUP_ID = 8,
    XCN_CRYPT_TEMPLATE_OID_GROUP_ID = 9,
    XCN_CRYPT_LAST_OID_GROUP_ID = 10,
    /// <summary>
    /// These reuse the hash (1) and sign (4) values to bound the algorithm groups; converting 1 or
    /// 4 back to a name may yield either member.
    /// </summary>
    XCN_CRYPT_FIRST_ALG_OID_GROUP_ID = 1,
    XCN_CRYPT_LAST_ALG_OID_GROUP_ID = 4,
    /// <summary>
    /// The low 16 bits hold the group id; for example, 134217731 masked with 65535 gives group 3,
    /// and masked with 268369920 then shifted right 16 gives 2048.
    /// </summary>
    XCN_CRYPT_GROUP_ID_MASK = 65535,
    XCN_CRYPT_OID_PREFER_CNG_ALGID_FLAG = 1073741824,
    XCN_CRYPT_OID_DISABLE_SEARCH_DS_FLAG = -2147483648, // 0x80000000
    XCN_CRYPT_OID_INFO_OID_GROUP_BIT_LEN_MASK = 268369920,
    XCN_CRYPT_OID_INFO_OID_GROUP_BIT_LEN_SHIFT = 16,
    XCN_CRYPT_KEY_LENGTH_MASK = 268369920,
  }

  [TypeIdentifier("728ab348-217d-11da-b2a4-000e7bbb2b09", "CERTENROLLLib.ObjectIdPublicKeyFlags")]
  public enum ObjectIdPublicKeyFlags
  {
    XCN_CRYPT_OID_INFO_PUBKEY_ANY = 0,
    /// <summary>
    /// The top bit is written as a negative number because the enum's underlying type is int.
    /// </summary>
    XCN_CRYPT_OID_INFO_PUBKEY_SIGN_KEY_FLAG = -2147483648, // 0x80000000
    XCN_CRYPT_OID_INFO_PUBKEY_ENCRYPT_KEY_FLAG = 1073741824, // 0x40000000
  }

  [TypeIdentifier("728ab348-217d-11da-b2a4-000e7bbb2b09", "CERTENROLLLib.PFXExportOptions")]
  public enum PFXExportOptions
  {
    PFXExportEEOnly = 0,
    PFXExportChainNoRoot = 1,
    PFXExportChainWithRoot = 2,
  }

  [TypeIdentifier("728ab348-217d-11da-b2a4-000e7bbb2b09", "CERTENROLLLib.X509CertificateEnrollmentContext")]
  public enum X509CertificateEnrollmentContext
  {
    ContextNone = 0,
    ContextUser = 1,
    ContextMachine = 2,
    ContextAdministratorForceMachine = 3,
  }

  [TypeIdentifier("728ab348-217d-11da-b2a4-000e7bbb2b09", "CERTENROLLLib.X509KeySpec")]
  public enum X509KeySpec
  {
    XCN_AT_NONE = 0,
    XCN_AT_KEYEXCHANGE = 1,
    XCN_AT_SIGNATURE = 2,
  }

  [Guid("728AB303-217D-11DA-B2A4-000E7BBB2B09")]
  [TypeIdentifier]
  [ComImport]
  public interface IX500DistinguishedName
  {
    /// <summary>
    /// Occupies one vtable slot so Encode binds to its correct COM position; removing or reordering
    /// members would misroute calls.
    /// </summary>
    void _VtblGap1_1();

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1610743809)]
    void Encode([In] [MarshalAs(UnmanagedType.BStr)] string strName, [In] X500NameFlags NameFlags = X500NameFlags.XCN_CERT_NAME_STR_NONE);
  }
}
