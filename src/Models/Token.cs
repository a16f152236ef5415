namespace FortressDesktop.Models
{
    /// <summary>
    /// OAuth2 token answer. errorTimeout is set by the client when the call got no answer.
    /// </summary>
    public class Token
    {
        public string access_token { get; set; }
        public string user_code { get; set; }
        public bool errorTimeout { get; set; }
    }
}
