/*
 * Adds a mobile-device import plug-in to the host application. It puts two menu items under a
 * mobile-device heading: one imports from a connected PDA and one from a database folder the user
 * picks. Each click builds a fresh Import and subscribes to its CloseImport event. While that
 * import is open the menu items are disabled, and they are enabled again when it closes. Through
 * Exec, other plug-ins can get a shared RAPI connection object, get the device database location,
 * or hide the menu.
 */
#region Using Directives

using System;
using System.Data;
using System.Collections;
using System.Resources;
using System.Windows.Forms;
using System.Reflection;

using DalleRex.PlugIn;
using DalleRex.CommonData;
using OpenNETCF.Desktop.Communication;

#endregion

namespace DalleRex.MobileDevice
{
	/// <summary>
	/// DalleRex PDAPlugin.
	/// </summary>
	public class MobileDevice : IPlugBI
	{
		/// <summary>
		/// Static, so every instance shares it; the menu captions are looked up from the
		/// "MobileDevice.Language" resources in this assembly.
		/// </summary>
		private static ResourceManager resourceManager =
			new ResourceManager("MobileDevice.Language", Assembly.GetExecutingAssembly());

		/// <summary>
		/// The values are the integer ids that CreateForm takes; only 0 produces a form.
		/// </summary>
		private enum FormID : int
		{
			MobileDeviceImport = 0
		}

		#region Variables

		private string m_strPlugInID = "Mobile Device";
		/// <summary>
		/// Assigned by the host through the Host property; the folder dialog uses its MainForm as
		/// its owner.
		/// </summary>
		private IHostBI m_objHost;

		/// <summary>
		/// Created on first use by GetRapiObject or InitialiseComponents and then handed to other
		/// plug-ins; each Import creates its own RAPI for device imports, separate from this one.
		/// </summary>
		private RAPI m_objRapi;
		/// <summary>
		/// Cleared by the "hidemobiledevicemenu" command; once false, MenuItems returns null
		/// instead of the items.
		/// </summary>
		private bool m_bShowMobileDeviceMenu = true;

		private PWMenuItem m_objMenuItemImport;
		private PWMenuItem m_objMenuItemRemote;
		/// <summary>
		/// Holds the items built by the latest read of MenuItems; ToggleMenuEnable enables or
		/// disables exactly these.
		/// </summary>
		private ArrayList m_MenuItems = new ArrayList();

		private int m_intConnectionRetries;
		/// <summary>
		/// Created together with m_objRapi in InitialiseComponents and disposed in Term.
		/// </summary>
		private Status objNotificationStatus;
		#endregion

		#region Construction

		private Import m_PDAImportManager;

		public MobileDevice()
		{
			// Gives "getpdadatabaselocation" an Import to read before any menu click; its location
			// stays null until a PDA import reads the device registry.
			m_PDAImportManager = new Import(this);
		}
		#endregion

		#region PrimWorks pluginBI Members
		string IPlugBI.PlugID
		{
			get
			{
				return m_strPlugInID;
			}
		}

		string IPlugBI.Name
		{
			get
			{
				return "Mobile Device (DalleRex PDA Plug-in)";
			}
		}

		string IPlugBI.Version
		{
			get
			{
				return "1.00.00";
			}
		}

		IHostBI IPlugBI.Host
		{
			get
			{
				return m_objHost;
			}
			set
			{
				m_objHost = value;
			}
		}

