/*
 * Tests ApplicationSerializer against the real per-machine settings XML. Each test creates the
 * file with Open(true), reads and writes groups and properties, and reopens the file to see what
 * was stored. The constructor and Dispose bracket every test: the file is snapshotted and deleted
 * first, then restored and reloaded at the end.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Ixmebex;
using Ixmebex.ApplicationSettings;
using Ixmebex.Helpers;
using Xunit;

namespace Generate2.Tests
{
    /// <summary>
    /// The settings file is one per machine: each test starts without it, and afterwards the file
    /// that was there before (or none) and a cached instance loaded from it are put back.
    /// </summary>
    [Collection("ApplicationSettings")]
    public class ApplicationSettingsTests : IDisposable
    {
        private static readonly string s_Path = FolderHelper.GetPrivateFolderPath() + "\\Ixmebex\\" + ProductSettings.InstallName + "\\System\\Config\\ApplicationSettings.xml";
        /// <summary>
        /// xUnit makes a new instance for each test, and this initializer runs before the
        /// constructor body, so the snapshot is taken before the file is deleted.
        /// </summary>
        private readonly byte[] m_Saved = File.Exists(s_Path) ? File.ReadAllBytes(s_Path) : null;

        public ApplicationSettingsTests()
        {
            File.Delete(s_Path);
        }

        public void Dispose()
        {
            File.Delete(s_Path);
            if (m_Saved != null)
            {
                File.WriteAllBytes(s_Path, m_Saved);
            }
            // Reloads the shared instance from the restored file. When there was no file, this
            // call writes one, and the next line removes it again.
            ApplicationSerializer.Open(true);
            if (m_Saved == null)
            {
                File.Delete(s_Path);
            }
        }

        [Fact]
        public void OpenCreatesTheFileAndSettingsAreReadChangedSavedAndReadBack()
        {
            ApplicationSerializer settings = ApplicationSerializer.Open(true);
            // Collects the group names written to the file, in file order, for comparison with the
            // in-memory list.
            string[] inFile = XDocument.Parse(File.ReadAllText(s_Path)).Descendants("SettingsData").Select(d => d.Element("Name").Value).ToArray();
            // Only groups that have at least one property are written, in the same order as a
            // fresh serializer lists them.
            Assert.Equal(new ApplicationSerializer(false).Settings.Where(d => d.Properties.Count > 0).Select(d => d.Name), inFile);
            Assert.Equal("60", settings.GetSettingsData("System").Properties[0].Value);
            // The stored "60" wins over the default "7" because the property exists.
            Assert.Equal("60", settings.GetSettingsData("System", "UpdatePCSystemTimeIntervalMinutes", "7"));
            // Set changes only the in-memory value: the reopened file below still reads "60".
            settings.SetSettingsData("System", "UpdatePCSystemTimeIntervalMinutes", "5");
            Assert.Equal("5", settings.GetSettingsData("System", "UpdatePCSystemTimeIntervalMinutes"));
            Assert.Equal("60", ApplicationSerializer.Open(true).GetSettingsData("System", "UpdatePCSystemTimeIntervalMinutes"));
            // Save writes to the file as well, so a fresh Open reads "6" and the property's
            // description is kept.
            settings.SaveSettingsData("System", "UpdatePCSystemTimeIntervalMinutes", "6");
            PropertySetting read = ApplicationSerializer.Open(true).GetSettingsData("System").Properties[0];
            Assert.Equal("6", read.Value);
            Assert.Equal("Interval between PC System Time Updates - or 0 to disable", read.Description);
        }

        [Theory]
        [InlineData("System", "Absent", null, "", true)]
        [InlineData("Absent", "UpdatePCSystemTimeIntervalMinutes", null, "", true)]
        [InlineData("System", "Absent", "7", "7", false)]
        public void AMissingPropertyGivesTheDocumentedResultAndLog(string sGroup, string sProperty, string sDefault, string sExpected, bool bLogged)
        {
            ApplicationSerializer settings = ApplicationSerializer.Open(true);
            StringWriter log = new StringWriter();
            TraceListener listener = new TextWriterTraceListener(log);
            Trace.Listeners.Add(listener);
            // A null default selects the two-argument overload, so each overload is tested for a
            // missing group or property.
            string sValue = sDefault == null ? settings.GetSettingsData(sGroup, sProperty) : settings.GetSettingsData(sGroup, sProperty, sDefault);
            Trace.Listeners.Remove(listener);
            Assert.Equal(sExpected, sValue);
            // A missing value with no default returns "" and writes a trace line naming the group
            // and property; with a default, the default comes back and nothing is logged.
            Assert.Equal(bLogged, log.ToString().Contains("GetSettingsData(" + sGroup + "," + sProperty));
        }

        [Theory]
        [InlineData("System", "UpdatePCSystemTimeIntervalMinutes", true)]
        [InlineData("System", "updatePCSystemTimeIntervalMinutes", false)]
        [InlineData("Logger", "UpdatePCSystemTimeIntervalMinutes", false)]
        [InlineData("Absent", "UpdatePCSystemTimeIntervalMinutes", false)]
        public void CheckSettingsDataExistsLooksInTheNamedGroupOnly(string sGroup, string sProperty, bool bExists)
        {
            // Matching is case-sensitive ("updatePC…" fails), and the property is found only in
            // its own group, not in Logger.
            Assert.Equal(bExists, ApplicationSerializer.Open(true).CheckSettingsDataExists(sGroup, sProperty));
        }

        [Fact]
        public void WithNoInstanceInTheRegistryTheSQLServerInstanceIsIXMEBEX()
        {
            // A serializer built with the parameterless constructor reports IXMEBEX as the
            // instance name.
            Assert.Equal("IXMEBEX", new ApplicationSerializer().GetSQLServerInstanceName());
        }

        [Fact]
        public void AnUpgradedPropertyKeepsItsNewVersionSoALaterUserValueSurvivesTheNextOpen()
        {
            // Stored as an older version wrote it: version 0 holding the previous default "24".
            ApplicationSerializer settings = ApplicationSerializer.Open(true);
            // Removes the stored property and adds it back with an empty second argument, so it is
            // saved as the existing comment describes.
            settings.GetSettingsData("Logger").RemoveProperty("HouseKeeping:Number");
            settings.GetSettingsData("Logger").AddProperty("HouseKeeping:Number", "", "24");
            settings.SaveSettingsData("Logger", "HouseKeeping:Number", "24");
            settings = ApplicationSerializer.Open(true);
            // On reopen the old entry is replaced with the current default "1".
            Assert.Equal("1", settings.GetSettingsData("Logger", "HouseKeeping:Number"));
            // The user's "24" saved after the upgrade is kept on the next Open, because the entry
            // now carries the new version.
            settings.SaveSettingsData("Logger", "HouseKeeping:Number", "24");
            Assert.Equal("24", ApplicationSerializer.Open(true).GetSettingsData("Logger", "HouseKeeping:Number"));
        }
    }
}
