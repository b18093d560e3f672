using System;
using Pelvodor.DataModels.PelvodorAPI;
using Pelvodor.Localization;

namespace Pelvodor.UI.WPF.Model
{
    /// <summary>
    /// Pelvodor Property definition
    /// </summary>
    public class PelvodorProperty
    {
        /// <summary>
        /// The autonumber
        /// </summary>
        private int _autonumber;

        /// <summary>
        /// The value pattern
        /// </summary>
        private string _valuePattern;

        /// <summary>
        /// The class
        /// </summary>
        private Class _class;

        /// <summary>
        /// The autonumber place holder
        /// </summary>
        private string _autonumberPlaceHolder = "{0}";

        /// <summary>
        /// Gets or sets the autonumber.
        /// </summary>
        /// <value>
        /// The autonumber.
        /// </value>
        public int Autonumber
        {
            get { return _autonumber; }
            set { _autonumber = value; }
        }

        /// <summary>
        /// Gets or sets the value pattern.
        /// </summary>
        /// <value>
        /// The value pattern.
        /// </value>
        public string ValuePattern
        {
            get { return _valuePattern; }
            set { _valuePattern = value; }
        }

        /// <summary>
        /// Gets or sets the class.
        /// </summary>
        /// <value>
        /// The class.
        /// </value>
        public Class Class
        {
            get { return _class; }
            set { _class = value; }
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public string Value
        {
            get
            {
                string value = "";
                if (this.Class == null)
                {
                    // Pattern slots are {0} code (or the empty-class label), {1} title (empty when
                    // no class is set), {2} autonumber, {3} current time. Here {2} is filled with
                    // the literal "{0}", so the result can be formatted again later to insert the
                    // real number. Example: pattern "{0}-{2}" with code "A1" gives "A1-{0}".
                    value = string.Format(this.ValuePattern, Pelvodor.Localization.Resources.LabelSelectedClassEmpty, "", _autonumberPlaceHolder, DateTime.Now);
                }
                else
                {
                    value = string.Format(this.ValuePattern, this.Class.FullCode, this.Class.Title, _autonumberPlaceHolder, DateTime.Now);
                }
                return value;
            }
        }

        /// <summary>
        /// Gets the preview.
        /// </summary>
        /// <value>
        /// The preview.
        /// </value>
        public string Preview
        {
            get
            {
                string value = "";
                if (this.Class == null)
                {
                    // Same slots as Value, but {2} gets the current Autonumber, so "{0}-{2}" with
                    // code "A1" and Autonumber 5 shows "A1-5".
                    value = string.Format(this.ValuePattern, Pelvodor.Localization.Resources.LabelSelectedClassEmpty, "", this.Autonumber, DateTime.Now);
                }
                else
                {
                    value = string.Format(this.ValuePattern, this.Class.FullCode, this.Class.Title, this.Autonumber, DateTime.Now);
                }
                return value;
            }
        }
    }
}
