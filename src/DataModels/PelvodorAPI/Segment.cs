/*
 * Deserialization target for each item of the list returned by GetSegmentsAsync; the JsonProperty
 * attributes map the snake-case keys.
 */
using Newtonsoft.Json;
using System.Security.Principal;

namespace Pelvodor.DataModels.PelvodorAPI
{
    // Will contain the code and name of a segment. 
    public class Segment
    {
        /// <summary>
        /// Id is the value GetClassifiersAsync puts in its ContentSegment query.
        /// </summary>
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("uuid")]
        public string UUID { get; set; }
        [JsonProperty("code")]
        public string Code { get; set; }
        [JsonProperty("title")]
        public string Title { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        [JsonProperty("widget_url")]
        public string WidgetUrl { get; set; }
        [JsonProperty("role")]
        public string Role { get; set; }

        /// <summary>
        /// Returns Title, so the result is null when the server omits it.
        /// </summary>
        public override string ToString()
        {
            return Title;
        }
    }
}
