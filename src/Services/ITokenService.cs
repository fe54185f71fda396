/*
 * JWT contract in which signing credentials and a user's claims feed token assembly. It also
 * creates refresh tokens and reads the principal from an expired token.
 */
using System.Security.Claims;
using Microsoft.IdentityModel.Tokens;
using System.IdentityModel.Tokens.Jwt;
using AIAgentServer.Models;

namespace AIAgentServer.Services;

public interface ITokenService
{
    SigningCredentials GetSigningCredentials();
    JwtSecurityToken GenerateTokenOptions(SigningCredentials signingCredentials, List<Claim> claims);
    string GenerateRefreshToken();
    ClaimsPrincipal GetPrincipalFromExpiredToken(string token);
    List<Claim> GetClaims(User user);
}
