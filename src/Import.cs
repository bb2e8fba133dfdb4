/*
 * Copies logger sites from a mobile-device database, or from a database folder, into the host's
 * open database. For a device import, InitForPDA connects over RAPI and reads the database path
 * from the device registry. InitialiseDataBase then copies the device files into a local temp
 * folder on a worker thread while a modal progress form is shown. A remote import instead opens
 * the chosen folder directly as the temporary database. In both cases BuildTreeStructure loads
 * that temporary database into the import form's tree, and the user checks configuration nodes
 * there. ImportSelected, also on a worker thread behind a progress form, copies their
 * configuration, events and logged data into the host database. m_DeviceDisconnected is shared by
 * the RAPI events, the connect code and the progress-close handler, which uses it to decide
 * whether to show the import form.
 */
using System;
using System.IO;
using System.Resources;
using System.Data;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;

using OpenNETCF.Desktop.Communication;
using DalleRex.CommonData;

namespace DalleRex.MobileDevice
{
	internal class Import
	{
		private static ResourceManager resourceManager =
			new ResourceManager("MobileDevice.Language", Assembly.GetExecutingAssembly());
		/// <summary>
		/// Wildcard joined to device folder paths so that EnumFiles lists every entry.
		/// </summary>
		private const String m_strAllExtensions = "*.*";

		/// <summary>
		/// Set on a failed connect or a RAPI disconnect event and cleared on the connected event;
		/// while true, closing a progress form leaves the import form hidden.
		/// </summary>
		private bool m_DeviceDisconnected;

		/// <summary>
		/// Device-side database folder from the registry, already passed through CheckPDAPath; it
		/// stays null until a device import reads it.
		/// </summary>
		private String m_strDataBaseLocation;
		private String m_strTempDirLoc = "";
		private String m_RemoteDatabaseLocation = "";

		/// <summary>
		/// The database being imported from: the local temp copy for a device import, or the chosen
		/// folder for a remote import.
		/// </summary>
		private DalleRex.DataBaseLibrary.DataBase m_tempDataBase;
		private DalleRex.DataBaseLibrary.DataBase m_DataBase;
		private Valmebex.CommonStuff.ValmebexProgressForm m_ProgressForm = new Valmebex.CommonStuff.ValmebexProgressForm();

		private OpenNETCF.Desktop.Communication.RAPI m_objRapi;
		private TreeNode m_objRootNode;
		private PDAPWObject m_objRootObject;

		/// <summary>
		/// Tree nodes for Configuration objects only; GetSelectedSites reads their check boxes to
		/// decide what gets imported.
		/// </summary>
		private System.Collections.Generic.List<TreeNode> m_SiteNodeList = new System.Collections.Generic.List<TreeNode>();

		private DalleRex.PlugIn.IPlugBI m_objSourcePlugIn;

		//Form to open.
		private ImportForm m_ImportForm;
		private ImportMode m_Mode;
		private ImportState m_State = ImportState.Hidden;

		public delegate void CloseImportHandler();
		public event CloseImportHandler CloseImport;
		private delegate void ProgressSetMax(int MaxValue);
		private delegate void ProgressIncrement();
		private delegate void DCWarningDelegate();

		public Import(DalleRex.PlugIn.IPlugBI a_objSourcePlugIn)
		{
			m_objSourcePlugIn = a_objSourcePlugIn;
		}

		#region Public Methods

