// Stand-in for OpenNETCF.Desktop.Communication (the handheld over ActiveSync): the device is the
// folder named by the environment variable RAPI_DEVICE; its registry is the folder Registry in it,
// a key a folder and a value a file whose text is the value.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DalleRex.CommonData;

namespace OpenNETCF.Desktop.Communication
{
	public delegate void RAPIConnectedHandler();
	public delegate void RAPIDisconnectedHandler();

	public class FileList : List<FileInformation>
	{
	}

	public class RAPI
	{
		private Timer m_Watch;

		public bool Connected;
		public event RAPIConnectedHandler RAPIConnected;
		public event RAPIDisconnectedHandler RAPIDisconnected;

		/// <summary>
		/// The local path of a device path; '\' and '/' both separate.
		/// </summary>
		internal static string LocalPath(string a_strDevicePath)
		{
			string l_strDevice = Environment.GetEnvironmentVariable("RAPI_DEVICE") ?? "";
			return Path.Combine(l_strDevice, a_strDevicePath.Replace('\\', '/').TrimStart('/'));
		}

		/// <summary>
		/// Connects when the device folder exists, then watches it: its going away is the device
		/// being unplugged.
		/// </summary>
		public void Connect(bool a_bWait)
		{
			if (!Directory.Exists(LocalPath("")))
			{
				return;
			}
			Connected = true;
			m_Watch = new Timer();
			m_Watch.Interval = 500;
			m_Watch.Tick += delegate
			{
				if (!Directory.Exists(LocalPath("")))
				{
					Disconnect();
					if (RAPIDisconnected != null)
					{
						RAPIDisconnected();
					}
				}
			};
			m_Watch.Start();
			if (RAPIConnected != null)
			{
				RAPIConnected();
			}
		}

		public void Disconnect()
		{
			Connected = false;
			if (m_Watch != null)
			{
				m_Watch.Dispose();
				m_Watch = null;
			}
		}

		/// <summary>
		/// The files and folders directly in a folder whose names match the pattern's last part;
		/// null when the folder is missing or nothing matches.
		/// </summary>
		public FileList EnumFiles(string a_strPattern)
		{
			string l_strLocal = LocalPath(a_strPattern);
			string l_strFolder = Path.GetDirectoryName(l_strLocal);
			string l_strMask = Path.GetFileName(l_strLocal);
			if (!Directory.Exists(l_strFolder))
			{
				return null;
			}
			// "*.*" matches every name, as on the device
			Regex l_Mask = new Regex("^" + Regex.Escape(l_strMask == "*.*" ? "*" : l_strMask)
				.Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
			FileList l_List = new FileList();
			foreach (string l_strEntry in Directory.GetFileSystemEntries(l_strFolder))
			{
				string l_strName = Path.GetFileName(l_strEntry);
				if (l_Mask.IsMatch(l_strName))
				{
					l_List.Add(new FileInformation(l_strName));
				}
			}
			return l_List.Count == 0 ? null : l_List;
		}

		public void CopyFileFromDevice(string a_strLocalFile, string a_strDeviceFile, bool a_bOverwrite)
		{
			File.Copy(LocalPath(a_strDeviceFile), a_strLocalFile, a_bOverwrite);
		}
	}

	/// <summary>
	/// A key of the device registry.
	/// </summary>
	public class RegistryKey
	{
		private string m_strFolder;

		/// <summary>
		/// Stands for the hive; the plug-in opens only 0x80000002, HKEY_LOCAL_MACHINE.
		/// </summary>
		public RegistryKey(uint a_Hive, string a_strName, bool a_bWritable)
		{
			m_strFolder = RAPI.LocalPath("Registry/HKEY_LOCAL_MACHINE");
		}

		private RegistryKey(string a_strFolder)
		{
			m_strFolder = a_strFolder;
		}

		public RegistryKey OpenSubKey(string a_strPath)
		{
			string l_strFolder = Path.Combine(m_strFolder, a_strPath.Replace('\\', '/'));
			return Directory.Exists(l_strFolder) ? new RegistryKey(l_strFolder) : null;
		}

		public object GetValue(string a_strName)
		{
			string l_strFile = Path.Combine(m_strFolder, a_strName);
			return File.Exists(l_strFile) ? File.ReadAllText(l_strFile) : null;
		}
	}
}
