/*
 * Exception types for faults found in one sector of a file, each carrying the folder and file name
 * from DateiAusnahme plus the sector number. Messages come from Texte.Status, looked up by the
 * exception's own class name and filled in order: folder, name and sector number first, then found
 * and expected values where the type has them. Public constructors build that message themselves,
 * while the protected ones let a subclass pass its own text, which is how the derived types reuse
 * SektorAusnahme.
 */
using System;
using System.Text;
using EvtaVel.Datenlogger.Rohdaten.Dateien;

namespace EvtaVel.Datenlogger.Rohdaten.Sektoren
{
	internal class SektorAusnahme : DateiAusnahme
	{
		/// <summary>
		/// Sector number as given by the caller, exposed read-only through Nummer.
		/// </summary>
		private long nummer = default(long);

		#region Konstruktion

		public SektorAusnahme(string ordner, string name, long nummer) : this( ordner, name, nummer, (System.Exception)null ) { }
		/// <summary>
		/// The message is built before the base constructor runs, so GetMessage has to be static
		/// and can use only the arguments.
		/// </summary>
		public SektorAusnahme(string ordner, string name, long nummer, System.Exception innerException) : this( ordner, name, nummer, GetMessage( ordner, name, nummer ), innerException ) { }
		protected SektorAusnahme(string ordner, string name, long nummer, string message) : this( ordner, name, nummer, message, null ) { }
		protected SektorAusnahme(string ordner, string name, long nummer, string message, System.Exception innerException)
			: base( ordner, name, message, innerException ) { this.nummer = nummer; }

		#endregion Konstruktion

		#region Eigenschaften

		public long Nummer { get { return nummer; } }

		#endregion Eigenschaften

		#region private

		/// <summary>
		/// The resource text receives the folder as {0}, the name as {1} and the sector number as
		/// {2}.
		/// </summary>
		private static string GetMessage(string ordner, string name, long nummer)
		{ return string.Format( Texte.Status.GetString( typeof( SektorAusnahme ).Name ), ordner, name, nummer ); }

		#endregion private
	}

	internal class SektorPrüfsummeAusnahme : SektorAusnahme
	{
		/// <summary>
		/// Adds no fields; only the message resource differs, keyed by this class name.
		/// </summary>
		public SektorPrüfsummeAusnahme(string ordner, string name, long nummer)
			: base( ordner, name, nummer, string.Format( Texte.Status.GetString( typeof( SektorPrüfsummeAusnahme ).Name ), ordner, name, nummer ) ) { }
	}

	internal class SektorKennungAusnahme : SektorAusnahme
	{
		/// <summary>
		/// Found and expected identifier bytes are shown as two uppercase hex digits, so 0x5 and
		/// 0xA5 print as "05" and "A5".
		/// </summary>
		public SektorKennungAusnahme(string ordner, string name, long nummer, byte ist, byte soll)
			: base( ordner, name, nummer, string.Format( Texte.Status.GetString( typeof( SektorKennungAusnahme ).Name ), ordner, name, nummer, ist.ToString( "X2" ), soll.ToString( "X2" ) ) ) { }
	}

	internal class DatensektorZykluszählerAusnahme : SektorAusnahme
	{
		/// <summary>
		/// Found and expected cycle counter, kept so handlers can read them through Ist and Soll
		/// besides the message text.
		/// </summary>
		private uint ist = default(uint), soll = default(uint);

		#region Konstruktion

		public DatensektorZykluszählerAusnahme(string ordner, string name, long nummer, uint ist, uint soll) : this( ordner, name, nummer, ist, soll, (System.Exception)null ) { }
		public DatensektorZykluszählerAusnahme(string ordner, string name, long nummer, uint ist, uint soll, System.Exception innerException) : this( ordner, name, nummer, ist, soll, GetMessage( ordner, name, nummer, ist, soll ), innerException ) { }
		protected DatensektorZykluszählerAusnahme(string ordner, string name, long nummer, uint ist, uint soll, string message) : this( ordner, name, nummer, ist, soll, message, null ) { }
		protected DatensektorZykluszählerAusnahme(string ordner, string name, long nummer, uint ist, uint soll, string message, System.Exception innerException) : base( ordner, name, nummer, message, innerException ) { this.ist = ist; this.soll = soll; }

		#endregion Konstruktion

		#region Eigenschaften

		public uint Ist { get { return ist; } }
		public uint Soll { get { return soll; } }

		#endregion Eigenschaften

		#region private

		/// <summary>
		/// Found and expected values are formatted as decimal and follow the three sector
		/// placeholders as {3} and {4}.
		/// </summary>
		private static string GetMessage(string ordner, string name, long nummer, uint ist, uint soll)
		{ return string.Format( Texte.Status.GetString( typeof( DatensektorZykluszählerAusnahme ).Name ), ordner, name, nummer, ist.ToString(), soll.ToString() ); }

		#endregion private
	}

	internal class DatensektorCPUSeriennummerAusnahme : SektorAusnahme
	{
		/// <summary>
		/// Found and expected CPU serial number, following the same pattern as the cycle counter
		/// exception above.
		/// </summary>
		private uint ist = default(uint), soll = default(uint);

		#region Konstruktion

		public DatensektorCPUSeriennummerAusnahme(string ordner, string name, long nummer, uint ist, uint soll) : this( ordner, name, nummer, ist, soll, (System.Exception)null ) { }
		public DatensektorCPUSeriennummerAusnahme(string ordner, string name, long nummer, uint ist, uint soll, System.Exception innerException) : this( ordner, name, nummer, ist, soll, GetMessage( ordner, name, nummer, ist, soll ), innerException ) { }
		protected DatensektorCPUSeriennummerAusnahme(string ordner, string name, long nummer, uint ist, uint soll, string message) : this( ordner, name, nummer, ist, soll, message, null ) { }
		protected DatensektorCPUSeriennummerAusnahme(string ordner, string name, long nummer, uint ist, uint soll, string message, System.Exception innerException) : base( ordner, name, nummer, message, innerException ) { this.ist = ist; this.soll = soll; }

		#endregion Konstruktion

		#region Eigenschaften

		public uint Ist { get { return ist; } }
		public uint Soll { get { return soll; } }

		#endregion Eigenschaften

		#region private

		private static string GetMessage(string ordner, string name, long nummer, uint ist, uint soll)
		{ return string.Format( Texte.Status.GetString( typeof( DatensektorCPUSeriennummerAusnahme ).Name ), ordner, name, nummer, ist.ToString(), soll.ToString() ); }

		#endregion private
	}

}
