/*
 * Declares exit codes with fixed numeric values and an internal list of GAEB versions numbered
 * implicitly by declaration order.
 */
namespace GAEBXmlChecker
{
    /// <summary>
    /// Failure codes sit in blocks of hundreds: 101 and 102, then 201 to 203.
    /// </summary>
    public enum ExitCode
    {
        Success = 0,

        GAEBFileReadError = 101,
        LogFileNotWritable = 102,

        GAEBFileNotWellFormedXml = 201,
        GAEBFileUnknownVersion = 202,
        GAEBFileNotValidAgainstSchema = 203
    }

    /// <summary>
    /// Inserting or reordering members shifts the implicit number of every later member.
    /// </summary>
    internal enum GAEBVersion
    {
        Version_2_0,
        Version_2_1,

        Version_3_0_84,
        Version_3_0_8x,

        Version_3_1_2007_11_84,
        Version_3_1_2007_11_8x,
        Version_3_1_2007_11_9x,

        Version_3_1_2009_12_84,
        Version_3_1_2009_12_8x,
        Version_3_1_2010_09_9x,

        Version_3_2_31,
        Version_3_2_52,
        Version_3_2_80,
        Version_3_2_81,
        Version_3_2_82,
        Version_3_2_83,
        Version_3_2_84,
        Version_3_2_85,
        Version_3_2_86,
        Version_3_2_87,
        Version_3_2_89,
        Version_3_2_93,
        Version_3_2_94,
        Version_3_2_96,
        Version_3_2_97
    }
}
