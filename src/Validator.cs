/*
 * Checks a parsed GAEB document against the embedded XSD that matches a GAEBVersion, sending
 * results to a Log. The static constructor loads every schema from manifest resources once, before
 * first use, and the fields keep them for all later calls. Validate removes elements outside the
 * root's namespace, saves the changed document to memory, and re-reads it through a validating
 * XmlReader. Errors and warnings from the reader reach the log through its handler, and the log's
 * counters decide the returned ExitCode.
 */
namespace GAEBXmlChecker {
    using System;
    using System.Xml;
    using System.Xml.Schema;
    using System.Reflection;

    internal static class Validator {
        /// <summary>
        /// If any schema resource is missing or does not parse, the constructor throws, and the
        /// runtime reports this as a TypeInitializationException on every use of the class.
        /// </summary>
        static Validator() {
            InitSchemas();
        }

        /// <summary>
        /// The caller's document is changed in place: foreign-namespace elements are removed before
        /// validation and are not restored.
        /// </summary>
        internal static ExitCode Validate(XmlDocument xmlDocument, GAEBVersion version, Log log) {

            log.AddInfo("Schema Tag: " + version.ToString());

            XmlElement xmlElement = (XmlElement)xmlDocument.SelectSingleNode("/*");

            if (xmlElement == null) {
                log.AddError("Xml-Wurzelelement nicht gefunden.");
                return ExitCode.GAEBFileNotValidAgainstSchema;
            }

            // The whole document is passed, not the root, so the root element is itself checked
            // against its own namespace and always kept; comments and processing instructions at
            // document level are skipped.
            int retVal = FilterOtherNSElements(xmlElement.NamespaceURI, xmlDocument);

            if (retVal > 0) {
                log.AddInfo("Anzahl der zusätzlichen Elemente: " + retVal);
            }

            using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream()) {

                // Saving and re-reading is needed because validation here runs through an
                // XmlReader, not on the in-memory DOM.
                xmlDocument.Save(memoryStream);

                XmlReaderSettings xmlReaderSettings = new XmlReaderSettings();

                // The schema set uses this resolver when it compiles the added schema and follows
                // its external references, such as imports or includes.
                xmlReaderSettings.Schemas.XmlResolver = new LocalXmlResolver();
                xmlReaderSettings.Schemas.Add(GetGAEBXmlSchema(version));
                xmlReaderSettings.ValidationType = ValidationType.Schema;
                // A document type declaration in the saved document makes the reader throw an
                // XmlException instead of reporting through the log.
                xmlReaderSettings.ProhibitDtd = true;
                // Warnings are reported to the handler, and key and unique constraints are
                // checked, not only structure.
                xmlReaderSettings.ValidationFlags = XmlSchemaValidationFlags.ReportValidationWarnings | XmlSchemaValidationFlags.ProcessIdentityConstraints;
                xmlReaderSettings.ValidationEventHandler += log.ValidationEventHandler;

                // Save leaves the stream positioned at its end, so without this reset the reader
                // would see no content.
                memoryStream.Position = 0;
                XmlReader gaebDaXmlReader = XmlReader.Create(memoryStream, xmlReaderSettings);
                // Reading every node is what drives validation; each problem is reported through
                // the log's handler instead of thrown.
                while (gaebDaXmlReader.Read()) { }
                gaebDaXmlReader.Close();
            }

            // A warning alone fails the check just as an error does.
            if (log.ErrorCount > 0 || log.WarningCount > 0) {
                log.AddInfo("Schema validierung beendet mit Fehler.");
                return ExitCode.GAEBFileNotValidAgainstSchema;
            } else {
                log.AddInfo("Validierung beendet ohne Fehler.");
                return ExitCode.Success;
            }
        }

