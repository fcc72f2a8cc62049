using System.Collections.Generic;
using System;
using System.Runtime.Serialization;
using System.Text;
using EvtaVel;

namespace ProgrammSpace
{

    /// <summary>
    /// Operand bound to one value slot of a hardware module. Reads and writes go to the PA entry
    /// addressed by modul.PAIndex and WertIndex.
    /// </summary>
    [Serializable]
    public class HardwareOperand : Operand, ISerializable, IComparable
    {

        #region IComparable Member
        /// <summary>
        /// Orders by module group id first, then by WertIndex. obj must be a HardwareOperand with a
        /// module set. The group id fits a ushort, since Make stores it in one, so the int
        /// difference cannot overflow.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            int res  = modul.GetGrID() - (obj as HardwareOperand).modul.GetGrID();
            if (res != 0)
				return res;
			return WertIndex - (obj as HardwareOperand).WertIndex;
        }
        #endregion

        /// <summary>
        /// Gibt an, ob der Operand ein Eingang eines Moduls ist ( DA EA AA )
        /// </summary>
        public bool IsInput
        {
            get
            {
                return art == Operand.Art.DigitalEingang || art == Operand.Art.AnalogEingang;
            }
        }
        /// <summary>
        /// gibt an, ob der Operand einen Ausgang (DA, AA) definiert
        /// </summary>
        public bool IsOutput
        {
            get
            {
                return art == Operand.Art.AnalogAusgang || art == Operand.Art.DigitalAusgang;
            }
        }
        /// <summary>
        /// Indicates, that an Hardware Output has been already written during an Evaluation.
        /// </summary>
        public bool AusgangBeschrieben = false;

        public HardwareSpace.IModul modul;
        /// <summary>
        /// Gets a value indicating whether this instance is CC easy I/O.
        /// </summary>
        /// <value><c>true</c> if this instance is CC easy I/O; otherwise, <c>false</c>.</value>
        public bool IsCCEasyIO
        {
            get
            {
                HardwareSpace.WertItem it= modul.FindWertItem(this);
                return (it is HardwareSpace.CCEasyEingang || it is HardwareSpace.CCEasyAusgang);
            }
        }
        /// <summary>
        /// index is cast to ushort. Make keeps only the bits that stay within 16 bits after a shift
        /// by 5, which is indices 0 to 2047.
        /// </summary>
        public HardwareOperand(string name, Operand.Art art, HardwareSpace.IModul m, int index)
            : base(name, art)
        {
            IsHardwareOperand = true;
            modul = m;
            WertIndex = (ushort)index;
        }
        public HardwareOperand(string name, Operand.Art art, HardwareSpace.IModul m, int index, CWertebereich Wertebereich)
            : this(name, art, m, index)
        {
            OriginalWertebereich = Wertebereich;
            SetWertebereich(Wertebereich, true);
        }


