/*
 * Reply envelope whose Data is all that client methods return; Data is null when the envelope is
 * built empty.
 */
using Newtonsoft.Json;

namespace Pelvodor.DataModels.PelvodorAPI
{
    public class ServerResponse<T>
    {
        [JsonProperty("errors")]
        public string Errors { get; set; }
        [JsonProperty("data")]
        public T Data { get; set; }
    }
}