		/// <summary>
		/// Returns false after showing a message when the connection, the registry read or the
		/// setup fails, and in each of those cases it disconnects first.
		/// </summary>
		public bool InitForPDA()
		{
			//----------------------------------------------------
			// This is the user friendly version for the 
			// import from a PDA.
			//----------------------------------------------------
			m_objRapi = new RAPI();
			m_objRapi.RAPIDisconnected += new RAPIDisconnectedHandler(m_objRapi_RAPIDisconnected);
			m_objRapi.RAPIConnected += new RAPIConnectedHandler(m_objRapi_RAPIConnected);

			bool l_bConnected = RemoteConnect();
			if (l_bConnected)
			{
				try
				{
					Cursor.Current = Cursors.WaitCursor;

					m_DataBase = m_objSourcePlugIn.Host.GetAppInfo().Database as DalleRex.DataBaseLibrary.DataBase;
					m_strTempDirLoc = System.IO.Path.Combine(Application.CommonAppDataPath, "TempFiles");
					// Sets the UI culture from the current culture so that the resource strings
					// looked up afterwards follow it.
					System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CurrentCulture;
					
					try
					{
						GetPDADataBaseLocation();
					}
						//----------------------------------------------------
						// An exception here will be due to no registry key.
						//----------------------------------------------------
					catch
					{
						DalleRex.CommonLib.ModelessMessageBox.Show(m_objSourcePlugIn.Host.MainForm,
							resourceManager.GetString("srNoDataBaseFound"),
							resourceManager.GetString("srDatabaseError"),
							MessageBoxButtons.OK);
						Cursor.Current = Cursors.Arrow;
						RemoteDisconnect();
						return false;
					}


					// An empty location skips the copy and tree building and still returns true.
					if(m_strDataBaseLocation != "")
					{
						m_objRootNode = new TreeNode(resourceManager.GetString("srMobileDevice"), 0, 0);

						//----------------------------------------------------
						// Check to see whether the database exists.
						//----------------------------------------------------
						InitialiseDataBase();
					}
				}
				catch(System.Exception)
				{
					// A setup exception is reported through the same connection-failed path below.
					l_bConnected = false;
				}
			}

			if (!l_bConnected)
			{
				m_DeviceDisconnected = true;
				
				DalleRex.CommonLib.ModelessMessageBox.Show(m_objSourcePlugIn.Host.MainForm, 
					resourceManager.GetString("srConnectionFailed"),
					resourceManager.GetString("srWarning"));

				Cursor.Current = Cursors.Arrow;				
				RemoteDisconnect();
				return false;
			}
			return true;
		}

		/// <summary>
		/// Validates the folder by the presence of FileStructure.xml and then builds and shows the
		/// tree straight away, without copying or a progress form.
		/// </summary>
		public bool InitForRemote(String a_DataBaseLocation)
		{   
			/*
			* Initialise with a remote database
			*/
			m_RemoteDatabaseLocation = a_DataBaseLocation;

			if ( System.IO.File.Exists(a_DataBaseLocation + "\\FileStructure.xml"))
			{
				m_tempDataBase = new DalleRex.DataBaseLibrary.DataBase(a_DataBaseLocation, true);
				m_Mode = ImportMode.Remote;
				BuildTreeStructure();
				m_ImportForm.Show();
				return true;
			}

			System.Windows.Forms.MessageBox.Show(m_objSourcePlugIn.Host.MainForm,
				resourceManager.GetString( "srNoDataBaseFound"),
				resourceManager.GetString("srNoDataBaseFoundCaption"),
				MessageBoxButtons.OK,
				MessageBoxIcon.Warning);
			return false;
			
		}
		#endregion

		#region Mobile Device Management
		/// <summary>
		/// Reads the "Location" value from the device registry; a missing key or value throws, and
		/// InitForPDA catches that and reports that no database was found.
		/// </summary>
		private void GetPDADataBaseLocation()
		{
			RegistryKey l_LocalMachineKey = new RegistryKey(0x80000002, "SOFTWARE\\Valmebex\\DalleRex\\Database", false);
			RegistryKey l_DataBaseKey = l_LocalMachineKey.OpenSubKey("SOFTWARE\\Valmebex\\DalleRex\\Database");

			m_strDataBaseLocation = l_DataBaseKey.GetValue("Location").ToString();
			m_strDataBaseLocation = CheckPDAPath(m_strDataBaseLocation);
		}

		private void ShowDCWarning()
		{
			DalleRex.CommonLib.ModelessMessageBox.Show(m_objSourcePlugIn.Host.MainForm, 
				resourceManager.GetString("srDisconnected"),
				resourceManager.GetString("srWarning"));
		}

		/// <summary>
		/// Normalises the device path. For example, "\My Documents\0" becomes "\My
		/// Documents\DalleRex\DataBase", and a path that already ends in that suffix is left as
		/// it is.
		/// </summary>
		private String CheckPDAPath(String a_DBPath)
		{
			if (a_DBPath.EndsWith("\0"))
			{
				a_DBPath = a_DBPath.Replace("\0", "");
			}

			if (!a_DBPath.EndsWith(@"\DalleRex\DataBase"))
			{
				a_DBPath += @"\DalleRex\DataBase";
			}
			return a_DBPath;
		}

