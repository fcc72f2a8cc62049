using System;
using System.Runtime.Serialization;
using System.Windows.Forms;
using EvtaVel;

namespace ProgrammSpace
{
	/// <summary>
	/// Merker: eine benannte Variable mit ihrem Platz (WertIndex) im Merkerfeld der CPU, digital oder Float, evtl. remanent (Haftmerker)
	/// </summary>
	[Serializable]
	public class Merker : Operand, ISerializable
	{
		/// <summary>
		/// welche Parameteranzeigen Merkerwerte zeigen
		/// </summary>
		public enum AktualisierungsOptionen {Wert, In, Out, Both}

		public class NoMoreMerkerException : Exception
		{
			public NoMoreMerkerException() : base("Es sind keine freien Merker mehr vorhanden.") {}
		}

		public int MerkerNr;
		public Merker MerkerOriginal;
		public bool Digital = true;
		public bool ExplicitFloat;
		public bool Haftmerker;
		public uint HaftmerkerWert;
		public bool Initialisiert;
		public bool LokalerMerker;
		public bool MerfachBeschrieben;
		public Operator enthaltenderOperator;

		public Merker(int merkerNr) : base("", Art.Merker)
		{
			MerkerNr = merkerNr;
			IsEditierbar = true;
		}

		public Merker(SerializationInfo i, StreamingContext context) : base(i, context)
		{
			MerkerNr = i.GetInt32("MerkerNr");
			Digital = i.GetBoolean("Digital");
			ExplicitFloat = i.GetBoolean("ExplicitFloat");
			Haftmerker = i.GetBoolean("Haftmerker");
			HaftmerkerWert = i.GetUInt32("HaftmerkerWert");
			LokalerMerker = i.GetBoolean("Lokal");
			IsEditierbar = true;
		}

		public override void GetObjectData(SerializationInfo si, StreamingContext c)
		{
			base.GetObjectData(si, c);
			si.AddValue("MerkerNr", MerkerNr);
			si.AddValue("Digital", Digital);
			si.AddValue("ExplicitFloat", ExplicitFloat);
			si.AddValue("Haftmerker", Haftmerker);
			si.AddValue("HaftmerkerWert", HaftmerkerWert);
			si.AddValue("Lokal", LokalerMerker);
		}

		/// <summary>
		/// übernimmt Name und Eigenschaften von m (m wird das Original dieser Kopie)
		/// </summary>
		public void Copy(Merker m)
		{
			DefaultName = sName = m.Name;
			Digital = m.Digital;
			ExplicitFloat = m.ExplicitFloat;
			Haftmerker = m.Haftmerker;
			HaftmerkerWert = m.HaftmerkerWert;
			LokalerMerker = m.LokalerMerker;
			MerkerOriginal = m;
		}

		/// <summary>
		/// gibt dem Merker einen im Projekt noch nicht vergebenen Namen "M(Nr)"
		/// </summary>
		public void SetStandardName(IProjekt projekt)
		{
			int nr = MerkerNr;
			do
				DefaultName = sName = "M" + nr++;
			while (projekt.IsMerkerNameVergeben(sName, this, !LokalerMerker));
		}

		public override ushort[] Make()
		{
			ushort[] ret = base.Make();
			ret[1] = WertIndex;
			return ret;
		}

		public override bool AfterLabelEdit(NodeLabelEditEventArgs e)
		{
			string name = e.Label.Trim();
			if (name.Length == 0)
				return false;
			if (projekt != null && projekt.IsMerkerNameVergeben(name, this, !LokalerMerker))
			{
				MessageBox.Show(Form1.form, string.Format(Form1.res.GetString("txt286").Replace("\\n", "\n"), name), Form1.res.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}
			OnBeforeChange(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
			Name = name;
			OnChanged(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
			return true;
		}

		/// <summary>
		/// ein nicht mehr benutzter Merker wird aus dem Projekt entfernt
		/// </summary>
		public override void Dispose(IProjekt projekt)
		{
			if (projekt != null)
				projekt.RemoveMerker(this);
			base.Dispose(projekt);
		}
	}
}
