/*
 * Data shapes for metafield relation results. MetafieldMap is one item returned by
 * GetClassifierRelationshipMapAsync, with properties named like the JSON keys. MetafieldURL pairs
 * a url with its title.
 */
using Newtonsoft.Json;
using System.ComponentModel;

namespace Pelvodor.DataModels.PelvodorAPI
{
    public class MetafieldMap
    {
        public int id { get; set; }
        public string title { get; set; }
        public string full_code { get; set; }
        public string locale { get; set; }

        /// <summary>
        /// Excluded from serialization. For example, full_code "A1" and title "Wall" give "A1
        /// Wall", and with id 7 the GUID becomes "7-A1-Wall".
        /// </summary>
        [JsonIgnore]
        public string DisplayName => $"{full_code} {title}"; 
        [JsonIgnore]
        public string GUID => string.Format("{0}-{1}-{2}", id, full_code, title);        
        public override string ToString()
        {
            return DisplayName;
        }            
    }

    public class MetafieldURL
    {
        public string url { get; set; }
        public string title { get; set; }
        public override string ToString()
        {
            return url;
        }
    }
}
