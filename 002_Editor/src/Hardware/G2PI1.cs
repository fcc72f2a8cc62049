/*
 * Models a three-phase voltage module with six inputs: Ud, Asy, phase voltages U1 to U3 and a
 * phase-sequence flag. It writes fixed parameter factors and a fixed config word, so it has no
 * user-selectable state beyond what the base class keeps. Because the deserialization constructor
 * sets nothing, the flag's tooltip is set again in Deserialisierung.
 */
namespace HardwareSpace
{
	using HardwareSpace;
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Runtime.Serialization;
	using ProgrammSpace;
	using EvtaVel;

	[Serializable]
	public class G2PI : Modul, ISerializable, IModul
	{
		public new const ushort Gruppe = 9;
		public new const int Version = 1;
		public const int T9_PA_FAKTOR_STERN = 20;
		public const int T9_PA_FAKTOR_DREIECK = 21;

		#region IModul Members

		public new BUS Bus
		{
			get { return BUS.LowSpeedBUS; }
		}
	
		public new float LeseBusZeit
		{
			get { return 5.1365f; }
		}
	
		public new float SchreibBusZeit
		{
			get { return 0.0f; }
		}
		public new int ID
		{
			get { return pID; }
		}
		#endregion
		/// <summary>
		/// Gruppe: G2PI
		/// </summary>
		public override ushort GetGruppe()
		{
			return G2PI.Gruppe;
		}
		/// <summary>
		/// Version: 1
		/// </summary>
		public override ushort GetVersion()
		{
			return G2PI.Version;
		}

		/// <summary>
		/// Word 1 holds the version shifted left by 3, so version 1 gives 8. The two factor words
		/// are constants.
		/// </summary>
		public override ushort[] GetPA(ushort ModulKonfigIndex)
		{
			ushort[] wert = GetPA();
			wert[1] = (ushort)(GetVersion() << 3);
			wert[T9_PA_FAKTOR_STERN] = 4733;
			wert[T9_PA_FAKTOR_DREIECK] = 4858;
			return wert;
		}


		/// <summary>
		/// The inputs are added in the fixed order 0 to 5, and the flag at index 5 is the one that
		/// gets its tooltip.
		/// </summary>
		public G2PI(int id)
			: base("G2PI1", 6, id)
		{
			Nodes.Add(new AnalogEingang(Form1.res.GetString("Ud"), 0, G2PI.Gruppe, new CEinheit("V"), this, new CWertebereich(0.0, 520.0, 208U)));
			Nodes.Add(new AnalogEingang(Form1.res.GetString("Asy"), 1, G2PI.Gruppe, new CEinheit("%"), this, new CWertebereich(0.0, 100.0, 200U)));
			Nodes.Add(new AnalogEingang("U1", 2, G2PI.Gruppe, new CEinheit("V"), this, new CWertebereich(0.0, 300, 240U)));
			Nodes.Add(new AnalogEingang("U2", 3, G2PI.Gruppe, new CEinheit("V"), this, new CWertebereich(0.0, 300, 240U)));
			Nodes.Add(new AnalogEingang("U3", 4, G2PI.Gruppe, new CEinheit("V"), this, new CWertebereich(0.0, 300, 240U)));
			Nodes.Add(new DigitalEingang(Form1.res.GetString("Phasenfolge"), 5, G2PI.Gruppe, this, Color.Green, Color.LightGray));
			description = Form1.res.GetString("txt49");
			// Turns the escaped "\n" sequences from the resource text into real line breaks.
			description = description.Replace(@"\n", "\n");
			Nodes[5].ToolTipText = Form1.res.GetString("txt375");
		}
		public G2PI(SerializationInfo i, StreamingContext context)
			: base(i, context)
		{
		}

		public override void Deserialisierung()
		{
			base.Deserialisierung();
			// Restores the flag's tooltip after the base deserialization, since the
			// deserialization constructor does not set it.
			Nodes[5].ToolTipText = Form1.res.GetString("txt375");
		}

		/// <summary>
		/// Word 0 of the module config is always 296, and the other words come from the base.
		/// </summary>
		public override ushort[] GetModulKonfig()
		{
			ushort[] wert = base.GetModulKonfig();
			wert[0] = 296;
			return wert;
		}

		public override string GetKlemmenNamen(int WertIndex)
		{
			return "L1, L2, L3, [N]";
		}

		public override string GetKlemmenBeschreibung(int WertIndex)
		{
			return Form1.res.GetString("txt302");
		}

		#region IModul Members

		void IModul.Expand()
		{
			Expand();
		}

		string IModul.Name
		{
			get
			{
				return Name;
			}
		}

		int IModul.Index
		{
			get { return Index; }
		}

		TreeNodeCollection IModul.Nodes
		{
			get { return Nodes; }
		}

		void IModul.Remove()
		{
			Remove();
		}

		#endregion
	}
}
