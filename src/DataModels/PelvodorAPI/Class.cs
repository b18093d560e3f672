/*
 * Maps one classifier entry from the API JSON, with its child entries nested below it, into Class.
 * LevelClass rebuilds such a tree as LevelClass nodes so it can serve as a hierarchical data item
 * in the UI.
 */
using Pelvodor.DataModels.Enums;
using Pelvodor.UI.WPF.Model.Interfaces;
using Newtonsoft.Json;

namespace Pelvodor.DataModels.PelvodorAPI
{
    public class Class
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("classifier_id")]
        public int ClassifierId { get; set; }

        [JsonProperty("table_id")]
        public int TableId { get; set; }

        [JsonProperty("parent_id")]
        public int ParentId { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("full_code")]
        public string FullCode { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("synonyms")]
        public string Synonims { get; set; }

        [JsonProperty("locale")]
        public string Locale { get; set; }

        /// <summary>
        /// When the JSON carries null here, the property keeps its empty-array default, so the
        /// recursive copy in LevelClass never iterates over null.
        /// </summary>
        [JsonProperty("children", NullValueHandling = NullValueHandling.Ignore)]
        public Class[] Children { get; set; } = new Class[0];

        [JsonProperty("metafields")]
        public Metafield[] Metafields { get; set; }

        [JsonIgnore]
        public string ConfigGUID
        {
            // Built from four fields. For example, classifier 3, table 12, id 45 and full code
            // "A.1" give "3-12-45-A.1".
            get => $"{ClassifierId}-{TableId}-{Id}-{FullCode}";
        }

        public override string ToString()
        {
            // For example, full code "A.1" and title "Pipes" display as "[A.1] Pipes".
            return $"[{FullCode}] {Title}";
        }
    }

    public class LevelClass : Class, IHierarchicalDataItem
    {
        public LevelClass(Class @class)
        {    
            // Создание дочерних элементов
            var ch = new System.Collections.Generic.List<LevelClass>();
            // Copies the subtree recursively. A leaf sent without children keeps an empty array.
            foreach (Class cl in @class.Children)
            {
                var lc = new LevelClass(cl);
                ch.Add(lc);
            }

            // This sets the hiding LevelClass[] Children. The inherited Class.Children stays empty,
            // so code holding the object as Class sees no children.
            Children = ch.ToArray();
            ClassifierId = @class.ClassifierId;
            Code = @class.Code;
            Description = @class.Description;
            FullCode = @class.FullCode;
            Id = @class.Id;
            Locale = @class.Locale;
            Metafields = @class.Metafields;
            ParentId = @class.ParentId;
            Synonims = @class.Synonims;
            TableId = @class.TableId;
            Title = @class.Title;
        }

        /// <summary>
        /// The constructor does not set this, so it stays 0 unless a caller assigns it.
        /// </summary>
        public int Level { get; set; }

        public new LevelClass[] Children { get; set; }
    }
}