        /// <summary>
        /// This constructor does not chain to the four-argument one, so the hardware flag, module
        /// and index are set again here.
        /// </summary>
        public HardwareOperand(string name, Operand.Art art, HardwareSpace.IModul m, int index, CEinheit einheit)
            : base(name, art, einheit)
        {
            IsHardwareOperand = true;
            modul = m;
            WertIndex = (ushort)index;
        }
        public HardwareOperand(string name, Operand.Art art, HardwareSpace.IModul m, int index, CEinheit einheit, CWertebereich Wertebereich)
            : base(name, art, einheit, Wertebereich)
        {
            IsHardwareOperand = true;
            modul = m;
            WertIndex = (ushort)index;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="HardwareOperand"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="art">The art.</param>
        /// <param name="m">The Module.</param>
        /// <param name="index">The index.</param>
        /// <param name="einheit">The einheit.</param>
        /// <param name="Wertebereich">The wertebereich.</param>
        /// <param name="IsDigitalAnalogUniversal">if set to <c>true</c> [is digital analog universal].</param>
        public HardwareOperand(string name, Operand.Art art, HardwareSpace.IModul m, int index, CEinheit einheit, CWertebereich Wertebereich,bool IsDigitalAnalogUniversal)
            : this(name, art, m, index, einheit, Wertebereich)
        {
            _isDigitalAnalogUniversal = IsDigitalAnalogUniversal;
        }
        public override string GetTreeItemText()
        {
            string prefix="";
            if (modul!=null)
                prefix = modul.GetText(true) + ": ";
            return prefix + sName;
        }
        /// <summary>
        /// Erzeugt ein Operand aus den Ursprünglichen Werten welche bei der Programmgenerierung eingegeben wurden und der jeweiligen Hardware entsprechen
        /// </summary>
        public override ushort[] Make()
        {
            // Words 1 and 2 from base.Make are overwritten. WertIndex goes into bits 5 to 15 of
            // word 0, beside the base bits. For example, WertIndex 3 ORs in 96 (0x60), while 2048
            // shifts to 65536 and truncates to 0.
            ushort[] ret = base.Make();
            ret[0] |= (ushort)(WertIndex << 5);

            ret[1] = modul.PAIndex;
            ret[2] = modul.GetGrID();
            return ret;
        }
        /// <summary>
        /// Holt den aktuellen Wert aus dem PA
        /// Description: This method setzt den Wert des Datapool Operanden anhand der Parameternummer und dem Eintrag in der Liste 
        ///                PAToDpTransferList. In dieser Liste sind die Parameternummern und die Parameterindizes gegen die Adresse, in der
        ///                der Parameterwert ist (PA1 ... PA6) und gegen den Offset abgespeichert. In dem PA ist immer ein Feld mit den 
        ///                Ausgangsparametern und den Eingangsprametern abgelegt.
        /// </summary>
        public void GetValueFromPA()
        {
            // A forced input in online mode keeps its forced value instead of the hardware
            // reading. Outputs are always refreshed.
            if (IsForced && GetProgModus() == Form1.ProgModus.Online && IsInput)
                return;
            // base.SetWert is used because the override would write the value just read straight
            // back to the PA.
            base.SetWert(new GFloat(Abarbeitung.GetHardwareValue(modul.PAIndex, WertIndex), Wert.Einheit));
        }
        /// <summary>
        /// Sets the value with a Gain and Offset applied 
        /// </summary>
        /// <param name="min">The min.</param>
        /// <param name="max">The max.</param>
        public void GetValueFromPA(GFloat min,GFloat max)
        {
            // Unlike the parameterless overload, this skips any forced operand online, inputs and
            // outputs alike.
            if (IsForced && GetProgModus() == Form1.ProgModus.Online)
                return;
            GFloat data=new GFloat(Abarbeitung.T0GetDCAusgang(min.ToStdFloat(), max.ToStdFloat(), modul.PAIndex, WertIndex), Wert.Einheit);
            base.SetWert(data);
        }
        /// <summary>
        /// Setzt einen Wert in das PAfeld des Datapool ein (Description: Dieses Methode setzt einene Wert in das PA-Feld für die Werte)
        /// </summary>
        public void SetValueToPA()
        {

            // Without a module there is no PA slot, so nothing is written.
            if (modul != null)
            {
                GFloat Value = Wert;
                Abarbeitung.SetHardwareValue(Value.ToStdFloat(), modul.PAIndex, WertIndex);
            }
        }
        public void SetValueToPA(GFloat Value)
        {

            if (modul != null)
            {             
                Abarbeitung.SetHardwareValue(Value.ToStdFloat(), modul.PAIndex, WertIndex);
            }
        }
        /// <summary>
        /// Setzt den Hardwarewert ins PA 
        /// </summary>
        /// <param name="wert"></param>
        public override void SetWert(GFloat wert)
        {
            // Order matters here. SetValueToPA reads Wert, so the base must store the new value
            // first.
            base.SetWert(wert);
            SetValueToPA();
        }

        #region serialization
        /// <summary>
        /// Gets the object data.
        /// </summary>
        /// <param name="si">The si.</param>
        /// <param name="c">The c.</param>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo si, System.Runtime.Serialization.StreamingContext c)
        {
            // Only the module is added here. The constructor below reads the other keys, so their
            // names must stay in step with base.GetObjectData.
            si.AddValue("modul", modul);
            base.GetObjectData(si, c);
        }
       
        /// <summary>
        /// This does not call the base serialization constructor. Every field is restored
        /// explicitly, and the context menu is rebuilt last.
        /// </summary>
        public HardwareOperand(System.Runtime.Serialization.SerializationInfo i, System.Runtime.Serialization.StreamingContext context)
        {

            modul = (HardwareSpace.IModul)i.GetValue("modul",typeof(object)); // Mono: ein nachgereichter Verweis passt nicht zum Typ einer Schnittstelle
            isForced = i.GetBoolean("Forced");           
            art=(Operand.Art)i.GetInt32("art");
            IsHardwareOperand = i.GetBoolean("isHOp");
            DefaultName = i.GetString("DefName");
            sName = i.GetString("sName");
            WertIndex = i.GetUInt16("WInd");
            wert = (GFloat)i.GetValue("wert",typeof(GFloat));
            // The original and current ranges are both restored to the same stored range.
            OriginalWertebereich =privWertebereich= (CWertebereich)i.GetValue("werteber",typeof(CWertebereich));
            InitKontextMenu();
        }

        #endregion

        public override CWertebereich wertebereich
        {
            get
            {
                return privWertebereich;
            }
        }

       

        /// <summary>
        /// Gibt den Forcen-Wertebereich dieses Operanden zurück
        /// Sprich: Der Wertebereich in dem er durch den User geforced werden kann
        /// </summary>
        public override CWertebereich GetForcenWertebereich()
        {
            // Any failure from the module, including a missing module, falls back to the operand's
            // own range.
            try
            {
                return modul.GetForcenWertebereich(this);
            }
            catch
            {
                return wertebereich;
            }
        }
		/// <summary>
		/// Gibt den Forcenwertebereich für den Operand zurück
		/// </summary>
		/// <param name="operand">Der Operand</param>
		/// <param name="bereich">Der Wertebereich</param>
		/// <returns>Wertebereich</returns>
		public static CWertebereich GetForcenWertebereich(HardwareOperand operand, CWertebereich bereich)
		{
			// Any failure falls back to the supplied range.
			try
			{
				return operand.modul.GetForcenWertebereich(operand, bereich);
			}
			catch
			{
				return bereich;
			}
		}
    }
	/// <summary>
	/// Variable für den Eingang in Macros
	/// </summary>
	[Serializable]
	public class MacroInputOperand : Operand, ISerializable
	{
		/// <summary>
		/// Macro input named "%" plus its index; operand "%3" has Index 3.
		/// </summary>
		int _Index;
		/// <summary>
		/// Gets the index.
		/// </summary>
		/// <value>The index.</value>
		public int Index
		{
			get { return _Index; }
		}

