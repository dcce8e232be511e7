using System;
using System.Windows.Forms;

namespace GAEBXmlChecker
{
    /// <summary>
    /// Start of the program: GAEBXmlChecker.exe GAEBFILE [PROTOCOLFILE]
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Checks args[0]. With args[1] the protocol is saved there and no window opens; without it
        /// the log is shown in the Protokoll window. Returns the check's ExitCode.
        /// </summary>
        [STAThread]
        internal static int Main(string[] args)
        {
            GAEBChecker checker = new GAEBChecker();
            ExitCode result = checker.TestFile(args.Length > 0 ? args[0] : string.Empty);

            if (args.Length > 1)
            {
                try
                {
                    checker.GetProtocol().Save(args[1]);
                }
                catch (Exception)
                {
                    return (int)ExitCode.LogFileNotWritable;
                }
            }
            else
            {
                Application.EnableVisualStyles();
                Application.Run(new LogForm(checker.Log.GetAsString()));
            }

            return (int)result;
        }
    }
}
