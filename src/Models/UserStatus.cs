namespace FortressDesktop.Models
{
    /// <summary>
    /// Modelo respuesta de obtener información de usuario
    /// </summary>
    public class UserStatus
    {
        public bool sign { get; set; }
        public bool auth { get; set; }
    }
}
