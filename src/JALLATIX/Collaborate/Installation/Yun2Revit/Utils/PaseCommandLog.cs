/*
 * Tests one argument against a regex and passes the captured text to a callback.
 */
using System;
using System.Text.RegularExpressions;

namespace JALLATIX.Collaborate.Installation.Yun2Revit.Utils
{
    public static class PaseCommandLog
    {
        /// <summary>
        /// 参数匹配时，把名为 value 的组（没有该组时为整个匹配）交给 onMatch
        /// </summary>
        public static bool TryAnalysisVariableRegex(string arg, string regexPattern, Action<string> onMatch)
        {
            // An unanchored pattern matches anywhere in arg; for example, -productId=(?<value>\d+)
            // on -productId=12 passes 12.
            Match match = Regex.Match(arg ?? "", regexPattern);
            if (!match.Success)
                return false;
            Group value = match.Groups["value"];
            onMatch(value.Success ? value.Value : match.Value);
            return true;
        }
    }
}
