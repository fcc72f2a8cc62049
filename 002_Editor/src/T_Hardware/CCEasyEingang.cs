  /*
   * Models one CCEasy analog input whose device range can be rescaled. It mirrors the CCEasy
   * output item with the two ranges swapped: the raw bounds in the 125-word text block are the
   * input range (_MinIn/_MaxIn), and the scaled values are _MinOut/_MaxOut. InitKonfig first takes
   * the device range from the configuration words and applies it, then decodes the raw bounds, the
   * name and the unit from this channel's text block. GetCCEasyDLText writes the same block layout
   * back. The Eingangsbereich property is derived each time from the raw bounds and the decimals.
   */
  using System;
  using System.Windows.Forms;
  using System.Collections;
  using System.Collections.Generic;
  using System.Resources;
  using System.Runtime.Serialization;
  using EvtaVel;
  using EvtaVel.Dialoge;
  using ProgrammSpace;
  
  namespace HardwareSpace
  {
  	[System.Serializable()]
  	public class CCEasyEingang : SkalierbarerAnalogEingang, ICCEasyIO, ISerializable
  	{
          #region ICCEasyIO Member
  
          public int decimals
          {
              get
              {
                  return _decimals;
              }
              set
              {
                  _decimals = value;
              }
          }
  
          /// <summary>
          /// An operand the project does not use gets a leading space and is cut to 9 characters.
          /// The setter trims leading whitespace again.
          /// </summary>
          public string IOName
          {
              get
              {
                  IProjekt p = GetProjekt();
                  if ((p != null) && p.IsUsed(operand))
                  {
  					return operand.Name;
                  }
              	else 
              	{
              		string s = ' ' + operand.Name;
              		if (s.Length > 9)
              		{
              			s = s.Remove(9);
              		}
                      return s;
              	}
              }
              set
              {
              	operand.Name = value.TrimStart(null);
              }
          }
          #endregion
  		
          #region deklarationen
          
  		private string _sEinheit;
  		int _decimals = 2;
          /// <summary>
          /// Raw input bounds, encoded in the text block as signed magnitude split at 10000.
          /// Eingangsbereich reads them with two decimal places.
          /// </summary>
          int _MinIn;
          int _MaxIn = 10000;
          
          /// <summary>
          /// Scaled bounds shown in the dialog. InitKonfig fills them from the configuration range.
          /// </summary>
          System.Nullable<decimal> _MinOut = 0;
          System.Nullable<decimal> _MaxOut = 100;
  		
  		#endregion
  		
  		// Konstruktor mit Parametern
  		public CCEasyEingang(string name, int wertindex, int imageIndex, CEinheit e, IModul m, CWertebereich Wertebereich ) : base(name, wertindex, imageIndex, e, m, Wertebereich)
  		{
  		}
  
          /// <summary>
          /// Uses the same keys as GetObjectData. Here _MinI/_MaxI are integers and _MinO/_MaxO are
          /// nullable decimals, the reverse of the output class.
          /// </summary>
          public CCEasyEingang(SerializationInfo i, StreamingContext context)
              : base(i, context)
  		{
              _decimals = i.GetInt32("_dec");
              _sEinheit = i.GetString("_sEinh");
              this._MinIn = i.GetInt32("_MinI");
              this._MaxIn = i.GetInt32("_MaxI");
              this._MinOut = (System.Nullable<decimal>)i.GetValue("_MinO", typeof(decimal));
              this._MaxOut = (System.Nullable<decimal>)i.GetValue("_MaxO", typeof(decimal));
              SetToolTipText();
          }
  		
  		/// <summary>
  		/// Compares the range derived from the raw bounds with the operand's range. No range is
  		/// rebuilt here.
  		/// </summary>
  		public override void Deserialisierung(IModul modul)
  		{
  			base.Deserialisierung(modul);
  			
  			this.IsSkaliert = this.Eingangsbereich != this.operand.wertebereich;
  		}
  		
          //
          // ISerializable Member
          //
          public new void GetObjectData(SerializationInfo si, StreamingContext c)
  		{
              base.GetObjectData(si, c);
              si.AddValue("_dec", _decimals);
              si.AddValue("_sEinh", this._sEinheit);
              
              si.AddValue("_MinI", this._MinIn);
              si.AddValue("_MaxI", this._MaxIn);
              si.AddValue("_MinO", this._MinOut);
              si.AddValue("_MaxO", this._MaxOut);
  		}
  		
  		/// <summary>
  		/// Edits run on local copies, so a cancelled dialog changes nothing. On OK, the change is
  		/// announced, the fields are copied, and the output range is applied.
  		/// </summary>
  		protected override void ScaleCallBack(object sender, EventArgs e)
  		{
  			string text = operand.Name;
              string sEinheit = this._sEinheit;
              System.Nullable<Int32> decimals_local = this._decimals;
              int minIn_local = this._MinIn;
              int maxIn_local = this._MaxIn;
              System.Nullable<decimal> MinOut_local = this._MinOut;
              System.Nullable<decimal> MaxOut_local = this._MaxOut;
  			
  			CCEasyInputSkalierungsDialog dialog = new CCEasyInputSkalierungsDialog(text, sEinheit, decimals_local, minIn_local, maxIn_local, MinOut_local, MaxOut_local);
  			dialog.ShowDialog();
  			if (dialog.DialogResult == DialogResult.OK)
  			{
  				OnBeforeChange(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
  				this._decimals = dialog.decimals;
  				this._sEinheit = dialog.sEinheit;
  				this._MinOut = dialog.MinOut;
  				this._MaxOut = dialog.MaxOut;
  				this._MinIn = dialog.MinIn;
  				this._MaxIn = dialog.MaxIn;
  				// IsSkaliert is set before SetRange so that any tooltip rebuilt there sees the new
  				// state.
  				IsSkaliert = dialog.ausgangsbereich != dialog.Eingangsbereich;
  				SetRange(dialog.ausgangsbereich);
  				
  				operand.OnChanged(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
  				OnChanged(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
  				
  				// Rebuilt after every field, including the unit, holds the new value.
  				this.SetToolTipText();
  			}
  		}
  		
  		/// <summary>
  		/// Returns one row {name, localized "input range" label with the raw range and unit, scaled
  		/// range marked "(CU)" or empty}. Returns null when the operand is unused or has no
  		/// project, or when anything throws.
  		/// </summary>
  		public override System.Collections.ArrayList GetHardwarekonfigurationStrings()
  		{
  			try
              {
                  if ((this.operand.projekt != null) && (this.operand.projekt.IsUsed(this.operand)))
  				{
  					ArrayList al = new ArrayList(1);
  					
  					string strEingangsbereich = Form1.res.GetString("txtEingangsbereich") + ": " + this.Eingangsbereich.ToString() + this._sEinheit;
  					string strNeuerWertebereich;
  					if (IsSkaliert)
  					{
  						strNeuerWertebereich = " -> " + this.operand.wertebereich.ToString() + "  (CU)";
  					}
  					else
  					{
  						strNeuerWertebereich = "";
  					}
  					al.Add(new string[3] {this.operand.Name, strEingangsbereich, strNeuerWertebereich});
  					
  					return al;
  				}
  				else
  				{
  					return null;
  				}
              }
              catch
              {
                  return null;
              }
  		}
  		
  		/// <summary>
  		/// Returns early while the range or the unit is null. The tooltip text is the raw range
  		/// with unit, then "-&gt;", then the operand's range.
  		/// </summary>
  		public override void SetToolTipText()
  		{
  			if ((this.operand.wertebereich == null) || (this._sEinheit == null))
  			{
  				return;
  			}
  			if (IsSkaliert)
  			{
  				ToolTipText = this.Eingangsbereich.ToString() + this._sEinheit + "->" + this.operand.wertebereich.ToString();
  			}
  			else
  			{
  				ToolTipText = "";
  			}
  		}
  		
  		/// <summary>
  		/// Uses the same 125-word layout as the output item, but words 25 to 32 carry the raw input
  		/// bounds. For example, _MaxIn = 10000 gives 0 in words 29/30 and 1 in words 31/32.
  		/// </summary>
  		public UInt16[] GetCCEasyDLText()
  		{
  			UInt16[] result = new UInt16[125];
  			
  			result[0] = 0;
            result[1] = (UInt16)operand.WertIndex;
            
            result[2] = result[3] = result[4] = result[5] = 0;
  			
  			string s;
  			s = Helpers.Substring(this.IOName, 0, 9);
  			s.ToCharArray().CopyTo(result, 6);
  			s = this._sEinheit == null ? "" : this._sEinheit;
  			s.ToCharArray().CopyTo(result, 15);
  			
            result[24] = (ushort) _decimals;

            int setValue;
            bool fNegativ;
            ushort wert;

            // The magnitude is split into value % 10000 and value / 10000, and bit 0x8000 of the
            // upper part marks a negative value.
            setValue = _MinIn;
            fNegativ = setValue < 0;
            if (fNegativ) setValue = -setValue;

            wert = (ushort)(setValue % 10000);
            result[25] = (ushort)(wert & 0x00FF);
            result[26] = (ushort)((wert & 0xFF00) >> 8);

            wert = (ushort)(setValue / 10000);
            if (fNegativ) wert |= 0x8000;
            result[27] = (ushort)(wert & 0x00FF);
            result[28] = (ushort)((wert & 0xFF00) >> 8);

            setValue = _MaxIn;
            fNegativ = setValue < 0;
            if (fNegativ) setValue = -setValue;

            wert = (ushort)(setValue % 10000);
            result[29] = (ushort)(wert & 0x00FF);
            result[30] = (ushort)((wert & 0xFF00) >> 8);

            wert = (ushort)(setValue / 10000);
            if (fNegativ) wert |= 0x8000;
            result[31] = (ushort)(wert & 0x00FF);
            result[32] = (ushort)((wert & 0xFF00) >> 8);
  			
  			return result;
  		}
  		
  		public override void GetMinimalFirmwareVersion(out uint hauptVersion, out uint subVersion)
  		{
  			base.GetMinimalFirmwareVersion(out hauptVersion, out subVersion);
  
  			// Minimal Firmware Version berichtigen (CCEasy IO wird minimal ab Firmware Rev. 1.11 unterstuetzt)
  			if ((hauptVersion < 1) || ((hauptVersion == 1) && (subVersion < 11)))
  			{
  				hauptVersion = 1;
  				subVersion = 11;
  			}
  		}
  		
  		/// <summary>
  		/// The configuration range becomes the device range and is applied before the raw bounds,
  		/// the name and the unit are decoded from the text block.
  		/// </summary>
  		public void InitKonfig(UInt16[] konfig, int konfigIndex, UInt16[] dlText, int dlTextIndex)
  		{
  			/*
  	 		* Bereich des CC-Eingangs lesen
  	 		*/
  			int index = konfigIndex + 4*(this.operand.WertIndex - 20);
  			// Four scaling words per input: the lower bound comes from words 0 and 1, the upper
  			// bound from words 2 and 3.
  			uint bereich_min = Helpers.ToUInt32(konfig[index + CPU_CCEasy.T0_MK_CCEASYEING_SKALIERUNGEN + 1], konfig[index + CPU_CCEasy.T0_MK_CCEASYEING_SKALIERUNGEN]);
  			uint bereich_max = Helpers.ToUInt32(konfig[index + CPU_CCEasy.T0_MK_CCEASYEING_SKALIERUNGEN + 3], konfig[index + CPU_CCEasy.T0_MK_CCEASYEING_SKALIERUNGEN + 2]);
  			
  			/*
  			 * Dezimalstellen lesen
  			 */
  			_decimals = konfig[konfigIndex + this.operand.WertIndex - 20 + CPU_CCEasy.T0_MK_CCEASYEING_DECIMALS];
              
  			//Genauigkeit
              uint Genauigkeit = 1;
              // Genauigkeit = 10^decimals. For example, 3 decimals give 1000 and so 100000 steps.
              for (int i = 0; i < _decimals; i++)
                  Genauigkeit *= 10;
              
              //Wertebereich CCEasy -> Wertebereich Gerät
              CWertebereich Wertebereich = new CWertebereich(bereich_min,bereich_max,100*Genauigkeit);  
              
              // Skalierungswerte setzen
              _MinOut = (decimal)Wertebereich.min;
              // The scaled values follow the configuration range, so the dialog opens with them.
              _MaxOut = (decimal)Wertebereich.max;
              
              // Skalierungsflag überprüfen
              this.IsSkaliert = Wertebereich != this.operand.OriginalWertebereich;
              
              //Wertebereich aktualisieren 
              this.SetRange(Wertebereich);
              
              // Moves to this channel's 125-word block.
              dlTextIndex = dlTextIndex + 125*(this.operand.WertIndex - 20);
              
              // Minimaler Eingang
              this._MinIn = (((int)(dlText[dlTextIndex + 28] & 127) << 8 | (int)dlText[dlTextIndex + 27])*10000 + ((int)dlText[dlTextIndex + 26] << 8 | (int)dlText[dlTextIndex + 25]));
              // Rebuilds high * 10000 + low and negates it when bit 7 of word 28 is set.
              if ((dlText[dlTextIndex + 28] & 128) != 0)
                  this._MinIn = -this._MinIn;
              
              // Maximaler Eingang
              this._MaxIn = ((((int)dlText[dlTextIndex + 32] & 127) << 8 | (int)dlText[dlTextIndex + 31])*10000 + ((int)dlText[dlTextIndex + 30] << 8 | (int)dlText[dlTextIndex + 29]));
              if ((dlText[dlTextIndex + 32] & 128) != 0)
                  this._MaxIn = -this._MaxIn;
              
              //Hardwarename -> Name fuer das Programm (Operand.Name)
              char[] ch = new char[9];
              // Exactly 9 characters fill the reused buffer, first for the name and then for the
              // unit.
              Helpers.ArraySubset(dlText, dlTextIndex + 6, 9).CopyTo(ch, 0);
              IOName = Helpers.ToString(ch);
              
              // Wenn der Name aber leer, dann Standardname (Text) verwenden...
              if (operand.Name == "")
              	IOName = this.Text;
              
              // SetText caps the shown name at 9 characters.
              this.SetText(operand.Name);
              
              //Einheit
              Helpers.ArraySubset(dlText, dlTextIndex + 15, 9).CopyTo(ch, 0);
              this._sEinheit = Helpers.ToString(ch);
              
              this.SetToolTipText();
  		}
  
  		/// <summary>
  		/// Hides the base property. It builds a new range on each call from the raw bounds with two
  		/// decimals, with 100 * 10^decimals steps.
  		/// </summary>
  		protected new CWertebereich Eingangsbereich
  		{
  			get	{ return new CWertebereich(CCEasyHelpers.Int32ToDecimal(_MinIn, 2), CCEasyHelpers.Int32ToDecimal(_MaxIn, 2), (uint)(100 * CCEasyHelpers.Get100Pr(_decimals))); }
  		}
  		
          /// <summary>
          /// A null name is returned unchanged. A name longer than 9 characters is reported in a
          /// message box and cut to 9.
          /// </summary>
          public override string SetText(string Text)
          {
              if (Text == null)
                  return Text;
  
              // Operandennamen -> max. 9 Zeichen
              if (Text.Length > 9)
              {
                  System.Windows.Forms.MessageBox.Show(EvtaVel.Form1.form, 
                      string.Format(EvtaVel.Form1.res.GetString("txt407"), Text), "Name");
                  Text = Text.Remove(9);
              }
  
              return base.SetText(Text);
          }
      }
  }
