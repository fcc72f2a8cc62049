/*
 * Extends the CPU with twenty scaled channels under an extra tree node added after the inherited
 * children: ten inputs at value indexes 20-29, ten outputs at 30-39, and a latch output at 19. Its
 * configuration block continues after the base's three words, with min/max floats and a decimals
 * word per channel, 103 words in all. GetModulKonfig writes this block after the base fills words
 * 0-2. GetCCEasyTexte builds a 20 by 125 word text image, and InitKonfig restores the base
 * settings before giving every channel the configuration and the text position past the counted
 * header texts. The minimum firmware is raised to at least 2.0.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.Serialization;

using ProgrammSpace;
using EvtaVel;

namespace HardwareSpace
{
	// ---------------------------------------
	// CPU
	// ---------------------------------------
	[Serializable]
	public class CPU_CCEasy : CPU, ISerializable, ICPU, IModul
	{
		// Index in Konfigurationsarray und PA!
		public const ushort T0_MK_CCEASYEING_SKALIERUNGEN = CPU.LAENGE_EINSTELLUNGEN; // + n;
		/// <summary>
		/// Each channel takes four words, two for the min float and two for the max. Inputs
		/// therefore span 3-42, outputs 43-82, input decimals 83-92 and output decimals 93-102,
		/// which makes LAENGE_EINSTELLUNGEN 103.
		/// </summary>
		public const ushort T0_MK_CCEASYAUSG_SKALIERUNGEN = T0_MK_CCEASYEING_SKALIERUNGEN + (4 * 10 /* Floats */);
		public const ushort T0_MK_CCEASYEING_DECIMALS = T0_MK_CCEASYAUSG_SKALIERUNGEN + (4 * 10 /* Floats */);
		public const ushort T0_MK_CCEASYAUSG_DECIMALS = T0_MK_CCEASYEING_DECIMALS + 10;

		// Konfigurations-Länge
		new public const int LAENGE_EINSTELLUNGEN = T0_MK_CCEASYAUSG_DECIMALS + 10;

		// PA
		new public const ushort T0_PA_ENDADRESSE = 121;

		/// <summary>
		/// CPU.GetPA calls the overridden GetVersion, so word 1 becomes 512 &lt;&lt; 3 = 4096.
		/// </summary>
		new public const ushort Version = 512;


		// Eigenschaften
		#region Eigenschaften
		public override ushort GetVersion()
		{
			return Version;
		}

		public override int GetPALength()
		{
			return T0_PA_ENDADRESSE;
		}

		public override int GetModulKonfigLength()
		{
			return LAENGE_EINSTELLUNGEN;
		}

		#endregion
		// Konstruktion, (De)SeriaLISatraIon
		#region Konstruktion, (De)Serialisation

		// public, damit AddModul das aufrufen kann
		public CPU_CCEasy(int id)
			: base(id)
		{
			// Added last, so this node sits at top-level position 9, after the system sub-node,
			// and the inherited position-based lookups still hold.
			KnotenItem dce = new KnotenItem("GSM Data Center", 2);

			// The channels that follow use consecutive value indexes, which GetModulKonfig,
			// GetCCEasyTexte and InitKonfig reach as 20 + i and 30 + i.
			dce.Nodes.Add(new DigitalAusgang(Form1.res.GetString("CCEasyLatch"), 19,
				 8, this, Color.Gold, Color.LightGray));

			dce.Nodes.Add(new CCEasyEingang(Form1.res.GetString("CCEasyeingang") + "1", 20,
				 9, new CEinheit(""), this,
				new CWertebereich(0, 100, 10000)));

			dce.Nodes.Add(new CCEasyEingang(Form1.res.GetString("CCEasyeingang") + "2", 21,
				 9, new CEinheit(""), this,
				new CWertebereich(0, 100, 10000)));

			dce.Nodes.Add(new CCEasyEingang(Form1.res.GetString("CCEasyeingang") + "3", 22,
				 9, new CEinheit(""), this,
				new CWertebereich(0, 100, 10000)));

			dce.Nodes.Add(new CCEasyEingang(Form1.res.GetString("CCEasyeingang") + "4", 23,
				 9, new CEinheit(""), this,
				new CWertebereich(0, 100, 10000)));


			dce.Nodes.Add(new CCEasyEingang(Form1.res.GetString("CCEasyeingang") + "5", 24,
				 9, new CEinheit(""), this,
				new CWertebereich(0, 100, 10000)));

			dce.Nodes.Add(new CCEasyEingang(Form1.res.GetString("CCEasyeingang") + "6", 25,
				 9, new CEinheit(""), this,
				new CWertebereich(0, 100, 10000)));

			dce.Nodes.Add(new CCEasyEingang(Form1.res.GetString("CCEasyeingang") + "7", 26,
				 9, new CEinheit(""), this,
				new CWertebereich(0, 100, 10000)));

			dce.Nodes.Add(new CCEasyEingang(Form1.res.GetString("CCEasyeingang") + "8", 27,
				 9, new CEinheit(""), this,
				new CWertebereich(0, 100, 10000)));

			dce.Nodes.Add(new CCEasyEingang(Form1.res.GetString("CCEasyeingang") + "9", 28,
				 9, new CEinheit(""), this,
				new CWertebereich(0, 100, 10000)));

			dce.Nodes.Add(new CCEasyEingang(Form1.res.GetString("CCEasyeingang") + "10", 29,
				 9, new CEinheit(""), this,
				new CWertebereich(0, 100, 10000)));


			dce.Nodes.Add(
				 new CCEasyAusgang(Form1.res.GetString("CCEasyausgang") + "1", 30,
					 8, new CEinheit(""), this,
					new CWertebereich(0, 100, 10000)));

			dce.Nodes.Add(
				 new CCEasyAusgang(Form1.res.GetString("CCEasyausgang") + "2", 31,
					 8, new CEinheit(""), this,
					new CWertebereich(0, 100, 10000)));

			dce.Nodes.Add(
				 new CCEasyAusgang(Form1.res.GetString("CCEasyausgang") + "3", 32,
					 8, new CEinheit(""), this,
					new CWertebereich(0, 100, 10000)));

			dce.Nodes.Add(
				 new CCEasyAusgang(Form1.res.GetString("CCEasyausgang") + "4", 33,
					 8, new CEinheit(""), this,
					new CWertebereich(0, 100, 10000)));

			dce.Nodes.Add(
				 new CCEasyAusgang(Form1.res.GetString("CCEasyausgang") + "5", 34,
					 8, new CEinheit(""), this,
					new CWertebereich(0, 100, 10000)));

			dce.Nodes.Add(
				 new CCEasyAusgang(Form1.res.GetString("CCEasyausgang") + "6", 35,
					 8, new CEinheit(""), this,
					new CWertebereich(0, 100, 10000)));

			dce.Nodes.Add(
				 new CCEasyAusgang(Form1.res.GetString("CCEasyausgang") + "7", 36,
					 8, new CEinheit(""), this,
					new CWertebereich(0, 100, 10000)));

			dce.Nodes.Add(
				 new CCEasyAusgang(Form1.res.GetString("CCEasyausgang") + "8", 37,
					 8, new CEinheit(""), this,
					new CWertebereich(0, 100, 10000)));

			dce.Nodes.Add(
				 new CCEasyAusgang(Form1.res.GetString("CCEasyausgang") + "9", 38,
					 8, new CEinheit(""), this,
					new CWertebereich(0, 100, 10000)));

			dce.Nodes.Add(
				 new CCEasyAusgang(Form1.res.GetString("CCEasyausgang") + "10", 39,
					 8, new CEinheit(""), this,
					new CWertebereich(0, 100, 10000)));

			Nodes.Add(dce);
		}

		// public wg. Serialisatrion
		public CPU_CCEasy(SerializationInfo i, StreamingContext context)
			: base(i, context)
		{
		}

		#endregion
		#region Konfigurationsverwaltung und Zugriff auf Operanden



		public override ushort[] GetModulKonfig()
		{
			ushort[] config = base.GetModulKonfig();

			// Analogeingänge
			WertItem it;
			// For channel i, input min goes to 3 + 4i and max to 5 + 4i, while output scaling goes
			// to 43 + 4i and 45 + 4i. For example, i = 2 writes input min at 11-12, max at 13-14
			// and decimals at 85. Channels whose item is missing or of another type keep the words
			// the base returned.
			for (int i = 0; i < 10; i++)
			{
				it = FindWertItem(20 + i) as CCEasyEingang;
				if (it != null)
				{
					// Skalierungen
					CWertebereich wb = (it as CCEasyEingang).operand.wertebereich;
					Helpers.Copy(Helpers.ToWordArray(wb.min.ToStdFloat(), false), ref config, (uint)(T0_MK_CCEASYEING_SKALIERUNGEN + 4 * i), 2);

					// Skalierungen
					wb = (it as CCEasyEingang).operand.wertebereich;
					Helpers.Copy(Helpers.ToWordArray(wb.max.ToStdFloat(), false), ref config, (uint)(T0_MK_CCEASYEING_SKALIERUNGEN + 4 * i + 2), 2);

					config[T0_MK_CCEASYEING_DECIMALS + i] = (ushort)(it as ICCEasyIO).decimals;
				}

				it = FindWertItem(30 + i) as CCEasyAusgang;
				if (it != null)
				{
					// Skalierungen
					CWertebereich wb = (it as CCEasyAusgang).eingangsWertebereich;
					Helpers.Copy(Helpers.ToWordArray(wb.min.ToStdFloat(), false), ref config, (uint)(T0_MK_CCEASYAUSG_SKALIERUNGEN + 4 * i), 2);

					wb = (it as CCEasyAusgang).eingangsWertebereich;
					Helpers.Copy(Helpers.ToWordArray(wb.max.ToStdFloat(), false), ref config, (uint)(T0_MK_CCEASYAUSG_SKALIERUNGEN + 4 * i + 2), 2);

					config[T0_MK_CCEASYAUSG_DECIMALS + i] = (ushort)(it as ICCEasyIO).decimals;

				}
			}

			// Compares each of the twenty channel names (indexes 20-39) with every earlier one,
			// skipping names that start with a space. Only the later item of a duplicate pair is
			// reported, once, and the configuration is still returned.
			for (int i = 1; i < 20; i++)
			{
				// auf Eindeutigkeit prüfen.
				string name = (FindWertItem(20 + i) as ICCEasyIO).IOName;
				if (name[0] != ' ')
					for (int j = 0; j < i; j++)
						if (name == (FindWertItem(20 + j) as ICCEasyIO).IOName)
						{
							string err = String.Format(Form1.res.GetString("txt401").Replace(@"\n", "\n"), name);
							GetProjekt().AddError(new CMakeError(err, true, TreeView, this, FindWertItem(20 + i)));
							break;
						}
			}

			return config;
		}

		public ushort[] GetCCEasyTexte()
		{
			// Holds twenty blocks of 125 words: input i goes in block i and output i in block 10 +
			// i, so output 3 starts at word 1625. Blocks without a matching item stay zero.
			ushort[] tx = new ushort[2500];

			WertItem it;
			for (int i = 0; i < 10; i++)
			{
				it = FindWertItem(20 + i);
				if (it is CCEasyEingang)
				{
					ushort[] dlTexte = (it as CCEasyEingang).GetCCEasyDLText();
					// Word 0 of each block is overwritten with its block number, since
					// ushort.MinValue is 0.
					dlTexte[(int)ushort.MinValue] = (ushort)i;
					dlTexte.CopyTo(tx, i * 125);
				}

				it = FindWertItem(30 + i);
				if (it is CCEasyAusgang)
				{
					ushort[] dlTexte = (it as CCEasyAusgang).GetCCEasyDLText();
					dlTexte[(int)ushort.MinValue] = (ushort)(10 + i);
					dlTexte.CopyTo(tx, (10 + i) * 125);
				}
			}

			// CCEasy-Format: 10 Analogeingaenge, 10 Analogausgaenge

			return tx;
		}

		public override bool InitKonfig(ushort[] konfig, int konfigIndex, ushort[] dlTexte, int dlTextIndex)
		{
			// The base restores input modes and modem settings first and always returns true.
			base.InitKonfig(konfig, konfigIndex, dlTexte, dlTextIndex);

			// Skips a 251-word header plus 125 words per counted text. For example, counts 2, 1,
			// 3, 0 at header positions 2, 3, 4, 6 give 251 + 125 × 6 = 1001.
			int dlTextPtr = 251 /* CCEasy-Format */
				 + 125 * (dlTexte[(int)DLTexteIndexe.Index_AnzahlSystemTexte] + dlTexte[(int)DLTexteIndexe.Index_AnzahlMMCTexte] + dlTexte[(int)DLTexteIndexe.Index_AnzahlProjektTexte] + dlTexte[(int)DLTexteIndexe.Index_AnzahlSMSTexte]);

			// Every channel receives the same konfigIndex and dlTextPtr. A missing channel returns
			// false at once, and channels before it stay initialized.
			for (int i = 0; i < 20; i++)
			{
				ICCEasyIO it = FindWertItem(20 + i) as ICCEasyIO;
				if (it == null)
					return false;

				it.InitKonfig(konfig, konfigIndex, dlTexte, dlTextPtr);
			}

			return true;
		}

		public override void GetMinimalFirmwareVersion(out uint hauptVersion, out uint subVersion)
		{
			// A base requirement of 2 or higher is kept as it is; anything lower becomes 2.0.
			base.GetMinimalFirmwareVersion(out hauptVersion, out subVersion);
			if (hauptVersion < 2)
			{
				hauptVersion = 2;
				subVersion = 0;
			}
		}

		#endregion

		#region IModul Members

		/// <summary>
		/// Re-declaring IModul remaps its members; Expand and Remove still resolve to the explicit
		/// implementations inherited from CPU.
		/// </summary>
		string IModul.Name
		{
			get
			{
				return base.Name;
			}
		}

		int IModul.Index
		{
			get
			{
				return base.Index;
			}
		}

		TreeNodeCollection IModul.Nodes
		{
			get
			{
				return Nodes;
			}
		}
		#endregion
	}
}
