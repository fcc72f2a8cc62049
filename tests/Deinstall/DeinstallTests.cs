using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace WatchDogPRO.Tests.Deinstall
{
	public class DeinstallTests
	{
		[Fact]
		public void EntferntDieOrdnerUnterCommonApplicationData()
		{
			string basis = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			string[] ordner = {
				Path.Combine(basis, "Watchdog Pro"),
				Path.Combine(basis, "Northwind Systems", "Watchdog Pro"),
				Path.Combine(basis, "WatchDog pro"),
				Path.Combine(basis, "Northwind Systems", "WatchDog pro") };
			foreach (string o in ordner)
			{
				Directory.CreateDirectory(o);
				File.WriteAllText(Path.Combine(o, "projekt.txt"), "x");
			}
			Assembly cleaner = Assembly.Load("Deinstall");
			cleaner.EntryPoint.Invoke(null, new object[] { new string[0] });
			foreach (string o in ordner)
				Assert.False(Directory.Exists(o), o);
		}
	}
}
