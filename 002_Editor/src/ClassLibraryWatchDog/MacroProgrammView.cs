using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Data;
using System.Runtime.Serialization.Formatters.Soap;
using EvtaVel;

namespace ProgrammSpace
{
	/// <summary>
	/// Summary description for MacroProgrammView.
	/// </summary>
  [Serializable]
  public class MacroProgrammView : ProgrammView, IProgrammTeil, ISerializable, IMakeError_Behandlung
  {
    /// <summary>
    /// Macro identifier, written to and read from the stream under the key "MacroID".
    /// </summary>
    int _ID;
    /// <summary>
    /// Backing field for macroAufruf; it stays null until it is fetched from the project or
    /// restored by the deserializing constructor.
    /// </summary>
    private MacroAufruf _macroAufruf;
    public int Instanzen=-1;
    public string Beschreibung="";
    public int ID
    {
      get
      {
        return _ID;
      }
      set
      {
        _ID = value;
      }
    }
    public MacroAufruf macroAufruf
    {
      get
      {
        IProjekt prj = this.GetProjekt();
        // The project is asked only while the cache is empty and a project is attached. With
        // neither, the property returns null; once fetched, the result is kept for all later
        // calls.
        if (this._macroAufruf==null && prj!=null)
        {
          this._macroAufruf = prj.GetMacroAufruf(Name);
        }
        return _macroAufruf;
      }
    }
    public override bool IsMacro
    {
      get
      {
        return true;
      }
    }
		/// <summary> 
		/// Required designer variable.
		/// </summary>
    private System.ComponentModel.IContainer components = null;
    /// <summary>
    /// Cache that maps each macro input index to one MacroInputOperand instance;
    /// GetMacroInputOperand fills it.
    /// </summary>
    List<MacroInputOperand> MacroInputOperande = new List<MacroInputOperand> ();
    /// <summary>
    /// Reused submenu that GetContextMenu clears and refills with the "%n" entries on every call.
    /// </summary>
    private MenuItem menuItemMParam;

    public MacroProgrammView (IProjekt prj,string Name, int ID)
    {
      InitializeComponent();
      this._ID = ID;
      this.projekt = prj;
      this.contextMenu1.MenuItems.Add(new MenuItem(Form1.res.GetString("txt24"),new EventHandler(this.AllesKolabieren_Activate)));
      this.contextMenu1.MenuItems.Add(new MenuItem(Form1.res.GetString("txt25"),new EventHandler(this.AllesExpandieren_Activate)));
      this.RechteMaustasteContextMenu.MenuItems.Add(new MenuItem(Form1.res.GetString("txtMove"),new EventHandler(this.RechteMaustasteContextMenuMove)));
      this.RechteMaustasteContextMenu.MenuItems.Add(new MenuItem(Form1.res.GetString("txtCopy"),new EventHandler(this.RechteMaustasteContextMenuCopy)));
      this.RechteMaustasteContextMenu.MenuItems.Add(new MenuItem("-"));
      this.RechteMaustasteContextMenu.MenuItems.Add(new MenuItem(Form1.res.GetString("txtCancel"),new EventHandler(this.RechteMaustasteContextMenuCancel)));
      this.Name = Name;

      this.menuItemMParam = new MenuItem(Form1.res.GetString("txt410"));
    }

