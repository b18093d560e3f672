/*
 * Deserialization target for the items returned by GetTablesAsync. GetClassesAsync(Table) builds
 * its URI from ClassifierId and Id.
 */
using Newtonsoft.Json;

namespace Pelvodor.DataModels.PelvodorAPI
{
    public class Table
    {
        /// <summary>
        /// The JsonProperty attribute lets Newtonsoft.Json fill Id through its internal setter.
        /// </summary>
        [JsonProperty("id")]
        public int Id { get; internal set; }
        [JsonProperty("classifier_id")]
        public int ClassifierId { get; set; }
        [JsonProperty("code")]
        public string Code { get; set; }
        /// <summary>
        /// Timestamps are kept as raw strings; no date parsing happens here.
        /// </summary>
        [JsonProperty("created_at")]
        public string CreatedAt { get; set; }
        [JsonProperty("updated_at")]
        public string UpdatedAt { get; set; }
        [JsonProperty("title")]
        public string Title { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        [JsonProperty("synonyms")]
        public string Synonyms { get; set; }
        [JsonProperty("metafields")]
        public Metafield[] Metafields { get; set; }

        public override string ToString()
        {
            return Title;
        }
    }
}
