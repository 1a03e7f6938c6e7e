/*
 * Encrypts and decrypts strings, byte arrays and streams, and has two certificate helpers. Every
 * cipher method hashes the pass phrase and the IV string with MD5 to get a 16-byte key and a
 * 16-byte IV. It then runs Rijndael in CBC mode through a CryptoStream, so output from any Encrypt
 * overload reads back through the matching Decrypt overload given the same two strings.
 * GetCertHash looks up a certificate thumbprint by common name. CreateSelfSignedCertificate
 * builds, installs and returns a self-signed certificate through the CertEnroll COM interfaces.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using CERTENROLLLib;

namespace UI
{
    public class Crypto
    {
        // Encrypt
        public static string Encrypt(string InputString, string PassPhrase, string IVString)
        {
            // A 16-byte MD5 digest as key gives 128-bit Rijndael with its default 128-bit block
            // and PKCS7 padding, so output is a whole number of 16-byte blocks. For example, 5
            // input bytes give 16, and 16 input bytes give 32 because a full padding block is
            // added.
            RijndaelManaged RijndaelCipher = new RijndaelManaged();
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();

            byte[] PlainText = System.Text.Encoding.UTF8.GetBytes(InputString);
            // The pass phrase is read as ASCII, so each character outside that range encodes as
            // '?'. Two phrases that differ only in one accented letter therefore give the same
            // key.
            RijndaelCipher.Key = md5.ComputeHash(ASCIIEncoding.ASCII.GetBytes(PassPhrase));
            RijndaelCipher.IV = md5.ComputeHash(ASCIIEncoding.ASCII.GetBytes(IVString));
            RijndaelCipher.Mode = CipherMode.CBC;
            MemoryStream memoryStream = new MemoryStream();

            CryptoStream cryptoStream = new CryptoStream(memoryStream, RijndaelCipher.CreateEncryptor(), CryptoStreamMode.Write);
            cryptoStream.Write(PlainText, 0, PlainText.Length);
            // FlushFinalBlock pads and writes the last block into memoryStream. Without it the
            // final block would be missing and ToArray would return truncated ciphertext.
            cryptoStream.FlushFinalBlock();
            StringBuilder sb = new StringBuilder();
            // Each ciphertext byte becomes two uppercase hex digits (0x0A gives "0A"), so a
            // 16-byte result becomes 32 characters. This is the form Decrypt(string) parses.
            byte[] buff = memoryStream.ToArray();
            for (int i = 0; i < buff.Length; i++)
            {
                sb.AppendFormat("{0:X2}", buff[i]);
            }
            return (sb.ToString());
        }

        // Encrypt
        public static byte[] Encrypt(byte[] inputArray, string PassPhrase, string IVString)
        {
            // Uses the same key, IV and mode setup as the string overload but returns the raw
            // ciphertext without hex encoding. Pair it with Decrypt(byte[]).
            RijndaelManaged RijndaelCipher = new RijndaelManaged();
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            
            RijndaelCipher.Key = md5.ComputeHash(ASCIIEncoding.ASCII.GetBytes(PassPhrase));
            RijndaelCipher.IV = md5.ComputeHash(ASCIIEncoding.ASCII.GetBytes(IVString));
            RijndaelCipher.Mode = CipherMode.CBC;
            MemoryStream memoryStream = new MemoryStream();

            CryptoStream cryptoStream = new CryptoStream(memoryStream, RijndaelCipher.CreateEncryptor(), CryptoStreamMode.Write);
            cryptoStream.Write(inputArray, 0, inputArray.Length);
            cryptoStream.FlushFinalBlock();

            return memoryStream.ToArray();
        }

        // Encrypt
        public static MemoryStream Encrypt(MemoryStream inputStream, string PassPhrase, string IVString)
        {
            RijndaelManaged RijndaelCipher = new RijndaelManaged();
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            RijndaelCipher.Key = md5.ComputeHash(ASCIIEncoding.ASCII.GetBytes(PassPhrase));
            RijndaelCipher.IV = md5.ComputeHash(ASCIIEncoding.ASCII.GetBytes(IVString));
            RijndaelCipher.Mode = CipherMode.CBC;
            MemoryStream memoryStream = new MemoryStream();

            CryptoStream cryptoStream = new CryptoStream(memoryStream, RijndaelCipher.CreateEncryptor(), CryptoStreamMode.Write);
            // ToArray copies the whole content of the MemoryStream whatever its Position, so all
            // of inputStream is encrypted.
            byte[] inputArray = inputStream.ToArray();
            cryptoStream.Write(inputArray, 0, inputArray.Length);
            cryptoStream.FlushFinalBlock();

            // After the writes the returned stream's Position is at its end, so a caller must
            // rewind it before reading the ciphertext.
            return memoryStream;
        }

        // Encrypt
        public static void Encrypt(System.IO.Stream inputStream, System.IO.Stream outputStream, string PassPhrase, string IVString)
        {
            RijndaelManaged RijndaelCipher = new RijndaelManaged();
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            RijndaelCipher.Key = md5.ComputeHash(ASCIIEncoding.ASCII.GetBytes(PassPhrase));
            RijndaelCipher.IV = md5.ComputeHash(ASCIIEncoding.ASCII.GetBytes(IVString));
            RijndaelCipher.Mode = CipherMode.CBC;

            CryptoStream cryptoStream = new CryptoStream(outputStream, RijndaelCipher.CreateEncryptor(), CryptoStreamMode.Write);
            byte[] buffer = new byte[4096];
            int bytesUsed = 0;

            // Reads up to 4096 bytes at a time from the current position of inputStream until Read
            // returns 0, so long input is encrypted without holding it all in memory.
            while ((bytesUsed = inputStream.Read(buffer, 0, buffer.Length)) > 0) { cryptoStream.Write(buffer, 0, bytesUsed); }

            // Writes the final padded block to outputStream. Neither stream is closed or rewound
            // here, so both stay owned by the caller.
            cryptoStream.FlushFinalBlock();
        }

        /// <summary>
        /// Mirrors the streaming Encrypt: ciphertext read from inputStream passes through a
        /// decryptor and plaintext is written to outputStream.
        /// </summary>
        public static void Decrypt(System.IO.Stream inputStream, System.IO.Stream outputStream, string PassPhrase, string IVString)
        {
            RijndaelManaged RijndaelCipher = new RijndaelManaged();
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            RijndaelCipher.Key = md5.ComputeHash(ASCIIEncoding.ASCII.GetBytes(PassPhrase));
            RijndaelCipher.IV = md5.ComputeHash(ASCIIEncoding.ASCII.GetBytes(IVString));
            RijndaelCipher.Mode = CipherMode.CBC;

            CryptoStream cryptoStream = new CryptoStream(outputStream, RijndaelCipher.CreateDecryptor(), CryptoStreamMode.Write);
            byte[] buffer = new byte[4096];
            int bytesUsed = 0;

            while ((bytesUsed = inputStream.Read(buffer, 0, buffer.Length)) > 0) { cryptoStream.Write(buffer, 0, bytesUsed); }

            // Padding is checked and stripped here. A wrong pass phrase, wrong IV string or
            // truncated input can make this throw CryptographicException, and earlier plaintext
            // blocks may already be in outputStream.
            cryptoStream.FlushFinalBlock();
        }

        // Decrypt
        public static string Decrypt(string InputString, string PassPhrase, string IVString)
        {
            RijndaelManaged RijndaelCipher = new RijndaelManaged();
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            RijndaelCipher.Key = md5.ComputeHash(ASCIIEncoding.ASCII.GetBytes(PassPhrase));
            RijndaelCipher.IV = md5.ComputeHash(ASCIIEncoding.ASCII.GetBytes(IVString));
            RijndaelCipher.Mode = CipherMode.CBC;

            // Parses the hex form from Encrypt(string): each pair of characters becomes one byte,
            // e.g. "1F" gives 31. With an odd length the integer division drops the last
            // character.
            byte[] resultArray = new byte[InputString.Length / 2];
            for (int i = 0; i < InputString.Length / 2; i++)
            {
                // Base-16 parsing accepts upper or lower case and throws FormatException on a
                // non-hex pair. Two digits always give 0 to 255, so the byte conversion fits.
                int num = Convert.ToInt32(InputString.Substring(i * 2, 2), 16);
                System.ComponentModel.ByteConverter bc = new System.ComponentModel.ByteConverter();
                resultArray[i] = (byte)bc.ConvertTo(num, typeof(byte));
            }

            MemoryStream memoryStream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(memoryStream, RijndaelCipher.CreateDecryptor(), CryptoStreamMode.Write);
            cryptoStream.Write(resultArray, 0, resultArray.Length);
            cryptoStream.FlushFinalBlock();

            UTF8Encoding encoding = new UTF8Encoding();

            // Decodes as UTF-8, the encoding Encrypt(string) used for the plaintext.
            return encoding.GetString(memoryStream.ToArray());
        }

        // Decrypt
        public static byte[] Decrypt(byte[] inputArray, string PassPhrase, string IVString)
        {
            // The input must be complete ciphertext, a multiple of 16 bytes, or FlushFinalBlock
            // throws.
            RijndaelManaged RijndaelCipher = new RijndaelManaged();
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            RijndaelCipher.Key = md5.ComputeHash(ASCIIEncoding.ASCII.GetBytes(PassPhrase));
            RijndaelCipher.IV = md5.ComputeHash(ASCIIEncoding.ASCII.GetBytes(IVString));
            RijndaelCipher.Mode = CipherMode.CBC;

            MemoryStream memoryStream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(memoryStream, RijndaelCipher.CreateDecryptor(), CryptoStreamMode.Write);
            cryptoStream.Write(inputArray, 0, inputArray.Length);
            cryptoStream.FlushFinalBlock();

            return memoryStream.ToArray();
        }

        // Decrypt
        public static MemoryStream Decrypt(MemoryStream inputStream, string PassPhrase, string IVString)
        {
            RijndaelManaged RijndaelCipher = new RijndaelManaged();
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            RijndaelCipher.Key = md5.ComputeHash(ASCIIEncoding.ASCII.GetBytes(PassPhrase));
            RijndaelCipher.IV = md5.ComputeHash(ASCIIEncoding.ASCII.GetBytes(IVString));
            RijndaelCipher.Mode = CipherMode.CBC;

            MemoryStream memoryStream = new MemoryStream();
            byte[] inputArray = inputStream.ToArray();
            CryptoStream cryptoStream = new CryptoStream(memoryStream, RijndaelCipher.CreateDecryptor(), CryptoStreamMode.Write);
            cryptoStream.Write(inputArray, 0, inputArray.Length);
            cryptoStream.FlushFinalBlock();

            // As in Encrypt(MemoryStream), the whole input is used and the returned stream is left
            // positioned at its end.
            return memoryStream;
        }

        /// <summary>
        /// Searches the current user's TrustedPeople store. It returns the thumbprint of the first
        /// certificate whose subject is exactly "CN=" plus cname, or an empty string if none
        /// matches. A subject with further name parts does not match.
        /// </summary>
        public static string GetCertHash(string cname)
        {
            string retVal = string.Empty;

            X509Store store = new X509Store("TrustedPeople");
            store.Open(OpenFlags.ReadOnly);

            X509Certificate2Enumerator enumerator = store.Certificates.GetEnumerator();
            while (enumerator.MoveNext())
            {
                X509Certificate2 cert = enumerator.Current;
                if (cert.Subject == "CN=" + cname)
                {
                    // Thumbprint is the certificate's SHA-1 hash as uppercase hex.
                    retVal = cert.Thumbprint;
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Subject and issuer are both "CN=" plus subjectName, the same subject form GetCertHash
        /// searches for.
        /// </summary>
        public static X509Certificate2 CreateSelfSignedCertificate(string subjectName)
        {
            CX500DistinguishedName dn = new CX500DistinguishedName();
            dn.Encode("CN=" + subjectName, X500NameFlags.XCN_CERT_NAME_STR_NONE);

            // Creates a 2048-bit signature key in the machine context and marks it exportable in
            // plaintext, which lets CreatePFX at the end include the private key.
            CX509PrivateKey privateKey = new CX509PrivateKey();
            privateKey.ProviderName = "Microsoft Base Cryptographic Provider v1.0";
            privateKey.MachineContext = true;
            privateKey.Length = 2048;
            privateKey.KeySpec = X509KeySpec.XCN_AT_SIGNATURE;
            privateKey.ExportPolicy = X509PrivateKeyExportFlags.XCN_NCRYPT_ALLOW_PLAINTEXT_EXPORT_FLAG;
            privateKey.Create();

            CObjectId hashobj = new CObjectId();
            hashobj.InitializeFromAlgorithmName(
                ObjectIdGroupId.XCN_CRYPT_HASH_ALG_OID_GROUP_ID,
                ObjectIdPublicKeyFlags.XCN_CRYPT_OID_INFO_PUBKEY_ANY,
                AlgorithmFlags.AlgorithmFlagsNone, "SHA512");


            // Puts a single OID into an enhanced key usage extension that is added to the
            // certificate below.
            CObjectId oid = new CObjectId();
            oid.InitializeFromValue("1.3.6.1.5.5.7.3.1");

            CObjectIds oids = new CObjectIds();
            oids.Add(oid);

            CX509ExtensionEnhancedKeyUsage eku = new CX509ExtensionEnhancedKeyUsage();
            eku.InitializeEncode(oids);

            CX509CertificateRequestCertificate cert = new CX509CertificateRequestCertificate();
            // Binds the certificate's public key to the key created above. The empty string means
            // no certificate template is used.
            cert.InitializeFromPrivateKey(X509CertificateEnrollmentContext.ContextMachine, privateKey, "");
            cert.Subject = dn;
            cert.Issuer = dn;
            cert.NotBefore = DateTime.Now;
            // Validity is 365 * 20 = 7300 days from now. Leap days are not counted, so the end
            // falls a few days short of twenty calendar years.
            cert.NotAfter = DateTime.Now + new TimeSpan(365 * 20, 0, 0, 0);
            cert.X509Extensions.Add((CX509Extension)eku);
            cert.HashAlgorithm = hashobj;
            // Encode signs the certificate with the private key using SHA512, so all properties
            // must be set before this call.
            cert.Encode();

            IX509Enrollment2 enrollment = (IX509Enrollment2)new CX509Enrollment();
            enrollment.InitializeFromRequest(cert);
            enrollment.CertificateFriendlyName = subjectName;
            // For a self-signed request, CreateRequest returns the signed certificate itself in
            // base64. InstallResponse then installs it, allowing it even though no trusted root
            // vouches for it.
            string csr = enrollment.CreateRequest(EncodingType.XCN_CRYPT_STRING_BASE64);
            enrollment.InstallResponse(InstallResponseRestrictionFlags.AllowUntrustedCertificate, csr, EncodingType.XCN_CRYPT_STRING_BASE64, "");
            
            // Exports the certificate as a PFX with an empty password and reloads it from those
            // bytes, so the returned object carries the private key and is exportable. Both calls
            // must use the same empty password.
            return new X509Certificate2(Convert.FromBase64String(enrollment.CreatePFX("", PFXExportOptions.PFXExportChainWithRoot, EncodingType.XCN_CRYPT_STRING_BASE64)), "", X509KeyStorageFlags.Exportable);
        }
    }
}
