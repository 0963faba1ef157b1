/*
 * Tags enum fields with a server name and number, then builds a model that reads them back through
 * reflection. The public model constructor looks up the field named by the enum value and copies
 * the values of the first attribute it finds. The model starts with CanInstall true and Native
 * false.
 */
using System;

namespace JALLATIX.Collaborate.Installation.Utils
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
	public class RevitVersionInfoAttribute : Attribute
	{
		/// <summary>
		/// Placeholder values for a field marked with the attribute but given no arguments.
		/// </summary>
		public RevitVersionInfoAttribute()
		{
			RevitServerName = "unkown";
			RevitServerNumber = -1;
		}
		public RevitVersionInfoAttribute(string name, int version) : this()
		{
			RevitServerName = name;
			RevitServerNumber = version;
		}

		public string RevitServerName { get; private set; }
		public int RevitServerNumber { get; private set; }

	}

	public class SupportRevitVersionModel
	{
		private SupportRevitVersion _supportRevitVersion = SupportRevitVersion.eUnkown;
		private SupportRevitVersionModel()
		{
			CanInstall = true;
			Native = false;
		}
		public SupportRevitVersionModel(SupportRevitVersion supportRevitVersion) : this()
		{
			_supportRevitVersion = supportRevitVersion;
			RevitVersionInfoAttribute attribute = GetRevitVersionInfoAttribute(supportRevitVersion);
			RevitServerName = attribute.RevitServerName;
			RevitServerVersion = attribute.RevitServerNumber;
		}

		public string RevitServerName { get; set; }
		public int RevitServerVersion { get; set; }
		public bool CanInstall { get; set; }
		public bool Native { get; set; }
		public string ModelPath { get; set; }

		/// <summary>
		/// The value must be a named member that carries this attribute. An undefined or combined
		/// value has no matching field, and a member without the attribute gives an empty array, so
		/// either case throws.
		/// </summary>
		private RevitVersionInfoAttribute GetRevitVersionInfoAttribute(SupportRevitVersion revitVersion)
		{
			string revitVersionName = revitVersion.ToString();

			return ((RevitVersionInfoAttribute[])
				revitVersion.GetType().GetField(revitVersionName).GetCustomAttributes(typeof(RevitVersionInfoAttribute), false)
				)[0];
		}
	}
}
