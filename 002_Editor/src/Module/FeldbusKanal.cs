/*
 * Models one fieldbus channel of a G2FBC module as an analog input or output. It is identified by
 * its ADI and shown with a FeldbusControl beside the tree node. The variable type (int16, or float
 * in either byte order) decides the value range pushed into the control, the operand and the base
 * item. It also decides whether the channel needs two consecutive words. The node text is the
 * operand name plus the fieldbus address the module derives from ADI. A context-menu dialog
 * changes address and type, while control values are written into the operand or pushed out with
 * SetValueToPA. ADI, type and byte order are serialized.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.Serialization;
using EvtaVel.Dialoge;
using ProgrammSpace;
using EvtaVel;

namespace HardwareSpace
{
    [Serializable]
    public class FeldbusItem : WertItem, ISerializable
    {

        /// <summary>
        /// Channel address passed to G2FBC.ADIToFeldbusAddr. Zero means the node text gets no
        /// address suffix.
        /// </summary>
        public ushort ADI;

        public enum VariablenTypen { T20_TYP_NOTUSED, T20_TYP_INT16, T20_TYP_FLOAT_LITTLEENDIAN, T20_TYP_FLOAT_BIGENDIAN };
        private VariablenTypen _variablenTyp;
        public VariablenTypen variablenTyp
        {
            get
            {
                return _variablenTyp;
            }
            set
            {
                _variablenTyp = value;

                // Every assignment re-applies the range through SetRange, which uses the control.
                // The constructor therefore creates the control before it sets the type.
                if (!this.Is2WortBreit)
                {
                    // Int16 range from -32760 to 32760. The third value, 65520, equals the span
                    // 32760 - (-32760).
                    this.SetRange(new ProgrammSpace.CWertebereich((GFloat)(-32760), (GFloat)32760, 65520));
                }
                else
                {
                    // Both float types share this range, with step 1E-21.
                    CWertebereich b = new CWertebereich(2147516160u, 2147450624u);
                    b.step = 1E-21m;
                    this.SetRange(b);
                }
            }
        }

        private bool _IsBigEndian;
        public bool IsBigEndian
        {
            get
            {
                return _IsBigEndian;
            }
            set
            {

                this._IsBigEndian = value;

                // Only the two float types follow the byte-order flag. BIGENDIAN with false
                // becomes LITTLEENDIAN, and LITTLEENDIAN with true becomes BIGENDIAN. INT16 is
                // left unchanged.
                if ( variablenTyp == VariablenTypen.T20_TYP_FLOAT_BIGENDIAN && !value)
                {
                    //auf little-Endian umstellen -> Variablentyp ändern
                    variablenTyp = VariablenTypen.T20_TYP_FLOAT_LITTLEENDIAN;
                }
                else if (variablenTyp == VariablenTypen.T20_TYP_FLOAT_LITTLEENDIAN)
                {
                    if (value)
                    {
                        variablenTyp = VariablenTypen.T20_TYP_FLOAT_BIGENDIAN;
                    }
                } 

            }
        }


        /// <summary>
        /// True for both float types. Such a channel occupies two words, which FreieAdressenFiltern
        /// takes into account.
        /// </summary>
        public bool Is2WortBreit
        {
            get
            {
                return (variablenTyp == VariablenTypen.T20_TYP_FLOAT_BIGENDIAN || variablenTyp == VariablenTypen.T20_TYP_FLOAT_LITTLEENDIAN);
            }
        }

        public bool IsFloat
        {
            get { return this.Is2WortBreit; }
        }

        //Konstruiert HardwareItem
        public FeldbusItem(string name, ushort WertIndex, HardwareItem.Typen typ, ushort ADI, int imageIndex, G2FBC modul)
            : base(name, typ, imageIndex)
        {
            this.ADI = ADI;

            // Inputs and outputs differ only in the operand kind. Both start with range (0, 0)
            // until the type assignment below sets the real range.
            if (typ == HardwareItem.Typen.Input)
            {

                operand = new HardwareOperand(name, Operand.Art.AnalogEingang, modul, (int)WertIndex, new CEinheit(""), new ProgrammSpace.CWertebereich(0, 0), true);
                control = new EvtaVel.Controls.FeldbusControl(this);
                ((EvtaVel.Controls.FeldbusControl)control).OnValueChanged += new EvtaVel.Controls.FeldbusControl.ValueChanged(OnControlWertGeändert);
            }
            else if (typ == HardwareItem.Typen.Output)
            {

                operand = new HardwareOperand(name, Operand.Art.AnalogAusgang, modul, (int)WertIndex, new CEinheit(""), new ProgrammSpace.CWertebereich(0, 0), true);
                control = new EvtaVel.Controls.FeldbusControl(this);
                ((EvtaVel.Controls.FeldbusControl)control).OnValueChanged += new EvtaVel.Controls.FeldbusControl.ValueChanged(OnControlWertGeändert);
            }

            // Sets the int16 range through the property, now that the control exists.
            this.variablenTyp = VariablenTypen.T20_TYP_INT16;

            _Konstruiere();
            // Takes the module as passed rather than calling GetModul.
            SetText(operand.Name, modul);
        }

        private void _Konstruiere()
        {
            operand.ItemSelectionChanged += new Operand.ItemSelectionChangedEventHandler(OnOperandSelectionChanged);
            operand.WertGeaendert += new Operand.WertGeaendertEventHandler(OnOperandWertGeändert);
            popupMenu.MenuItems.Add(Form1.res.GetString("txt362"), new System.EventHandler(this._SetFeldbusKanalEvntHndler));
            SetToolTipText();
        }

        public FeldbusItem(SerializationInfo i, StreamingContext context)
            : base(i, context)
        {
            ADI = i.GetUInt16("ADI");
            // Written to the field, so the setter's range update does not run here.
            this._variablenTyp = (VariablenTypen)i.GetInt32("vtyp");
            // Set through the property, which may switch a stored float type to match the stored
            // byte order.
            this.IsBigEndian = i.GetBoolean("BigE");

            if (operand.IsInput)
            {
                control = new EvtaVel.Controls.FeldbusControl(this);
                ((EvtaVel.Controls.FeldbusControl)control).OnValueChanged += new EvtaVel.Controls.FeldbusControl.ValueChanged(OnControlWertGeändert);
            }
            else if (operand.IsOutput)
            {
                control = new EvtaVel.Controls.FeldbusControl(this);
                ((EvtaVel.Controls.FeldbusControl)control).OnValueChanged += new EvtaVel.Controls.FeldbusControl.ValueChanged(OnControlWertGeändert);
            }
            // Wires the same handlers, menu entry and tooltip as the normal constructor.
            _Konstruiere();
        }

        public new void GetObjectData(SerializationInfo si, StreamingContext c)
        {
            base.GetObjectData(si, c);
            si.AddValue("ADI", ADI);
            si.AddValue("vtyp", (int)_variablenTyp);
            si.AddValue("BigE", this._IsBigEndian);
        }

        public override void Deserialisierung(IModul modul)
        {
            base.Deserialisierung(modul);
            // Rebuilds the node text with the address suffix once the module is known again.
            SetText(operand.Name,(G2FBC)modul);
        }


        public override void SubControlRegistrieren(TreeView tree)
        {
            tree.Controls.Add(this.control);
        }

        public override void SubControlsAktualisieren()
        {
            bool enable = GetProgModus() != EvtaVel.Form1.ProgModus.Programieren && IsVisible;
            this.control.Visible = false;
            if (enable)
            {
                // Placed 20 px right of the node, 200 px wide and as tall as the node. It is
                // hidden first, so it stays hidden in programming mode or when the node is not
                // visible.
                control.SetBounds(this.Bounds.Right + 20, Bounds.Top, 200, Bounds.Height);
                control.Visible = enable;
            }
        }

        public override void SubControlsAktualisieren(bool enable)
        {
            if (enable)
            {
                control.Visible = GetProgModus() != EvtaVel.Form1.ProgModus.Programieren && IsVisible;
                if (control.Visible)
                {
                    control.SetBounds(this.Bounds.Right + 20, Bounds.Top, 200, Bounds.Height);
                }
                control.Value = operand.Wert;
            }
        }

        public override void ChangeModus(EvtaVel.Form1.ProgModus mod)
        {
            switch (mod)
            {
                case EvtaVel.Form1.ProgModus.Programieren:
                    this.control.mod = EvtaVel.Controls.ModControl.Modus.None;
                    break;

                case EvtaVel.Form1.ProgModus.Simulation:
                    // In simulation, an analog input takes input and sends its current value out
                    // at once, and an output only indicates. A digital input keeps its mode, and
                    // any other kind returns without change.
                    switch (this.operand.art)
                    {

                        case Operand.Art.DigitalEingang:
                            break;

                        case Operand.Art.AnalogEingang:
                            this.control.mod = EvtaVel.Controls.ModControl.Modus.Input;
                            operand.SetValueToPA();
                            break;

                        case Operand.Art.AnalogAusgang:
                            this.control.mod = EvtaVel.Controls.ModControl.Modus.Indicator;
                            break;

                        default:
                            return;
                    }
                    break;
                case EvtaVel.Form1.ProgModus.Online:
                    this.control.mod = EvtaVel.Controls.ModControl.Modus.Indicator;
                    break;
            }
        }

        private void OnControlWertGeändert(object sender, EvtaVel.Controls.ModControl.ValueInfo wert)
        {
            // An analog input with a new value is written into the operand. In every other case,
            // including an unchanged input, the current value is pushed out with SetValueToPA.
            if (operand.art == Operand.Art.AnalogEingang && operand.Wert != wert.Value)
            {
                this.operand.SetWert(wert.Value);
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
        /// The range goes to the control, the operand's original range and the base, in that order.
        /// Then the node text is rebuilt.
        /// </summary>
        public override void SetRange(CWertebereich Wertebereich)
        {
            control.SetRange(Wertebereich);
            operand.OriginalWertebereich = Wertebereich;
            base.SetRange(Wertebereich);
            SetText(operand.Name);
        }

        /// <summary>
        /// Example: name "X" with ADI 5 becomes "X (a)", where a is ADIToFeldbusAddr(5). With ADI
        /// 0, or when the module lookup throws, the text stays "X" because the exception is
        /// swallowed.
        /// </summary>
        public override string SetText(string Text)
        {
            if (Text != null)
            {
                this.Text = Text;

                try
                {
                    G2FBC modul = (G2FBC)GetModul();
                    if (ADI > 0 &&  modul != null)
                        this.Text += " (" + modul.ADIToFeldbusAddr(ADI) + ")";
                }
                catch
                {
                }


            }
            // Returns the plain name passed in, not the text with the suffix.
            return Text;
        }

        /// <summary>
        /// Same result as the public overload, but with the module given and without exception
        /// handling.
        /// </summary>
        private string SetText(string Text, G2FBC modul)
        {
            if (Text != null)
            {
                this.Text = Text;

                if (ADI > 0)
                    this.Text += " (" + modul.ADIToFeldbusAddr(ADI) + ")";
            }
            return Text;
        }

        private void _SetFeldbusKanalEvntHndler(object sender, System.EventArgs e)
        {

            ushort[] listSource;

            // Asks the module for free fieldbus addresses. The flag is true for outputs.
            listSource = ((G2FBC)this.GetModul()).GetFreieFeldbusAdressen(this.operand.art == Operand.Art.AnalogAusgang);
                
            FeldbusItemEigenschaften d = new FeldbusItemEigenschaften(this.operand.Name, this.variablenTyp, listSource, ((G2FBC)GetModul()).ADIToFeldbusAddr(this.ADI));
            d.ShowDialog(Form1.form);
            // A negative address means none was chosen, so nothing is changed.
            if (d.DialogResult == DialogResult.OK && d.feldbusAdresse >= 0)
            {

                this.OnBeforeChange(new ItemChangedInfo(ItemChangedInfo.Art.Changed));

                // Maps the chosen fieldbus address back to an ADI.
                this.ADI = ((G2FBC)GetModul()).FeldbusAddrToADI(d.feldbusAdresse);

                if (d.IsInt16)
                {
                    this.variablenTyp = VariablenTypen.T20_TYP_INT16;    
                }
                else
                {
                    // For float, the byte order comes from the current IsBigEndian flag.
                    if(this.IsBigEndian)
                        this.variablenTyp = VariablenTypen.T20_TYP_FLOAT_BIGENDIAN;
                    else
                        this.variablenTyp = VariablenTypen.T20_TYP_FLOAT_LITTLEENDIAN;
                }

                // Refreshes the address suffix and the int16/float tooltip after the change.
                SetText(operand.Name);
                SetToolTipText();

            }
        }

        /// <summary>
        /// Int16 needs one word, so every free address fits. Float needs two, so only addresses
        /// whose next array entry is exactly one higher are kept. Example: {3, 4, 5, 9} gives {3,
        /// 4}. Here 5 is dropped because 9 follows it, and the last entry is never kept because the
        /// loop stops before it. Since neighbouring entries are compared, the result depends on
        /// their order.
        /// </summary>
        public static ushort[] FreieAdressenFiltern(ushort[] freieAdressen,VariablenTypen varTyp)
        {

            if (varTyp == VariablenTypen.T20_TYP_INT16)
                return freieAdressen;

            int count = freieAdressen.Length;
            ushort[] tmp = new ushort[count];
            int k = 0;
            for (ushort i = 0; i < count - 1; ++i)
            {
                
                switch (varTyp)
                {
                    case VariablenTypen.T20_TYP_FLOAT_LITTLEENDIAN:
                    case VariablenTypen.T20_TYP_FLOAT_BIGENDIAN:
                        if (freieAdressen[i] + 1 == freieAdressen[i + 1])
                            tmp[k++] = freieAdressen[i];
                        break;
                }
            }

            // tmp holds k matches at its start, and only that part is returned.
            return Helpers.ArraySubset(tmp, 0, k);
        }

        public virtual void SetToolTipText()
        {
            this.ToolTipText = (this.IsFloat ? "float" : "int16");
        }

        public override System.Collections.ArrayList GetHardwarekonfigurationStrings()
        {
            string Variablentyp, Feldbusadresse;
            try
            {
                if (operand.projekt != null && operand.projekt.IsUsed(operand))
                {

                    // Both float types are reported as "Float".
                    switch (this._variablenTyp)
                    {
                        case VariablenTypen.T20_TYP_INT16:
                            Variablentyp = "Int16";
                            break;
                        default:
                            Variablentyp = "Float";
                            break;
                    }

                    ArrayList StrListe = new ArrayList(1);
                    // The resource text txt382 followed by the fieldbus address for ADI.
                    Feldbusadresse = Form1.res.GetString("txt382") + ((G2FBC)this.GetModul()).ADIToFeldbusAddr(this.ADI);
                    StrListe.Add(new string[] { operand.Name, Variablentyp, Feldbusadresse });
                    return StrListe;

                }
            }
            catch
            {
                return null;
            }

            return null;
        }
    }
}
