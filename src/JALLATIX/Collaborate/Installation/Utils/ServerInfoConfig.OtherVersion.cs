/*
 * A singleton, built in the static constructor, with a settable CommonServerDomain and an
 * IeProxyAvailable property that returns false. GetSetting returns null for any input.
 */
using JALLATIX.Collaborate.Installation.Common;
using Microsoft.Win32;
using System.Management;
using System.Security.Principal;

namespace JALLATIX.Collaborate.Installation.Utils
{
    public class ServerInfoConfig
    {
        public static readonly ServerInfoConfig Instance;

        private ServerInfoConfig()
        {
        }

        public bool IeProxyAvailable
        {
            get
            {
                return false;
            }
        }

        public string CommonServerDomain
        {
            get
            {
                return _commonServerDomain;
            }
            set
            {
                _commonServerDomain = value;
            }
        }

        /// <summary>
        /// The static constructor runs before Instance is first read, so Instance is always
        /// assigned by then.
        /// </summary>
        static ServerInfoConfig()
        {
            Instance = new ServerInfoConfig();
        }

        private static string GetSetting(string iniConfig, string sectionName, string key)
        {
            return null;
        }

        private readonly bool _ieProxyAvailable;

        private string _commonServerDomain;
    }
}
