/*
 * Plain holder carrying a single signatureB64 string value.
 */
namespace FortressDesktop.Models
{
    public class SignHashResponse
    {
        public string signatureB64 { get; set; }
    }
}
