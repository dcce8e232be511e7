/*
 * Maps the version string, version date string and exchange-phase code read from a GAEB file onto
 * one GAEBVersion value, or null when no supported combination matches. GetGAEBVersion dispatches
 * on the major version, and the private helpers decide among the date and phase variants. All
 * comparisons are exact, case-sensitive string equality, and null input matches no case, so it
 * yields null.
 */
namespace GAEBXmlChecker {

    internal static class GAEBVersionLib {
        internal static GAEBVersion? GetGAEBVersion(string gaebVersion, string gaebVersionDate, string dp) {

            if (gaebVersion == "2.0") return GAEBVersion.Version_2_0;
            if (gaebVersion == "2.1") return GAEBVersion.Version_2_1;
            // Version 3.0 ignores the date string and chooses only by phase code.
            if (gaebVersion == "3.0") return GetGAEBVersion30(dp);
            if (gaebVersion == "3.1") return GetGAEBVersion31(gaebVersionDate, dp);
            if (gaebVersion == "3.2") return GetGAEBVersion32(gaebVersionDate, dp);

            return null;
        }

        private static GAEBVersion? GetGAEBVersion30(string dp) {

            if (dp == "81" || dp == "82" || dp == "83" || dp == "85" || dp == "86") return GAEBVersion.Version_3_0_8x;
            if (dp == "84") return GAEBVersion.Version_3_0_84;

            return null;
        }

        private static GAEBVersion? GetGAEBVersion31(string gaebVersionDate, string dp) {

            // For phase 84, any date other than the one checked falls back to the older 2007-11
            // variant rather than null.
            if (dp == "84") {
                if (gaebVersionDate == "2009-12") return GAEBVersion.Version_3_1_2009_12_84;
                return GAEBVersion.Version_3_1_2007_11_84;
            }

            // Phase 87 has no fallback: with any other date it falls through the checks below,
            // which do not list 87, so it yields null.
            if (dp == "87") {
                if (gaebVersionDate == "2009-12") return GAEBVersion.Version_3_1_2009_12_8x;
            }

            if (dp == "81" || dp == "82" || dp == "83" || dp == "85" || dp == "86") {
                if (gaebVersionDate == "2009-12") return GAEBVersion.Version_3_1_2009_12_8x;
                return GAEBVersion.Version_3_1_2007_11_8x;
            }

            // The 9x phases use their own date test, so a date that selects the 8x variant above
            // still yields the 2007-11 9x variant here.
            if (dp == "93" || dp == "94" || dp == "96" || dp == "97") {
                if (gaebVersionDate == "2010-09") return GAEBVersion.Version_3_1_2010_09_9x;
                return GAEBVersion.Version_3_1_2007_11_9x;
            }

            return null;
        }

        private static GAEBVersion? GetGAEBVersion32(string gaebVersionDate, string dp) {

            // Version 3.2 needs this exact date; any other date yields null even for a listed
            // phase code.
            if (gaebVersionDate != "2013-10") return null;

            switch (dp) {
                case "31": return GAEBVersion.Version_3_2_31;
                case "52": return GAEBVersion.Version_3_2_52;
                case "80": return GAEBVersion.Version_3_2_80;
                case "81": return GAEBVersion.Version_3_2_81;
                case "82": return GAEBVersion.Version_3_2_82;
                case "83": return GAEBVersion.Version_3_2_83;
                case "84": return GAEBVersion.Version_3_2_84;
                case "85": return GAEBVersion.Version_3_2_85;
                case "86": return GAEBVersion.Version_3_2_86;
                case "87": return GAEBVersion.Version_3_2_87;
                case "89": return GAEBVersion.Version_3_2_89;
                case "93": return GAEBVersion.Version_3_2_93;
                case "94": return GAEBVersion.Version_3_2_94;
                case "96": return GAEBVersion.Version_3_2_96;
                case "97": return GAEBVersion.Version_3_2_97;
            }

            return null;
        }

    }
}
