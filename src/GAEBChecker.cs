/*
 * Checks a GAEB XML file in three steps and records what it finds. TestFile resets all state, then
 * loads the file as XML and stops on any load error. It then reads header values from the GAEB
 * root and asks GAEBVersionLib for a version, stopping if none is found. Only after that does it
 * pass the loaded document and version to Validator, which writes to the same Log. GetProtocol
 * turns the header values and the log entries into a new XML document that reflects the most
 * recent TestFile call.
 */
using System;
using System.Xml;

namespace GAEBXmlChecker
{
    public class GAEBChecker
    {
        private XmlDocument _GAEBDocument;
        private XmlDocument _LogDocument;
        /// <summary>
        /// One Log instance is kept for the life of the checker and is emptied by Clear, so callers
        /// holding the Log property see each new run's entries.
        /// </summary>
        private Log _Log = new Log();

        private string _ProjectName;
        private string _BoQName;
        private string _Version;
        private string _VersionDate;
        /// <summary>
        /// Stays null until GetVersion finds a known version; TestFile reads .Value only after
        /// GetVersion has returned Success.
        /// </summary>
        private GAEBVersion? _GAEBVersion;
        private DateTime? _Date;
        private string _ProgSystem;
        private string _ProgName;
        private string _DP;

        public GAEBChecker()
        { 
        }

        public string ProjectName { get { return this._ProjectName; } }
        public string BoQName { get { return this._BoQName; } }
        public string Version { get { return this._Version; } }
        public string VersionDate { get { return this._VersionDate; } }
        internal GAEBVersion? GAEBVersion { get { return this._GAEBVersion; } }
        public DateTime? Date { get { return this._Date; } }
        public string ProgSystem { get { return this._ProgSystem; } }
        public string ProgName { get { return this._ProgName; } }
        public string DP { get { return this._DP; } }

        public Log Log
        {
            get { return this._Log; }
        }

        /// <summary>
        /// Returns the first non-Success code from the load or version step, otherwise whatever
        /// Validator returns, so a caller can tell at which stage a file failed.
        /// </summary>
        public ExitCode TestFile(string gaebFileName)
        {
            // Without this reset, header values and log entries from an earlier file would mix
            // with the current file's results.
            this.Clear();

            // reads gaeb file
            ExitCode result = this.TestIsWellFormed(gaebFileName);
            if (result != ExitCode.Success) return result;

            // gets version
            result = this.GetVersion();
            if (result != ExitCode.Success) return result;

            // The file name is logged only after the version is known, so files that fail earlier
            // carry only the error entry.
            this._Log.AddInfo("Datei: " + gaebFileName);

            // validate
            return Validator.Validate(this._GAEBDocument, this._GAEBVersion.Value, this._Log);
        }

        /// <summary>
        /// Uses only stored state and makes no check of its own, so calling it before TestFile
        /// gives a header with null values and an empty log.
        /// </summary>
        public XmlDocument GetProtocol()
        {
            XmlDocument result = new XmlDocument();
            XmlElement protocolNode = (XmlElement)result.AppendChild(result.CreateElement("Protocol"));

            XmlElement headerNode = (XmlElement)protocolNode.AppendChild(result.CreateElement("Header"));
            headerNode.SetAttribute("ProjectName", this._ProjectName);
            headerNode.SetAttribute("BoQName", this._BoQName);
            headerNode.SetAttribute("Version", this._Version);
            headerNode.SetAttribute("VersionDate", this._VersionDate);
            headerNode.SetAttribute("ProgSystem", this._ProgSystem);
            headerNode.SetAttribute("ProgName", this._ProgName);
            headerNode.SetAttribute("DP", this._DP);

            XmlElement logNode = (XmlElement)protocolNode.AppendChild(result.CreateElement("Log"));
            foreach (LogEntry logEntry in this._Log.Entries)
            {
                XmlElement entryNode = (XmlElement)logNode.AppendChild(result.CreateElement("Entry"));
                entryNode.SetAttribute("Type", logEntry.EntryType.ToString());
                entryNode.SetAttribute("Message", logEntry.Message);
            }

            return result;
        }

        private void Clear()
        {
            this._GAEBDocument = null;
            this._LogDocument = new XmlDocument();
            this._ProjectName = null;
            this._BoQName = null;
            this._Version = null;
            this._VersionDate = null;
            this._GAEBVersion = null;
            this._Date = null;
            this._ProgSystem = null;
            this._ProgName = null;
            this._DP = null;
            this._Log.Clear();
        }

