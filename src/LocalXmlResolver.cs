/*
 * Supplies schema files from resources embedded in the assembly instead of fetching them by URI.
 * It looks only at the last segment of the requested URI and compares it without regard to case
 * against three known schema names. For example, any URI ending in "xml.xsd" gets the embedded
 * Xml.xsd stream. Any other name shows an error dialog and then throws, which stops whatever load
 * requested it.
 */
using System;
using System.Xml;
using System.Net;
using System.Reflection;

namespace GAEBXmlChecker
{
    class LocalXmlResolver : XmlResolver
    {
        public override ICredentials Credentials
        {
            set { this._Credentials = value; }
        }

        private ICredentials _Credentials;

        public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
        {
            // Host and path are ignored; only the file name decides which resource is returned.
            string filename = absoluteUri.Segments[absoluteUri.Segments.Length - 1];

            if (StringComparer.InvariantCultureIgnoreCase.Compare(filename, "xmldsig-core-schema.xsd") == 0)
            {
                return Assembly.GetExecutingAssembly().GetManifestResourceStream("GAEBXmlChecker.Schemas.xmldsig-core-schema.xsd");
            }
            else if (StringComparer.InvariantCultureIgnoreCase.Compare(filename, "xml.xsd") == 0)
            {
                return Assembly.GetExecutingAssembly().GetManifestResourceStream("GAEBXmlChecker.Schemas.Xml.xsd");
            }
            else if (StringComparer.InvariantCultureIgnoreCase.Compare(filename, "GAEB_DA_XML_Lib_3.2_2013-10.xsd") == 0)
            {
                return Assembly.GetExecutingAssembly().GetManifestResourceStream("GAEBXmlChecker.Schemas.Ver32.GAEB_DA_XML_Lib_3.2_2013-10.xsd");
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Unbekante Referenz: '" + filename + "'.", "Fehler");
                throw new Exception("Unknown file reference.");
            }
        }
    }
}
