/*
 * An attribute, allowed once per field and not inherited, that tags a field with a Revit server
 * name and a version number. Both setters are private, so only the constructors set the values.
 */
using System;

namespace JALLATIX.Collaborate.Installation.Utils
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public class RevitVersionInfoAttribute : Attribute
    {
        /// <summary>
        /// The parameterless form leaves the name null and the number 0.
        /// </summary>
        public RevitVersionInfoAttribute()
        {
        }

        public RevitVersionInfoAttribute(string name, int iVersion)
        {
            RevitServerName = name;
            RevitServerNumber = iVersion;
        }

        public string RevitServerName
        {
            get
            {
                return _revitServerName;
            }
            private set
            {
                _revitServerName = value;
            }
        }

        public int RevitServerNumber
        {
            get
            {
                return _revitServerNumber;
            }
            private set
            {
                _revitServerNumber = value;
            }
        }

        private string _revitServerName;
        private int _revitServerNumber;
    }
}
