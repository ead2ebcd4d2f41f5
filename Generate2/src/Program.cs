/*
 * Starts a Windows Forms application and defines two data holders. Main passes the first
 * command-line argument, or null, to the main form. Preset pairs a display name with a latitude
 * and longitude, and its ToString returns only the name. TelegramSettings holds telegram output
 * options and stores them as attributes on one XML element: Save writes each property and then
 * appends a JavadSettings child element. Import reads the same attribute names back, falls back to
 * defaults for absent ones, and then passes any JavadSettings child to the nested parameters
 * object.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Text;
using System.Xml;
using Ixmebex.Helpers;

namespace Generate2
{
    class Preset
    {
        internal string Name;
        internal double Lat;
        internal double Long;
        internal Preset(string sName, double dLat, double dLong)
        {
            Name = sName;
            Lat = dLat;
            Long = dLong;
        }
        public override string ToString() { return Name; }
    }
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // argument stays null when no arguments are given, and any arguments after the first
            // are ignored.
            string argument = null;
            if (args.Length > 0)
                argument = args[0];
            Application.Run(new Form1(argument));
        }
       
    }
    public class TelegramSettings
    {
        public bool PRDIDNoHeading { get; set; }
        public DVLTelegramMode DVLTelegramFormat { get; set; }
        public DVLMode DVLDataMode { get; set; }
        /// <summary>
        /// RTKFloat matches the fallback Import uses, so a new object and a load from an element
        /// without this attribute agree.
        /// </summary>
        public GPSFixQuality GPSFixSettings { get; set; } = GPSFixQuality.RTKFloat;

        public GPSFlags GPSSettings { get; set; }
        public bool AHRSSettled { get; set; }
        public double XPOSMajor { get; set; }
        public double XPOSMinor { get; set; }
        public double XPOSDir { get; set; }
        public double XDEPTHSD { get; set; }

        public TSSFlags TSSSettings { get; set; } = TSSFlags.GPSAided;

        public char TSSStatusChar { get; set; } = '-';
        public char TSSHeadingStatusChar { get; set; } = '-';
        public bool PHOCTValidUTC { get; set; } = true;

        /// <summary>
        /// Raw bytes rather than a string, so control characters such as the default trailing CR LF
        /// are kept exactly.
        /// </summary>
        public byte[] CustomString { get; set; } = Encoding.ASCII.GetBytes("EnterCustomString\r\n");
        public bool CustomStringNMEA { get; set; }
        public bool CustomStringDynamic { get; set; }
        public string CustomStringDelimiter { get; set; } = "<>";

        public JavadParams JAVADParameters { get; set; } = new JavadParams();

        #region Save/Load
        public void Save(XmlElement element, XmlDocument document)
        {
            XMLHelper.SaveAttribute(ref document, ref element, "PHOCTValidUTC", PHOCTValidUTC);
            XMLHelper.SaveAttribute(ref document, ref element, "PRDIDNoHeading", PRDIDNoHeading);
            XMLHelper.SaveEnumAttribute<DVLTelegramMode>(ref document, ref element, "DVLTelegramMode", DVLTelegramFormat);
            XMLHelper.SaveEnumAttribute<DVLMode>(ref document, ref element, "DVLMode", DVLDataMode);
            XMLHelper.SaveEnumAttribute<GPSFixQuality>(ref document, ref element, "GPSFixQuality", GPSFixSettings);
            XMLHelper.SaveEnumAttribute<GPSFlags>(ref document, ref element, "GPSFlags", GPSSettings);
            XMLHelper.SaveAttribute(ref document, ref element, "AHRSSettled", AHRSSettled);
            // Attribute names differ from property names (XPOSDir is written as XPOSDirPosMajor),
            // so a rename must change both Save and Import or saved files stop loading the value.
            XMLHelper.SaveAttribute(ref document, ref element, "XPOSMaxPosMajor", XPOSMajor);
            XMLHelper.SaveAttribute(ref document, ref element, "XPOSMaxPosMinor", XPOSMinor);
            XMLHelper.SaveAttribute(ref document, ref element, "XPOSDirPosMajor", XPOSDir);
            XMLHelper.SaveAttribute(ref document, ref element, "XDEPTHMaxStd", XDEPTHSD);
            XMLHelper.SaveEnumAttribute<TSSFlags>(ref document, ref element, "TSSFlags", TSSSettings);
            // The char is stored as its numeric code, so the default '-' is written as 45 and
            // Import casts it back to a char.
            XMLHelper.SaveAttribute(ref document, ref element, "TSSCustom", (ushort)TSSStatusChar);
            XMLHelper.SaveAttribute(ref document, ref element, "TSSCustomHeading", (ushort)TSSHeadingStatusChar);
            // Written as Base64 so any byte sequence, including line breaks or non-ASCII bytes,
            // survives as an attribute value.
            XmlAttribute attr = document.CreateAttribute("CustomString");
            attr.Value = Convert.ToBase64String(CustomString);
            element.Attributes.Append(attr);
            XMLHelper.SaveAttribute(ref document, ref element, "AppendNMEA", CustomStringNMEA);
            XMLHelper.SaveAttribute(ref document, ref element, "Dynamic", CustomStringDynamic);
            XMLHelper.SaveAttribute(ref document, ref element, "Delimiter", CustomStringDelimiter);

            // The child element is filled by the nested Save before it is appended; Import finds
            // it again by this exact name.
            XmlElement subParam = document.CreateElement("JavadSettings");
            JAVADParameters.Save(subParam, document);
            element.AppendChild(subParam);
        }

        public void Import(XmlElement element)
        {
            // Each fallback here matches the property's initial value where it has one, so missing
            // attributes give the same settings as a new object.
            PHOCTValidUTC = XMLHelper.LoadAttribute(element, "PHOCTValidUTC", true);
            PRDIDNoHeading = XMLHelper.LoadAttribute(element, "PRDIDNoHeading", false);
            DVLTelegramFormat = XMLHelper.LoadEnumAttribute<DVLTelegramMode>(element, "DVLTelegramMode", DVLTelegramMode.Binary);
            DVLDataMode = XMLHelper.LoadEnumAttribute<DVLMode>(element, "DVLMode", DVLMode.BottomLock);
            GPSFixSettings = XMLHelper.LoadEnumAttribute<GPSFixQuality>(element, "GPSFixQuality", GPSFixQuality.RTKFloat);
            GPSSettings = XMLHelper.LoadEnumAttribute<GPSFlags>(element, "GPSFlags", GPSFlags.None);
            AHRSSettled = XMLHelper.LoadAttribute(element, "AHRSSettled", false);
            XPOSMajor = XMLHelper.LoadAttribute(element, "XPOSMaxPosMajor", 0.0);
            XPOSMinor = XMLHelper.LoadAttribute(element, "XPOSMaxPosMinor", 0.0);
            XPOSDir = XMLHelper.LoadAttribute(element, "XPOSDirPosMajor", 0.0);
            XDEPTHSD = XMLHelper.LoadAttribute(element, "XDEPTHMaxStd", 0.0);
            TSSSettings = XMLHelper.LoadEnumAttribute<TSSFlags>(element, "TSSFlags", TSSFlags.GPSAided);
            TSSStatusChar = (char)XMLHelper.LoadAttribute(element, "TSSCustom", (ushort)'-');
            TSSHeadingStatusChar = (char)XMLHelper.LoadAttribute(element, "TSSCustomHeading", (ushort)'-');
            // Reset first so that a missing attribute restores the default instead of keeping a
            // value from an earlier import.
            CustomString = Encoding.ASCII.GetBytes("EnterCustomString\r\n");
            if (element != null && element.Attributes["CustomString"] != null)
                CustomString = Convert.FromBase64String(element.Attributes["CustomString"].Value);
            CustomStringNMEA = XMLHelper.LoadAttribute(element, "AppendNMEA", false);
            CustomStringDynamic = XMLHelper.LoadAttribute(element, "Dynamic", false);
            CustomStringDelimiter = XMLHelper.LoadAttribute(element, "Delimiter", "<>");
            // The name test is case-sensitive, and each matching child is imported into the same
            // JAVADParameters object; with no such child, that object keeps its current values.
            foreach (XmlElement subElement in element.ChildNodes.OfType<XmlElement>())
            {
                if (subElement.Name.Equals("JavadSettings"))
                {
                    JAVADParameters.Import(subElement);
                }
            }
        }
        #endregion

    }
}
