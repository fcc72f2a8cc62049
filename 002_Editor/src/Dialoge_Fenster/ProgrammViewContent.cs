using System.Windows.Forms;
using ProgrammSpace;
using WeifenLuo.WinFormsUI.Docking;

namespace EvtaVel
{
	/// <summary>
	/// Dokumentfenster eines Programmteils (Hauptprogramm oder Macro)
	/// </summary>
	public class ProgrammViewContent : DockContent
	{
		public IProgrammTeil ProgrammTeil;

		public ProgrammViewContent(IProgrammTeil programmTeil)
		{
			ProgrammTeil = programmTeil;
			Control view = (Control)programmTeil;
			view.Dock = DockStyle.Fill;
			Controls.Add(view);
			Text = programmTeil.Name;
			DockAreas = DockAreas.Document;
			ShowHint = DockState.Document;
		}

		/// <summary>
		/// der Programmteil des aktiven Dokuments im Hauptfenster, sonst null
		/// </summary>
		public static IProgrammTeil GetAktivenProgrammteil()
		{
			ProgrammViewContent aktiv = Form1.form == null ? null : Form1.form.dockPanel1.ActiveDocument as ProgrammViewContent;
			return aktiv == null ? null : aktiv.ProgrammTeil;
		}
	}
}
