/*
 * Tree-view items for analog hardware inputs and outputs. Each item owns a HardwareOperand bound
 * to a module slot and an on-screen control placed to the right of its tree node, and the two are
 * wired by events: edits in the control go to the operand, and operand value changes go back to
 * the control. ChangeModus sets the control's mode and visibility for programming, simulation and
 * online operation. The scalable classes add a context-menu entry that opens a scaling dialog,
 * store the chosen range and unit, switch the node icon to index 5 while scaled, and derive a
 * coefficient and offset as uint through ToStdFloat. Sensor inputs start from a fixed current or
 * voltage range, and the voltage variant can also run as a digital input with a latch
 * configuration. Each GetObjectData calls its base first and then adds its own keys, which the
 * matching deserialization constructor reads back.
 */
using System;
using System.Windows.Forms;
using System.Runtime.Serialization;
using ProgrammSpace;
using EvtaVel;
using EvtaVel.Dialoge;
using EvtaVel.Controls;
using System.Collections;

namespace HardwareSpace
{    
    #region Klasse AnalogEingang

    /// <summary>
    /// realisiert einen analogen Eingang.
    /// Operand wird deklariert mit einem HardwareOperand
    /// </summary> 
    [Serializable]  
    public class AnalogEingang : WertItem, ISerializable
    {
        #region Konstruktoren
        /// <summary>
        /// Creates the operand first, then the control. SetText at the end reads operand.Name,
        /// operand.wertebereich and operand.Wert, so it has to run after the operand exists.
        /// </summary>
        public AnalogEingang(string name, int wertindex, int imageIndex, 
                                 CEinheit einheit, IModul m,
                                 CWertebereich Wertebereich) 
			    : base(name, Typen.Input, imageIndex, einheit)
        {
            // The operand is created with defaultEinheit rather than the einheit argument
            // directly, and it carries the module, the slot index and the initial range.
            operand = new HardwareOperand(name, Operand.Art.AnalogEingang, m, wertindex,
                                          defaultEinheit, Wertebereich);
            // These subscriptions are what feed operand selection and value changes back into this
            // item. Without them the control would never show new values.
            operand.ItemSelectionChanged += new Operand.ItemSelectionChangedEventHandler(OnOperandSelectionChanged);
            operand.WertGeaendert += new Operand.WertGeaendertEventHandler(OnOperandWertGeändert);

            // The control receives this item and reports user edits through OnValueChanged, which
            // is handled by OnControlWertGeändert.
            this.control = new AnalogControl(this);
            control.OnValueChanged += new ModControl.ValueChanged(OnControlWertGeändert);

            SetText(operand.Name);
        }

        /// <summary>
        /// Leaves both operand and control unset. AnalogAusgang uses this constructor and then
        /// builds its own output operand and output control.
        /// </summary>
        public AnalogEingang(string name, Typen typ, int imageIndex, CEinheit einheit) 
            : base(name, typ, imageIndex, einheit)
        {
        }

        /// <summary>
        /// Expects the base deserialization to have restored operand already. Event handlers are
        /// not part of the serialized state, so they are attached again here.
        /// </summary>
        public AnalogEingang(SerializationInfo i, StreamingContext context) 
			    : base(i, context)
        {
            operand.ItemSelectionChanged += new Operand.ItemSelectionChangedEventHandler(OnOperandSelectionChanged);
            operand.WertGeaendert += new Operand.WertGeaendertEventHandler(OnOperandWertGeändert);
            // The control is created only when the operand holds a value. Otherwise control stays
            // unassigned after loading.
            if (operand.Wert != null)
            {
                control = new AnalogControl(this);
                control.OnValueChanged += new ModControl.ValueChanged(OnControlWertGeändert);
            }
            SetText(operand.Name);
        }
        #endregion

        #region Nachrichten
        
        /// <summary>
        /// Adds the control as a child of the TreeView so it can be positioned next to this node's
        /// bounds.
        /// </summary>
        public override void SubControlRegistrieren(TreeView tree)
        {
            tree.Controls.Add(control);
        }

        /// <summary>
        /// The control is hidden first and shown again only outside programming mode while the node
        /// is visible. It is placed 20 pixels to the right of the node, 200 pixels wide and as tall
        /// as the node.
        /// </summary>
        public override void SubControlsAktualisieren()
        {
            bool b = GetProgModus() != Form1.ProgModus.Programieren && IsVisible;
            control.Visible = false;
            if (b)
            {
                control.SetBounds(Bounds.Right + 20, Bounds.Top, 200, Bounds.Height);   // schieben der control fenster
                control.Visible = b;
            }
        }

        /// <summary>
        /// With enable true, this recomputes visibility and position like the parameterless
        /// overload and then copies the operand's current value into the control. With enable false
        /// it changes nothing.
        /// </summary>
        public override void SubControlsAktualisieren(bool enable)
        {
            if (enable)
            {
                control.Visible = GetProgModus() != Form1.ProgModus.Programieren && IsVisible;
                if (control.Visible)
                
                {control.SetBounds(Bounds.Right + 20, Bounds.Top, 200, Bounds.Height);// schieben der control fenster
                }
                control.Value = operand.Wert;
            }
        }

