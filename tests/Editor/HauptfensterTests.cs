using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EvtaVel;
using Xunit;
using Xunit.Sdk;

// alle Tests in einem Thread, der wie im Programm (Application.Run) die Rückrufe der CPU-Kommunikation bekommt
[assembly: CollectionBehavior(DisableTestParallelization = true, MaxParallelThreads = 1)]
[assembly: WatchDogPRO.Tests.Editor.Fensterthread]

namespace WatchDogPRO.Tests.Editor
{
	public class FensterthreadAttribute : BeforeAfterTestAttribute
	{
		public override void Before(MethodInfo methodUnderTest)
		{
			if (!(SynchronizationContext.Current is WindowsFormsSynchronizationContext))
				SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
		}
	}

	public class HauptfensterTests
	{
		[Fact]
		public void HauptfensterÖffnetMitTitelAusDerStringTabelle()
		{
			using (Form1 form = new Form1())
			{
				form.Show();
				Assert.Same(form, Form1.form);
				Assert.Equal("WatchDog PRO", Form1.res.GetString("NameDerAnwendung"));
				Assert.StartsWith(Form1.res.GetString("NameDerAnwendung"), form.Text);
				Assert.Equal(Form1.ProgModus.Programieren, form.comboBoxItem_Modus.SelectedItem);
			}
		}
	}
}