    // The special constructor is used to deserialize values. 
    public MacroProgrammView(SerializationInfo i, StreamingContext context) : base(i,context)
    {
      this._ID = i.GetInt32("MacroID");
      // A missing entry makes GetString throw. The exception is swallowed, so a stream without a
      // description still loads with the empty default.
      try
      {
        this.Beschreibung = i.GetString("Beschreibung");
      }
      catch
      { ;}
      // Same handling for the macro call: if the entry is absent the field stays null, and the
      // getter resolves it from the project once one is set.
      try
      {
        this._macroAufruf = (MacroAufruf) i.GetValue("MacroAufruf", typeof(MacroAufruf));
      }
      catch
      { ;}
      this.menuItemMParam = new MenuItem(Form1.res.GetString("txt411"));
    }
    // This method is called when serializing a containing object.
    public override void GetObjectData(SerializationInfo si, StreamingContext c)
    {
      base.GetObjectData(si,c);
      si.AddValue("MacroID", this.ID);
      si.AddValue("Beschreibung",this.Beschreibung);
      // Uses the property rather than the field, so a macro call not yet fetched is looked up from
      // the project before it is written.
      si.AddValue("MacroAufruf",this.macroAufruf);
    }
    protected override ContextMenu GetContextMenu(TreeItem item)
    {
      IProjekt prj = GetProjekt();
      ContextMenu Menu = new ContextMenu();
      // The macro-input submenu is offered only while programming, and only for an item that
      // carries data and is not a DLSink.
      if (prj.progModus==Form1.ProgModus.Programieren && item !=null 
        && item.DataType != TreeItem.TTreeItemDataTypes.NoData 
        && item.DataType != TreeItem.TTreeItemDataTypes.DLSink)
      {
        MacroAufruf ma = this.macroAufruf;
        int[] MacroInputs = ma.GetMacroInputNummern();
        // Cleared first because the same submenu object is reused; without this, entries from
        // earlier openings would pile up.
        this.menuItemMParam.MenuItems.Clear();
        foreach (int iNr in MacroInputs)
        {
          // Example: inputs {1, 3} produce the entries "%1" and "%3", each wired to
          // InsertMacroParamCallBack, which reads the number back from the text.
          this.menuItemMParam.MenuItems.Add("%"+iNr.ToString(), new EventHandler(this.InsertMacroParamCallBack));
        }
        // A macro without inputs gets no empty submenu.
        if (MacroInputs.Length >0)
        {
          Menu.MenuItems.Add(this.menuItemMParam);
        }
      }
      // Item-specific entries come first, then a separator, then the entries added to contextMenu1
      // in the constructor.
      if (item != null)
      {
        Menu.MergeMenu(item.GetPopupMenu());
        Menu.MenuItems.Add("-");
      }
      Menu.MergeMenu(contextMenu1);
      return Menu;
    }
    public override void AddMerker(Merker merker)
    {
      // Skips a merker whose name is already present. Otherwise it inserts the merker after every
      // merker with a number less than or equal to its own, keeping the order by MerkerNr.
      // Example: numbers [1, 4, 4, 9] plus a new 4 give position 3.
      if(this.FindMerker(merker.Name)==null)
      {
        int iPos=0;
        foreach (Merker m in this.merkerList)
        {
          if (m.MerkerNr > merker.MerkerNr)
            break;
          ++iPos;
        }
        merkerList.Insert(iPos,merker);
      }
    }
    private void InsertMacroParamCallBack(object sender, EventArgs evArg)
    {
      // The menu text "%3" becomes "3" and is then parsed to 3.
      string sMParamNr = (sender as MenuItem).Text.Replace("%","");
      short nr = short.Parse(sMParamNr);
      MacroInputOperand operand = this.GetMacroInputOperand(nr);
      if (this.SelectedNode is TreeItem)
      {
        (this.SelectedNode as TreeItem).SetOperand(operand);
      }
    }
    /// <summary>
    /// Returns null when the macro has no input with this index. Otherwise it searches the cached
    /// list, then the direct children of the top-level operators (caching a hit), and finally
    /// creates and caches a new operand. Every caller asking for the same index therefore gets the
    /// same instance.
    /// </summary>
    private MacroInputOperand GetMacroInputOperand(short index)
    {
      if (this.macroAufruf.IsMacroInputVorhanden(index))
      {
        foreach (MacroInputOperand m in this.MacroInputOperande)
        {
          if (m.IsIndexGleich(index))
          {
            return m;
          }
        }
        foreach (Operator o in this.Nodes)
        {
          foreach (TreeItem child in o.Nodes)
          {
            if (child.operand is MacroInputOperand &&
                (child.operand as MacroInputOperand).IsIndexGleich(index))
            {
              this.MacroInputOperande.Add(child.operand as MacroInputOperand);
              return child.operand as MacroInputOperand;
            }
          }
        }
        MacroInputOperand newMacroInputOperand = new MacroInputOperand(index,this);
        this.MacroInputOperande.Add(newMacroInputOperand);
        return newMacroInputOperand;
      }
      return null;
    }
    public void Delete_MacroInputOperand(string sOperandName)
    {
      // Passes the name to each top-level operator, which handles the deletion within its own
      // items.
      foreach(IOperator o in this.Nodes)
      {
        o.Delete_MacroInputOperand(sOperandName);
      }
    }
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Speichert ein Makro
		/// </summary>
		/// <param name="projektStream">Zielstream</param>
		/// <returns></returns>
		public bool Save(Stream projektStream)
		{
			// Returns false without writing when no stream is given.
			if (projektStream!=null)
			{
        projektStream.Position = 0;
				SoapFormatter formatter = new SoapFormatter();
				// Resolves the lazy macro call now, because once the project is detached below,
				// the getter could no longer fetch it.
				this._macroAufruf = this.macroAufruf;
				IProjekt prj = this.projekt;
				// Detaches the project while the formatter walks this object and restores it right
				// afterwards, so the serialized graph holds no project reference.
				this.projekt=null;
				formatter.Serialize(projektStream, this);
				this.projekt = prj;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Speicher unter...
		/// </summary>
		/// <returns>Gespeichert/Nicht gespeichert</returns>
		public bool SaveAs(SaveFileDialog saveFileDialog)
		{
			saveFileDialog.RestoreDirectory=true;
			try
			{
				// Returns true only when the user confirms, the file opens and Save succeeds. Any
				// exception is shown in a message box and yields false.
				if (saveFileDialog.ShowDialog()==DialogResult.OK)
				{
					Stream projektStream;
					if ((projektStream=saveFileDialog.OpenFile())!=null)
					{
						bool ret = this.Save(projektStream);
						projektStream.Close();
						return ret;
					}
				}
			}
			catch(Exception e)
			{
				MessageBox.Show(Form1.form,e.Message,"Export Macro");
			}
			return false;
		}

		#endregion
    public override void Deserialisierung()
    {
      base.Deserialisierung ();
      // The macro call can be null after loading if the stream had none; then only the base step
      // runs.
      if (this._macroAufruf != null)
      {
        this._macroAufruf.Deserialisierung();
      }
    }

    public override void Initialisierung()
    {
      base.Initialisierung ();
      if (this._macroAufruf != null)
      {
        this._macroAufruf.Initialisierung ();
      }
    }
    public void SetProjekt(IProjekt prj)
    {
      this.projekt = prj;
    }
    public override string[,] GetBeschreibungen()
    {
      // Allocates one header row plus one row per macro input; column 0 holds a name and column 1
      // a description. Example: two inputs give a 3 x 2 array with the macro's own Name and
      // Beschreibung in row 0.
      string [,] sBeschreibungen = new string[1+this.macroAufruf.Nodes.Count,2];
      sBeschreibungen[0,0]=this.Name;
      sBeschreibungen[0,1]=this.Beschreibung;
      int iPos=1;
      foreach (MacroInputTreeItem ti in this.macroAufruf.Nodes)
      {
        sBeschreibungen[iPos,0]=ti.Name;
        sBeschreibungen[iPos++,1]=ti.sBeschreibung;
      }
      return sBeschreibungen;
    }
    public override string ToString()
    {
      return this.macroAufruf.ToString ();
    }
    protected override Operand GetOperand(Operand operand1)
    {
      // Macro input operands are swapped for the shared instance of their index, so every item
      // refers to one operand per input.
      if(operand1.art==Operand.Art.MacroEingang)
      {
        return GetMacroInputOperand((short)(operand1 as MacroInputOperand).Index);
      }
      return base.GetOperand (operand1);
    }
    #region Member von IProgrammTeil
    string IProgrammTeil.Name
    {
      get
      {
        return this.Name;
      }
      set 
      {
        this.Name=value;
      }
    }
    #endregion
  }
}