		/// <summary>
		/// Connect(true) is followed by a check of Connected, so a call that returns without
		/// connecting still yields false and marks the device disconnected.
		/// </summary>
		private bool RemoteConnect()
		{
			try
			{
				m_objRapi.Connect(true);
				m_DeviceDisconnected = !m_objRapi.Connected;
				return m_objRapi.Connected;
			}
			catch(System.Exception /*e*/)
			{
				m_objRapi.Disconnect();
				return false;
			}

		}

		private bool RemoteDisconnect()
		{
			try
			{
				m_objRapi.Disconnect();
				m_DeviceDisconnected = !m_objRapi.Connected;
				return !m_objRapi.Connected;
			}
			catch(System.Exception /*e*/)
			{
				return false;
			}

		}

		/// <summary>
		/// Mirrors the device layout under the temp folder. For example, a database at "\DB" and
		/// the file "\DB\Site1\a.dat" give the relative path "Site1\a.dat", which is copied to
		/// TempFiles\Site1\a.dat; its directory is created first and an existing file is
		/// overwritten.
		/// </summary>
		private void CopyToTempDatabase(String a_strRemotePath)
		{
			String l_RelativePath = a_strRemotePath.Replace(m_strDataBaseLocation, "");
			l_RelativePath = l_RelativePath.Trim(@"\/".ToCharArray());

			String l_strFull = System.IO.Path.Combine(m_strTempDirLoc, l_RelativePath);
			System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(l_strFull));
			m_objRapi.CopyFileFromDevice(l_strFull, a_strRemotePath, true);

		}

		#endregion

		/// <summary>
		/// When the device folder cannot be listed, no progress form is shown and the tree is left
		/// as it was.
		/// </summary>
		private void InitialiseDataBase()
		{
			CreateImportForm();
			Cursor ld_Cursor = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;

			//--------------------------------------------------------
			// The child root node is only added once, because if 
			// added more than once it will lockup.
			//--------------------------------------------------------
			if( m_ImportForm.TreeView.Nodes.Count == 0)
			{
				m_ImportForm.TreeView.Nodes.Add(m_objRootNode);
				m_objRootObject = new PDAPWObject(null, null, ObjectType.Root, null);
			}

			//Build the temp database from the active sync info
			FileList l_FileList = m_objRapi.EnumFiles(
				System.IO.Path.Combine(m_strDataBaseLocation, m_strAllExtensions));

			if (l_FileList != null)
			{
				m_ProgressForm = new Valmebex.CommonStuff.ValmebexProgressForm();
				m_ProgressForm.MaxItems = l_FileList.Count;
				m_ProgressForm.Text = resourceManager.GetString("strCopyingFiles");
				m_ProgressForm.Caption = resourceManager.GetString("strCopyingFilesCaption");
				m_ProgressForm.Value = 0;
				m_ProgressForm.FormClosed += new FormClosedEventHandler(m_ProgressForm_FormClosed);

				// Opens the temp folder as a database before the copy thread fills it; the tree is
				// built from it only after the copy finishes.
				m_tempDataBase = new DalleRex.DataBaseLibrary.DataBase(m_strTempDirLoc, true);
				ThreadStart l_Delegate = new ThreadStart(this.RemotetoTempDB);

				System.Threading.Thread l_Thread = new System.Threading.Thread(l_Delegate);
				l_Thread.Name = "PDA Import - Database Copy Thread";
				// Started only once the progress form is shown, so the thread can never close it first.
				m_ProgressForm.Shown += delegate { l_Thread.Start(); };

				m_State = ImportState.Progress;
				// Modal: the call returns after the copy thread closes the form, and only then is
				// the saved cursor restored.
				m_ProgressForm.ShowDialogEx(m_objSourcePlugIn.Host.MainForm);
				Cursor.Current = ld_Cursor;

			}

		}

		

