using System.Collections;
using System.Windows.Forms;
using EvtaVel.Controls;
using ProgrammSpace;
using WeifenLuo.WinFormsUI.Docking;

namespace EvtaVel
{
	/// <summary>
	/// die geforcten Operanden, je einer mit seinem ForcenControl
	/// </summary>
	public class ForcenViewContent : DockContent
	{
		public ForcenViewContent()
		{
			AutoScroll = true;
			Text = Form1.res.GetString("txtForce");
			HideOnClose = true;
			ShowHint = DockState.DockRight;
		}

		/// <summary>
		/// zeigt genau die Operanden der Liste
		/// </summary>
		public void FromArray(ArrayList forcedList)
		{
			while (Controls.Count > 0)
				Controls[0].Dispose();
			foreach (Operand operand in forcedList)
			{
				operand.Forcen();
				ForcenControl control = new ForcenControl(operand);
				control.Dock = DockStyle.Top;
				Controls.Add(control);
			}
		}

		/// <summary>
		/// beendet das Forcen des Operanden und entfernt sein Control
		/// </summary>
		public void RemoveForced(Operand operand)
		{
			foreach (ForcenControl control in Controls)
				if (control.operand == operand)
				{
					control.Dispose();
					break;
				}
			operand.ForcenAus();
		}
	}
}
