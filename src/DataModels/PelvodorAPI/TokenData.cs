/*
 * Authentication reply body. ConnectAsync uses TokenType as the Authorization scheme and Token as
 * its parameter.
 */
using Newtonsoft.Json;

namespace Pelvodor.DataModels.PelvodorAPI
{
    public class TokenData
    {
        [JsonProperty("token_type")]
        public string TokenType { get; set; }
        [JsonProperty("access_token")]
        public string Token { get; set; }
    }
}
