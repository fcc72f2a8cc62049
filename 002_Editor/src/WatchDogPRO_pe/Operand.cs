/*
 * Represents the value behind a parameter: its name, a GFloat value with unit, a value range, its
 * kind (Art) and a forcing flag. Each change of name, value, selection, forcing end, disposal or a
 * reported edit raises an event. EreigniseVerbindeMit wires all of these events to one TreeItem's
 * handlers, and EreigniseTrennenVom removes them again. At most one operand is marked selected at
 * a time, tracked in the static ExSelected field. Serialization uses ISerializable with fixed
 * keys, and Make yields the three program words, with the kind code in word 0.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;
using EvtaVel;

namespace ProgrammSpace
{
	/// <summary>
	/// Der Wert hinter jedem Parameter: Name, Wert, Wertebereich und Art; meldet Änderungen an alle Anzeigen
	/// </summary>
	[Serializable]
	public class Operand : ISerializable
	{
		/// <summary>
		/// Art des Operanden, der Zahlenwert ist der Operandencode im Programmwort 0
		/// </summary>
		public enum Art {Nichts, DigitalEingang, DigitalAusgang, AnalogEingang, AnalogAusgang, Merker, Konstante, MacroEingang, ProgrammKonstante, MMCLog = 10, SMSLog}

		/// <summary>
		/// Carries the name before and after a rename, so that views can find entries under the old
		/// name.
		/// </summary>
		public class NameInfo : EventArgs
		{
			public string AlterName;
			public string Name;
			public NameInfo(string alterName, string name)
			{
				AlterName = alterName;
				Name = name;
			}
		}
		public class ItemSelectionChangedInfo : EventArgs {}

		public delegate void WertGeaendertEventHandler(object sender, WertInfo info);
		public delegate void ItemSelectionChangedEventHandler(object sender, ItemSelectionChangedInfo info);
		public delegate void NameChangedEventHandler(object sender, NameInfo info);
		public delegate void OperandEventHandler(object sender);

		public event ItemChangeEvntHandler BeforeChange;
		public event ItemChangeEvntHandler Changed;
		public event WertGeaendertEventHandler WertGeaendert;
		public event ItemSelectionChangedEventHandler ItemSelectionChanged;
		public event NameChangedEventHandler NameChanged;
		public event OperandEventHandler Disposed;
		public event OperandEventHandler ForcenBeendet;

		/// <summary>
		/// Shared by all operands; the Selected setter uses it to deselect the previous operand
		/// before marking a new one.
		/// </summary>
		public static Operand ExSelected;

		public Art art;
		protected string sName = "";
		public string DefaultName = "";
		protected GFloat wert = new GFloat();
		public bool IsHardwareOperand;
		public bool IsEditierbar;
		protected bool isForced;
		protected bool _isDigitalAnalogUniversal;
		private bool selected;
		public IProjekt projekt;
		/// <summary>
		/// privWertebereich is the active range and OriginalWertebereich is the unscaled one; both
		/// start as the same object and only diverge through SetWertebereich.
		/// </summary>
		protected CWertebereich privWertebereich;
		public CWertebereich OriginalWertebereich;
		public ushort WertIndex {get; set;}
		private ContextMenu kontextMenu;

		public Operand()
		{
			// The default range spans from GFloat.MAXNEGNR to GFloat.MAXNR with resolution 0.
			OriginalWertebereich = privWertebereich = new CWertebereich(GFloat.MAXNEGNR, GFloat.MAXNR);
		}

		public Operand(string name, Art art) : this()
		{
			DefaultName = sName = name;
			this.art = art;
		}

		public Operand(string name, Art art, CEinheit einheit) : this(name, art)
		{
			wert.Einheit = einheit;
		}

		public Operand(string name, Art art, CEinheit einheit, CWertebereich wertebereich) : this(name, art, einheit)
		{
			OriginalWertebereich = privWertebereich = wertebereich;
		}

		/// <summary>
		/// Does not chain to the parameterless constructor, so the range comes only from the
		/// stream; projekt, IsEditierbar and the selection are not restored here. The keys must
		/// match those written in GetObjectData.
		/// </summary>
		public Operand(SerializationInfo i, StreamingContext context)
		{
			isForced = i.GetBoolean("Forced");
			art = (Art)i.GetInt32("art");
			IsHardwareOperand = i.GetBoolean("isHOp");
			DefaultName = i.GetString("DefName");
			sName = i.GetString("sName");
			WertIndex = i.GetUInt16("WInd");
			wert = (GFloat)i.GetValue("wert", typeof(GFloat));
			// After loading, both range fields refer to the same object, even when a hardware
			// operand had saved its original range.
			OriginalWertebereich = privWertebereich = (CWertebereich)i.GetValue("werteber", typeof(CWertebereich));
		}

		public virtual void GetObjectData(SerializationInfo si, StreamingContext c)
		{
			si.AddValue("Forced", isForced);
			si.AddValue("art", (int)art); // Monos SoapFormatter liest eine Aufzählung in ISerializable nicht zurück
			si.AddValue("isHOp", IsHardwareOperand);
			si.AddValue("DefName", DefaultName);
			si.AddValue("sName", sName);
			si.AddValue("WInd", WertIndex);
			si.AddValue("wert", wert, typeof(GFloat));
			si.AddValue("werteber", IsHardwareOperand ? OriginalWertebereich : privWertebereich); // die Hardware speichert ihren skalierten Bereich selbst
		}

		public string Name
		{
			get {return sName;}
			set
			{
				// The NameInfo is built before assigning, so handlers get the old name; the event
				// fires even when the name does not change.
				NameInfo info = new NameInfo(sName, value);
				sName = value;
				if (NameChanged != null) NameChanged(this, info);
			}
		}

		public GFloat Wert
		{
			get {return wert;}
			set
			{
				wert = value;
				// Raises WertGeaendert on every assignment, including an unchanged value.
				if (WertGeaendert != null) WertGeaendert(this, new WertInfo(value));
			}
		}

		public virtual void SetWert(GFloat wert)
		{
			Wert = wert;
		}

		public void SetEinheit(CEinheit einheit)
		{
			// Changes the unit in place without raising WertGeaendert.
			wert.Einheit = einheit;
		}

		public virtual CWertebereich wertebereich
		{
			get {return privWertebereich;}
		}

		/// <summary>
		/// Setzt den Wertebereich; der einer Hardware wird nur von der Hardware selbst (fHardware) gesetzt
		/// </summary>
		public void SetWertebereich(CWertebereich wertebereich, bool fHardware)
		{
			// A hardware operand ignores this call unless fHardware is true; other operands always
			// take the new range.
			if (fHardware || !IsHardwareOperand)
				privWertebereich = wertebereich;
		}

		public void SetWertebereich(CWertebereich wertebereich, bool fHardware, bool fOriginal)
		{
			SetWertebereich(wertebereich, fHardware);
			// OriginalWertebereich is set whenever fOriginal is true, even if the call above left
			// the active range of a hardware operand unchanged.
			if (fOriginal)
				OriginalWertebereich = wertebereich;
		}

		public virtual CWertebereich GetForcenWertebereich()
		{
			return wertebereich;
		}

		public bool isDigitalAnalogUniversal
		{
			get {return _isDigitalAnalogUniversal;}
		}

		public virtual bool IsDigital()
		{
			return wertebereich.IsDigital();
		}

		public bool IsForced
		{
			get {return isForced;}
		}

		public void Forcen()
		{
			// Raises no event, unlike ForcenAus, which notifies through ForcenBeendet.
			isForced = true;
		}

		public void ForcenAus()
		{
			isForced = false;
			if (ForcenBeendet != null) ForcenBeendet(this);
		}

		/// <summary>
		/// setzt den Wert zurück (beim Wechsel in den Online-Modus)
		/// </summary>
		public virtual void Reset()
		{
			// Keeps the unit, sets the value to 0 and goes through the Wert setter, so
			// WertGeaendert is raised.
			Wert = new GFloat(0, wert.Einheit);
		}

		public bool Selected
		{
			get {return selected;}
			set
			{
				// Without an == overload on Operand this compares references. Deselecting the
				// previous operand passes false, so that call does not recurse further.
				if (value && ExSelected != null && ExSelected != this)
					ExSelected.Selected = false;
				if (value)
					ExSelected = this;
				selected = value;
				// Listeners are notified on every assignment, also when the selection state is
				// unchanged.
				if (ItemSelectionChanged != null) ItemSelectionChanged(this, new ItemSelectionChangedInfo());
			}
		}

		public virtual string GetTreeItemText()
		{
			return sName;
		}

		public Form1.ProgModus GetProgModus()
		{
			// An operand without a project uses the mode of the main form.
			if (projekt == null) return Form1.form.progModus;
			return projekt.progModus;
		}

		protected void InitKontextMenu()
		{
			kontextMenu = new ContextMenu();
			// The force entry must stay at index 0, because GetOperandContextMenu addresses it by
			// that index.
			kontextMenu.MenuItems.Add(Form1.res.GetString("txtForce"), new EventHandler(ForcenCallBack));
		}

		private void ForcenCallBack(object sender, EventArgs e)
		{
			Form1.form.Forcen(this);
		}

		public virtual ContextMenu GetOperandContextMenu()
		{
			if (kontextMenu == null)
				InitKontextMenu();
			// Forcing is offered only for operands with a kind other than Nichts and only outside
			// programming mode.
			kontextMenu.MenuItems[0].Visible = art != Art.Nichts && GetProgModus() != Form1.ProgModus.Programieren;
			return kontextMenu;
		}

		public virtual bool AfterLabelEdit(NodeLabelEditEventArgs e)
		{
			// The base accepts every label edit without renaming; a subclass that checks or
			// applies the name overrides this.
			return true;
		}

		/// <summary>
		/// liefert den Operanden, für den dieser steht (Macroeingang: den übergebenen Parameter)
		/// </summary>
		public virtual Operand Translate()
		{
			return this;
		}

		/// <summary>
		/// die 3 Programmworte des Operanden, Wort 0 enthält den Operandencode
		/// </summary>
		public virtual ushort[] Make()
		{
			// Only word 0 is filled here, with the numeric Art value; subclasses fill the others,
			// as Merker does with WertIndex in word 1.
			ushort[] ret = new ushort[3];
			ret[0] = (ushort)art;
			return ret;
		}

		public void OnBeforeChange(ItemChangedInfo info)
		{
			if (BeforeChange != null) BeforeChange(this, info);
		}

		public void OnChanged(ItemChangedInfo info)
		{
			if (Changed != null) Changed(this, info);
		}

		public void Dispose()
		{
			// Only notifies subscribers; nothing is released here.
			if (Disposed != null) Disposed(this);
		}

		public virtual void Dispose(IProjekt projekt)
		{
			// The base ignores projekt; Merker overrides this to remove itself from the project
			// first.
			Dispose();
		}

		public void EreigniseVerbindeMit(TreeItem item)
		{
			// Each call adds one more set of subscriptions, so connecting the same item twice
			// makes its handlers run twice.
			WertGeaendert += new WertGeaendertEventHandler(item.OnWertGeaendert);
			NameChanged += new NameChangedEventHandler(item.OnOperandNameChanged);
			ItemSelectionChanged += new ItemSelectionChangedEventHandler(item.OnItemSelectionChanged);
			Disposed += new OperandEventHandler(item.OnOperandDisposed);
			ForcenBeendet += new OperandEventHandler(item.OnOperand_ForcenAus);
			BeforeChange += new ItemChangeEvntHandler(item.OnBeforeChange);
			Changed += new ItemChangeEvntHandler(item.OnChanged);
		}

		public void EreigniseTrennenVom(TreeItem item)
		{
			// The removal works because a delegate for the same method on the same item counts as
			// equal to the one that was added.
			WertGeaendert -= new WertGeaendertEventHandler(item.OnWertGeaendert);
			NameChanged -= new NameChangedEventHandler(item.OnOperandNameChanged);
			ItemSelectionChanged -= new ItemSelectionChangedEventHandler(item.OnItemSelectionChanged);
			Disposed -= new OperandEventHandler(item.OnOperandDisposed);
			ForcenBeendet -= new OperandEventHandler(item.OnOperand_ForcenAus);
			BeforeChange -= new ItemChangeEvntHandler(item.OnBeforeChange);
			Changed -= new ItemChangeEvntHandler(item.OnChanged);
		}
	}
}
