/*
 * Plain holder pairing an authCode string with an exeCode string.
 */
namespace FortressDesktop.Models
{
    public class SignRequestResponse
    {
        public string authCode { get; set; }
        public string exeCode { get; set; }
    }
}
