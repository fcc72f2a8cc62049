/*
 * Models a fieldbus gateway module whose inputs and outputs are FeldbusItem entries under two tree
 * nodes, one per direction, each holding at most 55 items. Items are added from context menus or
 * rebuilt from a configuration array; each gets a value index (0–54 for inputs, 55–109 for
 * outputs) and an ADI taken from the lowest free one of its direction. The selected fieldbus type
 * shifts between ADIs and bus addresses and decides item byte order. It is written into the module
 * configuration together with each item's type and ADI, and InitKonfig reads that configuration
 * back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.Serialization;

using EvtaVel;
using EvtaVel.Dialoge;
using EvtaVel.CpuComm;

using ProgrammSpace;


namespace HardwareSpace
{
    [Serializable]
    public class G2FBC:Modul, IModul
    {
        /// <summary>
        /// Creates the input and output nodes with one item each and adds them to Nodes in that
        /// order, which Deserialisierung relies on. feldbus still holds its default none here, so
        /// the first items get ADIs equal to their bus addresses.
        /// </summary>
        public G2FBC(int id):base("G2FBC",6,id)
        {
            description = Form1.res.GetString("txt361").Replace("\\n","\n");
            NodeIn = new KnotenItem(Form1.res.GetString("eingaenge"),2);
            _AddInput();
            Nodes.Add(NodeIn);
            NodeOut = new KnotenItem(Form1.res.GetString("ausgaenge"),2);
            _AddOutput();
            Nodes.Add(NodeOut);
            _Konstruieren();
        }



       

        public BUS Bus { get { return BUS.HighSpeedBUS; } }

        public float LeseBusZeit { get { return 10.0f; } }
        public float SchreibBusZeit { get { return 12.0f; } }


        public int ID { get { return pID; } }
        string IModul.Name { get { return Name; } }

        public override ushort GetGruppe()
        {
            return Gruppe;
        }

        public override ushort GetVersion()
        {
            return Version;
        }


        /// <summary>
        /// Restores the bus type from the int that GetObjectData stored under "Feldbus"; the node
        /// fields and menus are set later in Deserialisierung.
        /// </summary>
        public G2FBC(SerializationInfo i, StreamingContext context)
            : base(i,context)
        {
            feldbus = (FeldbusTyp)i.GetInt32("Feldbus");
        }


        /// <summary>
        /// Attaches the add and delete-unused actions to the two nodes' context menus, plus a bus
        /// type entry only in debug mode; it is called after both construction and deserialization
        /// so both paths get these handlers.
        /// </summary>
        private void _Konstruieren()
        {
            NodeIn.popupMenu.MenuItems.Add(Form1.res.GetString("txt97"),new EventHandler(popupAddInput));
            NodeIn.popupMenu.MenuItems.Add(Form1.res.GetString("txt367"),new EventHandler(popupDeleteUnusedInputs));
            NodeOut.popupMenu.MenuItems.Add(Form1.res.GetString("txt363"),new EventHandler(popupAddOutput));
            NodeOut.popupMenu.MenuItems.Add(Form1.res.GetString("txt368"),new EventHandler(popupDeleteUnusedOutputs));
            if(Form1.optionen.fDebug)
                popupMenu.MenuItems.Add("Debug: Feldbus Typ...",new EventHandler(popupFeldbusTyp));
        }

        public override void GetObjectData(SerializationInfo si, StreamingContext c)
        {
            base.GetObjectData(si, c);
            si.AddValue("Feldbus", (int)feldbus);
        }

        public override void Deserialisierung()
        {
            base.Deserialisierung();
            // Node fields are taken by position: index 0 is the input node and index 1 the output
            // node, matching the order in which the constructor added them.
            NodeIn = (KnotenItem)nodeList[0];
            NodeOut = (KnotenItem)nodeList[1];
            _Konstruieren();
        }

        protected void popupFeldbusTyp(object sender,EventArgs e)
        {
            _SetFeldbusTyp();
        }


        public override ushort[] GetPA(ushort ModulKonfigIndex)
        {
            ushort[] GetPA = base.GetPA();
            // Word 1 carries the version shifted left by three bits, so Version 1 gives 8; word
            // 130 carries the configuration index passed by the caller.
            GetPA[1] = (ushort)(GetVersion() << 3);
            GetPA[T20_PA_MKONFIGINDEX] = ModulKonfigIndex;
            return GetPA;
        }

        public override ushort[] GetModulKonfig()
        {
            ushort[] konfig = base.GetModulKonfig();
            // Each item's type goes in as a 4-bit nibble, four per word from word 1, and its ADI
            // as a byte, two per word from word 29. For WertIndex 6 the type lands in word 2 at
            // bit 8 and the ADI in word 32 at bit 0; for output WertIndex 57 the type lands in
            // word 15 at bit 4 and the ADI in word 57 at bit 8.
            foreach (FeldbusItem IO in NodeIn.Nodes)
            {
                konfig[1 + IO.operand.WertIndex/4] |= (ushort)((int)IO.variablenTyp << (IO.operand.WertIndex%4 * 4));
                konfig[T20_MK_WERTADRESSEN + IO.operand.WertIndex/2] |= (ushort)(IO.ADI << (IO.operand.WertIndex % 2 * 8));
            }
            foreach (FeldbusItem IO in NodeOut.Nodes)
            {
                konfig[1 + IO.operand.WertIndex / 4] |= (ushort)((int)IO.variablenTyp << (IO.operand.WertIndex % 4 * 4));
                konfig[T20_MK_WERTADRESSEN + IO.operand.WertIndex / 2] |= (ushort)(IO.ADI << (IO.operand.WertIndex % 2 * 8));
            }
            // The bus type occupies word 85, after the 55 address words 29 to 83.
            konfig[T20_MK_BUSKENNUNG] = (ushort)feldbus;
            return konfig;
        }


        protected void popupAddInput(object sender,EventArgs e)
        {
            _AddInput();
        }

        protected void popupDeleteUnusedInputs(object sender,EventArgs e)
        {
            // Walks backwards so removing an item does not shift the positions still to be
            // visited, and stops once one input is left, so this action never empties the node;
            // OnBeforeChange is raised before each removal.
            for (int i = NodeIn.Nodes.Count - 1; NodeIn.Nodes.Count > 1 && i >= 0; i--)
                if (!GetProjekt().IsUsed(((WertItem)NodeIn.Nodes[i]).operand))
                {
                    OnBeforeChange(new ItemChangedInfo( ItemChangedInfo.Art.Delete));
                    ((WertItem)NodeIn.Nodes[i]).Remove();
                }
        }

        protected void popupAddOutput(object sender,EventArgs e)
        {
            _AddOutput();
        }

        protected void popupDeleteUnusedOutputs(object sender,EventArgs e)
        {
            // Same rule as for inputs: a backwards walk that always keeps at least one output.
            for (int i = NodeOut.Nodes.Count - 1; NodeOut.Nodes.Count > 1 && i >= 0; i--)
                if (!GetProjekt().IsUsed(((WertItem)NodeOut.Nodes[i]).operand))
                {
                    OnBeforeChange(new ItemChangedInfo( ItemChangedInfo.Art.Delete));
                    ((WertItem)NodeOut.Nodes[i]).Remove();
                }
        }

        public override string GetKlemmenNamen(int WertIndex)
        {
            return null;
        }

        public override string GetKlemmenBeschreibung(int WertIndex)
        {
            return "";
        }

        //Private Funktionen
        private FeldbusItem _AddInput()
        {
            FeldbusItem wert;
            try
            {
                // Fails when 55 inputs already exist or every input ADI 1–55 is taken; the
                // exception is caught below, shown as a warning and turned into a null result.
                ushort[] freieAdressen = GetFreieFeldbusAdressen(false);
                if ((NodeIn.Nodes.Count >= MaxItemsProKlase) || (freieAdressen.Length == 0))
                    throw new Exception(String.Format(Form1.res.GetString("txt369").Replace("\\n", "\n"), Form1.res.GetString("eingang")));
                // The first free bus address is converted back to an ADI, so the lowest unused ADI
                // is chosen.
                ushort ADI = FeldbusAddrToADI((int)freieAdressen[0]);
                ushort WertIndex = FindFree_WertIndex(false);
                string name = Form1.res.GetString("eingang") + WertIndex.ToString();
                // OnBeforeChange is raised only after all checks have passed and before the item
                // is added.
                OnBeforeChange( new ItemChangedInfo( ItemChangedInfo.Art.Add));
                wert = new FeldbusItem(HardwareItem.FindFreeName(this, name), WertIndex, Typen.Input, ADI, 9, this);
                NodeIn.Nodes.Add(wert);
                // The sub-control is registered only when the module already sits in a tree view.
                if (TreeView!=null)
                    wert.SubControlRegistrieren(TreeView);
                NodeIn.Expand();
            }
            catch (Exception F)
            {
                MessageBox.Show(TreeView,F.Message,"G2FBC",MessageBoxButtons.OK,MessageBoxIcon.Warning);
                return null;
            }
            return wert;
        }


        /// <summary>
        /// Variant used by InitKonfig: the value index comes from the caller and is not compared
        /// with existing items, while the ADI is still the lowest free one and InitKonfig
        /// overwrites it afterwards.
        /// </summary>
        private FeldbusItem _AddInput(ushort wertIndex)
        {
            FeldbusItem wert;
            try
            {
                ushort[] freieAdressen = GetFreieFeldbusAdressen(false);
                if ((NodeIn.Nodes.Count >= MaxItemsProKlase ) || (freieAdressen.Length == 0))
                    throw new Exception(String.Format(Form1.res.GetString("txt369").Replace("\\n", "\n"), Form1.res.GetString("eingang")));
                ushort ADI = FeldbusAddrToADI((int)freieAdressen[0]);
                string name = Form1.res.GetString("eingang") + wertIndex.ToString();
                OnBeforeChange(new ItemChangedInfo(ItemChangedInfo.Art.Add));
                wert = new FeldbusItem(HardwareItem.FindFreeName(this, name),wertIndex, Typen.Input, ADI,9,this);
                NodeIn.Nodes.Add(wert);
                if (TreeView != null)
                    wert.SubControlRegistrieren(TreeView);
                NodeIn.Expand();
            }
            catch (Exception F)
            {
                MessageBox.Show(TreeView, F.Message, "G2FBC", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
            return wert;
        }

        /// <summary>
        /// Gibt den nächsten freien Wertindex zurück.
        /// </summary>
        /// <param name="fOutput">Wenn true, wird nicht der WertIndex für Eingänge sondern für Ausgänge gesucht.</param>
        /// <returns>Der nächste freie WertIndex</returns>
        protected ushort FindFree_WertIndex(bool fOutput)
        {
            KnotenItem list = fOutput ? NodeOut : NodeIn;
            ushort	n = fOutput ? (ushort)MaxItemsProKlase : (ushort) 0 ;

            ushort last;
            // solange eingaben Prüfen ob n Vorhanden ist.
            do
            {
                // Searches upward from 0 for inputs or from 55 for outputs; each pass increments n
                // on the first item that already has it and rescans, and the loop ends on a pass
                // with no match. With input indices 0, 1 and 3 the passes give 1, then 2, then no
                // match, so 2 is returned; no upper bound is checked here, callers limit the count
                // first.
                last = n;
                foreach (WertItem wert in list.Nodes)
                    if (((WertItem)wert).operand.WertIndex == n)
                    {
                        ++n;
                        break;  // und jede Eingabe neu Prüfen. 
                    }
            }
            while (last != n);   // beenden, wenn n sich nicht mehr ändert.

            return n;
        }

        
        private FeldbusItem _AddOutput()
        {
            FeldbusItem wert;
            try
            {
                // Access to prüfen
                ushort[] freieAdressen = GetFreieFeldbusAdressen(true);
                if ((NodeOut.Nodes.Count >= MaxItemsProKlase) || (freieAdressen.Length == 0))
                    throw new Exception(String.Format(Form1.res.GetString("txt369").Replace("\\n", "\n"), Form1.res.GetString("ausgang")));

                ushort ADI = FeldbusAddrToADI((int)freieAdressen[0]);
                ushort WertIndex = FindFree_WertIndex(true);

                // Output indices start at 55, so the number in the name is the index minus 55:
                // index 55 gets the output text followed by 0.
                string name = Form1.res.GetString("ausgang") + (WertIndex - MaxItemsProKlase).ToString();
                OnBeforeChange(new ItemChangedInfo( ItemChangedInfo.Art.Add));
                wert = new FeldbusItem(HardwareItem.FindFreeName(this, name), WertIndex, Typen.Output, ADI, 8,this);
                NodeOut.Nodes.Add(wert);
                if (TreeView != null)
                    wert.SubControlRegistrieren(TreeView);
                NodeOut.Expand();
            }
            catch (Exception F)
            {
                MessageBox.Show(TreeView, F.Message, "G2FBC", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
            return wert;
        }

        /// <summary>
        /// Output counterpart of _AddInput(ushort) for InitKonfig: the index is used as given and
        /// the name number is the index minus 55.
        /// </summary>
        private FeldbusItem _AddOutput(ushort wertIndex)
        {
            FeldbusItem wert;
            try
            {
                // Access to prüfen
                ushort[] freieAdressen = GetFreieFeldbusAdressen(true);
                if ((NodeOut.Nodes.Count >= MaxItemsProKlase) || (freieAdressen.Length == 0))
                    throw new Exception(String.Format(Form1.res.GetString("txt369").Replace("\\n", "\n"), Form1.res.GetString("ausgang")));


                ushort ADI = FeldbusAddrToADI((int)freieAdressen[0]);

                string name = Form1.res.GetString("ausgang") + (wertIndex - MaxItemsProKlase).ToString();
                OnBeforeChange(new ItemChangedInfo(ItemChangedInfo.Art.Add));
                wert = new FeldbusItem(HardwareItem.FindFreeName(this, name), wertIndex, Typen.Output, ADI, 8, this);
                NodeOut.Nodes.Add(wert);
                if (TreeView != null)
                    wert.SubControlRegistrieren(TreeView);
                NodeOut.Expand();
            }
            catch (Exception F)
            {
                MessageBox.Show(TreeView, F.Message, "G2FBC", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
            return wert;
        }

        private void _SetFeldbusTyp()
        {
            // Opens the bus type dialog modally and applies whatever dlg.feldbusTyp holds when it
            // closes.
            FeldbusTypWahlDialog dlg = new FeldbusTypWahlDialog();
            dlg.ShowDialog(Form1.form);
            _SetFeldbusTyp(dlg.feldbusTyp);
        }

        /// <summary>
        /// Stores the type and refreshes the module text even for none, but for none returns false
        /// without touching the items; otherwise every input and output is marked big-endian only
        /// for ProfibusDP_V1 and its text is refreshed.
        /// </summary>
        private bool _SetFeldbusTyp(FeldbusTyp feldbus)
        {
            this.feldbus = feldbus;
            Text = GetText(true);

            if (feldbus == FeldbusTyp.none) return false;

            foreach (FeldbusItem f in NodeIn.Nodes)
            {
                f.IsBigEndian = feldbus == FeldbusTyp.ProfibusDP_V1;
                f.SetText(f.operand.Name);
            }
            foreach (FeldbusItem f in NodeOut.Nodes)
            {
                f.IsBigEndian = feldbus == FeldbusTyp.ProfibusDP_V1;
                f.SetText(f.operand.Name);
            }
            return true;
        }

        private bool _SetFeldbusTyp(byte BusKennung)
        {
            // Casting a byte to the enum keeps values that match no member; any exception while
            // applying the type yields false.
            try
            {
                return _SetFeldbusTyp((FeldbusTyp)BusKennung);
            }
            catch
            {
                return false;
            }
        }


        public override string GetText(bool MitAdresse)
        {
            // Appends two spaces and the bus name unless the type is none; ProfibusDP_V1 is shown
            // as "ProfibusDP-V1", other types by enum name such as "CANOpen".
            string busName = (feldbus == FeldbusTyp.ProfibusDP_V1) ? "ProfibusDP-V1" : feldbus.ToString();
            return base.GetText(MitAdresse) + ((feldbus == FeldbusTyp.none) ? "" : ("  " + busName));
        }

        public override void AddToTree(HardwareView tree)
        {
            // ID is checked before base.AddToTree runs; if it was 0 at that point, the bus type
            // dialog opens once the module is in the tree.
            bool fErsterAufruf = (this.ID == 0);
            base.AddToTree(tree);
            if (fErsterAufruf)
                _SetFeldbusTyp();
        }

        public bool IsADIUsed(ushort ADI)
        {
            // ADIs above 55 are looked up among outputs, 1 to 55 among inputs; a two-word-wide
            // item also occupies the next ADI, so an item at ADI 10 marks both 10 and 11 as used.
            KnotenItem list = ((ADI > MaxItemsProKlase) ? NodeOut : NodeIn);
            foreach (FeldbusItem Wert in list.Nodes)
                if ((Wert.ADI == ADI) || (Wert.Is2WortBreit && ((Wert.ADI + 1) == ADI)))
                    return true;
            return false;
        }

        /// <summary>
        /// Gibt alle nicht verwendeten ADIs zurück.
        /// </summary>
        /// <param name="fOutput">Bestimmt, ob die ADIs für Eingänge oder Ausgänge ermittelt werden sollen. 
        /// ADIs für Eingänge liegen zwischen 1 und 55, für Ausgänge zwischen 56 und 110.</param>
        /// <returns>Die freien Feldbusadressen als Array von uint16</returns>
        public ushort[] GetFreieFeldbusAdressen(bool fOutput, FeldbusItem.VariablenTypen variablenTyp)
        {
            return FeldbusItem.FreieAdressenFiltern(GetFreieFeldbusAdressen(fOutput), variablenTyp);
        }

        public ushort[] GetFreieFeldbusAdressen(bool fOutput)
        {
            // Scans ADIs 1–55 for inputs or 56–110 for outputs in ascending order and returns the
            // unused ones as bus addresses, so element 0 is the lowest free one; with ModbusTCP,
            // free ADI 1 is returned as 528.
            uint start = fOutput ? MaxItemsProKlase+1 : 1;
            ArrayList list = new ArrayList();
            for (int i = (int)start; i < start + MaxItemsProKlase; i++)
                if (!IsADIUsed((ushort)i))
                    list.Add(ADIToFeldbusAddr(i));

            ushort[] result = new ushort[list.Count];
            int j = 0;
            foreach (ushort ADI in list)
                result[j++] = ADI;
            return result;
        }

        /// <summary>
        /// Inverse of ADIToFeldbusAddr: CANOpen addresses are offset by 0x2000 and Modbus RTU/TCP
        /// by 527, so CANOpen 0x2001 and Modbus 528 both map to ADI 1; every other bus uses the ADI
        /// as its address.
        /// </summary>
        public ushort FeldbusAddrToADI(int FeldbusAdresse)
        {
            switch (feldbus)
            {
                case FeldbusTyp.CANOpen:
                    return (ushort)(FeldbusAdresse - 0x2000);
                case FeldbusTyp.ModbusRTU:
                case FeldbusTyp.ModbusTCP:
                    return (ushort)(FeldbusAdresse-527);
                default:
                    return (ushort)FeldbusAdresse;
            }
        }

        public ushort ADIToFeldbusAddr(int ADI)
        {
            switch (feldbus)
            {
                case FeldbusTyp.CANOpen:
                    return (ushort)(ADI + 0x2000);
                case FeldbusTyp.ModbusRTU:
                case FeldbusTyp.ModbusTCP:
                    return (ushort)(ADI+527);
                default:
                    return (ushort)ADI;
            }
        }

        public override void GetMinimalFirmwareVersion(out uint hauptVersion, out uint subVersion)
        {
            base.GetMinimalFirmwareVersion(out hauptVersion, out subVersion);
            // Raises the base minimum to at least 1.4: a base result of 1.2 or 0.9 becomes 1.4,
            // while 1.5 or 2.0 stays; && binds tighter than ||, so the test reads major below 1,
            // or major 1 with sub below 4.
            if ((hauptVersion < 1) || (hauptVersion == 1) && (subVersion < 4))
            {
                hauptVersion = 1;
                subVersion = 4;
            }
        }

        public override bool InitMessbereichVonPA(CPUKommunikation komm, int PAIndex)
        {

            ushort[] buffer = new ushort[1];
            // Reads the single bus type word at PAIndex + 129 without output; the type is applied
            // only when the read succeeds, and the result is true only if that type is not none
            // and applies without error.
            CommERROR ce = komm.GetPartOfCPUArray(CPUKommunikation.FeldTyp.PA,ref buffer, 0, 1000, PAIndex + T20_PA_BUSKENNUNG, buffer.Length,CPUKommunikation.CompletedInfo.Ausgabe.Still);
            return (ce.errorState == CommERROR.ERRORs.OK) && _SetFeldbusTyp((byte)buffer[0]);
        }

        public override bool InitKonfig(ushort[] konfig, int index, ushort[] dlTexte, int dlTextIndex)
        {
            // The bus type from word 85 is applied first, so address conversion during item
            // creation below already uses it.
            _SetFeldbusTyp((byte)konfig[index+T20_MK_BUSKENNUNG]);
            for (ushort i = 0; i < MaxItemsProKlase; i++)
            {
                // Each input slot whose type nibble is not T20_TYP_NOTUSED gets an item; slot 6
                // reads its type from word index + 2 at bit 8 and its ADI from word index + 32 at
                // bit 0. The item at the same list position is reused if present, otherwise one is
                // created with the slot as its value index, and a failed creation ends the load
                // with false.
                int variablenTyp = konfig[index + 1 + i / 4] >> (i % 4 * 4) & 0xF;
                if (variablenTyp != (int)FeldbusItem.VariablenTypen.T20_TYP_NOTUSED)
                {
                    int adi = (konfig[index + T20_MK_WERTADRESSEN + i / 2] >> (i % 2 * 8)) & 0xFF;
                    FeldbusItem f;
                    if (i >= NodeIn.Nodes.Count)
                        f = _AddInput(i);
                    else
                        f = (FeldbusItem)NodeIn.Nodes[i];
                    if (f == null)
                        return false;
                    // ADI and type from the configuration overwrite whatever the new or reused
                    // item held.
                    f.ADI = (ushort)adi;
                    f.variablenTyp = (FeldbusItem.VariablenTypen)variablenTyp;

                }
            }

            // Output slots 55 to 109 use the same layout; their list position is the slot minus
            // 55, so slot 57 reuses the third output.
            for (ushort i = (ushort)MaxItemsProKlase; i < 110; i++)
            {
                int variablenTyp = konfig[index + 1 + i / 4] >> (i % 4 * 4) & 0xF;
                if (variablenTyp != (int)FeldbusItem.VariablenTypen.T20_TYP_NOTUSED)
                {
                    int adi = (konfig[index + T20_MK_WERTADRESSEN + i / 2] >> (i % 2 * 8)) & 0xFF;
                    FeldbusItem f;
                    if (i - MaxItemsProKlase >= NodeOut.Nodes.Count)
                        f = _AddOutput(i);
                    else
                        f = (FeldbusItem)NodeOut.Nodes[(int)(i - MaxItemsProKlase)];
                    if (f == null)
                        return false;
                    f.ADI = (ushort)adi;
                    f.variablenTyp = (FeldbusItem.VariablenTypen)variablenTyp;
                }
            }
            return true;
        }

        /// <summary>
        /// These numeric values are what GetModulKonfig writes into word 85 and what InitKonfig and
        /// InitMessbereichVonPA read back.
        /// </summary>
        public enum FeldbusTyp { none = 0, CANOpen = 32, DeviceNet = 37, ProfibusDP_V1 = 5, ModbusRTU = 69, ModbusTCP = 128, EtherNetIP = 133 };

        
        public const UInt16 Gruppe = 20;
        public const int Version = 1;

        /// <summary>
        /// Word offsets in the module configuration: type nibbles from word 1, ADI bytes from word
        /// 29, bus type at word 85.
        /// </summary>
        public const int T20_MK_WERTTYPEN = 1;
        public const int T20_MK_WERTADRESSEN = 29;
        public const int T20_MK_BUSKENNUNG = 85;

        public const int T20_TYP_INT16 = 0;
        public const int T20_TYP_FLOAT_LITTLEENDIAN = 1;
        public const int T20_TYP_FLOAT_BIGENDIAN = 2;


        
        /// <summary>
        /// Word offsets in the PA array: InitMessbereichVonPA reads the bus type at 129, and GetPA
        /// writes the configuration index at 130.
        /// </summary>
        public const int  T20_PA_BUSKENNUNG = 129;
        public const int  T20_PA_MKONFIGINDEX = 130;

        /// <summary>
        /// Per-direction limit: inputs use value indices 0–54 and ADIs 1–55, outputs indices 55–109
        /// and ADIs 56–110.
        /// </summary>
        const uint MaxItemsProKlase = 55;
        
        //Private Variablen
        KnotenItem NodeIn;//Alle Eingänge
        KnotenItem NodeOut;//Alle Ausgänge

        /// <summary>
        /// Selects the address offsets, the item byte order and the text suffix; it is serialized
        /// under "Feldbus" and written to configuration word 85.
        /// </summary>
        public FeldbusTyp feldbus;
    }
}
