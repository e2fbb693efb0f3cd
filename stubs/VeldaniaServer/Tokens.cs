// Replacement backend for the app: issues and checks the signed JWTs of its sign-in service (access, id and refresh tokens).
using System.Security.Claims;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace VeldaniaServer
{
    public class Tokens
    {
        public const string Access = "access";
        public const string Refresh = "refresh";
        private const string Id = "id";
        private const string TokenUseClaim = "token_use";

        private readonly JsonWebTokenHandler _handler = new JsonWebTokenHandler();
        private readonly SymmetricSecurityKey _key;
        private readonly string _issuer;
        private readonly int _accessTokenSeconds;
        private readonly int _refreshTokenDays;

        //  The signing key comes from the data file, so refresh tokens stay valid across restarts.
        public Tokens(JsonObject auth)
        {
            _key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(auth["signingKey"].GetValue<string>()));
            _issuer = auth["issuer"].GetValue<string>();
            _accessTokenSeconds = auth["accessTokenSeconds"].GetValue<int>();
            _refreshTokenDays = auth["refreshTokenDays"].GetValue<int>();
        }

        public object Issue(string userName, string clientId)
        {
            return new
            {
                access_token = Create(userName, Access, TimeSpan.FromSeconds(_accessTokenSeconds), null),
                id_token = Create(userName, Id, TimeSpan.FromSeconds(_accessTokenSeconds), clientId),
                refresh_token = Create(userName, Refresh, TimeSpan.FromDays(_refreshTokenDays), null),
                token_type = "Bearer",
                expires_in = _accessTokenSeconds
            };
        }

        //  The user name (sub) of a valid token of the given use, else null.
        public async Task<string> Validate(string token, string tokenUse)
        {
            var result = await _handler.ValidateTokenAsync(token, new TokenValidationParameters
            {
                ValidIssuer = _issuer,
                ValidateAudience = false,
                IssuerSigningKey = _key
            });
            return result.IsValid && result.Claims.TryGetValue(TokenUseClaim, out var use) && use as string == tokenUse
                && result.Claims.TryGetValue(JwtRegisteredClaimNames.Sub, out var sub)
                ? sub as string
                : null;
        }

        private string Create(string userName, string tokenUse, TimeSpan lifetime, string audience)
        {
            return _handler.CreateToken(new SecurityTokenDescriptor
            {
                Issuer = _issuer,
                Audience = audience,
                Subject = new ClaimsIdentity(new[] { new Claim(JwtRegisteredClaimNames.Sub, userName), new Claim(TokenUseClaim, tokenUse) }),
                Expires = DateTime.UtcNow.Add(lifetime),
                SigningCredentials = new SigningCredentials(_key, SecurityAlgorithms.HmacSha256)
            });
        }
    }
}
