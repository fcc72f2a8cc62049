using EvtaVel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WatchDogPRO.Tests.Editor
{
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
