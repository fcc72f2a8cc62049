// Stand-in for the outside library Utils.MessageBoxExLib (MessageBoxEx), which no package registry serves.
// Written from its one caller (WatchDog PRO's CProjekt): a message box with caption, text, icon and the
// buttons added; Show returns the value of the button chosen (null when closed otherwise).
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Utils.MessageBoxExLib
{
	public enum MessageBoxExIcon
	{
		None, Question
	}

	public class MessageBoxEx
	{
		private readonly List<KeyValuePair<string, string>> knöpfe = new List<KeyValuePair<string, string>>();

		public string Caption { get; set; }
		public string Text { get; set; }
		public MessageBoxExIcon Icon { get; set; }

		public void AddButton(string text, string value)
		{
			knöpfe.Add(new KeyValuePair<string, string>(text, value));
		}

		public string Show(IWin32Window owner)
		{
			string ergebnis = null;
			using (Form dialog = new Form())
			{
				dialog.Text = Caption;
				dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
				dialog.MaximizeBox = dialog.MinimizeBox = dialog.ShowInTaskbar = false;
				dialog.StartPosition = FormStartPosition.CenterParent;
				dialog.AutoSize = true;
				dialog.AutoSizeMode = AutoSizeMode.GrowAndShrink;
				FlowLayoutPanel inhalt = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoSize = true, Padding = new Padding(10) };
				FlowLayoutPanel zeile = new FlowLayoutPanel { WrapContents = false, AutoSize = true };
				if (Icon == MessageBoxExIcon.Question)
					zeile.Controls.Add(new PictureBox { Image = SystemIcons.Question.ToBitmap(), Size = new Size(32, 32) });
				zeile.Controls.Add(new Label { Text = Text, AutoSize = true, MaximumSize = new Size(450, 0) });
				FlowLayoutPanel knopfzeile = new FlowLayoutPanel { WrapContents = false, AutoSize = true, Anchor = AnchorStyles.Right };
				foreach (KeyValuePair<string, string> k in knöpfe)
				{
					Button knopf = new Button { Text = k.Key, AutoSize = true, Tag = k.Value };
					knopf.Click += delegate(object sender, System.EventArgs e)
					{
						ergebnis = (string)((Button)sender).Tag;
						dialog.Close();
					};
					knopfzeile.Controls.Add(knopf);
				}
				inhalt.Controls.Add(zeile);
				inhalt.Controls.Add(knopfzeile);
				dialog.Controls.Add(inhalt);
				dialog.ShowDialog(owner);
			}
			return ergebnis;
		}
	}

	/// <summary>
	/// hält die Meldungsfenster unter ihrem Namen
	/// </summary>
	public static class MessageBoxExManager
	{
		private static readonly Dictionary<string, MessageBoxEx> fenster = new Dictionary<string, MessageBoxEx>();

		public static MessageBoxEx CreateMessageBox(string name)
		{
			MessageBoxEx box = new MessageBoxEx();
			fenster[name] = box;
			return box;
		}

		public static void DeleteMessageBox(string name)
		{
			fenster.Remove(name);
		}
	}
}
