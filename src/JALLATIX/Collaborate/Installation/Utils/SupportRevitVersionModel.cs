/*
 * A model for one supported Revit version. It holds the server name and version number, whether
 * that version can be installed, a Native flag and a model path.
 */
namespace JALLATIX.Collaborate.Installation.Utils
{
    public class SupportRevitVersionModel
    {
        private SupportRevitVersionModel()
        {
        }

        /// <summary>
        /// Starts with CanInstall set to true, then copies the name and number from the
        /// RevitVersionInfoAttribute found for the given version.
        /// </summary>
        public SupportRevitVersionModel(SupportRevitVersion supportRevitVersion)
        {
            _canInstall = true;
            _supportRevitVersion = supportRevitVersion;
            RevitVersionInfoAttribute revitVInfoAtt = GetRevitVersionInfoAttribute(_supportRevitVersion);
            RevitServerName = revitVInfoAtt.RevitServerName;
            RevitServerVersion = revitVInfoAtt.RevitServerNumber;
        }

        public string RevitServerName
        {
            get
            {
                return _revitServerName;
            }
            set
            {
                _revitServerName = value;
            }
        }

        public int RevitServerVersion
        {
            get
            {
                return _revitServerVersion;
            }
            set
            {
                _revitServerVersion = value;
            }
        }

        public bool CanInstall
        {
            get
            {
                return _canInstall;
            }
            set
            {
                _canInstall = value;
            }
        }
        
        public bool Native
        {
            get
            {
                return _native;
            }
            set
            {
                _native = value;
            }
        }

        public string ModelPath
        {
            get
            {
                return _modelPath;
            }
            set
            {
                _modelPath = value;
            }
        }

        private static RevitVersionInfoAttribute GetRevitVersionInfoAttribute(SupportRevitVersion revitVersion)
        {
            return null;
        }
        /// <summary>
        /// Kept for the object's lifetime; no public member exposes it.
        /// </summary>
        private SupportRevitVersion _supportRevitVersion;

        private string _revitServerName;
        private int _revitServerVersion;
        private bool _canInstall;
        private bool _native;
        private string _modelPath;
    }
}
