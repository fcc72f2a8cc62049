/*
 * Deletes the Watchdog Pro data folders under the machine-wide application data folder, with and
 * without a Northwind Systems parent and in two spellings, checking that each exists first.
 */
namespace Deinstallation
{
	class WatchdogFolderCleaner
	{
		[System.STAThread]
		static void Main(string[] args)
		{
			// Any failure, such as a locked file, ends the whole sequence, so later folders are
			// not tried, and the empty catch hides the error.
			try
			{
				string path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "Watchdog Pro");
				if(System.IO.Directory.Exists(path))
				{
					// Passing true deletes all files and subfolders, since a non-empty folder
					// would otherwise throw.
					System.IO.Directory.Delete(path, true);
				}
				path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "Northwind Systems", "Watchdog Pro");
				if(System.IO.Directory.Exists(path))
				{
					System.IO.Directory.Delete(path, true);
				}
                path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "WatchDog pro");
                if (System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.Delete(path, true);
                }
                path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "Northwind Systems", "WatchDog pro");
                if (System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.Delete(path, true);
                }
			}
			catch(System.Exception){}
		}
	}
}
