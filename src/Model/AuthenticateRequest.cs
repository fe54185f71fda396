using System.ComponentModel.DataAnnotations;

namespace AIAgentServer.Model;

public class AuthenticateRequest
{
    [Required(ErrorMessage = "Email를 입력하세요.")]
    public string Email { get; set; } = null!;

    [Required(ErrorMessage = "패스워드를 입력하세요.")]
    public string Password { get; set; } = null!;

    /// <summary>
    /// When the client sends no project name, it defaults to "garvilio".
    /// </summary>
    public string ProjectName { get; set; } = "garvilio";

}
