/*
 * Builds write telegrams the way the CPU link sends them. It fills in their check bytes with
 * CRC.CRCsGenerieren, then feeds them, intact or changed, to CRC.FehlerPrüfen with an expected
 * index and compares the error state it reports.
 */
using EvtaVel.CpuComm;
using Xunit;

namespace WatchDogPRO.Tests.Komm
{
	public class CRCTests
	{
		/// <summary>Schreibtelegramm wie KommThreadProcWrite: Typ|0x80, Wortzahl, Index, Datenworte, dann die Prüfbytes.</summary>
		static byte[] Telegramm(int index, int worte)
		{
			byte[] t = new byte[100];
			t[0] = (byte)((byte)CPUKommunikation.FeldTyp.TestArray | 0x80);
			// For index 300 and 24 words this gives t[1] = 26, t[2] = 44 and t[3] = 1 (low byte
			// first), with 48 data bytes from offset 4.
			t[1] = (byte)(worte + 2);
			t[2] = (byte)index;
			t[3] = (byte)(index >> 8);
			for (int i = 0; i < 2 * worte; i++) t[4 + i] = (byte)(0x31 * i + 7);
			CRC.CRCsGenerieren(t);
			return t;
		}

		[Fact]
		public void GesendetesTelegrammBestehtDiePrüfungDesEmpfängers()
		{
			byte[] t = Telegramm(300, 24);
			Assert.Equal(CommERROR.ERRORs.OK, CRC.FehlerPrüfen(t, 300).errorState);
			Assert.Equal(300, CRC.GetIndex(t));
			Assert.Equal(24, CRC.GetDataLength(t));
		}

		[Fact]
		public void PrüfbytesSindXorUndCrc16MitPolynom1021()
		{
			// t[1] = 2 leaves no data words, so the three check bytes are expected right after the
			// four header bytes.
			byte[] t = { (byte)CPUKommunikation.FeldTyp.Status, 2, 0, 0, 0, 0, 0 };
			CRC.CRCsGenerieren(t);
			Assert.Equal(new byte[] { 0x13, 0x03, 0x73 }, new[] { t[4], t[5], t[6] });
		}

		[Fact]
		public void GeändertesByteGibtCRCFehler()
		{
			byte[] t = Telegramm(96, 3);
			// Offset 7 lies among the six data bytes at 4 to 9, so index and length stay valid and
			// only the check bytes can notice the change.
			t[7] ^= 0x10;
			Assert.Equal(CommERROR.ERRORs.CRCFehler, CRC.FehlerPrüfen(t, 96).errorState);
		}

		[Fact]
		public void AntwortAufAnderenIndexGibtIndexFehler()
		{
			Assert.Equal(CommERROR.ERRORs.IndexFehler, CRC.FehlerPrüfen(Telegramm(96, 3), 97).errorState);
		}

		[Fact]
		public void MehrAls25DatenworteGibtLängeFalsch()
		{
			// 26 words give t[1] = 28 and 52 data bytes, which still fit the buffer, so only the
			// length rule rejects the telegram.
			Assert.Equal(CommERROR.ERRORs.LängeFalsch, CRC.FehlerPrüfen(Telegramm(0, 26), 0).errorState);
		}
	}
}
