/*
 * Holds one certificate's data in settable fields and derives display values from them for
 * binding. Most derived properties decode pem, base64 certificate bytes, into a new
 * X509Certificate2 on every read. Several then ask ProviderUtils whether that thumbprint is
 * activated, so nothing is cached and pem must be set before they are read. Setters on derived
 * properties discard the value. A static helper returns the certificates in one list whose code is
 * absent from another.
 */
using FortressDesktop.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace FortressDesktop.Models
{
    public class Certificate
    {
        public string code { get; set; }

        public string name { get; set; }

        public string description { get; set; }

        public string descriptionValue
        {
            get
            {
                // A null or empty description becomes the empty string, so bindings never receive
                // null.
                var value = description;
                if (string.IsNullOrEmpty(description))
                {
                    value = "";
                }
                return value;
            }
            set { }
        }

        public string descriptionVisible
        {
            get
            {
                var value = "Collapsed";
                // The property yields the strings "Collapsed" or "Visible" depending only on
                // whether description has text.
                if (!string.IsNullOrEmpty(description))
                {
                    value = "Visible";
                }
                return value;
            }
            set { }
        }

        public long dateIssued { get; set; }

        public long dateExpired { get; set; }

        public string serialNumber { get; set; }

        public string issuer { get; set; }

        public string subject { get; set; }

        public string pem { get; set; }

        // Propiedad para saber el tamaño de la key publica del certificado en bytes ej: 256, 512 etc
        public int publicKeySize
        {
            get
            {
                try
                {
                    // Generamos un certificados con la pem entregada por el core
                    X509Certificate2 cert = new X509Certificate2(Convert.FromBase64String(pem));
                    // KeySize is in bits, so a 2048-bit key gives 256. The fallback matches that
                    // size when pem is missing or fails to parse.
                    return cert.PublicKey.Key.KeySize / 8;
                }
                catch
                {
                    // En caso de error, se devuleve la recordada
                    return 256;
                }
            }
            set { }
        }

        /// <summary>
        /// Exporta la key publica del certificado segun el encabezado correspondiente RSA1 para EDGE
        /// </summary>
        public byte[] ExportKey
        {
            get
            {
                try
                {
                    X509Certificate2 cert = new X509Certificate2(Convert.FromBase64String(pem));

                    // Any failure returns null, including a certificate whose key is not RSA.
                    RSAParameters pars = cert.GetRSAPublicKey().ExportParameters(false);

                    var modulus = pars.Modulus;
                    var magic = Convert.FromBase64String("BgIAAACkAABSU0Ex");
                    // The packet is 20 header bytes plus the modulus. For example, a 256-byte
                    // modulus gives a 276-byte packet with 2048 written as the bit length.
                    var exportePacket = new byte[20 + modulus.Length];
                    // BitConverter writes the int in the machine's byte order.
                    var lengthInBits = BitConverter.GetBytes((modulus.Length * 8));
                    var exponent = pars.Exponent;
                    // RSAParameters holds the modulus big-endian, and this reverses it in place to
                    // low byte first before it is copied. The exponent is copied unreversed into
                    // the slot starting at offset 16.
                    Array.Reverse(modulus);
                    Buffer.BlockCopy(magic, 0, exportePacket, 0, magic.Length);
                    Buffer.BlockCopy(lengthInBits, 0, exportePacket, 12, lengthInBits.Length);
                    Buffer.BlockCopy(exponent, 0, exportePacket, 16, exponent.Length);
                    Buffer.BlockCopy(modulus, 0, exportePacket, 20, modulus.Length);
                    return exportePacket;
                }
                catch
                {
                    return null;
                }
            }
            set { }
        }

        public string thumbprint
        {
            get
            {
                // There is no catch here, so a null or invalid pem throws. That also affects
                // active, image, colorActivated and buttonActionContent, which read this property.
                using (X509Certificate2 x509 = new X509Certificate2(Convert.FromBase64String(pem)))
                {
                    return x509.Thumbprint;
                }
            }
            set { }
        }

        public X509Certificate2 X509Certificate2
        {
            get
            {
                // Each read returns a new, undisposed instance that the caller owns.
                X509Certificate2 x509 = new X509Certificate2(Convert.FromBase64String(pem));
                return x509;
            }
            set { }
        }

        /// <summary>
        /// dateExpired counts milliseconds since the Unix epoch, shown on the 24-hour clock, so 0
        /// shows as 01/01/1970 00:00:00.
        /// </summary>
        public string dateExpiredFormatted
        {
            get
            {
                // The Kind is Unspecified, so no time-zone shift is applied. For example, 86400000
                // shows as 02/01/1970 00:00:00.
                DateTime unixStart = new DateTime(1970, 01, 01);
                DateTime myDate = unixStart.AddMilliseconds(dateExpired);

                return myDate.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            }
            set { }
        }

        public string active
        {
            // The activation check runs again on every read and is rendered as "True" or "False".
            get { return Convert.ToString(ProviderUtils.isCertificateActivated(thumbprint)); }
            set { }
        }

        public string cnSubject
        {
            get
            {
                // This throws if subjectMap has not been set. cnIssuer likewise needs issuerMap.
                return subjectMap.CN;
            }
            set { }
        }

        public string cnIssuer
        {
            get { return issuerMap.CN; }
            set { }
        }

        public string image
        {
            get
            {
                if (ProviderUtils.isCertificateActivated(thumbprint))
                {
                    return @"/Assets/Icons/cert_green.png";
                }
                return @"/Assets/Icons/cert_red.png";
            }
            set { }
        }

        private bool isCertificateActivated
        {
            // Each read re-parses pem and repeats the provider query, so colorActivated and
            // buttonActionContent each trigger their own check.
            get { return ProviderUtils.isCertificateActivated(thumbprint); }
            set { }
        }

        public string colorActivated
        {
            get
            {
                if (isCertificateActivated)
                {
                    return "#177645";
                }
                return "LightGray";
            }
            set { }
        }

        public string buttonActionContent
        {
            get
            {
                if (isCertificateActivated)
                {
                    return "Desactivar";
                }
                return "Activar";
            }
            set { }
        }

        public IssuerMap issuerMap { get; set; }
        public SubjectMap subjectMap { get; set; }

        // Obtiene si un certificado ha sido activado o no
        public string isActived { get; set; }

        public bool delegated { get; set; }

        public string level { get; set; }

        // Comparador de list, pertenecientes a un mismo objecto
        public static List<T> ListCompare<T>(List<T> lt1, List<T> lt2) where T : Certificate
        {
            // This returns the items of lt1 whose code does not occur in lt2. Except yields each
            // code once, so duplicates in lt1 collapse to their first item. For example, lt1 codes
            // A, B, B, C against lt2 code B gives A and C.
            var result = new List<T>();
            foreach (var item in lt1.Select(a => a.code).Except(lt2.Select(c => c.code)))
            {
                result.Add(lt1.Where(w => w.code.Equals(item)).ToList().ElementAt(0));
            }
            return result;
        }

        /// <summary>
        /// Objeto que contiene información del emisor del certificado
        /// </summary>
        public class IssuerMap
        {
            public string C { get; set; }
            public string OU { get; set; }
            public string CN { get; set; }
            public string O { get; set; }
            public string L { get; set; }
        }

        /// <summary>
        /// Objeto que contiene información del receptor del certificado
        /// </summary>
        public class SubjectMap
        {
            public string SURNAME { get; set; }
            public string C { get; set; }
            public string SERIALNUMBER { get; set; }
            public string CN { get; set; }
            public string GIVENNAME { get; set; }
        }
    }
}
