/*
 * Issues and reads JWTs: GetClaims gives name, id and role claims for a user,
 * GetSigningCredentials makes an HMAC-SHA256 key from AppSettings.Secret, GenerateTokenOptions
 * joins them into a token valid for one hour, and GetPrincipalFromExpiredToken reads a token back
 * with that same key.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using AIAgentServer.Helpers;
using AIAgentServer.Models;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;

namespace AIAgentServer.Services;

/// <summary>
/// JWT access tokens signed with HMAC-SHA256 over AppSettings.Secret, and random refresh tokens.
/// </summary>
public class TokenService : ITokenService
{
    private readonly AppSettings _appSettings;

    public TokenService(IOptions<AppSettings> appSettings)
    {
        _appSettings = appSettings.Value;
    }

    public SigningCredentials GetSigningCredentials()
    {
        // The same key signs and checks, so changing Secret rejects every token already issued.
        var key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_appSettings.Secret));
        return new SigningCredentials(key, SecurityAlgorithms.HmacSha256);
    }

    public JwtSecurityToken GenerateTokenOptions(SigningCredentials signingCredentials, List<Claim> claims)
    {
        // No issuer or audience is set, matching the validation below, which checks neither.
        return new JwtSecurityToken(claims: claims, expires: DateTime.UtcNow.AddHours(1), signingCredentials: signingCredentials);
    }

    public string GenerateRefreshToken()
    {
        // 32 random bytes give a 44-character Base64 string.
        return Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
    }

    /// <summary>
    /// Checks the signature but not the lifetime, so an expired token still yields its user.
    /// </summary>
    public ClaimsPrincipal GetPrincipalFromExpiredToken(string token)
    {
        var parameters = new TokenValidationParameters
        {
            ValidateAudience = false,
            ValidateIssuer = false,
            ValidateIssuerSigningKey = true,
            IssuerSigningKey = GetSigningCredentials().Key,
            ValidateLifetime = false
        };
        // A bad signature or malformed token throws instead of returning null.
        return new JwtSecurityTokenHandler().ValidateToken(token, parameters, out _);
    }

    public List<Claim> GetClaims(User user)
    {
        // A null Email or UserGroup becomes an empty value, as Claim rejects null values.
        return new List<Claim>
        {
            new Claim(ClaimTypes.Name, user.Email ?? string.Empty),
            new Claim(ClaimTypes.NameIdentifier, user.Id),
            new Claim(ClaimTypes.Role, user.UserGroup ?? string.Empty)
        };
    }
}