		/// <summary>
		/// Returns true only for the three recognised command strings; any other command leaves
		/// a_objCmd untouched and returns false.
		/// </summary>
		bool IPlugBI.Exec(PlugCmd a_objCmd)
		{
			// default return value
			bool l_bRetVal = false;

			// reciving commands from other plugins, processing them, and returning
			switch (a_objCmd.Cmd)
			{
				// Control
				// return the rapi object to the main plugin
				case "getrapiobject":
					// ArgOut becomes a one-element list holding the shared RAPI object.
					GetRapiObject(ref a_objCmd);
					l_bRetVal = true;
                    break;

                // This just hides the menu, if the application needs it for something else
                case "hidemobiledevicemenu":
                    // Only later reads of MenuItems see this; items already handed out are not
                    // withdrawn here.
                    m_bShowMobileDeviceMenu = false;
                    l_bRetVal = true;
					break;

                // Returns the database location as an array entry in the passed object
                // 
                // INPUT
                // Command: getpdadatabaselocation
                // ArgIn: nothing
                // 
                // OUTPUT
                // ArgOut: cmdString
                case "getpdadatabaselocation":
                    // ArgOut becomes a one-element list holding the current Import's location,
                    // which may be null.
                    GetDataBaseLocation(ref a_objCmd);
                    l_bRetVal = true;
                    break;
              }

			// return the results of the commant to the calling plugin
			return l_bRetVal;
		}

		bool IPlugBI.Support(string a_strAction)
		{
			// Reports that no action is supported, whatever the argument.
			return false;
		}

		void IPlugBI.Init()
		{
		}

		/// <summary>
		/// Releases only what this class created; an open Import disconnects its own RAPI when its
		/// form closes.
		/// </summary>
		void IPlugBI.Term()
		{
			if (objNotificationStatus != null)
			{
				objNotificationStatus.Dispose();
			}
			if (m_objRapi != null)
			{
				m_objRapi.Disconnect();
			}
		}

		/// <summary>
		/// Any id other than FormID.MobileDeviceImport returns null.
		/// </summary>
		IPlugInForm IPlugBI.CreateForm(int iPlugInFormID, object objData) 
		{
			IPlugInForm l_objPlugInForm = null;

			switch (iPlugInFormID)
			{
				case (int)FormID.MobileDeviceImport:
					l_objPlugInForm = new ImportForm();
					break;
			}

			// return null to signify no form is needed
			return l_objPlugInForm;
		}


		#region ---------------- NOT IMPLIMENTED (EXCESS TO REQUIRMENTS) ----------------
		// Not used in this example
		PWStatusBarPanel[] IPlugBI.StatusBarPanels
		{
			get
			{
				return null;
			}
		}

		PWToolBar[] IPlugBI.ToolBars
		{
			get
			{
				return null;
			}
		}

		PWMenuItem[] IPlugBI.MenuItems
		{
			get
			{
				// Each read throws away the previous items and builds two new ones with new
				// handlers, so ToggleMenuEnable always acts on the most recently built pair.
				m_MenuItems.Clear();
				m_objMenuItemImport = new PWMenuItem (resourceManager.GetString("srImportPDA"),
					resourceManager.GetString("srMobileDevice"), this);
				m_objMenuItemImport.Click += new EventHandler(mniImport_Click);
				m_objMenuItemImport.Enabled = true;
				m_MenuItems.Add (m_objMenuItemImport);

				m_objMenuItemRemote = new PWMenuItem (resourceManager.GetString("srImportRemote"),
					resourceManager.GetString("srMobileDevice"),this);
				m_objMenuItemRemote.Click += new System.EventHandler(this.m_objMenuItemRemote_Click);
				m_objMenuItemRemote.Enabled = true;
				m_MenuItems.Add (m_objMenuItemRemote);

                PWMenuItem[] ret = null;
                // The list is built even when hidden, so toggling still works, but the host gets
                // null and shows no menu.
                if (m_bShowMobileDeviceMenu)
                {
                    ret = new PWMenuItem[m_MenuItems.Count];
                    for (int i = 0; i < m_MenuItems.Count; i++)
                    {
                        ret[i] = (PWMenuItem)m_MenuItems[i];
                    }
                }
                return ret;
			}
		}

		// Not used in this example
		PWContextMenuItem[] IPlugBI.ContextMenuItems(string a_strLoggerName,
			DalleRex.CommonData.PWObject objPWObject)
		{
			return null;
		}

		// Not used in this example
		PWTabPage[] IPlugBI.PropertyPages
		{
			get
			{
				return null;
			}
		}

