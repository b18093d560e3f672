/*
 * Maps one classifier's metadata from the API JSON, and shows it by its title when printed.
 */
using Newtonsoft.Json;
using System;

namespace Pelvodor.DataModels.PelvodorAPI
{
    public class Classifier
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("created_at")]
        public string CreatedAt { get; set; }

        [JsonProperty("updated_at")]
        public string UpdatedAt { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("synonyms")]
        public string Synonims { get; set; }

        [JsonProperty("locales")]
        [JsonIgnore]
        public string[] Locales { get; set; }

        public override string ToString()
        {
            // Returns null when the JSON had no title.
            return Title;
        }
    }
}
