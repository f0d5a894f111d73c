/*
 * Holds a contact form's name, email, phone and body; each is [Required], so data-annotation
 * validation rejects any left null or empty.
 */
using System.ComponentModel.DataAnnotations;

namespace ZalbeRio.Models
{
    public class ContactFormMessage
    {
        [Required]
        public string Name { get; set; }

        [Required]
        public string Email { get; set; }

        [Required]
        public string Phone { get; set; }

        [Required]
        public string Body { get; set; }
    }
}
