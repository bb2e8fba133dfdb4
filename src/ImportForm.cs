/*
 * Shows a dialog whose checkbox tree lets the user pick items to import, and raises UserImport or
 * UserRefresh for a host to handle. When the user checks or unchecks a node, the state is pushed
 * down to its children, and an uncheck also clears its ancestors. The Import button is enabled
 * only while some checked node, among the list held in the form's Tag, is a Configuration.
 * EnableControls and DisableControls can be called from any thread.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DalleRex.CommonData;
namespace DalleRex.MobileDevice
{
	public class ImportForm : Form, DalleRex.PlugIn.IPlugInForm
	{
		private System.ComponentModel.IContainer components;
		private TreeView m_TreeView;
		private Button buttonImport;
		private Button buttonRefresh;
		private Button buttonClose;
		private ImageList m_Icons;
		/// <summary>
		/// Scratch flag that AfterCheck and RecurseTreeAndCheck set; AfterCheck clears it after
		/// each use.
		/// </summary>
		private bool m_SiteSelected;
        #region DecoupledEvents
        public delegate void ClosedFormDelegate();
        public event ClosedFormDelegate UserClosedForm;

        public delegate void RefreshDelegate();
        public event RefreshDelegate UserRefresh;

        public delegate void ImportDelegate();
        public event ImportDelegate UserImport;

        /// <summary>
        /// Lets EnableControls and DisableControls re-post themselves to the UI thread.
        /// </summary>
        private delegate void ControlsDelegate();
        #endregion


        protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportForm));
			this.m_TreeView = new System.Windows.Forms.TreeView();
			this.m_Icons = new System.Windows.Forms.ImageList(this.components);
			this.buttonImport = new System.Windows.Forms.Button();
			this.buttonRefresh = new System.Windows.Forms.Button();
			this.buttonClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_TreeView
			// 
			this.m_TreeView.AccessibleDescription = null;
			this.m_TreeView.AccessibleName = null;
			resources.ApplyResources(this.m_TreeView, "m_TreeView");
			this.m_TreeView.BackgroundImage = null;
			this.m_TreeView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.m_TreeView.CheckBoxes = true;
			this.m_TreeView.Font = null;
			this.m_TreeView.ImageList = this.m_Icons;
			this.m_TreeView.Name = "m_TreeView";
			this.m_TreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.m_TreeView_AfterCheck);
			this.m_TreeView.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.m_TreeView_BeforeCollapse);
			// 
			// m_Icons
			// 
			this.m_Icons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_Icons.ImageStream")));
			this.m_Icons.TransparentColor = System.Drawing.Color.Transparent;
			this.m_Icons.Images.SetKeyName(0, "MobileDevice.ico");
			this.m_Icons.Images.SetKeyName(1, "Group16 x 16.ico");
			this.m_Icons.Images.SetKeyName(2, "SubGroup16x16.ico");
			this.m_Icons.Images.SetKeyName(3, "Site.ico");
			this.m_Icons.Images.SetKeyName(4, "DerivedSite.ico");
			// 
			// buttonImport
			// 
			this.buttonImport.AccessibleDescription = null;
			this.buttonImport.AccessibleName = null;
			resources.ApplyResources(this.buttonImport, "buttonImport");
			this.buttonImport.BackColor = System.Drawing.Color.Transparent;
			this.buttonImport.BackgroundImage = null;
			this.buttonImport.Font = null;
			this.buttonImport.Name = "buttonImport";
			this.buttonImport.UseVisualStyleBackColor = false;
			this.buttonImport.Click += new System.EventHandler(this.buttonImport_Click);
			// 
			// buttonRefresh
			// 
			this.buttonRefresh.AccessibleDescription = null;
			this.buttonRefresh.AccessibleName = null;
			resources.ApplyResources(this.buttonRefresh, "buttonRefresh");
			this.buttonRefresh.BackColor = System.Drawing.Color.Transparent;
			this.buttonRefresh.BackgroundImage = null;
			this.buttonRefresh.Font = null;
			this.buttonRefresh.Name = "buttonRefresh";
			this.buttonRefresh.UseVisualStyleBackColor = false;
			this.buttonRefresh.Click += new System.EventHandler(this.buttonRefresh_Click);
			// 
			// buttonClose
			// 
			this.buttonClose.AccessibleDescription = null;
			this.buttonClose.AccessibleName = null;
			resources.ApplyResources(this.buttonClose, "buttonClose");
			this.buttonClose.BackColor = System.Drawing.Color.Transparent;
			this.buttonClose.BackgroundImage = null;
			this.buttonClose.Font = null;
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.UseVisualStyleBackColor = false;
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// ImportForm
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImage = null;
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.buttonRefresh);
			this.Controls.Add(this.buttonImport);
			this.Controls.Add(this.m_TreeView);
			this.DoubleBuffered = true;
			this.Font = null;
			this.Name = "ImportForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ImportForm_FormClosing);
			this.ResumeLayout(false);
		}

		public ImportForm()
		{
			
			InitializeComponent();
		}

		#region Public Attributes & Properties
		public TreeView TreeView
		{
			get { return m_TreeView; }
			set { m_TreeView = value; }
		}
		#endregion

		#region Public Methods
		public void EnableControls()
		{
			if (this.InvokeRequired)
			{
				BeginInvoke(new ControlsDelegate(EnableControls));
				return;
			}
			Enabled = true;
		}

		public void DisableControls()
		{
			if (this.InvokeRequired)
			{
				BeginInvoke(new ControlsDelegate(DisableControls));
				return;
			}
			Enabled = false;
		}
		#endregion

		#region Event Handlers
		
	
		/// <summary>
		/// Cancels every collapse, so the tree stays fully expanded.
		/// </summary>
		private void m_TreeView_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
		{
			e.Cancel = true;
		}

		private void m_TreeView_AfterCheck(object sender, TreeViewEventArgs e)
		{
			// Setting Checked in code raises AfterCheck with action Unknown, so this filter keeps
			// the cascade below from re-entering itself.
			if (e.Action == TreeViewAction.ByMouse ||
				e.Action == TreeViewAction.ByKeyboard)
			{
				TreeNode node = e.Node;
				foreach (TreeNode n in node.Nodes)
				{
					n.Checked = node.Checked;
					RecurseTreeAndCheck(n);
				}
				if (!node.Checked)
				{
					RecurseParentsAndUncheck(node);
				}

				// Expects the form's Tag to hold the host's list of nodes to scan for a checked
				// Configuration.
				foreach (TreeNode n in this.Tag as List<TreeNode>)
				{
					PWObject pwObj = n.Tag as PWObject;
					if (n.Checked && pwObj.DataObjectType == ObjectType.Configuration)
					{
						m_SiteSelected = true;
					}
				}

				if (m_SiteSelected)
				{
					buttonImport.Enabled = true;
				}
				else
				{
					buttonImport.Enabled = false;
				}
				m_SiteSelected = false;
			}
		}

		/// <summary>
		/// Walks upward, clearing each parent, and stops at a root or at the tree's TopNode.
		/// </summary>
		private void RecurseParentsAndUncheck(TreeNode a_Node)
		{
			if (a_Node != a_Node.TreeView.TopNode &&
				a_Node.Parent != null)
			{
				a_Node.Parent.Checked = false;
				RecurseParentsAndUncheck(a_Node.Parent);
			}
		}
		/// <summary>
		/// Copies a_Node's state to its children only when a_Node is a Folder or
		/// ConfigurationFolder, so nodes under other types keep their own state.
		/// </summary>
		private void RecurseTreeAndCheck(TreeNode a_Node)
		{
			foreach (TreeNode n in a_Node.Nodes)
			{
				PWObject pwObj = (PWObject)a_Node.Tag;
				if (pwObj.DataObjectType == ObjectType.Folder ||
					pwObj.DataObjectType == ObjectType.ConfigurationFolder)
				{
					n.Checked = a_Node.Checked;
					RecurseTreeAndCheck(n);
				}
			}
			PWObject p = a_Node.Tag as PWObject;
			if (p.DataObjectType == ObjectType.Configuration && a_Node.Checked)
			{
				m_SiteSelected = true;
			}
		}

		private void buttonClose_Click(object sender, EventArgs e)
		{
			Close();
		}
		private void buttonImport_Click(object sender, EventArgs e)
		{
            if (UserImport != null)
            {
                UserImport();
            }
		}

		private void buttonRefresh_Click(object sender, EventArgs e)
		{
            if (UserRefresh != null)
            {
                UserRefresh();
            }
			// A refresh rebuilds the selection, so Import stays off until the user checks a
			// Configuration again.
			buttonImport.Enabled = false;


		}

        private void ImportForm_FormClosing(object sender, FormClosingEventArgs e)
        {
        }
		#endregion
	}
}
