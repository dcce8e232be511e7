/*
 * Tests drive the checker end to end through temporary files: each test builds GAEB XML text with
 * Gaeb, writes it with WriteFile, then calls Program.Main or GAEBChecker.TestFile and inspects the
 * returned ExitCode, the log lines or the saved protocol. Main is tested in both modes: with a
 * protocol path it saves an XML protocol and opens no window, and with only an input file it opens
 * the log window, which a one-shot Application.Idle handler reads and closes. The checker tests
 * cover refusal before validation, schema choice by version, version date and DP, schema failures,
 * and the removal of elements from other namespaces.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace GAEBXmlChecker.Tests
{
    public class GAEBCheckerTests
    {
        /// <summary>
        /// This is the exact namespace Gaeb produces for version 3.2 with DP 84, so replacing it
        /// moves the whole document into another namespace.
        /// </summary>
        private const string NS84 = "http://www.gaeb.de/GAEB_DA_XML/DA84/3.2";

        /// <summary>
        /// A GAEB file with every header value, in the namespace of its version (and phase for 3.2);
        /// extra is inserted before the phase element.
        /// </summary>
        private static string Gaeb(string version, string versDate, string element, string dp, string extra = "")
        {
            // Version 3.2 appends the DP, so dp "84" gives ".../DA84/3.2"; 2.1 uses 200511, and
            // every other version, including 2.0, 3.0, 3.1 and unknown ones, falls back to 200407.
            string ns = version == "3.2" ? "http://www.gaeb.de/GAEB_DA_XML/DA" + dp + "/3.2"
                : version == "2.1" ? "http://www.gaeb.de/GAEB_DA_XML/200511" : "http://www.gaeb.de/GAEB_DA_XML/200407";
            // The elements come in this order: GAEBInfo, PrjInfo, then extra, then the phase
            // element holding DP and BoQ. The Date value is fixed, and
            // ValidFileOfEachVersionPasses reads it back as checker.Date.
            return "<GAEB xmlns=\"" + ns + "\"><GAEBInfo><Version>" + version + "</Version><VersDate>" + versDate
                + "</VersDate><Date>2024-05-01</Date><ProgSystem>Sys</ProgSystem><ProgName>Prog</ProgName></GAEBInfo>"
                + "<PrjInfo><NamePrj>Schule</NamePrj></PrjInfo>" + extra + "<" + element + "><DP>" + dp
                + "</DP><BoQ><BoQInfo><Name>Rohbau</Name></BoQInfo></BoQ></" + element + "></GAEB>";
        }

        private static string WriteFile(string content)
        {
            string fileName = Path.GetTempFileName();
            File.WriteAllText(fileName, content);
            return fileName;
        }

        private static string[] Lines(Log log)
        {
            // Splitting on Environment.NewLine with RemoveEmptyEntries turns the log text into
            // whole lines, so assertions can match exact line text.
            return log.GetAsString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }

        [Fact]
        public void MainWritesProtocolWithHeaderAndLog()
        {
            string protocol = Path.GetTempFileName();
            // The second argument selects the save branch in Main, so no window opens and the exit
            // code comes straight from the check.
            int exitCode = Program.Main(new[] { WriteFile(Gaeb("3.2", "2013-10", "Award", "84")), protocol });

            Assert.Equal((int)ExitCode.Success, exitCode);
            XmlDocument doc = new XmlDocument();
            doc.Load(protocol);
            XmlElement header = (XmlElement)doc.SelectSingleNode("/Protocol/Header");
            // Reads the seven Header attributes in a fixed order and joins them with '|', matching
            // the values Gaeb wrote: project, BoQ, version, version date, program system, program
            // name and DP.
            Assert.Equal("Schule|Rohbau|3.2|2013-10|Sys|Prog|84", string.Join("|", new[] { "ProjectName", "BoQName", "Version", "VersionDate", "ProgSystem", "ProgName", "DP" }.Select(header.GetAttribute)));
            XmlElement last = (XmlElement)doc.SelectSingleNode("/Protocol/Log/Entry[last()]");
            Assert.Equal("Info", last.GetAttribute("Type"));
            Assert.Equal("Validierung beendet ohne Fehler.", last.GetAttribute("Message"));
        }

        [Fact]
        public void MainEndsWith102WhenProtocolCannotBeWritten()
        {
            // The GUID directory does not exist, so Save throws and Main returns
            // LogFileNotWritable. The input "<a/>" also fails its check, but the save error
            // decides the exit code.
            string protocol = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "protocol.xml");
            Assert.Equal((int)ExitCode.LogFileNotWritable, Program.Main(new[] { WriteFile("<a/>"), protocol }));
        }

        [Fact]
        public void MainShowsLogInWindowAndEndsWithExitCodeWhenClosed()
        {
            string text = null;
            bool hasIcon = false;
            // onIdle is declared before it is assigned so the lambda can unsubscribe itself.
            // Removing it first keeps it from running again on later idle events.
            EventHandler onIdle = null;
            onIdle = (sender, e) =>
            {
                Application.Idle -= onIdle;
                // Single checks that only the log window is open. Clicking its CancelButton closes
                // the form, so Application.Run returns and Main reaches its return.
                Form form = Application.OpenForms.Cast<Form>().Single();
                text = form.Controls.OfType<RichTextBox>().Single().Text;
                hasIcon = form.Icon != null;
                ((Button)form.CancelButton).PerformClick();
            };
            Application.Idle += onIdle;

            // Version 9.9 without a namespace takes the unknown-version path, so the window shows
            // only that error line.
            int exitCode = Program.Main(new[] { WriteFile("<GAEB><GAEBInfo><Version>9.9</Version></GAEBInfo></GAEB>") });

            Assert.Equal((int)ExitCode.GAEBFileUnknownVersion, exitCode);
            Assert.Equal("Fehler: Unbekannte GAEB Version.", text.Trim());
            Assert.True(hasIcon);
        }

        [Fact]
        public void RefusesWhatCannotBeChecked()
        {
            GAEBChecker checker = new GAEBChecker();

            // After each call Single finds exactly one entry, so every TestFile call starts with a
            // fresh log.
            Assert.Equal(ExitCode.GAEBFileReadError, checker.TestFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml")));
            Assert.Equal(LogEntryType.Error, checker.Log.Entries.Single().EntryType);

            // GAEBInfo is never closed, so parsing fails before any version check.
            Assert.Equal(ExitCode.GAEBFileNotWellFormedXml, checker.TestFile(WriteFile("<GAEB><GAEBInfo></GAEB>")));
            Assert.Equal(LogEntryType.Error, checker.Log.Entries.Single().EntryType);

            // Version 3.0 with DP 31 matches none of the schema tags, so it counts as unknown.
            Assert.Equal(ExitCode.GAEBFileUnknownVersion, checker.TestFile(WriteFile(Gaeb("3.0", "2004-07", "Award", "31"))));
            Assert.Equal(new[] { "Fehler: Unbekannte GAEB Version." }, Lines(checker.Log));
            // The header values are still read from a file whose version is unknown.
            Assert.Equal("3.0", checker.Version);
            Assert.Equal("31", checker.DP);
        }

        [Theory]
        [InlineData("2.0", "2004-07", "Invoice", "89", "Version_2_0")]
        [InlineData("2.1", "2005-11", "QtyDeterm", "31", "Version_2_1")]
        [InlineData("3.0", "2004-07", "Award", "84", "Version_3_0_84")]
        [InlineData("3.0", "2004-07", "Award", "86", "Version_3_0_8x")]
        [InlineData("3.1", "2007-11", "Award", "84", "Version_3_1_2007_11_84")]
        [InlineData("3.1", "2007-11", "Award", "81", "Version_3_1_2007_11_8x")]
        [InlineData("3.1", "2007-11", "Order", "93", "Version_3_1_2007_11_9x")]
        [InlineData("3.1", "2009-12", "Award", "84", "Version_3_1_2009_12_84")]
        [InlineData("3.1", "2009-12", "Award", "87", "Version_3_1_2009_12_8x")]
        [InlineData("3.1", "2010-09", "Order", "97", "Version_3_1_2010_09_9x")]
        [InlineData("3.2", "2013-10", "QtyDeterm", "31", "Version_3_2_31")]
        [InlineData("3.2", "2013-10", "Award", "52", "Version_3_2_52")]
        [InlineData("3.2", "2013-10", "Award", "80", "Version_3_2_80")]
        [InlineData("3.2", "2013-10", "Award", "81", "Version_3_2_81")]
        [InlineData("3.2", "2013-10", "Award", "82", "Version_3_2_82")]
        [InlineData("3.2", "2013-10", "Award", "83", "Version_3_2_83")]
        [InlineData("3.2", "2013-10", "Award", "84", "Version_3_2_84")]
        [InlineData("3.2", "2013-10", "Award", "85", "Version_3_2_85")]
        [InlineData("3.2", "2013-10", "Award", "86", "Version_3_2_86")]
        [InlineData("3.2", "2013-10", "Award", "87", "Version_3_2_87")]
        [InlineData("3.2", "2013-10", "Invoice", "89", "Version_3_2_89")]
        [InlineData("3.2", "2013-10", "Order", "93", "Version_3_2_93")]
        [InlineData("3.2", "2013-10", "Order", "94", "Version_3_2_94")]
        [InlineData("3.2", "2013-10", "Order", "96", "Version_3_2_96")]
        [InlineData("3.2", "2013-10", "Order", "97", "Version_3_2_97")]
        public void ValidFileOfEachVersionPasses(string version, string versDate, string element, string dp, string schemaTag)
        {
            GAEBChecker checker = new GAEBChecker();

            Assert.Equal(ExitCode.Success, checker.TestFile(WriteFile(Gaeb(version, versDate, element, dp))));
            // The log names the chosen schema tag; for example, 3.0 with DP 86 maps to
            // Version_3_0_8x, while DP 84 has its own tag.
            Assert.Contains("Schema Tag: " + schemaTag, Lines(checker.Log));
            Assert.Equal(new DateTime(2024, 5, 1), checker.Date);
        }

        [Theory]
        [InlineData("<Date>", "<Date>13.12.2026</Date><Date>", "Error")]
        [InlineData(NS84, "urn:other", "Warning")]
        public void SchemaErrorOrWarningFails(string find, string replace, string entryType)
        {
            GAEBChecker checker = new GAEBChecker();

            // In the first case a second Date with a dd.MM.yyyy value gives a schema error. In the
            // second case the document leaves the DA84 namespace, which raises only a warning yet
            // still fails.
            Assert.Equal(ExitCode.GAEBFileNotValidAgainstSchema, checker.TestFile(WriteFile(Gaeb("3.2", "2013-10", "Award", "84").Replace(find, replace))));
            Assert.Contains(checker.Log.Entries, entry => entry.EntryType.ToString() == entryType && entry.Message.Length > 0);
            Assert.Equal("Schema validierung beendet mit Fehler.", checker.Log.Entries.Last().Message);
        }

        [Fact]
        public void ElementsOfOtherNamespacesAreRemovedAndCounted()
        {
            // The two foreign elements plus the xmldsig Signature give the count 3. The nested
            // x:Inner goes with its parent and is not counted, and the xml:lang attribute adds
            // nothing.
            string extra = "<x:Extra xmlns:x=\"urn:x\"><x:Inner/></x:Extra><x:More xmlns:x=\"urn:x\"/>";
            string xml = Gaeb("3.2", "2013-10", "Award", "84", extra)
                .Replace("<GAEB ", "<GAEB xml:lang=\"de\" ")
                .Replace("</GAEB>", "<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\"/></GAEB>");
            GAEBChecker checker = new GAEBChecker();

            Assert.Equal(ExitCode.Success, checker.TestFile(WriteFile(xml)));
            Assert.Contains("Anzahl der zusätzlichen Elemente: 3", Lines(checker.Log));
        }

        /// <summary>
        /// A 3.1 file with an unlisted later version date still maps to the first 3.1 schema for DP
        /// 84. DP 87 is refused with the earliest 3.1 date, and 3.2 with an earlier version date is
        /// unknown.
        /// </summary>
        [Theory]
        [InlineData("3.1", "2008-01", "84", ExitCode.Success, "Schema Tag: Version_3_1_2007_11_84")]
        [InlineData("3.1", "2007-11", "87", ExitCode.GAEBFileUnknownVersion, "Fehler: Unbekannte GAEB Version.")]
        [InlineData("3.2", "2012-01", "84", ExitCode.GAEBFileUnknownVersion, "Fehler: Unbekannte GAEB Version.")]
        public void VersionDateRulesPickSchema(string version, string versDate, string dp, ExitCode expected, string line)
        {
            GAEBChecker checker = new GAEBChecker();

            // Each row checks both the exit code and one exact log line.
            Assert.Equal(expected, checker.TestFile(WriteFile(Gaeb(version, versDate, "Award", dp))));
            Assert.Contains(line, Lines(checker.Log));
        }
    }
}