        /// <summary>
        /// Programming turns the control off. Simulation makes it an input, so the user can set
        /// values, and then pushes the current value with SetValueToPA. Online makes it a
        /// display-only indicator.
        /// </summary>
        public override void ChangeModus(Form1.ProgModus mod)
        {
            switch (mod)
            {
                case Form1.ProgModus.Programieren:
                    control.mod = ModControl.Modus.None;
                    SubControlsAktualisieren(false);
                    return;

                case Form1.ProgModus.Simulation:
                    control.mod = ModControl.Modus.Input;
                    SubControlsAktualisieren(true);
                    operand.SetValueToPA();
                    return;

                case Form1.ProgModus.Online:
                    control.mod = ModControl.Modus.Indicator;
                    SubControlsAktualisieren(true);
                    break;
            }
        }

        /// <summary>
        /// When the edited value differs from the operand's value, it is written through SetWert.
        /// When it is equal, the value is still passed on through SetValueToPA.
        /// </summary>
        private void OnControlWertGeändert(Object sender, ModControl.ValueInfo wert)
        {
            if (operand.Wert != wert.Value)
            {
                operand.SetWert(wert.Value);
            }
            else
            {
                operand.SetValueToPA();
            }
        }

        public override void OnOperandWertGeändert(object sender, WertInfo info)
        {
            control.Value = info.Wert;
        }

        /// <summary>
        /// The control gets the new range before the base class does. The label is rebuilt
        /// afterwards so it shows the new range.
        /// </summary>
        public override void SetRange(CWertebereich Wertebereich)
        {
            control.SetRange(Wertebereich);
 	        base.SetRange(Wertebereich);
            SetText(operand.Name);
        }

        /// <summary>
        /// Builds the label as the given text, six spaces, the range text and then the unit with no
        /// separator. The range and unit are added only when a range exists, and the unit only when
        /// the operand has a value. A null argument leaves the label unchanged, and the method
        /// returns its argument rather than the built label.
        /// </summary>
        public override string SetText(string Text)
        {
            if (Text != null)
            {
                this.Text = Text;
                if (operand.wertebereich != null)
                {
                    this.Text += "      " + operand.wertebereich.ToString();
                    if (operand.Wert != null)
                    {
                        this.Text += operand.Wert.Einheit.ToString();
                    }
                }                
            }
            return Text;
        }
        #endregion
    }
    #endregion


    /// <summary>
    /// Bietet Funktionalität für skalierbare AnalogEingänge
    /// Realisiert durch zweite Möglichkeit Icons des Treeviews zu setzen und
    /// Kontextmenüerweiterungen
    /// </summary>
    [Serializable]
    public class SkalierbarerAnalogEingang : AnalogEingang, ISerializable, ISkalierbar
    {
        #region Felder & Properties
        /// <summary>
        /// Backing field for IsSkaliert. It is read by SetIcons and the tooltip and
        /// configuration-text methods.
        /// </summary>
        protected bool _fSkaliert;
        /// <summary>
        /// The setter refreshes the icons only when the value actually changes.
        /// </summary>
        public bool IsSkaliert 
        {
            set 
            {
                if (_fSkaliert != value)
                {    
                    _fSkaliert = value;
                    SetIcons();
                }
            }
            get                 { return _fSkaliert;    }
        }

        /// <summary>
        /// Every assignment is also stored in _ImageIndex, so SetIcons can restore the unscaled
        /// icon after showing icon 5.
        /// </summary>
        public override int imageIndex
        {
            get { return _ImageIndex; }
            set { base.imageIndex = _ImageIndex = value; }
        }

        protected int _ImageIndex;

        protected MenuItem MenuItemSkalierung;

        #endregion
        
        #region Konstruktoren

        public SkalierbarerAnalogEingang(string name, int wertindex, int imageIndex,
                                   CEinheit e, IModul m,
                                   CWertebereich Wertebereich)
                : base(name, wertindex, imageIndex, e, m, Wertebereich)
        {
            // Stores the caller's icon as the unscaled icon, then adds the context-menu entry
            // (resource text txt288) that opens ScaleCallBack.
            this.imageIndex = imageIndex;
            MenuItemSkalierung = new MenuItem(Form1.res.GetString("txt288"),
                                              new EventHandler(ScaleCallBack));
            popupMenu.MenuItems.Add(MenuItemSkalierung);
        }

