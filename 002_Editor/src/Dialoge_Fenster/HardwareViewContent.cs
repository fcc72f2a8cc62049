/*
 * Dockable tool window titled Hardware that hosts a single HardwareView; it docks left by default,
 * can dock on any side and hides instead of closing.
 */
#region Using directives

using System.Drawing;
using HardwareSpace;
using System.Windows.Forms;
using System.ComponentModel;
using WeifenLuo.WinFormsUI.Docking;

#endregion

namespace EvtaVel
{
	public class HardwareViewContent : DockContent
	{
		private System.ComponentModel.IContainer components;

		public HardwareViewContent()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}
		public HardwareViewContent(IProjekt projekt):this()
		{
			this.SetView(projekt.GetHardwareView());
		}
		public void SetView(HardwareView hardwareView)
		{
			// Each existing child is removed and disposed except the incoming view, so setting the
			// same view again keeps it alive.
			while (Controls.Count > 0)
			{
				Control c = Controls[0];
				Controls.Remove(c);
				if (c != hardwareView)
					c.Dispose();
			}
			hardwareView.ImageIndex=-1;
			hardwareView.SelectedImageIndex=-1;
			Controls.Add(hardwareView);
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// HardwareViewContent
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			this.Text = "Hardware";
			this.Width = 220;
			this.BackgroundImage = null;
			this.CloseButton=false;
			this.ControlBox=false;
			this.DockAreas=((WeifenLuo.WinFormsUI.Docking.DockAreas)((((WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft 
				| WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight) 
				| WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop) 
				| WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom)));
			this.Font = null;
			this.ForeColor = System.Drawing.SystemColors.ControlText;
			this.FormBorderStyle=System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.HideOnClose=true;
			this.Name = "HardwareViewContent";
			this.ShowHint=WeifenLuo.WinFormsUI.Docking.DockState.DockLeft;
			this.ResumeLayout(false);

		}
		#endregion
	}
}
