/*
 * Maps one metafield of a class from the API JSON and turns its numeric type code into a
 * TableMetafieldType.
 */
using Pelvodor.DataModels.Enums;
using Newtonsoft.Json;
using System;

namespace Pelvodor.DataModels.PelvodorAPI
{
    public class Metafield
    {
        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("uid")]
        public string Uid { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("type")]
        public int Type { get; set; }

        [JsonProperty("value")]
        public object Value { get; set; }

        [JsonIgnore]
        public TableMetafieldType MetafieldType
        {
            get
            {
                // Codes 1 to 4 map directly. Any other code, such as 0 or 7, is treated as
                // Textfield.
                switch (Type)
                {
                    case 1: return TableMetafieldType.Textfield;
                    case 2: return TableMetafieldType.Url;
                    case 3: return TableMetafieldType.Image;
                    case 4: return TableMetafieldType.Map;
                    default: return TableMetafieldType.Textfield;
                }
            }
        }
    }
}
