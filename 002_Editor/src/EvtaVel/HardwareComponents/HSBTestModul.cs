/*
 * Defines a high-speed bus test module with three analog inputs (value indexes 0-2, range 0 to
 * 1023 in 1024 steps) and no terminal names or descriptions. GetPA takes the base parameter array
 * and writes the shifted version into word 1 and one fixed constant into words 19 to 21.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.Serialization;

using ProgrammSpace;
using EvtaVel;

namespace HardwareSpace
{
	// ----------------------------
	// HSBTestModul
	// ----------------------------
	[Serializable]
	public class HSBTestModul : Modul, ISerializable, IModul
	{

		public const int T1_PA_FaktorU1 = 19;
		public const int T1_PA_FaktorU2 = 20;
		public const int T1_PA_FaktorU3 = 21;

		public const ushort Gruppe = 1; // Hartwarenummer
		public const int Version = 0; // Versionsnummer

		// Eigenschaften
		#region Eigenschaften

		public override ushort GetGruppe()
		{
			return Gruppe;
		}

		public override ushort GetVersion()
		{
			return Version;
		}

		public override ushort[] GetPA(ushort ModulKonfigIndex)
		{
			ushort[] PA = GetPA();

			// Konstanten
			PA[1] = (ushort)(GetVersion() << 3);

			// All three factor slots, 19, 20 and 21, get the same value; the other words stay as
			// the base returned them.
			PA[T1_PA_FaktorU1] = PA[T1_PA_FaktorU2] = PA[T1_PA_FaktorU3] = 0x13FA;

			return PA;
		}

		public BUS Bus
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get { return BUS.HighSpeedBUS; }
		}

		/// <summary>
		/// Reads are counted as 4 and writes as 1, against 5 and 0 for the CPU on the low-speed
		/// bus.
		/// </summary>
		public float LeseBusZeit
		{
			get { return 4f; }
		}

		public float SchreibBusZeit
		{
			get { return 1f; }
		}

		public int ID
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get { return pID; }
		}


		#endregion

		// Konstruktion, (De)SeriaLISatraIon
		#region Konstruktion, (De)Serialisation

		// public, damit AddModul das aufrufen kann
		public HSBTestModul(int id)
			: base("HSBTestModul", 6, id)
		{
			// The second argument is the value index, so the inputs occupy indexes 0, 1 and 2.
			Nodes.Add(new AnalogEingang("Analog1", 0, 0, new CEinheit(""), this, new CWertebereich(0, 1023, 1024)));
			Nodes.Add(new AnalogEingang("Analog2", 1, 0, new CEinheit(""), this, new CWertebereich(0, 1023, 1024)));
			Nodes.Add(new AnalogEingang("Analog3", 2, 0, new CEinheit(""), this, new CWertebereich(0, 1023, 1024)));

			// Beschreibung
			description = Form1.res.GetString("Test Modul für HSB.");
		}

		// public wg. Serialisatrion
		public HSBTestModul(SerializationInfo i, StreamingContext context)
			: base(i, context)
		{
		}

		#endregion

		/// <summary>
		/// Every index gives a null terminal name and an empty description.
		/// </summary>
		public override string GetKlemmenNamen(int WertIndex)
		{
			return null;
		}

		public override string GetKlemmenBeschreibung(int WertIndex)
		{
			return "";
		}
		#region IModul Members

		void IModul.Expand()
		{
			Expand();
		}

		string IModul.Name
		{
			get { return Name; }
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
