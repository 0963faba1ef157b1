/*
 * Reports whether the project data file at the path from CopyJSON exists and parses as JSON. A
 * missing file or malformed JSON returns false instead of throwing.
 */
using System.IO;
using Newtonsoft.Json.Linq;

namespace JALLATIX.Collaborate.Installation.Tools
{
    public static class ProjiectManager
    {
        /// <summary>
        /// 项目数据文件（ProjectData.json）存在且是有效的 JSON
        /// </summary>
        public static bool CheckProjectData()
        {
            string path = CopyJSON.GetProjectDataPath();
            if (!File.Exists(path))
                return false;
            try
            {
                // The parsed token is thrown away because only successful parsing matters. Only
                // JSON parse errors are caught, so IO errors from reading the file still
                // propagate.
                JToken.Parse(File.ReadAllText(path));
                return true;
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return false;
            }
        }
    }
}
