/*
 * Describes a signing request made of a user code, a certificate code and a list of signature
 * configurations. Each configuration pairs a Document, holding bytesB64 and a name, with a
 * signature type and algorithm and a DesktopConfiguration of url, path, ip and device strings. The
 * nested classes exist only to shape this structure and have no behaviour of their own.
 */
using System.Collections.Generic;
using static FortressDesktop.Models.SignRequest;

namespace FortressDesktop.Models
{
    public class SignRequest
    {
        public List<SignatureConfiguration> signatureConfigurations { get; set; }
        public string userCode { get; set; }
        public string certificateCode { get; set; }

        public class SignatureConfiguration
        {
            public Document document { get; set; }
            public string signatureType { get; set; }
            public string signatureAlgorithm { get; set; }
            public DesktopConfiguration desktopConfiguration { get; set; }
        }

        public class Document
        {
            public string bytesB64 { get; set; }
            public string name { get; set; }
        }

        public class DesktopConfiguration
        {
            public string url { get; set; }
            public string path { get; set; }
            public string ip { get; set; }
            public string device { get; set; }
        }
    }
}
