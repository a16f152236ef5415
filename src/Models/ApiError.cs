/*
 * Plain holder for an error identifier and its description text.
 */
namespace FortressDesktop.Models
{
    public class ApiError
    {
        public string error { get; set; }
        public string error_description { get; set; }
    }
}
