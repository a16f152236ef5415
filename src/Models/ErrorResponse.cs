/*
 * Plain holder for error details: code, message, type and trace.
 */
namespace FortressDesktop.Models
{
    public class ErrorResponse
    {
        public string code { get; set; }
        public string message { get; set; }
        public string type { get; set; }
        public string trace { get; set; }
    }
}