		private IProgrammTeil _macro;

		/// <summary>
		/// Initializes a new instance of the <see cref="MacroInputOperand"/> class.
		/// </summary>
		/// <param name="Index">The index.</param>
		/// <param name="Macro">The macro.</param>
		public MacroInputOperand(int Index, IProgrammTeil Macro)
			: base("%" + Index.ToString(), Operand.Art.MacroEingang)
		{
			_Index = Index;
			_macro = Macro;
		}
		/// <summary>
		/// Ist der index gleich
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public bool IsIndexGleich(short index)
		{
			return _Index == index;
		}

		#region Serialisierung

		/// <summary>
		/// Initializes a new instance of the <see cref="MacroInputOperand"/> class.
		/// </summary>
		/// <param name="i">The info.</param>
		/// <param name="context">Source and Destination of a given serialized stream</param>
		public MacroInputOperand(System.Runtime.Serialization.SerializationInfo i, System.Runtime.Serialization.StreamingContext context)
			: base(i, context)
		{
			// Index is not stored separately but rebuilt from the name, so "%3" gives 3. A name
			// without a number makes Int32.Parse throw and fails deserialization.
			Int32 result = 0;
			string stringvar = Name.Replace("%", "");
			result = Int32.Parse(stringvar);
			this._Index = result;

			try
			{
				// The macro reference is optional. If it is absent, the field stays null.
				this._macro = (IProgrammTeil)i.GetValue("macro", typeof(object));
			}
			catch
			{
			}
		}

		/// <summary>
		/// Gets the object data.
		/// </summary>
		/// <param name="si">The si.</param>
		/// <param name="c">The c.</param>
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo si, System.Runtime.Serialization.StreamingContext c)
		{
			base.GetObjectData(si, c);
			si.AddValue("macro", this._macro);
		}
		#endregion

		/// <summary>
		/// Replaces this input with the argument of the macro's single call. With zero or several
		/// calls, or on any failure, the operand returns itself.
		/// </summary>
		public override ProgrammSpace.Operand Translate()
		{
			List<MacroAufruf> m_aufrufe = projekt.GetMacroAufrufe(_macro.Name);
			if (m_aufrufe.Count != 1)
				return this;
			try
			{
				// Index is one-based, so "%1" takes parameter 0.
				Operand o = m_aufrufe[0].GetMacroParameterList()[_Index - 1];
				// Follows nested macro inputs until it reaches a non-macro operand, a null, or an
				// operand that translates to itself.
				while (o != null && o.art == Operand.Art.MacroEingang)
				{
					Operand t = o.Translate();
					if (object.ReferenceEquals(t, o))
						break;
					o = t;
				}
				return o;
			}
			catch
			{
				return this;
			}
		}
	}

}
