/*
 * Holds a program as an ordered list of operator tree items plus its merkers, and compiles it into
 * the word array a CPU runs. Insert and AddOperator copy operators in from another program part.
 * Each copied item records its source in MacroKopieVom, which Make uses to put flags and program
 * offsets back on the source items. Make resets output and macro-parameter state, assigns merker
 * value indexes, sizes while loops, then emits each operator's words and a three-word terminator.
 * Last, it flags the items that must output multiply written merkers; problems are reported to the
 * project rather than thrown.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Schema;
using Microsoft.Win32;
using HardwareSpace;
using EvtaVel;

namespace ProgrammSpace
{
  public class CProgramm
  {
    #region Attribute 
    public string Name;
    /// <summary>
    /// Owning project, used for error reporting, the merker limit and the hardware view.
    /// </summary>
    protected IProjekt projekt;
    /// <summary>
    /// Lets the CCEasy modem warning appear at most once between two Make runs; Make clears it.
    /// </summary>
    private bool _fBenutztCCEasyModemMeldungGebracht=false;
    /// <summary>
    /// Merkers used by the program; AddMerker keeps them ordered by MerkerNr.
    /// </summary>
    protected List<Merker> merkerList = new List<Merker>();
    public List<TreeItem> Nodes = new List<TreeItem>();
    #endregion

    #region Propertys
    /// <summary>
    /// Returns the same list instance as Nodes as a non-generic IList, so changes made through it
    /// affect Nodes.
    /// </summary>
    public System.Collections.IList NODES
    {
      get
      {
        return this.Nodes;
      }
    }
    #endregion Propertys

    #region Methoden 
    public CProgramm(CProjekt prj)
    {
      this.projekt=prj;
      this.Name="";
    }
    public IProjekt GetProjekt()
    {
      return projekt;
    }
    public void AddOperator(IOperator quelloperator, int index, List<Operand> operandList)
    {
      // The clone is made with Clone(false) and gets the caller's parameters substituted before it
      // is placed at index.
      IOperator Newquelloperator = (IOperator) quelloperator.Clone(false);
      Newquelloperator.ReplaceMacroParameter(operandList);
      (Newquelloperator as TreeItem).MacroKopieVom = quelloperator as TreeItem;
      Newquelloperator.AddToProgramm(this,index);
      foreach (TreeItem child in Newquelloperator.Nodes)
      {
        try
        {
          // Links each cloned child to the source child at the same position; a failing lookup
          // leaves the link unset and is ignored.
          child.MacroKopieVom = quelloperator.Nodes[child.Index] as TreeItem;
        }
        catch
        {;}
        // With no parameter list, the clone shares the source's operand objects for every item
        // except macro inputs.
        if (operandList == null && child.operand.art != Operand.Art.MacroEingang)
        {
          child.operand = (quelloperator.Nodes[child.Index] as TreeItem).operand;
          
        }
        if (child.operand.art == Operand.Art.Merker )
        {
          AddMerker (child.operand as Merker);
        }
        if(!this._fBenutztCCEasyModemMeldungGebracht)
        {
          if(child.operand != null
            && (child.operand as Operand).IsHardwareOperand 
            && ( ( (child.operand as Operand) as HardwareOperand).IsCCEasyIO ))
          {
            // Only CCEasy IO on a CPU whose modem driver index is not 3 raises the warning, which
            // points at the module's value item in the hardware view.
            if(((((child.operand as Operand) as HardwareOperand).modul) as HardwareSpace.CPU_CCEasy).GetModemTreiberIndex()!=3)
            {
              string msg = string.Format(EvtaVel.Form1.res.GetString("txt408").Replace("\\n","\n"));
              this.projekt.AddError(
                new CMakeError(msg, false,this.projekt.GetHardwareView(),
                  (child.operand as HardwareOperand).modul,
                  (child.operand as HardwareOperand).modul.FindWertItem(child.operand) ) );
          
              this._fBenutztCCEasyModemMeldungGebracht=true;
            }
          }
        }
      }
    }

    /// <summary>
    /// translate programm to processor-array
    /// </summary>
    /// <param name="cpu">processor</param>
    /// <returns>processor-array</returns>
    public ushort[] Make(ICPU cpu)
    {
      // Cleared so the CCEasy warning can be raised again during this build.
      this._fBenutztCCEasyModemMeldungGebracht=false;
      // setze Ausgaenge auf unbeschrieben
      foreach(TreeItem ti in this.Nodes)
      {
        foreach(TreeItem tic in ti.Nodes)
        {
          // Output-written flags are cleared on both the copy and its source item, so each build
          // starts with no output marked as written.
          if (tic.operand.IsHardwareOperand)
          {
            (tic.operand as HardwareOperand).AusgangBeschrieben = false;
            HardwareOperand sop = tic.MacroKopieVom.operand as HardwareOperand;
            if (sop != null)
              sop.AusgangBeschrieben = false;
          }
          // Macro input parameters are dropped on both the copy and its source before compiling.
          if (tic.operand.art == Operand.Art.MacroEingang)
          {
            tic.DeleteParameter();
            tic.MacroKopieVom.DeleteParameter();
          }
          
        }
      }
      // Merker value indexes are assigned before any operator emits the words that refer to them.
      this.WriteMerkerWertIndexes(cpu);
      int i=0;
      // Pre-pass that sizes every top-level While block. WhileEndSearch returns the index just
      // past the matching WhileEnd, so nested loops are handled inside the recursion and not
      // visited twice.
      while (i < Nodes.Count)
      {
        if(Nodes[i] is While)
        {
          i=WhileEndSearch(i,out int whilelength);
        }
        else
        {
          i++;
        }
      }
      // Größe des Programmarrays abfragen
      ushort[] Programm = new ushort[cpu.GetLängeProgrammArray()];
      ushort index=0;
      foreach (TreeNode node in Nodes)
      {
        ushort [] cache = ((IOperator) node).Make ();
        // Three words are kept free for the terminator. Example: array length 100 and index 90: a
        // 7-word operator fits (100 is not greater than 100), while an 8-word one reports the size
        // error and stops emitting.
        if (index+cache.Length+3 >Programm.Length) // 3 Worte Programmende müssen noch Platz haben
        {
            string msg = EvtaVel.Form1.res.GetString("txt313").Replace("\\n","\n");
            this.projekt.AddError(
                new CMakeError(msg, true, ( node as  TreeItem).MacroKopieVom.TreeView, null, null));
            break;
        }
        ((IOperator) node).ProgrammIndex = index;
        // The ProgrammIndex set above is the operator's word offset; the source item gets the same
        // offset when it is an operator.
        if (((node as TreeItem).MacroKopieVom) is IOperator)
        {
          ((node as TreeItem).MacroKopieVom as IOperator).ProgrammIndex = index;
        }
        cache.CopyTo(Programm,index);
        index+=(ushort) cache.Length;
      }
      // The terminator is three zero words, since a new ushort array is zero-filled.
      ushort[] cache1 = new ushort[3];
      cache1.CopyTo(Programm, index);
      index+=(ushort) cache1.Length;
      // For each merker written more than once, the scan from the end finds the last operator that
      // writes it as Output or InOut. That item's source and every later item using the merker get
      // fMerfachBenMerkerWertAusgeben set. Example: writers at nodes 2 and 5 and a reader at node
      // 7 flag the items of nodes 5 and 7.
      foreach(Merker merker in this.merkerList)
      {
        if(merker.MerfachBeschrieben)
        {
          bool test=false;
          for (int iNodeIndex = this.Nodes.Count-1; iNodeIndex >=0 && !test; --iNodeIndex)
          {
            IOperator o = this.Nodes[iNodeIndex] as IOperator;
            foreach(TreeItem ti in o.Nodes)
            {
              if(ti.operand == merker)
              {
                if(ti.DataFlow == TreeItem.TTreeItemDataFlow.Output 
                  || ti.DataFlow == TreeItem.TTreeItemDataFlow.InOut)
                {
                  ti.MacroKopieVom.fMerfachBenMerkerWertAusgeben=true;
                  for (int iOpIndex = this.Nodes.Count-1;iOpIndex>iNodeIndex; iOpIndex--)
                  {
                    foreach(TreeItem tiOpIndex in this.Nodes[iOpIndex].Nodes)
                    {
                      if (tiOpIndex.operand == merker)
                      {
                        tiOpIndex.MacroKopieVom.fMerfachBenMerkerWertAusgeben=true;
                      }
                    }
                  }
                  test=true;
                  break;
                }
              }
            }
          }
        }
      }
      // Trims the array to the words actually emitted.
      return Helpers.ArraySubset(Programm,0,index);
    }
    // Hier wird für die WhileNodes die die Länge bestimmt damit nach Ende der Schleife gesprungen wird
    private int WhileEndSearch(int index, out int programmWhileLength)
    {
      // A loop's length counts the While, every node up to the matching WhileEnd, and the WhileEnd
      // itself; a nested While adds its whole block through recursion. Example: While 2, an
      // operator of 5 and WhileEnd 2 give 9, stored in both the While and the WhileEnd.
      programmWhileLength=(Nodes[index] as IOperator).GetProgrammLength();
      int i = index+1;

      while(i < Nodes.Count)
      { 
        if(Nodes[i] is WhileEnd)
        {
          programmWhileLength += (Nodes[i] as IOperator).GetProgrammLength();
          (Nodes[i] as WhileEnd).whileLength=(Nodes[index] as While).whileLength=
            programmWhileLength;
          // Returns the index after the WhileEnd, so the caller continues behind this block.
          return ++i;
        }
        if(Nodes[i] is While)
        {
          i=WhileEndSearch(i,out int whilelength);
          programmWhileLength += whilelength;
        }
        else
        {
          programmWhileLength += (Nodes[i] as IOperator).GetProgrammLength();
          ++i;
        }

      }
      // Reaching the end without a WhileEnd reports an error at the While's source item and
      // returns Nodes.Count.
      string msg = string.Format(EvtaVel.Form1.res.GetString("txt157").Replace("\\n","\n")) ;
      this.projekt.AddError(new CMakeError(msg, true, Nodes[0].MacroKopieVom.TreeView, 
          Nodes[index].MacroKopieVom, null));
      return i;
    }

    /// <summary>
    /// Mit dieser Funktion werden alle Merker sortiert in die entsprechenden Listen gelegt und 
    /// ausgereichnet wie die Merker im Prozessor zugeordnet werden müssen.
    /// </summary>
    private void WriteMerkerWertIndexes(ICPU cpu)
    {
      Merker merker;
      ArrayList Haftmerker = new ArrayList();
      ArrayList FloatHaftmerker = new ArrayList();
      ArrayList NormaleMerker = new ArrayList();
      // Every merker starts as unused (WertIndex 65535), and as digital unless ExplicitFloat is
      // set; the scan below marks each used merker with 0.
      foreach(Merker m in merkerList)
      {
        m.Digital=!m.ExplicitFloat; // erzeuge die Merker je nach ExplicitFloat-Eigenschaft als digital-Merker oder Float-Merker
        m.Initialisiert=false;
        m.MerfachBeschrieben=false;
        m.WertIndex=65535;
      }
      foreach(IOperator o in this.Nodes)
      {//Merker zuweisen
        foreach(TreeItem t in o.Nodes)
        {
          if(t.operand is Merker)
          {
            merker=(Merker) t.operand;
            merker.WertIndex=0;
            // Writing an analog value into a merker makes it a float merker.
            if(t.DataFlow==TreeItem.TTreeItemDataFlow.Output || t.DataFlow==TreeItem.TTreeItemDataFlow.InOut)
            {
              if(t.DataType==TreeItem.TTreeItemDataTypes.Analog)
              {
                merker.Digital=false;
              }
            }
          }
        }

        // Hier prüfen ob Merker als Haftmerker definiert werden muss
        if(o is IOperatorMitHaftmerker)
        {
          (o as IOperatorMitHaftmerker).LokalerHaftMerker.WertIndex=0;
        }
        // In an assignment to a merker, the source decides the type. Digital inputs and outputs
        // keep it digital, and constants keep it digital only if their value is. A merker source
        // passes on its float state as set so far in this pass, and any other source makes it
        // float.
        if ( o is Zuweisung && (o.Nodes[0] as TreeItem).operand is Merker)
        {
          merker = ( (o.Nodes[0] as TreeItem).operand as Merker);
          switch( (o.Nodes[1] as TreeItem).operand.art )
          {
            case Operand.Art.DigitalEingang:
            case Operand.Art.DigitalAusgang:
              break;
            case Operand.Art.Konstante:
              if (!((o.Nodes[1] as TreeItem).operand as Konstante).IsDigital())
              {
                merker.Digital = false;
              }
              break;
            case Operand.Art.ProgrammKonstante:
              if (!((o.Nodes[1] as TreeItem).operand as ProgrammKonstante).IsDigital())
              {
                merker.Digital = false;
              }
              break;
            case Operand.Art.Merker:
              if ( !((o.Nodes[1] as TreeItem).operand as Merker).Digital)
              {
                merker.Digital=false;
              }
              break;
            default:
              merker.Digital=false;
              break;
          }
        }
      }
      // Löschen der nicht genutzten virtuellen Merker
      for (int iIndex = 0; iIndex < this.merkerList.Count; )
      {
        // Merkers no operator touched are removed; the index advances only when nothing was
        // removed, so no entry is skipped.
        if(merkerList[iIndex].WertIndex==65535)
        {
          this.merkerList.Remove(this.merkerList[iIndex]);
        }
        else
        {
          ++iIndex;
        }
      }
      // Digital retentive merkers go to Haftmerker and non-retentive ones to NormaleMerker; the
      // next loop collects the float retentive ones.
      foreach(Merker m in merkerList)
      {
        if(m.Haftmerker )
        {
          if ( m.Digital)
            Haftmerker.Add(m);
        }
        else
        {
          NormaleMerker.Add(m);
        }
      }
      // jetzt die Liste mit den Merker für das Programm füllen
      foreach(Merker m in merkerList)
      {
        if ( !m.Digital && m.Haftmerker)
          FloatHaftmerker.Add(m);
      }
      // es sind zu viele Haftmerker definiert!
      int diff = cpu.GetNrBitHaftMerker ()-Haftmerker.Count;
      int Diff = cpu.GetNrFloatHaftMerker () - FloatHaftmerker.Count;
      // When digital retentive merkers exceed the bit slots, the surplus at the end of the list
      // moves to the float slots if those have room. Example: 8 bit slots with 10 digital merkers
      // and 4 float slots with 1 float merker give diff -2 and Diff 3, so the last two digital
      // merkers move over.
      if ( diff < 0)
      {
        if(Diff+diff <0)
        {
          string msg = string.Format(EvtaVel.Form1.res.GetString("txt131")
            .Replace("\\n","\n"), cpu.GetNrBitHaftMerker (),"Bit-", Haftmerker.Count );
          this.projekt.AddError( new CMakeError(msg,true,
            Nodes[0].MacroKopieVom.TreeView,null,null));
        }
        else
        {
          FloatHaftmerker.AddRange(Haftmerker.GetRange(cpu.GetNrBitHaftMerker (),- diff));
          Haftmerker.RemoveRange(cpu.GetNrBitHaftMerker (),-diff);
        }
      }
      // Diff still holds the free float slots from before any move, so this reports float
      // retentive merkers that exceed the slots on their own.
      if ( Diff <0)
      {
        string msg = string.Format(EvtaVel.Form1.res.GetString("txt131")
          .Replace("\\n","\n"), cpu.GetNrFloatHaftMerker (), "Float-", FloatHaftmerker.Count );
        this.projekt.AddError( new CMakeError(msg, true, 
          Nodes[0].MacroKopieVom.TreeView,null,null));
      }
      // nun die Index-Nr zuweisen
      ushort i = 0;
      // Layout: bit retentive merkers start at 0, float retentive ones at the bit slot count, and
      // all others after both. Example: 8 and 4 slots put the first normal merker at 12.
      foreach(Merker m in Haftmerker)
      {
        m.WertIndex = i++;
      }
      i = cpu.GetNrBitHaftMerker();
      foreach(Merker m in FloatHaftmerker)
      {
        m.WertIndex = i++;
      }
      i = (ushort) (cpu.GetNrFloatHaftMerker () + cpu.GetNrBitHaftMerker());
      foreach(Merker m in NormaleMerker)
      {
        m.WertIndex = i++;
      }
    }
    #endregion Methoden
    public void Insert(IProgrammTeil programmTeil, int index, List<Operand> operandList)
    {
      // Labels of copied jumps whose own source label has not been reached yet.
      List <Jump.JumpLabel> TempJumpLabels = new List<Jump.JumpLabel>();
      List<Merker> QuellMerkerList = programmTeil.GetMerkerList();
      List<Merker> TempMerkerList = new List <Merker>(QuellMerkerList.Count);
      // Each source merker gets a fresh copy with a free number, and the source's WertIndex is set
      // to 65535, the unused mark.
      foreach ( Merker merker in QuellMerkerList)
      {

        Merker newMerker = this.NewMerker() ;
        newMerker.Copy(merker);
        TempMerkerList.Add(newMerker);
        merker.WertIndex=65535;
      }
      foreach (IOperator quelloperator in programmTeil.NODES)
      {
        // A source label is not cloned. Instead, the label already created for the matching copied
        // jump is inserted here, with its parameters replaced and its source link set; a source
        // label with no pending jump is dropped.
        if(quelloperator.GetType() == typeof(Jump.JumpLabel))
        {
          foreach (Jump.JumpLabel jumpLabel in TempJumpLabels)
          {
            if (jumpLabel.MacroKopieVom.Name == quelloperator.Name)
            {
              jumpLabel.ReplaceMacroParameter(operandList);
              this.Nodes.Insert(index++,jumpLabel );
              jumpLabel.MacroKopieVom = quelloperator as TreeItem;
              TempJumpLabels.Remove(jumpLabel);
              break;
            }
            
          }
          continue;
        }
        IOperator Newquelloperator = (IOperator) quelloperator.Clone(true);
        foreach (TreeItem ti in Newquelloperator.Nodes)
        {
          if (ti.operand.art == Operand.Art.Merker)
          {
            Merker merker = this._FindeMerker(ti.operand.Name,TempMerkerList);
            if(merker !=null && (programmTeil as MacroProgrammView).Instanzen >1)
            {
              ti.operand = merker;
            }
          }
        }
        // Merker items are matched by name against the fresh copies. With more than one instance
        // the copy uses the fresh merker; with one or fewer, it keeps the source's own merker
        // object.
        for (int i =0;i<Newquelloperator.Nodes.Count;i++)
        {
          TreeItem ti = Newquelloperator.Nodes[i] as TreeItem;
          if (ti.operand.art == Operand.Art.Merker)
          {
            Merker merker = this._FindeMerker(ti.operand.Name,TempMerkerList);
            if (merker != null)
            {
              if ((programmTeil as MacroProgrammView).Instanzen <=1)
              {
                ti.operand = (quelloperator.Nodes[i]as TreeItem).operand;
                
              }
              else
              {
                ti.operand = merker;
              }
            }
          }
        }
        
        Newquelloperator.ReplaceMacroParameter(operandList);
        Newquelloperator.AddToProgramm(this,index);
        foreach (TreeItem child in Newquelloperator.Nodes)
        {
          try
          {
            child.MacroKopieVom = quelloperator.Nodes[child.Index] as TreeItem;
          }
          catch
          {;}
          if (child.operand.art == Operand.Art.Merker )
            this.AddMerker (child.operand as Merker);
        }
        index ++;
        // The code expects the node right after an inserted jump to be its label. That label is
        // taken out and held until the source label appears, so it lands at the label's position.
        if(quelloperator.GetType() == typeof(Jump))
        {
          TempJumpLabels.Add(this.Nodes[index] as Jump.JumpLabel);
          this.Nodes.RemoveAt(index);
        }
      }
    }
    public void RemoveOperator(IOperator op)
    {
      this.Nodes.Remove(op as TreeItem);
    }
    public List<Merker> GetMerkerList()
    {
      return null;
    }
    #region Makros
    public int GetProgrammIndex(IOperator operatr)
    {
      // Counts the nodes before the operator that are not labels. Example: [A, Label, B, C] gives
      // 2 for C; an operator not in the list gives 0.
      if(operatr==null)
        return -1;
      int progIndex = 0;
      int opIndex = this.NODES.IndexOf(operatr);
      for(int i=0;i<opIndex;++i)
      {
        if(this.NODES[i].GetType() != typeof(Jump.JumpLabel))
          ++progIndex;
      }
      return progIndex;
    }
    /// <summary>
    /// Berechnet den notwendigen Versatz vom Jump bis Jumplabel, ohne Label!
    /// </summary>
    /// <param name="jump"></param>
    /// <returns></returns>
    public int BerechneJumpVersatz(Jump jump)
    {
      // Gives the number of functions strictly between the jump and its label. Example: a jump at
      // 2 and a label at 5 give 2.
      return this.GetProgrammIndex(jump.jumpLabel)-this.GetProgrammIndex((IOperator)jump)-1;
    }
    /// <summary>
    /// Berechnet den notwendigen Versatz vom Jump bis Jumplabel, ohne Label! in Worten! (=Progindex)
    /// </summary>
    /// <param name="jump"></param>
    /// <returns></returns>
    public int BerechneJumpVersatzInWorten(Jump jump)
    {
      int label = this.GetProgrammIndex(jump.jumpLabel);
      try
      {
        int[] opIndex = this.GetOperatorIndexArray();
        // Gives the words from just after the jump to the label position. A backward jump produces
        // a negative int that the ushort cast wraps, for example -4 becomes 65532. Any exception
        // yields 0.
        return (ushort)(opIndex[label] - opIndex[this.GetProgrammIndex(jump)+1]);
      }
      catch
      {
        return 0;
      }
      
    }
    private int[] GetOperatorIndexArray()
    {
      int index = 0;
      // Slot k+1 holds the words of the first k+1 functions, and slot 0 stays 0. A label writes
      // the running total into the slot that the following function then overwrites.
      int [] opIndex = new int[this.Nodes.Count+1];
      foreach(IOperator iop in this.Nodes)
      {
        opIndex[(this.GetProgrammIndex(iop)+1)]=index=index + iop.GetProgrammLength();
      }
      return opIndex;
    }
    #endregion
    public ArrayList GetDLText()
    {
      ArrayList tmp = new ArrayList();
      foreach (IOperator iop in this.Nodes)
      {
        if(iop is Datenlogger)
        {
          tmp.Add((iop as Datenlogger).GetDLText());
        }
      }
      return tmp;
    }
    /// <summary>
    /// Gibt die Anzahl der 
    /// </summary>
    /// <param name="fNurFunktionen">Funktionsoperatoren</param>
    /// <returns>Anzahl</returns>
    public int GetOperatorCount(bool fNurFunktionen)
    {
      // True counts the nodes that are not labels; false counts all nodes.
      if(fNurFunktionen)
      {
        int i=0;
        foreach(IOperator iop in this.NODES)
        {
          if(iop.GetType() != typeof(Jump.JumpLabel))
          {
            ++i;
          }
        }
        return i;
      }
      return this.NODES.Count;
    }
    public IOperator GetOperator(int index)
    {
      return this.GetOperator(index,false);
    }
    public IOperator GetOperator(int index, bool fNurFunktionen)
    {
      if(fNurFunktionen)
      {
          int i=0;
          foreach(IOperator iop in this.NODES)
          {
              // Here a function is any node with a program length above zero, a test by length
              // rather than by type; an index with no match throws.
              if ( iop.GetProgrammLength ( ) > 0 ) // nur Operatoren mit Programmlänge > 0
              {
                  if(i==index )
                  {   
                      return iop;
                  }
                  ++i;
              }
          }
        throw new Exception("Function not found!");
      }
      return this.NODES[index] as IOperator;
    }
    #region Merker-Methoden
    /// <summary>
    /// Sorgt dafür, daß ein Merker in eine sortierte Liste eingetragen wird.
    /// Erweiterte Methoden verhindert, daß Merker doppelt eingetragen werden.
    /// </summary>
    /// <param name="merker"></param>
    public void AddMerker(Merker merker)
    {
      // Reference containment blocks duplicates, and insertion after equal numbers keeps the
      // order. Example: [1, 3, 3, 7] plus a new 3 inserts at position 3.
      if (!this.merkerList.Contains(merker))
      {
        int iPos=0;
        foreach (Merker m in this.merkerList)
        {
          if (m.MerkerNr > merker.MerkerNr)
            break;
          ++iPos;
        }
        this.merkerList.Insert(iPos,merker);
      }
    }
    /// <summary>
    /// Sucht nach einem freien Merker und legt ihn automatisch an
    /// </summary>
    /// <returns></returns>
    public Merker NewMerker()
    {
      // Throws NoMoreMerkerException when no number below the project's MaxMerker is free; the new
      // merker's WertIndex starts equal to its number.
      int i = this.FindeErstenFreienMerker();
      if(i<0)
        throw new Merker.NoMoreMerkerException();
      Merker m = new Merker(i);
      m.WertIndex=(ushort) m.MerkerNr;
      return m;
    }
    /// <summary>
    /// Erzeugt einen batimmten Merker
    /// </summary>
    /// <param name="MerkerNr"></param>
    /// <returns></returns>
    public Merker NewMerker(int MerkerNr)
    {
      this.IsMerkerNrUsed(MerkerNr);
      Merker m = new Merker(MerkerNr);
      m.WertIndex=(ushort) m.MerkerNr;
      return m;
    }
    /// <summary>
    /// Sucht einen Merker der noch nicht im Programm benutzt wird
    /// </summary>
    /// <returns></returns>
    protected int FindeErstenFreienMerker()
    {
      int i=0;
      int i1;
      // Repeats passes until one raises nothing, so the result is the smallest unused number even
      // for an unordered list. Example: for numbers [0, 2, 1] the first pass ends at 2, the second
      // at 3, and the third changes nothing.
      do
      {
        i1=i;
        foreach(Merker m in this.merkerList)
        {
          if(m.MerkerNr==i)
          {
            i++;
          }
        }
      } while(i1!=i);
      if ( i >= this.projekt.MaxMerker )
        return -1;
      return i;
    }
    /// <summary>
    /// Sucht ob ein Merker schon im Programm vorhanden ist
    /// </summary>
    /// <param name="MerkerNr"></param>
    /// <returns></returns>
    protected bool IsMerkerNrUsed(int MerkerNr)
    {
      foreach(Merker m in this.merkerList)
      {
        if(m.MerkerNr==MerkerNr)
        {
          return true;
        }
      }
      return false;
    }
    private Merker _FindeMerker(Merker merker, List<Merker> MerkerList)
    {
      foreach (Merker m in MerkerList)
      {
        // Matches a merker that is the other's original or shares the same original.
        if(m == merker.MerkerOriginal || m.MerkerOriginal == merker.MerkerOriginal)
        {
          return m;
        }
      }
      return null;
    }

    public Merker FindeMerker(Merker merker)
    {
      foreach (Merker m in merkerList)
      {
        // A merker without an original matches nothing, so null is returned.
        if (merker.MerkerOriginal !=null)
        {
          if(m.MerkerOriginal == merker.MerkerOriginal || m.MerkerOriginal == merker)
          {
            return m;
          }
        }
      }
      return null;
    }

    private Merker _FindeMerker(string sMerkerName,List<Merker> MerkerList)
    {
      foreach (Merker m in MerkerList)
      {
        // The first merker with an equal name is returned.
        if(m.Name==sMerkerName)
        {
          return m;
        }
      }
      return null;
    }
    #endregion
    /// <summary>
    /// Findet die Referenz des Labels im Programm oder null wenn das Label nocht nicht vorhanden ist.
    /// </summary>
    /// <param name="Label"></param>
    /// <returns></returns>
    public Jump.JumpLabel FindLabel(string Label)
    {
      Jump.JumpLabel retval=null;
      foreach(IOperator liop in this.Nodes)
      {
        // Only exact JumpLabel nodes are compared by Text, and the first hit is returned.
        if(liop.GetType() == typeof(Jump.JumpLabel))
        {
          if((liop as Jump.JumpLabel).Text==Label)
          {
            retval = (Jump.JumpLabel)liop;
            break;
          }
        }
      }
      return retval;
    }
  }
}