        /// <summary>
        /// Copies the restored node icon into imageIndex so that _ImageIndex holds the unscaled
        /// icon again.
        /// </summary>
        public SkalierbarerAnalogEingang(SerializationInfo i, StreamingContext context)
                : base(i, context)
        {
            imageIndex = this.ImageIndex;

            MenuItemSkalierung = new MenuItem(Form1.res.GetString("txt288"),
                                              new EventHandler(ScaleCallBack));
            popupMenu.MenuItems.Add(MenuItemSkalierung);

            // Replaces the reference with the first menu item whose text matches txt288.
            MenuItemSkalierung = FindMenuItem(Form1.res.GetString("txt288"));

            // Reads the range saved under "cwerteber". The input counts as scaled when that range
            // exists and differs from the operand's range, or when the unit differs from the
            // default unit. IsSkaliert is set before SetRange, so SetRange's SetIcons already sees
            // the right state.
            CWertebereich w = (CWertebereich)i.GetValue("cwerteber", typeof(CWertebereich));
            IsSkaliert = (w != null) && ((w != operand.wertebereich) || (operand.Wert.Einheit != defaultEinheit));
            if (operand.wertebereich != null)
            {
                SetRange(w);
            }
            SetToolTipText();
        }

        #endregion

        #region Funktionalität

        /// <summary>
        /// Saves the current operand range under "cwerteber", the key the deserialization
        /// constructor reads.
        /// </summary>
        new public void GetObjectData(SerializationInfo si, StreamingContext c)
        {
            base.GetObjectData(si, c);
            si.AddValue("cwerteber", operand.wertebereich);
        }

