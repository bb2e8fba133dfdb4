// Stand-in for the host's data model (DalleRex.CommonData): the objects of a database tree and the data of a site.
using System.Collections.Generic;

namespace DalleRex.CommonData
{
	public enum ObjectType
	{
		Root,
		Folder,
		ConfigurationFolder,
		Configuration,
		LoggingFunction
	}

	public enum EventDataBlockTypes
	{
		LoggerEvents
	}

	/// <summary>
	/// An object of the database tree: the root, a group, a subgroup, a site or a logging function.
	/// </summary>
	public class PWObject
	{
		public readonly PWObject Parent;
		public readonly string Name;
		public readonly ObjectType DataObjectType;
		public readonly List<PWObject> Children = new List<PWObject>();
		/// <summary>
		/// What the database keeps with the object: for a site, the flag given to SetConfigData.
		/// </summary>
		public object Data;

		public PWObject(PWObject a_Parent, string a_strName, ObjectType a_Type, object a_Data)
		{
			Parent = a_Parent;
			Name = a_strName;
			DataObjectType = a_Type;
			Data = a_Data;
		}
	}

	/// <summary>
	/// A site's configuration: the lines Key=Value of its Config.txt.
	/// </summary>
	public class LoggerConfig
	{
		internal PWObject Site;
		internal string Text;

		public string LoggerFamily
		{
			get
			{
				foreach (string l_Line in Text.Split('\n'))
				{
					if (l_Line.StartsWith("LoggerFamily="))
					{
						return l_Line.Substring("LoggerFamily=".Length).Trim();
					}
				}
				return null;
			}
		}
	}

	/// <summary>
	/// A site's logger events (its Events.txt).
	/// </summary>
	public class EventData
	{
		internal PWObject Site;
		internal string Text;
	}

	/// <summary>
	/// The data of one logging function of a site.
	/// </summary>
	public class LoggingFunction
	{
		internal PWObject Function;
		internal string Text;
	}

	/// <summary>
	/// A file or folder on the handheld.
	/// </summary>
	public class FileInformation
	{
		public readonly string FileName;

		public FileInformation(string a_strFileName)
		{
			FileName = a_strFileName;
		}
	}
}
