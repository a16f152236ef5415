/*
 * Plain holder carrying a single authCacheCode string value.
 */
namespace FortressDesktop.Models
{
    public class AuthorizeSignatureRequest
    {
        public string authCacheCode { get; set; }
    }
}