        private static XmlSchema GetGAEBXmlSchema(GAEBVersion version) {
            // Any version without a case here throws, so adding a GAEBVersion value also requires
            // a schema field, a loading line in InitSchemas and a case here.
            switch (version) {
                case GAEBVersion.Version_2_0: return _XmlSchemaGAEB_2_0;
                case GAEBVersion.Version_2_1: return _XmlSchemaGAEB_2_1;
                case GAEBVersion.Version_3_0_84: return _XmlSchemaGAEB_3_0_84;
                case GAEBVersion.Version_3_0_8x: return _XmlSchemaGAEB_3_0_8x;
                case GAEBVersion.Version_3_1_2007_11_8x: return _XmlSchemaGAEB_3_1_2007_11_8x;
                case GAEBVersion.Version_3_1_2007_11_9x: return _XmlSchemaGAEB_3_1_2007_11_9x;
                case GAEBVersion.Version_3_1_2007_11_84: return _XmlSchemaGAEB_3_1_2007_11_84;
                case GAEBVersion.Version_3_1_2009_12_84: return _XmlSchemaGAEB_3_1_2009_12_84;
                case GAEBVersion.Version_3_1_2009_12_8x: return _XmlSchemaGAEB_3_1_2009_12_8x;
                case GAEBVersion.Version_3_1_2010_09_9x: return _XmlSchemaGAEB_3_1_2010_09_9x;
                case GAEBVersion.Version_3_2_31: return _XmlSchemaGAEB_3_2_31;
                case GAEBVersion.Version_3_2_52: return _XmlSchemaGAEB_3_2_52;
                case GAEBVersion.Version_3_2_80: return _XmlSchemaGAEB_3_2_80;
                case GAEBVersion.Version_3_2_81: return _XmlSchemaGAEB_3_2_81;
                case GAEBVersion.Version_3_2_82: return _XmlSchemaGAEB_3_2_82;
                case GAEBVersion.Version_3_2_83: return _XmlSchemaGAEB_3_2_83;
                case GAEBVersion.Version_3_2_84: return _XmlSchemaGAEB_3_2_84;
                case GAEBVersion.Version_3_2_85: return _XmlSchemaGAEB_3_2_85;
                case GAEBVersion.Version_3_2_86: return _XmlSchemaGAEB_3_2_86;
                case GAEBVersion.Version_3_2_87: return _XmlSchemaGAEB_3_2_87;
                case GAEBVersion.Version_3_2_89: return _XmlSchemaGAEB_3_2_89;
                case GAEBVersion.Version_3_2_93: return _XmlSchemaGAEB_3_2_93;
                case GAEBVersion.Version_3_2_94: return _XmlSchemaGAEB_3_2_94;
                case GAEBVersion.Version_3_2_96: return _XmlSchemaGAEB_3_2_96;
                case GAEBVersion.Version_3_2_97: return _XmlSchemaGAEB_3_2_97;
                default: throw new ArgumentException("Internal error 263: unknown version.");
            }
        }

        /// <summary>
        /// Walks the tree depth-first and removes every element whose namespace differs from the
        /// root's, returning how many were removed. Only the top of each removed subtree is
        /// counted, not its descendants. Text, comments and attributes are left alone.
        /// </summary>
        private static int FilterOtherNSElements(string rootNamespaceURI, XmlNode xmlNode) {
            int retVal = 0;
            int childNodesIdx = 0;

            while (childNodesIdx < xmlNode.ChildNodes.Count) {
                XmlNode tmpXmlNode = xmlNode.ChildNodes[childNodesIdx];
                if (tmpXmlNode is XmlElement) {
                    if (tmpXmlNode.NamespaceURI == rootNamespaceURI) {
                        retVal += FilterOtherNSElements(rootNamespaceURI, tmpXmlNode);
                    } else {
                        // ChildNodes is a live list, so removal shifts the later siblings down and
                        // the index must not advance. Example: children A, X, B with X foreign:
                        // index 0 recurses into A, index 1 removes X, and index 1 then holds B.
                        xmlNode.RemoveChild(tmpXmlNode);
                        retVal++;
                        continue;
                    }
                }
                childNodesIdx++;
            }

            return retVal;
        }

