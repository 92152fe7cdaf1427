/*
 * Keeps string key/value pairs for report bands as locally stored settings and converts them to
 * and from an XML document whose Root element holds one band element per pair, with key and value
 * attributes.
 */
using System.Collections.Generic;
using AlbeDor.CommonEntities.Settings;
using AlbeDor.Global;
using System.Xml;

namespace AlbeDor.ViewModel.Reports
{
    public class ReportSettings:BaseSetting
    {
        public Dictionary<string, string> BandSettings;

        public ReportSettings()
        {
            Location = SettingsLocation.Local;
            // ToDefault creates the dictionary, so Load can rely on it not being null.
            ToDefault();
        }

        public override void ToDefault()
        {
            BandSettings = new Dictionary<string, string>();
        }

        protected override XmlDocument GetXmlDocument()
        {
            XmlDocument doc = new XmlDocument();
            var root = doc.CreateElement("Root");
            doc.AppendChild(root);

            foreach (var item in BandSettings)
            {
                var tag = doc.CreateElement("band");
                tag.SetAttribute("key", item.Key);
                tag.SetAttribute("value", item.Value);
                root.AppendChild(tag);
            }
            return doc;
        }

        public override void Load(XmlDocument doc)
        {
            var rootTag = doc.SelectSingleNode("Root");
            // A missing or childless Root leaves the current entries in place; otherwise they are
            // replaced by the document's entries. A key that repeats in the document makes Add
            // throw.
            if(rootTag != null && rootTag.HasChildNodes)
            {
                BandSettings.Clear();
                foreach (XmlElement item in rootTag.ChildNodes)
                {
                    var id = item.GetAttribute("key");
                    var value = item.GetAttribute("value");
                    BandSettings.Add(id, value);
                }
            }
        }
    }
}
