// Stand-in for the outside library Be.Windows.Forms (Be.HexEditor, an old release), which no package registry serves.
// Written from its one caller, TestDialog: a HexBox shows the bytes of a DynamicByteProvider as hex, 16 a line with the
// address in front; a click selects a byte, hex keys overwrite it (high digit, then low digit), arrows move, and every
// written byte raises ByteChanged.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Be.Windows.Forms
{
	public interface IByteProvider
	{
		long Length { get; }
		byte ReadByte(long index);
		void WriteByte(long index, byte value);
	}

	public class ByteCollection : List<byte>
	{
		public ByteCollection(byte[] bytes) : base(bytes) { }
		public byte[] GetBytes() { return ToArray(); }
	}

	public class DynamicByteProvider : IByteProvider
	{
		public DynamicByteProvider(ByteCollection bytes) { Bytes = bytes; }
		public ByteCollection Bytes { get; }
		public long Length { get { return Bytes.Count; } }
		public byte ReadByte(long index) { return Bytes[(int)index]; }
		/// <summary>
		/// Only stores the byte, unlike the library's DynamicByteProvider, which also raises its
		/// Changed event and marks the provider as changed; neither exists in this stub.
		/// </summary>
		public void WriteByte(long index, byte value) { Bytes[(int)index] = value; }
		public void DeleteBytes(long index, long length) { Bytes.RemoveRange((int)index, (int)length); }
		public void InsertBytes(long index, byte[] bs) { Bytes.InsertRange((int)index, bs); }
	}

	public class HexBox : ScrollableControl
	{
		public delegate void ByteChangedEventHandler(object sender, ByteChangedEventArgs e);
		public class ByteChangedEventArgs : EventArgs
		{
			public long index;
			public ByteChangedEventArgs(long index) { this.index = index; }
		}
		public event ByteChangedEventHandler ByteChanged;

		private const int ProZeile = 16;
		private IByteProvider byteProvider;
		private float zeichenBreite = 7;
		private bool zweiteZiffer;

		public HexBox()
		{
			SetStyle(ControlStyles.Selectable | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
			Font = new Font(FontFamily.GenericMonospace, 9);
			AutoScroll = true;
		}

		public string AddressSeparator { get; set; } = "";
		public int AddressWidth { get; set; } = 8;
		public bool LineInfoVisible { get; set; }
		public long SelectionStart { get; set; } = -1;
		public long SelectionLength { get; set; }
		public Color ShadowSelectionColor { get; set; } = Color.FromArgb(100, 60, 188, 255);
		public IByteProvider ByteProvider
		{
			get { return byteProvider; }
			set { byteProvider = value; SelectionStart = -1; Invalidate(); }
		}

		private int AdressSpalten { get { return LineInfoVisible ? AddressWidth + AddressSeparator.Length + 1 : 0; } }

		private RectangleF Feld(long i)
		{
			return new RectangleF((AdressSpalten + 3 * (i % ProZeile)) * zeichenBreite, i / ProZeile * Font.Height + AutoScrollPosition.Y, 2 * zeichenBreite, Font.Height);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (byteProvider == null) return;
			StringFormat sf = StringFormat.GenericTypographic;
			zeichenBreite = e.Graphics.MeasureString("0000000000", Font, PointF.Empty, sf).Width / 10;
			AutoScrollMinSize = new Size((int)((AdressSpalten + 3 * ProZeile) * zeichenBreite), (int)((byteProvider.Length + ProZeile - 1) / ProZeile) * Font.Height);
			for (long i = 0; i < byteProvider.Length; i++)
			{
				RectangleF r = Feld(i);
				if (SelectionStart >= 0 && i >= SelectionStart && i < SelectionStart + Math.Max(1, SelectionLength))
					using (Brush b = new SolidBrush(Focused ? SystemColors.Highlight : ShadowSelectionColor)) e.Graphics.FillRectangle(b, r);
				if (LineInfoVisible && i % ProZeile == 0)
					e.Graphics.DrawString(i.ToString("X" + AddressWidth) + AddressSeparator, Font, Brushes.Gray, 0, r.Y, sf);
				e.Graphics.DrawString(byteProvider.ReadByte(i).ToString("X2"), Font, Brushes.Black, r.X, r.Y, sf);
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			int spalte = (int)Math.Floor((e.X / zeichenBreite - AdressSpalten) / 3);
			long i = (e.Y - AutoScrollPosition.Y) / Font.Height * ProZeile + spalte;
			if (byteProvider != null && spalte >= 0 && spalte < ProZeile && i < byteProvider.Length) Auswählen(i);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			return keyData == Keys.Left || keyData == Keys.Right || keyData == Keys.Up || keyData == Keys.Down || base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			int schritt = e.KeyCode == Keys.Left ? -1 : e.KeyCode == Keys.Right ? 1 : e.KeyCode == Keys.Up ? -ProZeile : e.KeyCode == Keys.Down ? ProZeile : 0;
			if (byteProvider != null && schritt != 0 && SelectionStart + schritt >= 0 && SelectionStart + schritt < byteProvider.Length) Auswählen(SelectionStart + schritt);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			int ziffer = "0123456789ABCDEF".IndexOf(char.ToUpper(e.KeyChar));
			if (byteProvider == null || SelectionStart < 0 || ziffer < 0) return;
			long i = SelectionStart;
			byte alt = byteProvider.ReadByte(i);
			byteProvider.WriteByte(i, (byte)(zweiteZiffer ? (alt & 0xF0) | ziffer : (ziffer << 4) | (alt & 0x0F)));
			if (zweiteZiffer && i + 1 < byteProvider.Length) Auswählen(i + 1);
			else zweiteZiffer = !zweiteZiffer;
			Invalidate();
			if (ByteChanged != null) ByteChanged(this, new ByteChangedEventArgs(i));
		}

		private void Auswählen(long i)
		{
			SelectionStart = i;
			SelectionLength = 1;
			zweiteZiffer = false;
			Invalidate();
		}
	}
}