        #region XmlSchema
        /// <summary>
        /// These fields are set once by the static constructor and then only read; each Validate
        /// call adds the same shared instance to a new schema set.
        /// </summary>
        private static XmlSchema _XmlSchemaGAEB_2_0;
        private static XmlSchema _XmlSchemaGAEB_2_1;
        private static XmlSchema _XmlSchemaGAEB_3_0_84;
        private static XmlSchema _XmlSchemaGAEB_3_0_8x;
        private static XmlSchema _XmlSchemaGAEB_3_1_2007_11_84;
        private static XmlSchema _XmlSchemaGAEB_3_1_2007_11_8x;
        private static XmlSchema _XmlSchemaGAEB_3_1_2007_11_9x;
        private static XmlSchema _XmlSchemaGAEB_3_1_2009_12_84;
        private static XmlSchema _XmlSchemaGAEB_3_1_2009_12_8x;
        private static XmlSchema _XmlSchemaGAEB_3_1_2010_09_9x;
        private static XmlSchema _XmlSchemaGAEB_3_2_31;
        private static XmlSchema _XmlSchemaGAEB_3_2_52;
        private static XmlSchema _XmlSchemaGAEB_3_2_80;
        private static XmlSchema _XmlSchemaGAEB_3_2_81;
        private static XmlSchema _XmlSchemaGAEB_3_2_82;
        private static XmlSchema _XmlSchemaGAEB_3_2_83;
        private static XmlSchema _XmlSchemaGAEB_3_2_84;
        private static XmlSchema _XmlSchemaGAEB_3_2_85;
        private static XmlSchema _XmlSchemaGAEB_3_2_86;
        private static XmlSchema _XmlSchemaGAEB_3_2_87;
        private static XmlSchema _XmlSchemaGAEB_3_2_89;
        private static XmlSchema _XmlSchemaGAEB_3_2_93;
        private static XmlSchema _XmlSchemaGAEB_3_2_94;
        private static XmlSchema _XmlSchemaGAEB_3_2_96;
        private static XmlSchema _XmlSchemaGAEB_3_2_97;

