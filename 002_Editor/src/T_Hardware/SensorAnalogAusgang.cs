  /*
   * Models a sensor analog output that maps an editable input range onto a fixed physical signal
   * range (0-10 V, 2-10 V, 0-20 mA or 4-20 mA). The signal kind and range index pick that range.
   * The coefficient and offset for the device come from both ranges. A range that counts as
   * digital switches the output to digital: scaling off, empty unit, scaling menu hidden. The
   * scaling dialog changes the range index and the input range, and both feed IsSkaliert and the
   * tooltip.
   */
  using ProgrammSpace;
  using System;
  using System.Collections;
  using System.Resources;
  using System.Runtime.Serialization;
  using System.Windows.Forms;
  using EvtaVel;
  using EvtaVel.Dialoge;
  
  namespace HardwareSpace
  {
      [System.Serializable()]
      public class SensorAnalogAusgang : SkalierbarerAnalogAusgang, ISerializable
      {
          // Informationen ueber den Ausgangsbereich
          protected int AusgangsbereichIndex;
          /// <summary>
          /// Selects, together with AusgangsbereichIndex, the physical range returned by
          /// GetAusgangsBereich.
          /// </summary>
          public StandardSignalArt StandardsignalArt;
  		private bool _fDigital;
          
          public CWertebereich ausgangsWertebereich
          {
              get
              {
                  return GetAusgangsBereich(this.AusgangsbereichIndex, this.StandardsignalArt);
              }
          }
          
          /// <summary>
          /// Setting true turns scaling off, clears the unit and hides the scaling menu. Setting
          /// false shows the menu again. Icons are refreshed in both cases.
          /// </summary>
          public bool fDigital
          {
          	get { return _fDigital; }
          	set { _fDigital = value;
                  if (_fDigital)
                  {
  		        	IsSkaliert = false;
  			        SetEinheit(new CEinheit(""));
  			        MenuItemSkalierung.Visible = false;   
                  }
                  else
                  {
                      MenuItemSkalierung.Visible = true;
                  }
  		        SetIcons(); }
          }          
          
          // Konstruktor mit Parametern
          public SensorAnalogAusgang(string name, int wertindex, int imageIndex, CEinheit e, IModul m, CWertebereich Wertebereich, StandardSignalArt standardsignalArt)
              : base(name, wertindex, imageIndex, e, m, Wertebereich)
          {
              StandardsignalArt = standardsignalArt;
          }
          
          public SensorAnalogAusgang(SerializationInfo i, StreamingContext context)
              : base(i, context)
          {
              AusgangsbereichIndex = i.GetInt32("AusgBerI");
              StandardsignalArt = (StandardSignalArt)i.GetInt32("StdSignalArt");
              SetToolTipText();
          }
          
          //
          // ISerializable Member
          //
          public void GetObjectData(SerializationInfo si, StreamingContext c)
          {
              base.GetObjectData(si, c);
              si.AddValue("AusgBerI", AusgangsbereichIndex);
              si.AddValue("StdSignalArt", (int)StandardsignalArt);
          }
          
          /// <summary>
          /// Hides the base method and sets the operand kind directly.
          /// </summary>
          public new void SetOperandArt(Operand.Art art)
          {
              operand.art = art;
          }
  
  		/// <summary>
  		/// Every range change also recomputes fDigital, so a digital range always resets the
  		/// scaling.
  		/// </summary>
  		public override void SetRange(ProgrammSpace.CWertebereich Wertebereich)
  		{
  			base.SetRange(Wertebereich);
              fDigital = Wertebereich.IsDigital();
  		}
  		
  		/// <summary>
  		/// On OK, the output counts as scaled when the input range differs from the original or a
  		/// range other than index 0 is chosen. The input range field is assigned after SetRange and
  		/// the notifications, then the tooltip is rebuilt.
  		/// </summary>
  		protected override void ScaleCallBack(object sender, EventArgs e)
  		{
  			SkalierungsDialogStandardsignaleOut dialog = new SkalierungsDialogStandardsignaleOut(StandardsignalArt, eingangsWertebereich, AusgangsbereichIndex);
  			dialog.ShowDialog();
  			if (dialog.DialogResult == DialogResult.OK)
  			{
  				OnBeforeChange (new ItemChangedInfo(ItemChangedInfo.Art.Changed));
  				AusgangsbereichIndex = dialog.AusgangsbereichIndex;
  				IsSkaliert = dialog.eingangsbereich != operand.OriginalWertebereich || dialog.AusgangsbereichIndex != 0;
  				SetRange(dialog.eingangsbereich);
  				
  				operand.OnChanged(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
  				OnChanged(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
  				
  				eingangsWertebereich = dialog.eingangsbereich;
  				
  				SetToolTipText();
  			}
  		}
  		
          /// <summary>
          /// Also passes the new unit to the control when one exists.
          /// </summary>
          public override CEinheit defaultEinheit
          {
              get { return base.defaultEinheit; }
              set
              {
                  base.defaultEinheit = value;
                  if (this.control != null)
                      this.control.SetEinheit(value);
              }
          }
  		
  		/// <summary>
  		/// Returns 0 when neither range differs from the default. Otherwise it returns the span
  		/// ratio: for input 0..100 on 0-10 V, k = 10 / 100 = 0.1.
  		/// </summary>
  		public override uint GetSkalierungKoefizient()
  		{
              // Wenn der Ausgangsbereich nicht skaliert ist, kann der Koefizient auf 0 zurückgesetzt werden
              if (this.eingangsWertebereich == this.operand.OriginalWertebereich && this.AusgangsbereichIndex == 0) return 0;
  			
              return ((ausgangsWertebereich.max - ausgangsWertebereich.min) / (eingangsWertebereich.max - eingangsWertebereich.min)).ToStdFloat();
  		}
  		
  		/// <summary>
  		/// offset = outMin - k * inMin. For input 0..100 on 4-20 mA, k = 0.016 / 100 = 0.00016, and
  		/// the offset is 0.004.
  		/// </summary>
  		public override uint GetSkalierungOffset()
  		{
  			GFloat k = (ausgangsWertebereich.max - ausgangsWertebereich.min) / (eingangsWertebereich.max - eingangsWertebereich.min);
              return (ausgangsWertebereich.min - k * eingangsWertebereich.min).ToStdFloat();
  		}
  		
          /// <summary>
          /// Index 0 selects the range from zero, and any other index selects the raised zero (2 V
          /// or 4 mA). Any signal kind other than voltage is treated as current. The third value is
          /// the step count.
          /// </summary>
          public static CWertebereich GetAusgangsBereich(int AusgangsbereichIndex, StandardSignalArt art)
          {
              switch (art)
              {
                  case StandardSignalArt.Spannung:
                      switch (AusgangsbereichIndex)
                      {
                          case 0:
                              // U-Ausgang 0-10V
                              return new CWertebereich(0, 10, 10000);
                              
                          case 1:
                          default:
                              // U-Ausgang 2-10V
                              return new CWertebereich(2, 10, 8000);
                      }
                  case StandardSignalArt.Strom:
                  default:
                      switch (AusgangsbereichIndex)
                      {
                          case 0:
                              // I-Ausgang 0-20mA
                              return new CWertebereich(0, (decimal)0.02, 20000);
                              
                          case 1:
                          default:
                              // I-Ausgang 4-20mA
                              return new CWertebereich((decimal)0.004, (decimal)0.02, 16000);
                      }
              }
          }
  		
          /// <summary>
          /// The tooltip is the input range, then "-&gt;", then the physical range and the unit,
          /// but only while the output is scaled.
          /// </summary>
          public override void SetToolTipText()
          {
          	if (IsSkaliert)
  		{
              ToolTipText = eingangsWertebereich.ToString() + "->" + ausgangsWertebereich.ToString() + defaultEinheit.ToString();
  			}
  			else
  			{
  				ToolTipText = "";
              }
          }
          
          public override System.Collections.ArrayList GetHardwarekonfigurationStrings()
          {
              try
              {
                  if ((this.operand.projekt != null) && (this.operand.projekt.IsUsed(this.operand)))
                  {
                      ArrayList al = new ArrayList(1);
  
  					string strNeuerWertebereich = "";
  
                      // If the module is not an ISensorSpannungsEingangContainer, the cast yields
                      // null, and the resulting exception ends in the catch, which returns null.
                      string strAusgangsbereich = Form1.res.GetString("txtAusgangsbereich") + ": " + (GetModul() as ISensorSpannungsEingangContainer).MessbereichToString(operand.WertIndex);
  
  					if (IsSkaliert)
  					{
  						strNeuerWertebereich = eingangsWertebereich.ToString() + " -> " + ausgangsWertebereich.ToString() + defaultEinheit.ToString();
  					}
  					al.Add(new string[3] { this.operand.Name, strAusgangsbereich, strNeuerWertebereich });
  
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
      }
  }
