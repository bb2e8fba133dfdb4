// Stand-in for Valmebex.CommonStuff's progress window: a progress bar and a caption, safe to drive from worker threads.
using System.Drawing;
using System.Windows.Forms;

namespace Valmebex.CommonStuff
{
	public class ValmebexProgressForm : Form
	{
		private ProgressBar m_ProgressBar = new ProgressBar();
		private Label m_Caption = new Label();

		public ValmebexProgressForm()
		{
			m_Caption.Dock = DockStyle.Top;
			m_ProgressBar.Dock = DockStyle.Bottom;
			Controls.Add(m_ProgressBar);
			Controls.Add(m_Caption);
			ClientSize = new Size(320, 60);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			ControlBox = false;
			ShowInTaskbar = false;
		}

		public int MaxItems
		{
			set { Run(delegate { m_ProgressBar.Maximum = value; }); }
		}

		public int Value
		{
			set { Run(delegate { m_ProgressBar.Value = value; }); }
		}

		public string Caption
		{
			set { Run(delegate { m_Caption.Text = value; }); }
		}

		public void Increment()
		{
			Run(delegate { m_ProgressBar.Increment(1); });
		}

		public void CloseEx()
		{
			Run(Close);
		}

		public DialogResult ShowDialogEx(IWin32Window a_Owner)
		{
			return ShowDialog(a_Owner);
		}

		private void Run(MethodInvoker a_Action)
		{
			if (InvokeRequired)
			{
				BeginInvoke(a_Action);
			}
			else
			{
				a_Action();
			}
		}
	}
}
