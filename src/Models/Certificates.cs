/*
 * Pairs a list of Certificate objects with an ErrorResponse value.
 */
using System.Collections.Generic;

namespace FortressDesktop.Models
{
    public class Certificates
    {
        public List<Certificate> certificates { get; set; }
        public ErrorResponse error { get; set; }
    }
}
