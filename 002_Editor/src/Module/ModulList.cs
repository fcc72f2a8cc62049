/*
 * Factory that turns a module identifier and version into the matching IModul instance. The high
 * byte of the identifier selects the module kind, and the low seven bits give the ID. Each kind
 * accepts only certain versions. An unknown kind or an unsupported version raises
 * GetModulException with a resource text. The second overload also initialises the module from a
 * configuration array and advances the shared read index. GetUsedPACount sums PA lengths over a
 * zero-terminated list of identifier/version pairs.
 */
using System;
using System.Windows.Forms;
using EvtaVel;

namespace HardwareSpace
{

	public class ModulList
	{

        /// <summary>
        /// Lists the module kinds that the switch in GetModul accepts, where 0x0E is 14 and 0x14 is
        /// 20.
        /// </summary>
        public static int[] DefinierteModule = { 0, 1, 2, 3, 4, 6, 8, 9, 10, 11, 12, 14, 20 };

        public class GetModulException : ApplicationException
        {
            public GetModulException(string Beschreibung) : base(Beschreibung){}
        }

		/// <summary>
		/// erstellt abhängig von der GRID (Modulart)und der Version ein entsprechendes Modul
		/// </summary>
		/// <param name="GrID">Byte 1: Modulart, Byte 0: ID</param>
		///	<param name="Version">Modulversion</param>
		/// <returns></returns>
		public static IModul GetModul(int GrID, int Version)
		{
			// Example: GrID 0x0305 gives kind 3 (G2DI) and ID 5. Bit 7 is masked off as well.
			int ID = GrID & 127;
			IModul modul = null;
			string Fehltext="";
			switch(GrID >> 8)
			{
                case 0://CPU
                    // Versions 0, 1, 256 and 257 make a CPU. A version whose high byte is 0x02,
                    // such as 0x0203, makes a CPU_CCEasy.
                    if (Version == 0 || Version == 1 || Version == 256 || Version == 257)
                    {
                        modul = new CPU(ID);
                    }
                    else if ((Version & 0xFF00) == 0x0200)
                    {
                        modul = new CPU_CCEasy(ID);
                    }
                    else
                    {
                        Fehltext = "G4WDCU";
                    }
                    break;

                case 0x01:
						modul = new HSBTestModul(ID);
						break;

				case 0x02:
					if(Version==0 || Version == 1)
						modul = new G2AM4(ID);
					else
						Fehltext = "G2AM4";

					break;

				case 0x03:
					if(Version==0 || Version == 1)
						modul = new G2DI(ID);
					else
						Fehltext = "G2DI4";

					break;

				case 0x04:
					if(Version==0 || Version == 1)
						modul = new G2DO(ID);
					else
						Fehltext = "G2DO4";

					break;

                case 0x06:
					if(Version==0 || Version == 1)
						modul = new G2CI1(ID);
					else
						Fehltext = "G2CI1";

					break;

				case 0x08:
					if(Version==0 || Version == 1)
						modul = new G2TI1(ID);
					else
						Fehltext = "G2TI1";

					break;

				case 0x09:
					if(Version==0 || Version == 1)
						modul = new G2PI(ID);
					else
						Fehltext = "G2PI1";

					break;

				case 0x0A: 
					if (Version == 0 || Version == 1)
						modul = new G2JI(ID);
					else
						Fehltext = "G2JI1";

					break;

				case 0x0B: 
					if (Version == 0 || Version == 1)
						modul = new G2UI(ID);
					else
						Fehltext = "G2UI1";

					break;

                case 0x0C:
					if (Version == 0 || Version == 1)
						modul = new G2II(ID);
					else
						Fehltext = "G2II1";

					break;

                case 0x0E:
                    if (Version == 0 || Version == 1)
                        modul = new G2BI(ID);
                    else
                        Fehltext = "G2BI1";

                    break;
				
				case 0x14:
					if(Version==0 || Version == 1)
						modul = new G2FBC(ID);
					else
						Fehltext = "G2FBC";
					
					break;

				default:
					// Unknown kind: the message holds the kind and ID, and the exception is thrown
					// at once.
					Fehltext = string.Format(Form1.res.GetString("txt250"), GrID>>8, ID) + "\r\n" + Form1.res.GetString("txt251");
					throw(new GetModulException(Fehltext));

			}
			// A known kind with an unsupported version leaves modul null. The name in Fehltext,
			// the ID and the version go into the message.
			if(modul==null)
			{
				Fehltext = string.Format(Form1.res.GetString("txt245"), Fehltext, (int) ID, (int) Version) + "\r\n" + Form1.res.GetString("txt251");
				throw(new GetModulException(Fehltext));
			}
			return(modul);
		}

		public static IModul GetModul(int GrID, int Version, ushort[] Konfig, ref int konfigIndex, ushort[] dlTexte)
		{
			IModul modul = GetModul(GrID,Version);
			if(modul!=null)
			{
				// The module reads its configuration from Konfig starting at konfigIndex. The
				// index then moves past it, for example from 0 to 6 for a length of 6, so the next
				// call reads the following module.
				modul.InitKonfig(Konfig,konfigIndex,dlTexte, 0);
				konfigIndex += modul.GetModulKonfigLength();
			}

			return(modul);
		}

        public static int GetUsedPACount(ushort[] benötigteModule)
        {
            int i = 0;
            int count = 0;
            // Entries come in pairs of identifier and version, and a zero identifier ends the
            // list. Example: {0x0305, 1, 0} calls GetPALength(3, 1) once and then stops.
            while (benötigteModule[i] != 0)
            {
                count += EvtaVel.Abarbeitung.GetPALength((ushort)(benötigteModule[i] >> 8), benötigteModule[i + 1]);
                i += 2;
            }
            return count;
        }

	}
}
