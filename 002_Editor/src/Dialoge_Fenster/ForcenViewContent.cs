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
				AddForced(operand);
			Ziele();
		}

		/// <summary>
		/// forct den Operanden (einmal, auch wenn Hardware- und Programmbaum ihn melden): sein ForcenControl gibt
		/// den Wert vor, den der Programmzyklus nicht überschreibt
		/// </summary>
		public void AddForced(Operand operand)
		{
			foreach (ForcenControl vorhanden in Controls)
				if (vorhanden.operand == operand)
					return;
			operand.Forcen();
			ForcenControl control = new ForcenControl(operand);
			control.Dock = DockStyle.Top;
			control.OnValueChanged += WertÜbernehmen;
			control.OnValueChanged += delegate { Form1.form.ForcenSenden(); };
			Controls.Add(control);
			control.SetWidth(ClientSize.Width);
			Ziele();
		}

		protected override void OnResize(System.EventArgs e)
		{
			base.OnResize(e);
			foreach (ForcenControl control in Controls)
				control.SetWidth(ClientSize.Width);
		}

		/// <summary>
		/// trägt die geforcten Ein-/Ausgänge und Merker in Abarbeitung.Geforct ein und setzt ihre Werte
		/// </summary>
		public void Ziele()
		{
			Abarbeitung.Geforct.Clear();
			foreach (ForcenControl control in Controls)
			{
				HardwareOperand hardware = control.operand as HardwareOperand;
				if (hardware != null)
					Abarbeitung.Geforct.Add(hardware.modul.PAIndex + hardware.WertIndex);
				else if (control.operand is Merker)
					Abarbeitung.Geforct.Add(0x10000 | control.operand.WertIndex);
				WertÜbernehmen(control);
			}
			Form1.form.ForcenSenden();
		}

		private void WertÜbernehmen(object sender)
		{
			ForcenControl control = (ForcenControl)sender;
			if (control.operand is Merker)
				Abarbeitung.Merker[control.operand.WertIndex] = control.Value.ToStdFloat();
			control.operand.SetWert(new GFloat(control.Value.ToStdFloat(), control.operand.Wert.Einheit));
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
			Ziele();
		}
	}
}
