/*
 * Produces short-lived signed tokens in JWT layout. Each ToString call draws a new random key and
 * encrypts it with the RSA public key of a certificate embedded in the assembly. It puts that
 * encrypted key in the payload's iii claim next to iss, iat and exp, then signs header and payload
 * with HMAC-SHA512 under the same key. A receiver with the matching private key can recover the
 * key and check the signature. The fixed header and the certificate are loaded once in the static
 * constructor and shared by all instances.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace MyLibrary
{
    public class JsonWebToken
    {
        /// <summary>
        /// Lifetime in seconds added to the issue time; for example, an iat of 1000 gives an exp of
        /// 1600.
        /// </summary>
        private const int ExpirationTimeInterval = 600;

        private readonly string issuerID;

        private static string base64Header;
        private static X509Certificate2 platformCertificate;

        public JsonWebToken(string issuerID)
        {
            this.issuerID = issuerID;
        }

        /// <summary>
        /// If the certificate resource is missing, an empty byte array reaches the X509Certificate2
        /// constructor and type initialization fails, so every use of JsonWebToken would throw.
        /// </summary>
        static JsonWebToken()
        {
            InitializeBase64Header();
            InitializePlatformCertificate();
        }

        /// <summary>
        /// Segments use standard Base64 with padding, not the URL-safe alphabet, so the receiver
        /// must decode them the same way.
        /// </summary>
        public override string ToString()
        {
            var secretKey = GenerateSecretKey();
            var base64Payload = MakeBase64Payload(secretKey);
            var plainText = base64Header + "." + base64Payload;
            var signatureByteArray = GenerateHmac(plainText, secretKey);
            var signature = Convert.ToBase64String(signatureByteArray);

            return plainText + "." + signature;
        }

        public string ToStringWithRequestHeader()
        {
            // Prefixes the token with the IIIJWT scheme and a space for use as a request header
            // value.
            return "IIIJWT " + ToString();
        }

        public static byte[] EncryptData(byte[] plainBytes)
        {
            var rsa = platformCertificate.GetRSAPublicKey();

            // PKCS#1 v1.5 padding rather than OAEP; the receiver must decrypt with the same
            // padding.
            return rsa.Encrypt(plainBytes, RSAEncryptionPadding.Pkcs1);
        }

        private static byte[] GenerateHmac(string plainText, byte[] secretKey)
        {
            var hmac = new HMACSHA512(secretKey);
            var plainBytes = Encoding.UTF8.GetBytes(plainText);

            return hmac.ComputeHash(plainBytes);
        }

        private static byte[] GenerateSecretKey()
        {
            // A new AesManaged generates a random key on construction. Only its key bytes are
            // used, as the HMAC key, and no AES encryption takes place.
            var aesManaged = new AesManaged();

            return aesManaged.Key;
        }

        private static void InitializeBase64Header()
        {
            const string rawHeader = "{\"typ\":\"JWT\",\"alg\":\"HS512\"}";
            var plainBytes = Encoding.UTF8.GetBytes(rawHeader);

            base64Header = Convert.ToBase64String(plainBytes);
        }

        private static byte[] LoadRawPlatformCertificate()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var memoryStream = new MemoryStream();
            var resourceStream = assembly.GetManifestResourceStream("MyLibrary.rsacert.der");
            resourceStream?.CopyTo(memoryStream);

            return memoryStream.ToArray();
        }

        private static void InitializePlatformCertificate()
        {
            var bytes = LoadRawPlatformCertificate();
            platformCertificate = new X509Certificate2(bytes);
        }

        private string MakeBase64Payload(byte[] secretKey)
        {
            var encryptedKey = EncryptData(secretKey);
            var base64EncryptedKey = Convert.ToBase64String(encryptedKey);
            var issuedTime = TimeIntervalSince1970();
            var expirationTime = issuedTime + ExpirationTimeInterval;

            // Doubled braces are literal braces in String.Format. The invariant culture keeps the
            // integer timestamps free of culture-specific formatting.
            var payload = String.Format(CultureInfo.InvariantCulture, "{{\"iss\":\"{0}\",\"iat\":{1},\"exp\":{2},\"iii\":\"{3}\"}}",
                issuerID, issuedTime, expirationTime, base64EncryptedKey);

            var plainBytes = Encoding.UTF8.GetBytes(payload);

            return Convert.ToBase64String(plainBytes);
        }

        private static int TimeIntervalSince1970()
        {
            var unixDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // The epoch has an unspecified Kind, and subtraction ignores Kind, so comparing it
            // with a UTC time yields seconds since the Unix epoch.
            var timeSpan = DateTime.Now.ToUniversalTime() - unixDateTime;
            
            return Convert.ToInt32(Math.Floor(timeSpan.TotalSeconds));
        }
    }
}
