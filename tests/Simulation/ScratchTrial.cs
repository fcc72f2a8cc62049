using System.IO;
using System.Runtime.Serialization.Formatters.Soap;
using EvtaVel;
using HardwareSpace;
using ProgrammSpace;
using Xunit;

namespace WatchDogPRO.Tests.Simulation
{
	public class ScratchTrial
	{
		[Fact]
		public void Speichern()
		{
			if (Form1.form == null || Form1.form.IsDisposed) new Form1();
			IModul di, dout;
			CProjekt projekt = WatchDogPRO.Tests.Modell.KompilierenTests.NeuesProjekt(out di, out dout);
			WatchDogPRO.Tests.Modell.KompilierenTests.Und(projekt, di, dout);
			IOperator e = OperatorList.GetOperator(23);
			projekt.AddOperator(e, (IProgrammTeil)projekt.GetIProgrammTeilList()[0], null);
			((TreeItem)((TreeItem)e).Nodes[0]).SetOperand(dout.GetOperand(1));
			((TreeItem)((TreeItem)e).Nodes[1]).SetOperand(new Konstante((GFloat)2));
			((TreeItem)((TreeItem)e).Nodes[2]).SetOperand(di.GetOperand(0));
			using (Stream s = File.Create("/tmp/trial.wdp"))
				new SoapFormatter().Serialize(s, projekt);
		}
	}
}