        /// <summary>
        /// Any exception from Load is turned into an exit code with its message logged:
        /// XmlException maps to not well formed, anything else (missing file, access denied) to a
        /// read error.
        /// </summary>
        private ExitCode TestIsWellFormed(string fileName)
        {
            this._GAEBDocument = new XmlDocument();

            // set options for xml reader
            this._GAEBDocument.PreserveWhitespace = true;
            // With no resolver, external DTDs and entities named in the file are not fetched while
            // loading.
            this._GAEBDocument.XmlResolver = null;

            try
            {
                // read file
                this._GAEBDocument.Load(fileName);
                return ExitCode.Success;
            }
            catch (Exception ex)
            {
                this._Log.AddError(ex.Message);

                if (ex is XmlException)
                    return ExitCode.GAEBFileNotWellFormedXml;
                else
                    return ExitCode.GAEBFileReadError;
            }
        }

        /// <summary>
        /// Every lookup below passes on null, so a missing root or parent element yields null
        /// children instead of an exception, and the fields fall back to empty or null.
        /// </summary>
        private ExitCode GetVersion()
        {
            XmlElement gaebNode = this.GetGAEBRoot(this._GAEBDocument);

            XmlElement gaebInfoNode = this.GetChildElement(gaebNode, "GAEBInfo");
            XmlElement versionNode = this.GetChildElement(gaebInfoNode, "Version");
            XmlElement versionDateNode = this.GetChildElement(gaebInfoNode, "VersDate");
            XmlElement dateNode = this.GetChildElement(gaebInfoNode, "Date");
            XmlElement progSystemNode = this.GetChildElement(gaebInfoNode, "ProgSystem");
            XmlElement progNameNode = this.GetChildElement(gaebInfoNode, "ProgName");

            XmlElement prjInfoNode = this.GetChildElement(gaebNode, "PrjInfo");
            XmlElement namePrjNode = this.GetChildElement(prjInfoNode, "NamePrj");

            // The first of Award, Order, QtyDeterm and Invoice that exists as a direct child of
            // the root is used; for example, a file with only Invoice reaches the last line.
            XmlElement awardNode = this.GetChildElement(gaebNode, "Award");
            if (awardNode == null) awardNode = this.GetChildElement(gaebNode, "Order");
            if (awardNode == null) awardNode = this.GetChildElement(gaebNode, "QtyDeterm");
            if (awardNode == null) awardNode = this.GetChildElement(gaebNode, "Invoice");

            // DP is taken from that node first and from GAEBInfo only when the node has none.
            XmlElement dpNode = this.GetChildElement(awardNode, "DP");
            if (dpNode == null) dpNode = this.GetChildElement(gaebInfoNode, "DP");

            XmlElement boqNode = this.GetChildElement(awardNode, "BoQ");
            XmlElement boqInfoNode = this.GetChildElement(boqNode, "BoQInfo");
            XmlElement nameNode = this.GetChildElement(boqInfoNode, "Name");

            // Names and program fields become an empty string when missing, while Version,
            // VersDate and DP below stay null when missing.
            this._ProjectName = namePrjNode == null ? string.Empty : namePrjNode.InnerText;
            this._BoQName = nameNode == null ? string.Empty : nameNode.InnerText;

            if (dateNode != null)
            {
                try
                {
                    // Only the exact yyyy-MM-dd form parses, e.g. "2014-03-05"; a value such as
                    // "05.03.2014" throws FormatException, which is swallowed and leaves _Date
                    // null.
                    this._Date = XmlConvert.ToDateTime(dateNode.InnerText, "yyyy-MM-dd");
                }
                catch (FormatException)
                { }
            }

            this._ProgSystem = progSystemNode == null ? string.Empty : progSystemNode.InnerText;
            this._ProgName = progNameNode == null ? string.Empty : progNameNode.InnerText;

            this._Version = versionNode == null ? null : versionNode.InnerText;
            this._VersionDate = versionDateNode == null ? null : versionDateNode.InnerText;
            this._DP = dpNode == null ? null : dpNode.InnerText;

            this._GAEBVersion = GAEBVersionLib.GetGAEBVersion(this.Version, this._VersionDate, this._DP);
            if (!this._GAEBVersion.HasValue)
            {
                this._Log.AddError("Unbekannte GAEB Version.");
                return ExitCode.GAEBFileUnknownVersion;
            }

            return ExitCode.Success;
        }

        private XmlElement GetGAEBRoot(XmlDocument xmlDocument)
        {
            if (xmlDocument == null) return null;

            XmlElement outputElement = (XmlElement)xmlDocument.SelectSingleNode("/*");

            if (outputElement != null && outputElement.LocalName == "GAEB")
            {
                return outputElement;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Searches direct children only and returns the first element match; whitespace and text
        /// nodes, kept by PreserveWhitespace, are skipped by the XmlElement check.
        /// </summary>
        private XmlElement GetChildElement(XmlNode xmlNode, string localName)
        {
            if (xmlNode == null) return null;

            foreach (XmlNode node in xmlNode.ChildNodes)
            {
                if (node is XmlElement && node.LocalName == localName)
                {
                    return (XmlElement)node;
                }
            }

            return null;
        }
    }
}