        /// <summary>
        /// Opens the scaling dialog with the original and current range and units. On OK,
        /// OnBeforeChange runs before any change. The unit is set before SetRange, so the label
        /// that SetRange rebuilds already shows the new unit. The item counts as scaled when either
        /// range or unit differs from the original.
        /// </summary>
        protected virtual void ScaleCallBack(Object sender, EventArgs e)
        {
            SkalierungsDialog s = 
                new SkalierungsDialog(operand.OriginalWertebereich, 
                operand.wertebereich,
                defaultEinheit, operand.Wert.Einheit);

            s.ShowDialog();
            if (s.DialogResult == DialogResult.OK)
            {
                OnBeforeChange(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
                SetEinheit(s.einheit);
                IsSkaliert = (s.wertebereich != operand.OriginalWertebereich) || (s.einheit != defaultEinheit);
                SetRange(s.wertebereich);
                operand.OnChanged(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
                OnChanged(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
                SetToolTipText();
            }
        }

        /// <summary>
        /// Returns 0 when the range equals the original range. Otherwise it returns the span
        /// divided by the range's auflösung, converted by ToStdFloat. For example, a range of 0 to
        /// 100 with auflösung 10000 gives 0.01 before conversion.
        /// </summary>
        public virtual uint GetSkalierungKoefizient()
        {
            if (operand.wertebereich == operand.OriginalWertebereich)
            {
                return 0;
            }
            return ((operand.wertebereich.max - operand.wertebereich.min)
                     / (GFloat)(int)(operand.wertebereich.auflösung)).ToStdFloat();
        }

        /// <summary>
        /// Difference between the scaled and the original minimum. For example, an original minimum
        /// of 0 and a scaled minimum of 4 give 4 before ToStdFloat.
        /// </summary>
        public uint GetSkalierungOffset()
        {
            return (operand.wertebereich.min - operand.OriginalWertebereich.min).ToStdFloat();
        }

        /// <summary>
        /// After the base class applies the range and label, the icon is recomputed from
        /// IsSkaliert.
        /// </summary>
        public override void SetRange(CWertebereich Wertebereich)
        {
            base.SetRange(Wertebereich);
            SetIcons();
        }

        /// <summary>
        /// Selected and normal icon are always set together, so selecting the node does not change
        /// its icon. Icon 5 marks a scaled item; otherwise the stored unscaled icon is used.
        /// </summary>
        protected virtual void SetIcons()
        {
            if (IsSkaliert)
            {
                this.SelectedImageIndex = this.ImageIndex = 5;
            }
            else
            {
                this.SelectedImageIndex = this.ImageIndex = _ImageIndex;
            }
        }

        /// <summary>
        /// Only acts when the unit changes. The new unit is written into the operand's value, the
        /// control and the label, which requires operand.Wert to be non-null.
        /// </summary>
        public virtual void SetEinheit(CEinheit einheit)
        {
            if (einheit != this.operand.Wert.Einheit)
            {
                operand.Wert.Einheit = einheit;
                control.SetEinheit(einheit);
                SetText(operand.Name);
            }
        }

        /// <summary>
        /// While scaled, the tooltip shows the original range's maximum with the default unit.
        /// Otherwise it is cleared.
        /// </summary>
        public virtual void SetToolTipText()
        {
            if (IsSkaliert && operand.OriginalWertebereich != null)
            {
                this.ToolTipText = Form1.res.GetString("txtMessbereich") + ":"
                                   + operand.OriginalWertebereich.max + defaultEinheit;
            }
            else
            {
                this.ToolTipText = "";
            }
        }

        /// <summary>
        /// Returns one row of name, measuring range and scaled range, but only for an operand the
        /// project uses. The third column stays empty unless the item is scaled. An operand that is
        /// not used, or any exception while building the row, yields null.
        /// </summary>
        public override System.Collections.ArrayList GetHardwarekonfigurationStrings()
        {
 	        try	
	        {
		        if(operand.projekt != null && operand.projekt.IsUsed(operand))
		        {
			        ArrayList AL = new ArrayList(1);
			        string s1;
			        string s2 = "";
                    s1 = Form1.res.GetString("txtMessbereich") + ": "
                                      + operand.OriginalWertebereich.max + defaultEinheit;

                    if (IsSkaliert)
                    {
                        s2 = String.Format(Form1.res.GetString("txt379"),
                                        operand.wertebereich + operand.Wert.Einheit.ToString());                        
                    }			
			        AL.Add(new string[3]{operand.Name, s1, s2});
			        return AL;
		        }
		        return null;
	        }
	        catch
	        {
		        return null;
	        }
        }
        #endregion     
    }

    /// <summary>
    /// Sensoreingang G2NM2 entspricht Eingangssturkturbeschreibung
    /// aber nur Spannung [0 - 10]
    /// </summary>    
    [Serializable]
    public class SensorEingang : SkalierbarerAnalogEingang, ISerializable
    {
        /// <summary>
        /// Input range index chosen in the standard-signal dialog, persisted as "EingBerI".
        /// Switching to digital mode resets it to 0.
        /// </summary>
        protected int EingangsbereichIndex;
        protected StandardSignalArt StandardsignalArt;

        /// <summary>
        /// konstruiert neuen SensorEingang
        /// </summary>
        /// <param name="name">der Name des Eingangs im Treeview der Programmstruktur
        ///  Name ist auch im gesamten programm gültig            </param>
        /// <param name="wertindex">enthält den Operanden Bit"s zum Abspeicher der Daten im Datenframe 
        ///                        </param>
        /// <param name="imageIndex">das zu übergebende Symbol</param>
        /// <param name="m">Referenz auf Baugruppe,auf der der Eingang verortet wird.</param>
        public SensorEingang(string name, int wertindex, int imageIndex, 
                             CEinheit e, IModul m, StandardSignalArt StandardsignalArt) 
            : base(name, wertindex, imageIndex, e, m, (StandardsignalArt==StandardSignalArt.Strom)?
                    ((new CWertebereich(0,(GFloat)0.02m,(uint)20000))):
                    ((new CWertebereich(0,10,(uint)10000))))
        {
            // The base range was already chosen from the argument: current uses 0 to 0.02 with
            // 20000, anything else 0 to 10 with 10000. This field is assigned only after the base
            // constructors have run, so it still holds its default value while they execute.
            this.StandardsignalArt = StandardsignalArt;
        }

        /// <summary>
        /// The signal kind is stored as an int under "StdSignalArt" and cast back here. The tooltip
        /// is rebuilt afterwards.
        /// </summary>
        public SensorEingang(SerializationInfo i, StreamingContext context)
            : base(i, context)
        {
            EingangsbereichIndex = i.GetInt32("EingBerI");
            StandardsignalArt = (StandardSignalArt)i.GetValue("StdSignalArt", 
																typeof(int));
            SetToolTipText();
        }

        new public void GetObjectData(SerializationInfo si, StreamingContext c)
        {
            base.GetObjectData(si, c);
            si.AddValue("EingBerI", EingangsbereichIndex);
            si.AddValue("StdSignalArt", (int)StandardsignalArt);
        }

        /// <summary>
        /// The standard-signal dialog is used for current inputs and for voltage inputs whose
        /// original maximum is 10. Every other case falls back to the generic scaling dialog.
        /// Besides the steps of the base handler, this one also stores the chosen input range
        /// index.
        /// </summary>
        protected override void ScaleCallBack(Object sender, EventArgs e)
        {
            if ((StandardsignalArt == StandardSignalArt.Strom) 
                               || ((StandardsignalArt == StandardSignalArt.Spannung) 
                                && (operand.OriginalWertebereich.max == 10)))
            {
                SkalierungsDialogStandardsignaleIn s =
                new SkalierungsDialogStandardsignaleIn(
                operand.OriginalWertebereich, operand.wertebereich,
                defaultEinheit, operand.Wert.Einheit, StandardsignalArt,EingangsbereichIndex);            
                s.ShowDialog();
                
                if (s.DialogResult == DialogResult.OK)
                {
                    OnBeforeChange(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
                    EingangsbereichIndex = s.EingangsbereichIndex;                                       
                    SetEinheit(s.einheit);
                    IsSkaliert = (s.wertebereich != operand.OriginalWertebereich) || (s.einheit != defaultEinheit);
                    SetRange(s.wertebereich);
                    operand.OnChanged(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
                    OnChanged(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
                    SetToolTipText();
                }
            }
            else
            {
                base.ScaleCallBack(sender, e);
            }
        }

        /// <summary>
        /// Unlike the base version, the coefficient is the ratio of the scaled span to the original
        /// span. For example, an original range of 0 to 10 scaled to 0 to 100 gives 10 before
        /// ToStdFloat.
        /// </summary>
        public override uint GetSkalierungKoefizient()
        {
            if (operand.wertebereich == operand.OriginalWertebereich) return 0;

            return ((operand.wertebereich.max - operand.wertebereich.min) /
                    (operand.OriginalWertebereich.max - operand.OriginalWertebereich.min)).ToStdFloat();
        }
        /// <summary>
        /// The measuring-range text comes from the module through ISensorSpannungsEingangContainer.
        /// A module that does not implement it makes the as-cast null, and the resulting exception
        /// is caught, so the method returns null.
        /// </summary>
        public override System.Collections.ArrayList GetHardwarekonfigurationStrings()
        {
	        try	
	        {
		        if(operand.projekt != null && operand.projekt.IsUsed(operand))
		        {
			        ArrayList AL = new ArrayList(1);
			        string s1;
			        string s2 = "";
                    s1 = Form1.res.GetString("txtMessbereich") + ": "
                          + (GetModul() as ISensorSpannungsEingangContainer).MessbereichToString(operand.WertIndex);
                    if (IsSkaliert)
                    {
                        s2 = String.Format(Form1.res.GetString("txt379"),
                                        operand.wertebereich + operand.Wert.Einheit.ToString());                        
                    }			
			        AL.Add(new string[3]{operand.Name, s1, s2});
			        return AL;
		        }
		        return null;
	        }
	        catch
	        {
		        return null;
	        }
        }
    }

    /// <summary>
    /// Sensoreingang mit zusätzlichen Digitalen Eingangskonfigurationsmöglichkeiten
    /// realisiert Eingangsart: Spannung [0 - 10V]; digital [0 - 1]
    /// </summary> 
    [Serializable]
    public class SensorSpannungsEingang : SensorEingang, ISerializable
    {
        private bool _fDigital;
        /// <summary>
        /// The setter runs all side effects on every assignment, even when the value does not
        /// change. The virtual SetRange can reach it from a base deserialization constructor before
        /// MenuItemLatchKonfig is assigned, and the empty catch absorbs that case.
        /// </summary>
        public bool IsDigital
        {
            set
            {
                _fDigital = value;

                try
                {
                    MenuItemLatchKonfig.Visible = _fDigital;
                    MenuItemSkalierung.Visible = !_fDigital;
                }
                catch { }

                // Digital mode clears scaling, resets the range index and uses an empty unit.
                // Analog mode resets the default unit to V and applies it only while the range is
                // still the original one, so a scaled unit is kept.
                if (_fDigital)
                {
                    IsSkaliert = false;
                    EingangsbereichIndex = 0;
                    SetEinheit(new CEinheit(""));
                }
                else
                {
                    defaultEinheit = new CEinheit("V");
                    if (operand.wertebereich == operand.OriginalWertebereich)
                    {
                        SetEinheit(defaultEinheit);
                    }
                }
                SetIcons();
            }
            get { return _fDigital; }
        }

        protected LatchedDigitalEingang.EingangsKonfigurationen EKonf;
        /// <summary>
        /// Setting the latch configuration refreshes the icons, because digital inputs show the
        /// latch state as their icon.
        /// </summary>
        public LatchedDigitalEingang.EingangsKonfigurationen eingangKonfiguration
        {
            set
            {
                EKonf = value;
                SetIcons();
            }
            get { return EKonf; }
        }

        MenuItem MenuItemLatchKonfig;

        /// <summary>
        /// konstruiert neuen Sensor-Spannungs-Eingang
        /// </summary>
        /// <param name="name">der Name des Eingangs im Treeview der Programmstruktur
        ///  Name ist auch im gesamten programm gültig            </param>
        /// <param name="wertindex">enthält den Operanden Bit"s zum Abspeicher der Daten im Datenframe 
        ///                        </param>
        /// <param name="imageIndex">das zu übergebende Symbol</param>
        /// <param name="m">Referenz auf Baugruppe,auf der der Eingang verortet wird.</param>
        public SensorSpannungsEingang(string name, int wertindex, int imageIndex, 
                                      CEinheit e, IModul m, StandardSignalArt StandardsignalArt)
            : base(name, wertindex, imageIndex, e, m, StandardsignalArt)
        {
            // The latch menu item is created before IsDigital is set, so the setter can hide it
            // and show the scaling entry.
            eingangKonfiguration = LatchedDigitalEingang.EingangsKonfigurationen.Normal;
            MenuItemLatchKonfig = new MenuItem(Form1.res.GetString("txt234"), new EventHandler(LatchKonfigCallBack));
            popupMenu.MenuItems.Add(MenuItemLatchKonfig);
            IsDigital = false;
        }

        /// <summary>
        /// The menu item is added before IsDigital is restored so the visibility toggle takes
        /// effect. The signal kind is forced to voltage whatever value the base constructor loaded.
        /// </summary>
        public SensorSpannungsEingang(SerializationInfo i, StreamingContext context)
            : base(i, context)
        {
            MenuItemLatchKonfig = new MenuItem(Form1.res.GetString("txt234"), new EventHandler(LatchKonfigCallBack));
            popupMenu.MenuItems.Add(MenuItemLatchKonfig);

            IsDigital = i.GetBoolean("digital");
            eingangKonfiguration = (LatchedDigitalEingang.EingangsKonfigurationen)i.GetValue("EKonf", 
																		typeof(int));
            StandardsignalArt = StandardSignalArt.Spannung;
        }

        new public void GetObjectData(SerializationInfo si, StreamingContext c)
        {
            base.GetObjectData(si, c);
            si.AddValue("digital", IsDigital);
            si.AddValue("EKonf", (int)eingangKonfiguration);
        }

        /// <summary>
        /// Digital mode is taken from the range itself, so every range change can switch the input
        /// between analog and digital.
        /// </summary>
        public override void SetRange(CWertebereich Wertebereich)
        {
            base.SetRange(Wertebereich);
            IsDigital = Wertebereich.IsDigital();
        }

        /// <summary>
        /// legt den Modus des G2DigitalLatchKonfiguration_Eingang fest
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LatchKonfigCallBack(Object sender, EventArgs e)
        {
            // Opens the latch dialog with the current configuration. On OK, the new one is stored
            // between OnBeforeChange and the change notifications.
            G2DIEingangKonfig Konfig = new G2DIEingangKonfig(eingangKonfiguration);
            Konfig.ShowDialog();
            if (Konfig.DialogResult == DialogResult.OK)
            {
                OnBeforeChange(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
                eingangKonfiguration = Konfig.Konf;
                operand.OnChanged(new ItemChangedInfo(ItemChangedInfo.Art.Changed));                
                OnChanged(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
            }
        }

        /// <summary>
        /// Digital inputs first refresh their label, then pick the icon from the latch
        /// configuration: Normal uses the stored icon, HiLatched 3 and LowLatched 4. Any other
        /// value leaves the icon as it is. Analog inputs use the scaled or unscaled icon.
        /// </summary>
        protected override void SetIcons()
        {
            if (IsDigital)
            {
                SetText(operand.Name);
                switch (EKonf)
                {
                    case LatchedDigitalEingang.EingangsKonfigurationen.Normal:                        
                        this.SelectedImageIndex = this.ImageIndex = _ImageIndex;
                        break;

                    case LatchedDigitalEingang.EingangsKonfigurationen.HiLatched:                        
                        this.SelectedImageIndex = this.ImageIndex = 3;
                        break;

                    case LatchedDigitalEingang.EingangsKonfigurationen.LowLatched:                        
                        this.SelectedImageIndex = this.ImageIndex = 4;
                        break;
                }                
                return;
            }
 	        base.SetIcons();
        }

        public override void GetMinimalFirmwareVersion(out uint hauptVersion, out uint subVersion)
        {
            hauptVersion = 1;
            subVersion = 4;
        }

        /// <summary>
        /// Analog rows show the measuring range and, when scaled, the scaled range. Digital rows
        /// format txt380 with the module's measuring range and put the latch mode in the third
        /// column.
        /// </summary>
        public override System.Collections.ArrayList GetHardwarekonfigurationStrings()
        {
	        try	
	        {
		        if(operand.projekt != null && operand.projekt.IsUsed(operand))
		        {
			        System.Collections.ArrayList AL = 
                        new System.Collections.ArrayList(1);
			        string s1;
			        string s2 = "";

                    if (!IsDigital)
                    {
                        s1 = Form1.res.GetString("txtMessbereich") + ": "
                          + (GetModul() as ISensorSpannungsEingangContainer).MessbereichToString(operand.WertIndex);
                        if (IsSkaliert)
                        {
                            s2 = String.Format(Form1.res.GetString("txt379"),
                                            operand.wertebereich + operand.Wert.Einheit.ToString());
                        }
                    }
                    else
                    {
                        s1 = String.Format(Form1.res.GetString("txt380"),
                            (GetModul() as ISensorSpannungsEingangContainer).MessbereichToString(operand.WertIndex));
                        switch (eingangKonfiguration)
                        {
                            case LatchedDigitalEingang.EingangsKonfigurationen.Normal:
                                s2 = "Latch: "+"normal";
                                break;

                            case LatchedDigitalEingang.EingangsKonfigurationen.HiLatched:
                                s2 = "High Latched";
                                break;

                            case LatchedDigitalEingang.EingangsKonfigurationen.LowLatched:
                                s2 = "Low Latched";
                                break;
                        }
                    }			
			        AL.Add(new string[3]{operand.Name, s1, s2});
			        return AL;
		        }
		        return null;
	        }
	        catch
	        {
		        return null;
	        }
        }

        /// <summary>
        /// In digital mode the label is the name, six spaces and the module's measuring range, and
        /// the range is added only when the module implements ISensorSpannungsEingangContainer.
        /// Analog mode uses the range-and-unit label of the base class.
        /// </summary>
        public override string SetText(string Text)
        { 
            if(IsDigital)
            {
                if (Text != null)
                {
                    this.Text = Text;
                    ISensorSpannungsEingangContainer Cont = GetModul() as ISensorSpannungsEingangContainer;
                    if (Cont != null)
                    {
                        this.Text += "      " + (GetModul() as ISensorSpannungsEingangContainer).MessbereichToString(operand.WertIndex);                                                        
                    }
                }
            }
            else
            {
                return base.SetText(Text);
            }
            return Text;
        }
    }   

    /// <summary>
    /// Analog Ausgang, Bits "WertIndex" des Datenpaketes werden gesetzt
    /// Spezialisierung des Aktors
    /// </summary>
    [Serializable]
    public class AnalogAusgang : AnalogEingang, ISerializable
    {
        /// <summary>
        /// Uses the bare base constructor with Typen.Output, then builds an AnalogAusgang operand
        /// and an AnalogOutControl in place of the input ones.
        /// </summary>
        public AnalogAusgang(string name, int wertindex, int imageIndex, 
                                 CEinheit einheit, IModul modul,CWertebereich Wertebereich) 
			    : base(name, Typen.Output, imageIndex, einheit)
        {
            operand = new HardwareOperand(name, Operand.Art.AnalogAusgang, modul, wertindex, 
                                          defaultEinheit, Wertebereich);
            operand.ItemSelectionChanged += new Operand.ItemSelectionChangedEventHandler(OnOperandSelectionChanged);
            operand.WertGeaendert += new Operand.WertGeaendertEventHandler(OnOperandWertGeändert);

            this.control = new AnalogOutControl(this);
            control.OnValueChanged += new ModControl.ValueChanged(OnControlWertGeändert);

            SetText(operand.Name);
        }

	    /// <summary>
	    /// All restoring, including event wiring and creating the control, is done by the
	    /// AnalogEingang deserialization constructor.
	    /// </summary>
	    public AnalogAusgang(SerializationInfo i, StreamingContext context)
			    : base(i, context)
	    {
	    }

	    /// <summary>
	    /// Edits in the control never change the operand's value here. They only trigger
	    /// SetValueToPA.
	    /// </summary>
	    private void OnControlWertGeändert(Object sender, ModControl.ValueInfo wert)
	    {
		    operand.SetValueToPA();
	    }

	    /// <summary>
	    /// Both simulation and online show the control as an indicator, so outputs can never be
	    /// edited in any mode.
	    /// </summary>
	    public override void ChangeModus(Form1.ProgModus mod)
	    {
		    switch(mod)
		    {
			    case Form1.ProgModus.Programieren:
				    control.mod = ModControl.Modus.None;
				    SubControlsAktualisieren(false);
				    break;

			    case Form1.ProgModus.Simulation:
				    control.mod = ModControl.Modus.Indicator;
				    SubControlsAktualisieren(true);
				    break;

			    case Form1.ProgModus.Online:
				    control.mod = ModControl.Modus.Indicator;
				    SubControlsAktualisieren(true);
				    break;
		    }
	    }
    }

    /// <summary>
    /// Hardwareausgang mit Skalierungsfähigkeit
    /// </summary>
    [Serializable]
    public class SkalierbarerAnalogAusgang : AnalogAusgang, ISerializable, ISkalierbar
    {
        #region Felder & Properties
        /// <summary>
        /// Unlike the input version, the setter refreshes the icons on every assignment.
        /// </summary>
        protected bool _fSkaliert;
        public bool IsSkaliert
        {
            set
            {
                _fSkaliert = value;
                SetIcons();
            }
            get { return _fSkaliert; }
        }

        /// <summary>
        /// Keeps the unscaled icon in _ImageIndex so SetIcons can restore it after showing icon 5.
        /// </summary>
        public override int imageIndex
        {
            get { return _ImageIndex; }
            set { base.imageIndex = _ImageIndex = value; }
        }

        protected int _ImageIndex;

        protected MenuItem MenuItemSkalierung;

        /// <summary>
        /// This is the range that GetObjectData saves under "cwerteber". In this file it is
        /// assigned only in the two constructors, from the constructor argument or the loaded
        /// value.
        /// </summary>
        public CWertebereich eingangsWertebereich;
        #endregion

        #region Konstruktoren

        public SkalierbarerAnalogAusgang(string name, int wertindex, int imageIndex, 
                                   CEinheit e, IModul m,CWertebereich Wertebereich)
                : base(name, wertindex, imageIndex, e, m, Wertebereich)
        {
            this.imageIndex = imageIndex;
            MenuItemSkalierung = new MenuItem(Form1.res.GetString("txt288"),
                                              new EventHandler(ScaleCallBack));
            popupMenu.MenuItems.Add(MenuItemSkalierung);
            eingangsWertebereich = Wertebereich;
        }

        /// <summary>
        /// Rebuilds the scaling menu entry and derives IsSkaliert from the loaded range and unit
        /// before SetRange applies that range.
        /// </summary>
        public SkalierbarerAnalogAusgang(SerializationInfo i, StreamingContext context)
                : base(i, context)
        {
            imageIndex = this.ImageIndex;

            MenuItemSkalierung = new MenuItem(Form1.res.GetString("txt288"),
                                              new EventHandler(ScaleCallBack));
            popupMenu.MenuItems.Add(MenuItemSkalierung);
            CWertebereich w = (CWertebereich)i.GetValue("cwerteber", typeof(CWertebereich));
            IsSkaliert = (w != null) && ((w != operand.wertebereich) || (operand.Wert.Einheit != defaultEinheit));
            if (operand.wertebereich != null)
            {
                SetRange(w);
            }
            eingangsWertebereich = w;
            SetToolTipText();
        }
        #endregion

        #region Funktionalität

        new public void GetObjectData(SerializationInfo si, StreamingContext c)
        {
            base.GetObjectData(si, c);
            si.AddValue("cwerteber", eingangsWertebereich);
        }
                
        /// <summary>
        /// Opens no dialog; it only refreshes the tooltip.
        /// </summary>
        protected virtual void ScaleCallBack(Object sender, EventArgs e)
        {
            this.SetToolTipText();
        }

        /// <summary>
        /// Returns 0 when the range equals the original range. Otherwise it returns the span
        /// divided by auflösung, for example 0 to 100 with auflösung 10000 gives 0.01 before
        /// ToStdFloat.
        /// </summary>
        public virtual uint GetSkalierungKoefizient()
        {
            if (operand.wertebereich == operand.OriginalWertebereich)
            {
                return 0;
            }
            return ((operand.wertebereich.max - operand.wertebereich.min)
                    / (GFloat) (int)operand.wertebereich.auflösung).ToStdFloat();
        }

        /// <summary>
        /// Difference between the scaled and original minimum, converted by ToStdFloat.
        /// </summary>
        public virtual uint GetSkalierungOffset()
        {
            return (operand.wertebereich.min - operand.OriginalWertebereich.min).ToStdFloat();
        }
        
        public override void SetRange(CWertebereich Wertebereich)
        {
            base.SetRange(Wertebereich);
            SetIcons();
        }

        /// <summary>
        /// Icon 5 marks a scaled output; otherwise the stored unscaled icon is used. Selected and
        /// normal icon are set together.
        /// </summary>
        protected virtual void SetIcons()
        {
            if (IsSkaliert)
            {
                this.SelectedImageIndex = this.ImageIndex = 5;
            }
            else
            {
                this.SelectedImageIndex = this.ImageIndex = _ImageIndex;
            }
        }

        public override void GetMinimalFirmwareVersion(out uint hauptVersion, out uint subVersion)
        {
            hauptVersion = 1;
            subVersion = 4;
        }

        public virtual void SetEinheit(CEinheit einheit)
        {
            if (einheit != this.operand.Wert.Einheit)
            {
                operand.Wert.Einheit = einheit;
                control.SetEinheit(einheit);
                SetText(operand.Name);
            }
        }

        /// <summary>
        /// While scaled, the tooltip shows the output range label with the original maximum and
        /// default unit. Otherwise it is cleared.
        /// </summary>
        public virtual void SetToolTipText()
        {
            if (IsSkaliert)
            {
                this.ToolTipText = Form1.res.GetString("txtAusgangsbereich") + ":"
                                   + operand.OriginalWertebereich.max  + defaultEinheit;
            }
            else
            {
                this.ToolTipText = "";
            }
        }

        /// <summary>
        /// Same row layout as the scalable input: name, original maximum with default unit, and the
        /// scaled range only when scaled. An unused operand or any exception yields null.
        /// </summary>
        public override System.Collections.ArrayList GetHardwarekonfigurationStrings()
        {
 	        try	
	        {
		        if(operand.projekt != null && operand.projekt.IsUsed(operand))
		        {
			        ArrayList AL = new ArrayList(1);
			        string s1;
			        string s2 = "";
                    s1 = Form1.res.GetString("txtMessbereich") + ": "
                                      + operand.OriginalWertebereich.max.ToString() + defaultEinheit.ToString();

                    if (IsSkaliert)
                    {
                        s2 = String.Format(Form1.res.GetString("txt379"),
                                        operand.wertebereich + operand.Wert.Einheit.ToString());                        
                    }			
			        AL.Add(new string[3]{operand.Name, s1, s2});
			        return AL;
		        }
		        return null;
	        }
	        catch
	        {
		        return null;
	        }
        }
        #endregion
    }
    
}