		/// <summary>
		/// Creates and wires the form once and reuses it afterwards; a reused form is hidden, and
		/// m_ProgressForm_FormClosed or InitForRemote shows it again.
		/// </summary>
		private void CreateImportForm()
		{
			//--------------------------------------------------------
			// The Import form initiates the import from the PDA to
			// the local database.
			//--------------------------------------------------------
			if (m_ImportForm == null)
			{
				m_ImportForm = new ImportForm();
				m_ImportForm.MdiParent = m_objSourcePlugIn.Host.MainForm;
				m_ImportForm.FormClosing += new FormClosingEventHandler(m_ImportForm_FormClosing);
				m_ImportForm.UserImport += new ImportForm.ImportDelegate(m_ImportForm_UserImport);
				m_ImportForm.UserRefresh += new ImportForm.RefreshDelegate(m_ImportForm_UserRefresh);
			}
			else
				m_ImportForm.Hide();
		}

		/// <summary>
		/// Runs on the copy thread. Every top-level entry except FileStructure.xml is treated as a
		/// folder, and only the files directly inside it are copied; FileStructure.xml itself is
		/// copied on its own. The progress bar advances once per top-level entry, not once per
		/// file.
		/// </summary>
		private void RemotetoTempDB()
		{
			//Build the temp database from the active sync info
			OpenNETCF.Desktop.Communication.FileList l_FileList = m_objRapi.EnumFiles(
				System.IO.Path.Combine(m_strDataBaseLocation, m_strAllExtensions));

			m_ProgressForm.MaxItems = l_FileList.Count;
			foreach ( DalleRex.CommonData.FileInformation lobjFileInfo in l_FileList)
			{
				if(lobjFileInfo.FileName != "FileStructure.xml")
				{
					//Get the folder path and download all files in it
					//to the temp folder
					String strPath = System.IO.Path.Combine(
						m_strDataBaseLocation, lobjFileInfo.FileName);
					OpenNETCF.Desktop.Communication.FileList l_FilesList = m_objRapi.EnumFiles(
						System.IO.Path.Combine(strPath, m_strAllExtensions));

					if (l_FilesList != null)
					{
						foreach (DalleRex.CommonData.FileInformation fi in l_FilesList)
						{
							CopyToTempDatabase(System.IO.Path.Combine(strPath, fi.FileName));
						}
					}
				}
				else
				{
					CopyToTempDatabase(System.IO.Path.Combine(m_strDataBaseLocation, "FileStructure.xml"));
				}


				m_ProgressForm.Increment();
			}

			// The tree has to be built on the UI thread, so it is marshalled through the progress
			// form instead of being called directly from this worker thread, before the form closes
			// and its closing shows the import form.
			{
				BuildTreeDelegate l_Delegate = new BuildTreeDelegate(BuildTreeStructure);
				m_ProgressForm.BeginInvoke(l_Delegate);
			}
			// Closing raises m_ProgressForm_FormClosed, which enables the form's controls and
			// shows the import form unless the device has disconnected.
			m_ProgressForm.CloseEx();
		}
		

		private delegate void BuildTreeDelegate();
		/// <summary>
		/// Rebuilds the tree from scratch on each call, so a refresh drops earlier nodes and
		/// earlier checks. The root caption depends on the import mode, and the list of sites is
		/// stored in the form's Tag.
		/// </summary>
		private void BuildTreeStructure()
		{
			m_tempDataBase.Host = m_objSourcePlugIn.Host;
			m_tempDataBase.PopulateData(true);
			CreateImportForm();

			m_ImportForm.TreeView.Nodes.Clear();
			m_SiteNodeList.Clear();

			TreeNode l_ParentNode = new TreeNode();
			switch (m_Mode)
			{
				case ImportMode.PDA:
					l_ParentNode = new TreeNode( resourceManager.GetString("srMobileDevice") );
					break;

				case ImportMode.Remote:
					l_ParentNode = new TreeNode( resourceManager.GetString("srRemoteDatabase") );
					break;
 
			}

			l_ParentNode.SelectedImageIndex = 0;
			l_ParentNode.ImageIndex			= 0;
			RecurseTempObjects(l_ParentNode, m_tempDataBase.Manager.Root);

			m_ImportForm.TreeView.Nodes.Add(l_ParentNode);
			m_ImportForm.TreeView.TopNode = l_ParentNode;
			m_ImportForm.TreeView.ExpandAll();
			m_ImportForm.Tag = m_SiteNodeList;
			
		}

