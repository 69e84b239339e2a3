using System;
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.Model.Models.Requests
{
    /// <summary>
    /// Request to created a new user in the DraneNo database
    /// </summary>
    public class RegisterRequest : PersonalizedRequest
    {
        /// <summary>
        /// Email of the user
        /// </summary>
        [Required]
        public string Email { get; set; }
        /// <summary>
        /// Password (Hash)
        /// </summary>
        [Required]
        public string PasswordHash { get; set; }

        /// <summary>
        /// Username for the user
        /// Will be generated on the fly if not specified.
        /// </summary>
        [Optional]
        public string Username { get; set; }

        /// <summary>
        /// Display name that will be shown in DraneNo for the user
        /// </summary>
        [Optional]
        public string DisplayName { get; set; }

        /// <summary>
        /// Birth date of the user if available
        /// </summary>
        [Optional]
        public DateTime? BirthDate { get; set; }

        /// <summary>
        /// Gender of the user if available
        /// </summary>
        [Optional]
        public EnumGender? Gender { get; set; }

        /// <summary>
        /// Bio for the user
        /// </summary>
        [Optional]
        public string Description { get; set; }
    }
}
