using System;
using System.Windows.Forms;

namespace ProgrammSpace
{
	[Serializable()]
	public class MacroInputTreeItem : TreeItem, System.Runtime.Serialization.ISerializable
	{

		/// <summary>
		/// die nummer des Eingangsmakros (im Text Format "%1", "%23" etc.)
		/// </summary>
		protected int _nummer;  // //%1 , nur Text
		public int Nummer
		{
			get{return _nummer;}
		}

		public string sBeschreibung = "";

		/// <summary>
		/// popupmenu
		/// zusätzliche funktionen die im node zur verfügung stehen 
		/// </summary>
		protected MenuItem menuItemDelete;

		/// <param name="nummer">nummer des Eingangsmakros (im Text Format "%1", "%23" etc.)</param>
		public MacroInputTreeItem (int nummer) 
		: base ("%"+nummer.ToString(),  TreeItem.TTreeItemDataFlow.MacroParameter, TTreeItemDataTypes.Typenlos, 99,  false)
		{
			_nummer = nummer;
			menuItemDelete = new MenuItem (EvtaVel.Form1.res.GetString ("txt386"), new System.EventHandler (popupDeleteInput));
			popupMenu.MenuItems.Add (menuItemDelete);
			// Replaces the base text "%n" with the "%n:  " form used for the value display.
			Text = FormatItemText (nummer, "");
		}

		// von treeItem values abgeleitet
		#region Serialisierung

		// konstruktor
		public MacroInputTreeItem (System.Runtime.Serialization.SerializationInfo i, System.Runtime.Serialization.StreamingContext context): base (i, context)
		{
			_nummer = i.GetInt32 ("Nr");
			// Streams without "Beschreibung" still load; the description then stays empty.
			try
			{
				sBeschreibung = i.GetString ("Beschreibung");
			}
			catch
			{
			}
			// This constructor doesn't chain to the other one, so the delete entry is added here
			// as well.
			menuItemDelete = new MenuItem (EvtaVel.Form1.res.GetString ("txt386"), new System.EventHandler (popupDeleteInput));
			popupMenu.MenuItems.Add (menuItemDelete);
		}

		// serialisierung
		public new void GetObjectData(System.Runtime.Serialization.SerializationInfo si, System.Runtime.Serialization.StreamingContext c)
		{
			// Because the class lists ISerializable again, this method, not the hidden base one,
			// serves the interface. The keys must match those read in the deserialization
			// constructor.
			base.GetObjectData (si, c);
			si.AddValue ("Nr", Nummer);
			si.AddValue ("Beschreibung", sBeschreibung);
		}
		#endregion
		
		#region behandle deserialisierung so das datorname passt
		public override void
		Deserialisierung ()
		{
			base.Deserialisierung ();
			// Drops any value text loaded from the stream; only the number prefix remains.
			Text = FormatItemText (Nummer, "");
		}
		#endregion

		#region popup funktionen
		// löscht den makroeingang
		protected void popupDeleteInput (object sender, System.EventArgs e)
		{
			MacroAufruf op = GetOperator () as MacroAufruf;
			EvtaVel.Form1.form.DeleteMacroInput (op, Index, "%" + Nummer.ToString ());
		}
		#endregion
		
		// texthandling
		public override void SetText (string text)
		{
			// nur wert zuweisen
			string newText = FormatItemText (Nummer, text);
			// Label bounds are only touched when the text actually changes.
			if (this.Text != newText)
			{                
				this.Text = newText;
				if (TreeView != null)
					// rechtsbündig
					label.SetBounds (Bounds.Right, Bounds.Top, 200, Bounds.Height);
				else
					label.SetBounds (0, 0, 0, 0);
			}
		}

		/// <summary>
		/// formatiert den text jeweils entsprechend
		/// zB Eingang: "%1:  50.05 Hz"
		/// </summary>
		private string FormatItemText (int nummer, string text)
		{
			return '%' + nummer.ToString () + ":  " + text;
		}

		// nach label edit
		public override void AfterLabelEdit(System.Windows.Forms.NodeLabelEditEventArgs e)
		{
			base.AfterLabelEdit (e);
			SetText (operand.Name);
		}

		// und davor
		public override void BeforeLabelEdit()
		{
			base.BeforeLabelEdit ();
			// The edit box gets the bare operand name without the "%n:" prefix. AfterLabelEdit
			// puts the prefix back.
			if (operand != null)
				this.Text = operand.Name;
		}
		
	}
}
