using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Xml.Linq;

namespace Generate2.Properties
{
    /// <summary>
    /// Keeps the user-scoped settings in Generate2/Settings.xml in the user's local application
    /// data folder, one element per setting the program changed. A setting not stored there comes
    /// from the userSettings section of Generate2.exe.config, else from its DefaultSettingValue.
    /// Used in place of LocalFileSettingsProvider, whose Mono version loses the values of a section
    /// that the exe's configuration file also holds.
    /// </summary>
    internal sealed class SettingsFileProvider : SettingsProvider
    {
        private readonly string m_path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Generate2", "Settings.xml");

        /// <summary>
        /// The name ApplicationSettingsBase gives the program.
        /// </summary>
        public override string ApplicationName { get; set; }

        /// <summary>
        /// ApplicationSettingsBase passes no name; the provider's type name is used then.
        /// </summary>
        public override void Initialize(string name, NameValueCollection config)
        {
            base.Initialize(name ?? GetType().Name, config);
        }

        /// <summary>
        /// Each setting's stored value, else its value in the exe's configuration file; one with
        /// neither keeps its default.
        /// </summary>
        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection properties)
        {
            XElement stored = Load();
            ClientSettingsSection section = (ClientSettingsSection)ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).GetSection("userSettings/" + context["GroupName"]);
            SettingsPropertyValueCollection values = new SettingsPropertyValueCollection();

            foreach (SettingsProperty property in properties)
            {
                SettingsPropertyValue value = new SettingsPropertyValue(property);
                SettingElement element = (section == null) ? null : section.Settings.Get(property.Name);

                if (stored.Element(property.Name) != null)
                {
                    value.SerializedValue = stored.Element(property.Name).Value;
                }
                else if (element != null)
                {
                    value.SerializedValue = element.Value.ValueXml.InnerText;
                }
                values.Add(value);
            }
            return values;
        }

        /// <summary>
        /// Stores the settings changed since they were read, keeping the others stored.
        /// </summary>
        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection values)
        {
            XElement stored = Load();

            foreach (SettingsPropertyValue value in values)
            {
                if (value.IsDirty)
                {
                    stored.SetElementValue(value.Name, value.SerializedValue);
                    value.IsDirty = false;
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(m_path));
            stored.Save(m_path);
        }

        private XElement Load()
        {
            return File.Exists(m_path) ? XElement.Load(m_path) : new XElement("Settings");
        }
    }
}
