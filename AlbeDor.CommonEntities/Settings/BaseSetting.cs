using AlbeDor.CommonEntities.UniParams;
using System.Xml;

namespace AlbeDor.CommonEntities.Settings
{
    /// <summary>
    /// A group of parameters saved together as one XML document: a Root element with one child per
    /// parameter, named by its PropertyName. Location tells the settings service where the file
    /// goes. After SubscriptionChanges any parameter change marks the group changed and raises
    /// SettingChanged.
    /// </summary>
    public abstract class BaseSetting : IDisposable
    {
        protected const string RootElementName = "Root";

        public SettingsLocation Location { get; set; }

        public List<UniParam> List { get; } = new List<UniParam>();

        public event EventHandler SettingChanged;

        public virtual bool IsChanged { get; set; }

        /// <summary>
        /// Puts every parameter back to its default value.
        /// </summary>
        public virtual void ToDefault()
        {
        }

        protected void SubscriptionChanges()
        {
            foreach (var param in List)
                param.Changed += OnChange;
        }

        protected void OnChange(object sender, params string[] propertyName)
        {
            IsChanged = true;
            SettingChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual XmlDocument GetXmlDocument()
        {
            var doc = new XmlDocument();
            var root = doc.CreateElement(RootElementName);
            doc.AppendChild(root);
            foreach (var param in List)
            {
                var element = doc.CreateElement(param.PropertyName);
                param.WriteAttributes(element);
                root.AppendChild(element);
            }
            return doc;
        }

        /// <summary>
        /// Reads the parameters found under Root; a parameter missing from the document keeps its
        /// value.
        /// </summary>
        public virtual void Load(XmlDocument doc)
        {
            var root = doc.SelectSingleNode(RootElementName);
            if (root == null)
                return;

            foreach (var param in List)
            {
                var element = root.ChildNodes.OfType<XmlElement>().FirstOrDefault(x => x.Name == param.PropertyName);
                if (element != null)
                    param.ReadAttributes(element.Attributes);
            }
        }

        internal XmlDocument ToXmlDocument() => GetXmlDocument();

        /// <summary>
        /// Detaches the setting from its parameters' Changed events.
        /// </summary>
        public virtual void Dispose()
        {
            foreach (var param in List)
                param.Changed -= OnChange;
        }
    }
}