		/// <summary>
		/// Depth-first; each child node is filled before it is attached. Folders use image 1 and
		/// configuration folders image 2, and both are recursed into. Configurations use image 3,
		/// are treated as leaves and are recorded as sites. Any other type gets a node with no
		/// image set and no children.
		/// </summary>
		private void RecurseTempObjects(TreeNode a_ParentNode, PWObject a_ParentObject)
		{

			foreach( PWObject l_ChildObject in a_ParentObject.Children)
			{
				TreeNode l_PDANode = new TreeNode( l_ChildObject.Name );
				l_PDANode.Tag = l_ChildObject;

				switch (l_ChildObject.DataObjectType)
				{
					case ObjectType.Folder:
						RecurseTempObjects(l_PDANode, l_ChildObject);
						l_PDANode.ImageIndex = 1;
						l_PDANode.SelectedImageIndex = 1;
						break;

					case ObjectType.ConfigurationFolder:
						RecurseTempObjects(l_PDANode, l_ChildObject);
						l_PDANode.ImageIndex = 2;
						l_PDANode.SelectedImageIndex = 2;
						break;

					case ObjectType.Configuration:
						l_PDANode.ImageIndex = 3;
						l_PDANode.SelectedImageIndex = 3;
						m_SiteNodeList.Add(l_PDANode);
						break;
				}

				a_ParentNode.Nodes.Add(l_PDANode);
			}
		}

		#region Delegate Events
		/// <summary>
		/// Handles both the copy progress form and the import progress form.
		/// </summary>
		private void m_ProgressForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			m_ImportForm.EnableControls();

