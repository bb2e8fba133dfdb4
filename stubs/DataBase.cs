// Stand-in for the host's DalleRex.DataBaseLibrary: a database kept in a folder.
// FileStructure.xml holds the tree; each site's files lie in a top-level folder named after the site:
// Config.txt, Events.txt and one "<logging function>.txt" each.
using System;
using System.IO;
using System.Xml;
using DalleRex.CommonData;
using DalleRex.PlugIn;

namespace DalleRex.DataBaseLibrary
{
	public class DataBase
	{
		private const string m_strStructureFile = "FileStructure.xml";
		private const string m_strConfigFile = "Config.txt";
		private const string m_strEventsFile = "Events.txt";
		// element names of FileStructure.xml, by ObjectType
		private static readonly string[] m_ElementNames =
			{ "FileStructure", "Folder", "ConfigurationFolder", "Configuration", "LoggingFunction" };

		private string m_strFolder;

		public IHostBI Host;
		public readonly DataManager Manager = new DataManager();

		public DataBase(string a_strFolder, bool a_bCreate)
		{
			m_strFolder = a_strFolder;
		}

		/// <summary>
		/// Reads the tree from FileStructure.xml; without it the tree is an empty root.
		/// </summary>
		public void PopulateData(bool a_bAll)
		{
			Manager.Root = new PWObject(null, null, ObjectType.Root, null);
			string l_strFile = Path.Combine(m_strFolder, m_strStructureFile);
			if (File.Exists(l_strFile))
			{
				XmlDocument l_Document = new XmlDocument();
				l_Document.Load(l_strFile);
				ReadElement(l_Document.DocumentElement, Manager.Root);
			}
		}

		private void ReadElement(XmlElement a_Element, PWObject a_Parent)
		{
			foreach (XmlNode l_Node in a_Element.ChildNodes)
			{
				XmlElement l_Element = l_Node as XmlElement;
				int l_Type = l_Element == null ? -1 : Array.IndexOf(m_ElementNames, l_Element.Name);
				if (l_Type > 0)
				{
					string l_strFlag = l_Element.GetAttribute("Flag");
					PWObject l_Object = new PWObject(a_Parent, l_Element.GetAttribute("Name"), (ObjectType)l_Type,
						l_strFlag == "" ? null : (object)bool.Parse(l_strFlag));
					a_Parent.Children.Add(l_Object);
					ReadElement(l_Element, l_Object);
				}
			}
		}

		public LoggerConfig GetConfigData(PWObject a_Site, bool a_bAll)
		{
			string l_strText = ReadFile(a_Site.Name, m_strConfigFile);
			return l_strText == null ? null : new LoggerConfig { Site = a_Site, Text = l_strText };
		}

		public EventData GetEventData(PWObject a_Site, EventDataBlockTypes a_Type)
		{
			string l_strText = ReadFile(a_Site.Name, m_strEventsFile);
			return l_strText == null ? null : new EventData { Site = a_Site, Text = l_strText };
		}

		public LoggingFunction GetLoggedData(PWObject a_Function)
		{
			string l_strText = ReadFile(a_Function.Parent.Name, a_Function.Name + ".txt");
			return l_strText == null ? null : new LoggingFunction { Function = a_Function, Text = l_strText };
		}

		/// <summary>
		/// Adds the site, with its groups, or replaces its configuration; the flag is kept with the site.
		/// </summary>
		public void SetConfigData(LoggerConfig a_Config, bool a_bFlag)
		{
			PWObject l_Site = Place(a_Config.Site);
			l_Site.Data = a_bFlag;
			WriteFile(l_Site.Name, m_strConfigFile, a_Config.Text);
		}

		public void AddEventData(EventData a_Events)
		{
			WriteFile(Place(a_Events.Site).Name, m_strEventsFile, a_Events.Text);
		}

		public void AddLoggingFunction(LoggingFunction a_Function)
		{
			PWObject l_Function = Place(a_Function.Function);
			WriteFile(l_Function.Parent.Name, l_Function.Name + ".txt", a_Function.Text);
		}

		/// <summary>
		/// Finds the object of another database's tree in this one, by the names and types on its
		/// path, and adds what is missing.
		/// </summary>
		private PWObject Place(PWObject a_Object)
		{
			if (a_Object.DataObjectType == ObjectType.Root)
			{
				return Manager.Root;
			}
			PWObject l_Parent = Place(a_Object.Parent);
			foreach (PWObject l_Child in l_Parent.Children)
			{
				if (l_Child.Name == a_Object.Name && l_Child.DataObjectType == a_Object.DataObjectType)
				{
					return l_Child;
				}
			}
			PWObject l_New = new PWObject(l_Parent, a_Object.Name, a_Object.DataObjectType, null);
			l_Parent.Children.Add(l_New);
			return l_New;
		}

		private string ReadFile(string a_strSite, string a_strFile)
		{
			string l_strFile = Path.Combine(Path.Combine(m_strFolder, a_strSite), a_strFile);
			return File.Exists(l_strFile) ? File.ReadAllText(l_strFile) : null;
		}

		private void WriteFile(string a_strSite, string a_strFile, string a_strText)
		{
			string l_strFolder = Path.Combine(m_strFolder, a_strSite);
			Directory.CreateDirectory(l_strFolder);
			File.WriteAllText(Path.Combine(l_strFolder, a_strFile), a_strText);

			XmlDocument l_Document = new XmlDocument();
			l_Document.AppendChild(WriteElement(l_Document, Manager.Root));
			l_Document.Save(Path.Combine(m_strFolder, m_strStructureFile));
		}

		private XmlElement WriteElement(XmlDocument a_Document, PWObject a_Object)
		{
			XmlElement l_Element = a_Document.CreateElement(m_ElementNames[(int)a_Object.DataObjectType]);
			if (a_Object.Name != null)
			{
				l_Element.SetAttribute("Name", a_Object.Name);
			}
			if (a_Object.Data != null)
			{
				l_Element.SetAttribute("Flag", a_Object.Data.ToString());
			}
			foreach (PWObject l_Child in a_Object.Children)
			{
				l_Element.AppendChild(WriteElement(a_Document, l_Child));
			}
			return l_Element;
		}
	}

	/// <summary>
	/// The tree of a database.
	/// </summary>
	public class DataManager
	{
		public PWObject Root;
	}
}