		// Not used in this example
		void IPlugBI.ApplyProperties(object sender, PlugInPropertiesEventArgs e)
		{
		}

		#endregion

		#endregion

		#region
		/// <summary>
		/// Reuses the same RAPI across calls; this only creates the object and does not connect it.
		/// </summary>
		private void GetRapiObject(ref PlugCmd a_objCmd)
		{
			ArrayList l_ArgOut = new System.Collections.ArrayList();

			if (m_objRapi == null)
			{
				m_objRapi = new RAPI();
			}
			l_ArgOut.Add(m_objRapi);

			a_objCmd.ArgOut = l_ArgOut;
		}

        /// <summary>
        /// Returns the database location as an array entry in the passed object
        /// 
        /// INPUT
        /// Command: getpdadatabaselocation
        /// ArgIn: nothing
        /// 
        /// OUTPUT
        /// ArgOut: cmdString
        /// </summary>
        /// <param name="a_objCmd"></param>
        private void GetDataBaseLocation(ref PlugCmd a_objCmd)
        {
            ArrayList l_ArgOut = new System.Collections.ArrayList();

            l_ArgOut.Add(m_PDAImportManager.PDADataBaseLocation);
            a_objCmd.ArgOut = l_ArgOut;
        }

		#endregion

		#region Menu_Event_Handlers
		//'----------------------------------------------------- CLASS INDIEPENDENT FUNCTION(S)

		//'------------------------------------------------------ [ CLASS INDIEPENDENT FUNCTION ]
		private void mniImport_Click(System.Object a_objSender, System.EventArgs a_EventArgs)
		{
			try
			{
				// A fresh Import per click keeps no state from an earlier import; the CloseImport
				// subscription is what enables the menu again.
				m_PDAImportManager = new Import(this);
				m_PDAImportManager.CloseImport += new Import.CloseImportHandler(m_PDAImportManager_CloseImport);

				// InitForPDA shows its own message and returns false on failure, leaving the menu
				// enabled.
				if (m_PDAImportManager.InitForPDA())
					ToggleMenuEnable(false);
				}
			catch (Exception x)
			{
				// Any exception from starting the import is shown to the user instead of reaching
				// the host.
				MessageBox.Show(x.Message);
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Creates the Status only alongside a new RAPI, so the two are either both present or both
		/// absent.
		/// </summary>
		private void InitialiseComponents()
		{
			if (m_objRapi == null)
			{
				m_objRapi = new RAPI();
				objNotificationStatus = new Status(m_objRapi);
			}
		}

		#endregion

		#region Shallow Methods
		private void ToggleMenuEnable(bool a_State)
		{
			foreach (PWMenuItem lobjMenuItem in m_MenuItems)
			{
				lobjMenuItem.Enabled = a_State;
			}
		}

		#endregion

		#region Delegate Events
		/// <summary>
		/// Raised when the import form is closing.
		/// </summary>
		private void m_PDAImportManager_CloseImport()
		{
			ToggleMenuEnable(true);

		}

		private void m_objMenuItemRemote_Click(object sender, System.EventArgs e)
		{
			String l_strRemotePath = "";
			System.Windows.Forms.FolderBrowserDialog l_FolderBrowserDialog = new FolderBrowserDialog();
			l_FolderBrowserDialog.RootFolder = System.Environment.SpecialFolder.Desktop;
			// Only OK continues; InitForRemote then warns and returns false unless the chosen
			// folder holds FileStructure.xml.
			DialogResult l_Return =  l_FolderBrowserDialog.ShowDialog(m_objHost.MainForm);
			l_strRemotePath			= l_FolderBrowserDialog.SelectedPath;
			l_FolderBrowserDialog.Dispose();

			m_PDAImportManager = new Import( this);
			m_PDAImportManager.CloseImport +=new Import.CloseImportHandler(m_PDAImportManager_CloseImport);

			if (l_Return == DialogResult.OK)
			{
				if (m_PDAImportManager.InitForRemote(l_strRemotePath))
				{
					ToggleMenuEnable(false);
				}
			}
		}

		#endregion
	}
}
