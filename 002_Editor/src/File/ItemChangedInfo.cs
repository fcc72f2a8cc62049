using System;

namespace EvtaVel
{
	/// <summary>
	/// Übergabeparameter der BeforeChange/Changed-Events: was am Element geschieht
	/// </summary>
	public class ItemChangedInfo : EventArgs
	{
		public enum Art {Add, Changed, Delete}
		public Art art;
		public ItemChangedInfo(Art art)
		{
			this.art = art;
		}
	}
}
