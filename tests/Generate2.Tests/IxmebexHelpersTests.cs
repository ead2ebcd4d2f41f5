/*
 * Tests the Ixmebex helpers: re-entry and exclusion in the levelled reader-writer lock, XML
 * attribute save and load with defaults, and enum descriptions and parsing. OnOtherThread runs an
 * action on a new thread and returns whatever exception it threw. This lets lock ownership be
 * checked from a thread that does not hold the lock.
 */
using System;
using System.Threading;
using System.Xml;
using Ixmebex.Helpers;
using Ixmebex.Security;
using Xunit;

namespace Generate2.Tests
{
    public class IxmebexHelpersTests
    {
        [Fact]
        public void LockIsReEntrantOnItsThreadAndExclusiveForOthers()
        {
            // The test expects the same thread to re-enter the write lock, take a read lock under
            // it, and take locks with both a higher level (5) and a lower level (-1) while holding
            // it.
            LevelledReaderWriterLockSlim treeLock = new LevelledReaderWriterLockSlim(0.1, "tree");
            using (treeLock.EnterWrite(1000))
            using (treeLock.EnterWrite(1000))
            using (treeLock.EnterRead())
            using (new LevelledReaderWriterLockSlim(5, "higher").EnterWrite())
            using (new LevelledReaderWriterLockSlim(-1, "lower").EnterRead())
            {
                Assert.IsType<TimeoutException>(OnOtherThread(() => treeLock.EnterWrite(50)));
            }
            // Once every using block has disposed its lock, another thread can take and release
            // the write lock, so no exception is returned.
            Assert.Null(OnOtherThread(() => treeLock.EnterWrite(50).Dispose()));
        }

        private static Exception OnOtherThread(Action action)
        {
            Exception caught = null;
            Thread thread = new Thread(() => { try { action(); } catch (Exception ex) { caught = ex; } });
            thread.Start();
            // Join guarantees the thread has finished, so caught holds its final value before it
            // is returned.
            thread.Join();
            return caught;
        }

        [Fact]
        public void XmlAttributesRoundTripAndMissingOnesGiveTheDefault()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement e = doc.CreateElement("E");
            // The double has 15 significant digits, and the test expects it back exactly. The char
            // is saved as a ushort and cast back on load.
            XMLHelper.SaveAttribute(ref doc, ref e, "D", 51.123456789012345);
            XMLHelper.SaveAttribute(ref doc, ref e, "C", (ushort)'*');
            XMLHelper.SaveEnumAttribute(ref doc, ref e, "T", eDeNovoProductType.DENOVO_RANGER2PRO);
            Assert.Equal(51.123456789012345, XMLHelper.LoadAttribute(e, "D", 0.0));
            Assert.Equal('*', (char)XMLHelper.LoadAttribute(e, "C", (ushort)'-'));
            Assert.Equal(eDeNovoProductType.DENOVO_RANGER2PRO, XMLHelper.LoadEnumAttribute(e, "T", eDeNovoProductType.DENOVO_UNKNOWN));
            // The attributes B, S and W were never saved, so each load must return the default it
            // was given.
            Assert.True(XMLHelper.LoadAttribute(e, "B", true));
            Assert.Equal("<>", XMLHelper.LoadAttribute(e, "S", "<>"));
            Assert.Equal(DayOfWeek.Friday, XMLHelper.LoadEnumAttribute(e, "W", DayOfWeek.Friday));
        }

        [Theory]
        [InlineData(eDeNovoProductType.DENOVO_RANGER2PRO, "Ranger 2 Pro")]
        [InlineData(eDeNovoProductType.Marksman, "Marksman LUSBL")]
        [InlineData(eDeNovoProductType.Invalid, "Unknown")]
        [InlineData(DayOfWeek.Monday, "Monday")]
        public void EnumDescriptionIsTheAttributeTextOrTheName(Enum value, string sDescription)
        {
            Assert.Equal(sDescription, EnumSupport.GetDescriptionAttributeFromEnumValue(value));
        }

        [Theory]
        [InlineData("DENOVO_RANGER2", true)]
        [InlineData("Ranger3", false)]
        [InlineData("99", false)]
        public void EnumTryParseAcceptsOnlyMemberNames(string s, bool bParsed)
        {
            eDeNovoProductType value;
            Assert.Equal(bParsed, EnumSupport.TryParse(s, out value));
        }
    }
}
