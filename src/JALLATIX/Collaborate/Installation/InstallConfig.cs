/*
 * Holds the install directory, install time and earlier install directories, and reads and writes
 * them as XML under InstallConfig/Value. Load returns null for a missing file; otherwise it fills
 * each field from the elements that SsoToolsHelper.GetElements returns. Save writes a template
 * through IOUtils.CheckFileAndWriteContext, looks the nodes up again, sets their text, rebuilds
 * the OldInstallDir children as "d" elements, and saves the owning document back to the same path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using JALLATIX.Collaborate.Installation.Utils;

namespace JALLATIX.Collaborate.Installation
{
    /// <summary>
    /// 在IS当中使用的
    /// </summary>
    public class InstallConfig
    {
        private string installDirectory;//Node

        private DateTime installTime;//Node

        private List<string> oldInstallDir;//Node

        public InstallConfig()
        {

        }

        public string InstallDirectory
        {
            get
            {
                return installDirectory;
            }

            set
            {
                installDirectory = value;
            }
        }

        public DateTime InstallTime
        {
            get
            {
                return installTime;
            }

            set
            {
                installTime = value;
            }
        }

        public List<string> OldInstallDir
        {
            get
            {
                return oldInstallDir;
            }

            set
            {
                oldInstallDir = value;
            }
        }

        /// <summary>
        /// 清空
        /// </summary>
        public void Clear()
        {
            // Only empties the list; a null list stays null, and the other fields keep their
            // values.
            if (OldInstallDir != null)
                OldInstallDir.Clear();
        }

        public static InstallConfig Load(string xmlPath)
        {
            if (!File.Exists(xmlPath)) return null;

            InstallConfig installConfig = new InstallConfig();

            const string elementPath = @"InstallConfig/Value";

            Dictionary<string, XmlElement> xmlElements = SsoToolsHelper.GetElements<XmlElement>(xmlPath, "InstallConfig", elementPath);

            // The Dictionary indexer throws KeyNotFoundException when a key is absent; the null
            // check only covers a key that maps to null.
            XmlElement element = xmlElements["InstallDirectory"];
            if (element != null)
            {
                installConfig.InstallDirectory = element.InnerText;
            }

            XmlElement timeElement = xmlElements["InstallTime"];
            if (timeElement != null)
            {
                // Parsed with the current culture, as Save writes it with the culture-dependent
                // ToString. Text that does not parse throws FormatException.
                installConfig.InstallTime = DateTime.Parse(timeElement.InnerText);
            }

            // Always non-null after Load, even when the element is missing, so Save's loop over it
            // can run.
            installConfig.OldInstallDir = new List<string>();
            var context = xmlElements["OldInstallDir"];
            if (context != null)
            {
                XmlDocument xmlDocument = context.OwnerDocument;
                // The query starts at the document root rather than at context, and reads every d
                // element under InstallConfig/Value/OldInstallDir.
                XmlNodeList nodeList = xmlDocument.SelectNodes("InstallConfig/Value/OldInstallDir/d");
                if (nodeList != null)
                {
                    foreach (XmlNode node in nodeList)
                    {
                        string value = node.InnerText;
                        HWLog.Debug(value);
                        installConfig.OldInstallDir.Add(value);
                    }
                }
            }

            return installConfig;
        }

        public void Save(string xmlPath)
        {
            // Template that makes the three nodes exist before they are looked up below.
            const string context = @"<InstallConfig>
        <Value>
            <InstallDirectory></InstallDirectory>
            <OldInstallDir></OldInstallDir>
            <InstallTime></InstallTime>
        </Value>
    </InstallConfig>";
            IOUtils.CheckFileAndWriteContext(xmlPath, context);

            const string elementPath = @"InstallConfig/Value";

            Dictionary<string, XmlNode> xmlElements = SsoToolsHelper.GetElements<XmlNode>(xmlPath, "InstallConfig", elementPath);


            XmlElement element = (XmlElement)xmlElements["InstallDirectory"];

            if (element != null)
            {
                element.InnerText = InstallDirectory;
            }

            XmlElement timeElement = (XmlElement)xmlElements["InstallTime"];
            if (timeElement != null)
            {
                // Written with the current culture's format; Load parses it back the same way.
                timeElement.InnerText = InstallTime.ToString();
            }


            XmlNode xmlNode = xmlElements["OldInstallDir"];
            if (xmlNode != null)
            {
                XmlDocument xmlDocument = xmlNode.OwnerDocument;
                // Assigning InnerXml replaces all existing children, so d entries from earlier
                // saves are dropped. It inserts a nested OldInstallDir element, and the new d
                // elements are appended after it as siblings. Load's path
                // InstallConfig/Value/OldInstallDir/d reads those siblings and ignores the nested
                // element.
                xmlNode.InnerXml = @"
<OldInstallDir>
</OldInstallDir>
";

                // OldInstallDir must be set first: Load always sets it, but a config built with
                // the constructor has it null, and this loop then throws NullReferenceException.
                foreach (string s in OldInstallDir)
                {
                    XmlElement d = xmlDocument.CreateElement("d");
                    d.InnerText = s;
                    xmlNode.AppendChild(d);
                }
            }
            // Needs an "InstallConfig" key in the returned dictionary; the whole owning document
            // is written back to xmlPath.
            xmlElements["InstallConfig"].OwnerDocument.Save(xmlPath);
        }
    }
}