			if (!m_DeviceDisconnected)
			{
				m_ImportForm.Show();
			}
		}


		private void m_ImportForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Only device imports disconnect and delete the temp data; the whole common
			// application data folder is deleted, and any error while deleting is ignored.
			if (m_Mode == ImportMode.PDA)
			{
				RemoteDisconnect();
				try{System.IO.Directory.Delete(Application.CommonAppDataPath, true);} catch {}
			}
			// Lets MobileDevice enable its menu items again.
			CloseImport();
		}


		/// <summary>
		/// Can be raised off the UI thread, so the warning and the hiding of the forms are posted to
		/// the main form. The flag is set first, so a repeated event does nothing.
		/// </summary>
		private void m_objRapi_RAPIDisconnected()
		{
			if (! m_DeviceDisconnected)
			{
				try
				{
					// The device flag is set before hiding the forms, so the progress form's
					// closing does not show the import form again.
					m_DeviceDisconnected = true;

					RemoteDisconnect();

					DCWarningDelegate dc = new DCWarningDelegate(ShowDCWarning);
					m_objSourcePlugIn.Host.MainForm.BeginInvoke(dc);

					m_objSourcePlugIn.Host.MainForm.BeginInvoke(new MethodInvoker(m_ProgressForm.Hide));
					m_objSourcePlugIn.Host.MainForm.BeginInvoke(new MethodInvoker(m_ImportForm.Hide));
				}
				catch
				{
					//No big deal
				}

			}
		}


		private void m_objRapi_RAPIConnected()
		{
			m_DeviceDisconnected = false;
		}

		#endregion

		#region BackGround_Import_Methods

		/// <summary>
		/// Runs on the import thread. For each checked site it reads the configuration, the logger
		/// events and the logged data of its LoggingFunction children from the temp database, then
		/// writes whatever is not null into the host database. An exception in one site is shown
		/// and the loop moves on to the next. The finally block always closes the progress form.
		/// </summary>
		private void ImportSelected()
		{
			try
			{	
				ArrayList l_LoggersCollection = null;
				m_DataBase = m_objSourcePlugIn.Host.GetAppInfo().Database as DalleRex.DataBaseLibrary.DataBase;

				if (m_DataBase != null)
				{
					l_LoggersCollection = GetSelectedSites();
					m_ProgressForm.MaxItems = l_LoggersCollection.Count;
				}

				foreach (PWObject l_PDAObject in l_LoggersCollection)
				{
					try
					{
						if( l_PDAObject != null)
						{
							LoggerConfig l_Config = m_tempDataBase.GetConfigData(l_PDAObject, true);
							EventData l_Events = m_tempDataBase.GetEventData( l_PDAObject, EventDataBlockTypes.LoggerEvents);
							ArrayList l_LoggingFunctions = new ArrayList();

							foreach (PWObject l_Child in l_PDAObject.Children)
							{
								if (l_Child.DataObjectType == ObjectType.LoggingFunction)
								{
									l_LoggingFunctions.Add(m_tempDataBase.GetLoggedData(l_Child));
								}
							}

							if ( l_Config != null)
							{
								// Only the "XiLog.WMR" logger family passes true as the second
								// argument of SetConfigData; every other family passes false.
								if ( l_Config.LoggerFamily == "XiLog.WMR")
								{
									m_DataBase.SetConfigData(l_Config, true);
								}
								else
								{
									m_DataBase.SetConfigData(l_Config, false);
								}
							}

							if (l_Events != null)
							{
								m_DataBase.AddEventData(l_Events);
							}

							foreach (LoggingFunction l_LoggingFunction in l_LoggingFunctions)
							{
								if (l_LoggingFunction != null)
								{
									m_DataBase.AddLoggingFunction( l_LoggingFunction);
								}
							}
						}
						// A site that throws does not advance the progress bar.
						m_ProgressForm.Increment();
					}
					catch (Exception a_e)
					{
						CommonLib.ModelessMessageBox.Show( a_e.Message );
					}
				} 
			}
			catch (Exception e)
			{
				CommonLib.ModelessMessageBox.Show( e.Message );
			}
			finally
			{
				m_ProgressForm.CloseEx();
			}
		}

		/// <summary>
		/// Returns the PWObject tags of the checked site nodes in tree order; if nothing is checked
		/// the list is empty and the import closes at once.
		/// </summary>
		private ArrayList GetSelectedSites()
		{
			ArrayList l_Selected = new ArrayList();
			
			foreach (TreeNode l_Node in m_SiteNodeList)
			{
				if (l_Node.Checked)
				{
					l_Selected.Add(l_Node.Tag);
				}
			}

			return l_Selected;
		}

		#endregion

		#region Delegate_Methods
		/// <summary>
		/// A device refresh copies the files again from the device; a remote refresh reopens the
		/// same folder.
		/// </summary>
		private void m_ImportForm_UserRefresh()
		{
			if (m_Mode == ImportMode.PDA)
			{
				InitialiseDataBase();
			}
			else
			{
				InitForRemote(m_RemoteDatabaseLocation);
			}
				
		}

		/// <summary>
		/// Starts the import thread once the modal progress form is shown; the form blocks until
		/// ImportSelected closes it.
		/// </summary>
		private void m_ImportForm_UserImport()
		{
			m_ProgressForm = new Valmebex.CommonStuff.ValmebexProgressForm();
            m_ProgressForm.Text = resourceManager.GetString("srImportingSites");
			m_ProgressForm.Caption = resourceManager.GetString("srImportingSitesCaption");
			ThreadStart l_Delegate = new ThreadStart(this.ImportSelected);

			System.Threading.Thread l_Thread = new System.Threading.Thread(l_Delegate);
			l_Thread.Name = " PDA Import Thread";
			m_ProgressForm.Shown += delegate { l_Thread.Start(); };

			// Controls stay disabled until the progress form closes, when
			// m_ProgressForm_FormClosed enables them again.
			m_ImportForm.DisableControls();
			m_ProgressForm.FormClosed += new FormClosedEventHandler(m_ProgressForm_FormClosed);
			m_ProgressForm.ShowDialogEx(m_ImportForm);
		}

		#endregion

		#region Public Properties

		
		/// <summary>
		/// Read only property that is the database location.
		/// </summary>
		public string PDADataBaseLocation
		{
			// Null until a device import has read the registry.
			get { return m_strDataBaseLocation; }
		}

		/// <summary>
		/// Read only property that indicates whether the device is still connected.
		/// </summary>
		public bool DeviceDisconnected
		{
			get { return m_DeviceDisconnected; }
		}

		#endregion
	}
}
