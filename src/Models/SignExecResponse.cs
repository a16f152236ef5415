/*
 * Plain holder pairing a bytesB64 string with an authCacheCode value.
 */
namespace FortressDesktop.Models
{
    public class SignExecResponse
    {
        public string bytesB64 { get; set; }
        public string authCacheCode { get; set; }
    }
}