        /// <summary>
        /// Each resource name is the default namespace followed by the folder path and file name,
        /// joined with dots, so renaming or moving a schema file needs the matching string changed
        /// here.
        /// </summary>
        private static void InitSchemas() {
            _XmlSchemaGAEB_2_0 = InitSchema("GAEBXmlChecker.Schemas.Ver2x.GAEB_DA_XML 2.0.xsd");
            _XmlSchemaGAEB_2_1 = InitSchema("GAEBXmlChecker.Schemas.Ver2x.GAEB_DA_XML 2.1.xsd");

            _XmlSchemaGAEB_3_0_84 = InitSchema("GAEBXmlChecker.Schemas.Ver30.GAEB_DA_XML 3.0 84.xsd");
            _XmlSchemaGAEB_3_0_8x = InitSchema("GAEBXmlChecker.Schemas.Ver30.GAEB_DA_XML 3.0 8x.xsd");

            _XmlSchemaGAEB_3_1_2007_11_84 = InitSchema("GAEBXmlChecker.Schemas.Ver31.GAEB_DA_XML 3.1 2007-11 84.xsd");
            _XmlSchemaGAEB_3_1_2007_11_8x = InitSchema("GAEBXmlChecker.Schemas.Ver31.GAEB_DA_XML 3.1 2007-11 8x.xsd");
            _XmlSchemaGAEB_3_1_2007_11_9x = InitSchema("GAEBXmlChecker.Schemas.Ver31.GAEB_DA_XML 3.1 2007-11 9x.xsd");

            _XmlSchemaGAEB_3_1_2009_12_84 = InitSchema("GAEBXmlChecker.Schemas.Ver31.GAEB_DA_XML 3.1 2009-12 84.xsd");
            _XmlSchemaGAEB_3_1_2009_12_8x = InitSchema("GAEBXmlChecker.Schemas.Ver31.GAEB_DA_XML 3.1 2009-12 8x.xsd");

            _XmlSchemaGAEB_3_1_2010_09_9x = InitSchema("GAEBXmlChecker.Schemas.Ver31.GAEB_DA_XML 3.1 2010-09 9x.xsd");

            _XmlSchemaGAEB_3_2_31 = InitSchema("GAEBXmlChecker.Schemas.Ver32.GAEB_DA_XML_31_3.2_2013-10.xsd");
            _XmlSchemaGAEB_3_2_52 = InitSchema("GAEBXmlChecker.Schemas.Ver32.GAEB_DA_XML_52_3.2_2013-10.xsd");
            _XmlSchemaGAEB_3_2_80 = InitSchema("GAEBXmlChecker.Schemas.Ver32.GAEB_DA_XML_80_3.2_2013-10.xsd");
            _XmlSchemaGAEB_3_2_81 = InitSchema("GAEBXmlChecker.Schemas.Ver32.GAEB_DA_XML_81_3.2_2013-10.xsd");
            _XmlSchemaGAEB_3_2_82 = InitSchema("GAEBXmlChecker.Schemas.Ver32.GAEB_DA_XML_82_3.2_2013-10.xsd");
            _XmlSchemaGAEB_3_2_83 = InitSchema("GAEBXmlChecker.Schemas.Ver32.GAEB_DA_XML_83_3.2_2013-10.xsd");
            _XmlSchemaGAEB_3_2_84 = InitSchema("GAEBXmlChecker.Schemas.Ver32.GAEB_DA_XML_84_3.2_2013-10.xsd");
            _XmlSchemaGAEB_3_2_85 = InitSchema("GAEBXmlChecker.Schemas.Ver32.GAEB_DA_XML_85_3.2_2013-10.xsd");
            _XmlSchemaGAEB_3_2_86 = InitSchema("GAEBXmlChecker.Schemas.Ver32.GAEB_DA_XML_86_3.2_2013-10.xsd");
            _XmlSchemaGAEB_3_2_87 = InitSchema("GAEBXmlChecker.Schemas.Ver32.GAEB_DA_XML_87_3.2_2013-10.xsd");
            _XmlSchemaGAEB_3_2_89 = InitSchema("GAEBXmlChecker.Schemas.Ver32.GAEB_DA_XML_89_3.2_2013-10.xsd");
            _XmlSchemaGAEB_3_2_93 = InitSchema("GAEBXmlChecker.Schemas.Ver32.GAEB_DA_XML_93_3.2_2013-10.xsd");
            _XmlSchemaGAEB_3_2_94 = InitSchema("GAEBXmlChecker.Schemas.Ver32.GAEB_DA_XML_94_3.2_2013-10.xsd");
            _XmlSchemaGAEB_3_2_96 = InitSchema("GAEBXmlChecker.Schemas.Ver32.GAEB_DA_XML_96_3.2_2013-10.xsd");
            _XmlSchemaGAEB_3_2_97 = InitSchema("GAEBXmlChecker.Schemas.Ver32.GAEB_DA_XML_97_3.2_2013-10.xsd");
        }

        private static XmlSchema InitSchema(string schemaResourceString) {
            XmlSchema retVal;

            XmlReaderSettings xmlReaderSettings = new XmlReaderSettings();
            // DTDs are allowed in the schema files themselves, unlike in the documents being
            // checked.
            xmlReaderSettings.ProhibitDtd = false;
            xmlReaderSettings.ValidationFlags = XmlSchemaValidationFlags.ProcessInlineSchema | XmlSchemaValidationFlags.ReportValidationWarnings | XmlSchemaValidationFlags.ProcessIdentityConstraints;

            // A resource name with no match gives a null stream, and XmlReader.Create then throws
            // ArgumentNullException.
            using (XmlReader xmlSchemaReader = XmlReader.Create(Assembly.GetExecutingAssembly().GetManifestResourceStream(schemaResourceString), xmlReaderSettings)) {
                // With no event handler passed, XmlSchema.Read throws on a schema error rather
                // than returning a partial schema.
                retVal = XmlSchema.Read(xmlSchemaReader, null);
                xmlSchemaReader.Close();
            }

            return retVal;
        }

        #endregion
    }
}
