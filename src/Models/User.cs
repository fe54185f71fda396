/*
 * User account record with name, contact, group, credential and refresh-token fields; Id starts as
 * "0" and Active as "Y" unless set otherwise.
 */
namespace AIAgentServer.Models
{
    public class User
    {
        public string Id { get; set; } = "0";

        public string? LastName { get; set; }
        public string? FirstName { get; set; }
        public string? FullName { get; set; }
        public string? Email { get; set; }
        public string? Password { get; set; }
        public string? UserGroup { get; set; }
        public string? Team { get; set; }
        public string? PhoneNumber { get; set; }
        public string? RefreshToken { get; set; }
        public string? RefreshTokenExpiryTime { get; set; }

        public string? Active { get; set; } = "Y";


    }
}
