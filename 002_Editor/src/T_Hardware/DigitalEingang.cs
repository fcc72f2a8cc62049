  /*
   * Represents a digital input whose InputButton shows the operand's 0/1 value and, in simulation,
   * sets it. The operand's value-change event updates the button, and a click writes the button's
   * value back to the operand and the process image. The program mode decides whether the button
   * takes input, only shows the value, or gets mode None. The on and off colors are serialized,
   * and the event wiring is rebuilt in both constructors.
   */
  using System;
  using System.Runtime.Serialization;
  using System.Drawing;
  using System.Windows.Forms;
  using EvtaVel;
  using EvtaVel.Controls;
  using ProgrammSpace;
  
  namespace HardwareSpace
  {
  	[System.Serializable()]
  	public class DigitalEingang: WertItem, ISerializable
  	{
  		// Konstruktor mit Parametern
          public DigitalEingang(string name, int wertindex, int imageIndex, IModul m, Color onf, Color offf) : base(name, HardwareItem.Typen.Input, imageIndex)
  		{
              control = new InputButton();
  
  			// The operand is limited to the range 0..1 with a step of 1.
  			operand = new HardwareOperand(name, ProgrammSpace.Operand.Art.DigitalEingang, m, wertindex, new CWertebereich(0, 1, 1));
  			operand.ItemSelectionChanged += new Operand.ItemSelectionChangedEventHandler(this.OnOperandSelectionChanged);
  			operand.WertGeaendert += new Operand.WertGeaendertEventHandler(this.OnOperandWertGeändert);
  			
              ((InputButton)control).ONFarbe = onf;
              ((InputButton)control).OFFFarbe = offf;
              ((InputButton)control).Click += new EventHandler(control_Click);
          }
          
          /// <summary>
          /// Creates a new button and attaches the same handlers as the other constructor, then
          /// restores the saved colors.
          /// </summary>
          public DigitalEingang(SerializationInfo i, StreamingContext context) : base(i, context)
          {
              control = new InputButton();
  
              operand.ItemSelectionChanged += new Operand.ItemSelectionChangedEventHandler(OnOperandSelectionChanged);
              operand.WertGeaendert += new Operand.WertGeaendertEventHandler(OnOperandWertGeändert);
              this.control.Click += new EventHandler(control_Click);
              
              ((InputButton)control).ONFarbe = (Color)i.GetValue("ONFarbe", typeof(Color));
              ((InputButton)control).OFFFarbe = (Color)i.GetValue("OFFFarbe", typeof(Color));
          }
  		
          //
          // ISerializable Member
          //
          public new void GetObjectData(SerializationInfo si, StreamingContext c)
  		{
              base.GetObjectData(si, c);
              si.AddValue("ONFarbe", ((InputButton)control).ONFarbe);
              si.AddValue("OFFFarbe", ((InputButton)control).OFFFarbe);
          }
          
          // Simulation
          public override void ChangeModus(Form1.ProgModus mod)
          {
              // Simulation makes the button accept input and Online makes it an indicator, both
              // set before the controls are refreshed. Programming only sets mode None, because
              // the refresh with false changes nothing.
              switch (mod)
              {
                  case Form1.ProgModus.Programieren:
                      SubControlsAktualisieren(false);
                      control.mod = ModControl.Modus.None;
                      break;
                  case Form1.ProgModus.Simulation:
                      control.mod = ModControl.Modus.Input;
                      SubControlsAktualisieren(true);
                      break;
                  case Form1.ProgModus.Online:
                      control.mod = ModControl.Modus.Indicator;
                      SubControlsAktualisieren(true);
                      break;
              }
          }
          
          public override void SubControlRegistrieren(TreeView tree)
          {
              tree.Controls.Add(control);
          }
          
          /// <summary>
          /// Hides the button first, then shows it only outside programming mode while the item is
          /// visible. It sits 20 pixels right of the item, 10 wide, and at the item's height.
          /// </summary>
          public override void SubControlsAktualisieren()
          {
              bool v = GetProgModus() != Form1.ProgModus.Programieren && IsVisible;
              control.Visible = false;
              if (v)
              {
                  control.SetBounds(Bounds.Right + 20, Bounds.Top, 10, Bounds.Height);
                  control.Visible = v;
              }    
          }
  
          /// <summary>
          /// With false, nothing happens. With true, the button is placed like in the parameterless
          /// variant and gets the operand's current value.
          /// </summary>
          public override void SubControlsAktualisieren(bool enable)
          {
              if (enable)
              {
                  control.Visible = GetProgModus() != Form1.ProgModus.Programieren && IsVisible;
                  if (control.Visible)
                      control.SetBounds(Bounds.Right + 20, Bounds.Top, 10, Bounds.Height);
                  ((InputButton)control).Value = operand.Wert;
              }    
          }
  
          /// <summary>
          /// Copies the button's value into the operand and then writes it to the process image.
          /// </summary>
          private void control_Click(object sender, EventArgs e)
          {
              operand.Wert = ((InputButton)control).Value;
              operand.SetValueToPA();
          }
          
          public override void OnOperandWertGeändert(object sender, WertInfo info)
          {
              ((InputButton)control).Value = info.Wert;
          }
      }
  }
