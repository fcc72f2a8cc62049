/*
 * Holds one editor project: a hardware view with its modules, an ordered list of program parts
 * (index 0 is the main program, later entries are macros), one call record per macro, and the
 * compiled output. The views report edits through their BeforeChange and Changed events, which
 * this class subscribes to. BeforeChange serializes the whole project into an in-memory undo
 * stack. Changed marks the project dirty and drops the flag caches. Kompilieren flattens macro
 * calls into one temporary program, generates program words, constants and data-logger texts for
 * the CPU, and reuses copies of them until the next change. Saving, undo and redo all use
 * SoapFormatter, and any project produced by deserialization must run Deserialisierung before use
 * so that events and macro records are wired up again.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.IO;
using System.Windows.Forms;
using Utils.MessageBoxExLib;
using System.Drawing;
using System.Collections.Generic;
using HardwareSpace;
using ProgrammSpace;

namespace EvtaVel
{
	/// <summary>
	/// Zusammenfassung für Projekt.
	/// </summary>
	[Serializable]
	public class CProjekt : ISerializable, IProjekt    
	{
		#region Konstanten (private)
		/// <summary>
		/// Flag count that MaxMerker reports when no CPU module is present, so flag numbering still
		/// has an upper bound with empty hardware.
		/// </summary>
		private const int MinMerker = 100;
		#endregion
		#region Variablen
		private string name = Form1.res.GetString("Unbenannt"); //Name des Programms (Editor)
		/// <summary>
		/// Not serialized. Undo and Redo copy it onto the restored project, Save uses it to decide
		/// whether a Save As dialog is needed, and GetDLText writes its file name and folder into
		/// fixed texts 0 and 1.
		/// </summary>
		[NonSerialized]
		private string datei = ""; //Dateiname des Programms (Editor)

		/// <summary>
		/// Regenerated in Kompilieren when the project changed or while it is still 0. GetDLText
		/// stores its low and high word in header words 0 and 1.
		/// </summary>
		private uint ApplikationsKennung; //die eindeutige Identnummer der Applikation im Datenlogger
		/// <summary>
		/// DateTime ticks taken when the identifier is regenerated. The identifier is derived from
		/// these ticks, and the same value is written into fixed data-logger text 2.
		/// </summary>
		private long ApplikationsDatumUhrzeit;
		/// <summary>
		/// Set only by the constructor that parses data-logger texts read back from a device.
		/// </summary>
		private string DateiAusCPU = ""; //Dateiname der CPU
		private HardwareView hardwareView;//Liste derr HardwareObjekte
        /// <summary>
        /// Position carries meaning. Index 0 is the main program that the default constructor adds,
        /// and IsMacro, FindMacro and IsUsingMacros treat every later index as a macro.
        /// </summary>
        private ArrayList Anwendung;   //Anwendungsliste (enthaelt IProgrammTeil-Objekte)
		/// <summary>
		/// Filled through AddToForcedList, then handed to the forcing view and emptied by
		/// Initialisiere.
		/// </summary>
		private ArrayList ForcedList = new ArrayList();// enthält Referenzen auf entsprechende Operanden
		private Form1.ProgModus modus; //Programmstatus
		private DateTime simulationDateTime;
		private bool fsimulationSystemTime;
		/// <summary>
		/// Cache written by GetMerkerList when expansion is off: the flags of every part, each
		/// listed once. Cleared whenever GeändertSeitCompilation is set to true.
		/// </summary>
		private List<Merker> _merkerList = new List<Merker>(); //Liste aller verwendeten Merker (Cache)
		/// <summary>
		/// Cache written by GetMerkerList when expansion is on. It holds the main program's flags
		/// plus one copy of a macro's flags for each call found in the expanded call tree.
		/// </summary>
		private List<Merker> _erweiterterMerkerList = new List<Merker>(); //Liste aller verwendeten Merker (Cache) inkl. Macroparameter
		/// <summary>
		/// Not serialized. Cleared at the start of each real compilation, filled during code
		/// generation, then read and emptied by GetKonstanten. Deserialisierung recreates it empty.
		/// </summary>
		[NonSerialized]
		public ArrayList konstantenList = new ArrayList(); //Liste aller verwendeten Konstanten

		private ProjektEigenschaften eigenschaften;
		/// <summary>
		/// Version of the executing assembly when the project was created. It is serialized and
		/// written into fixed data-logger text 8.
		/// </summary>
		private Version ErstelltMit;

		/// <summary>
		/// Gibt die Option für die Darstellung der Merkerwerte an
		/// </summary>
		private Merker.AktualisierungsOptionen _merkerAktualisierungsart = Merker.AktualisierungsOptionen.Wert;

		/// <summary>
		/// Backing delegate of ProjektGeändert. The GeändertSeitCompilation setter calls it with a
		/// null sender and the new flag value.
		/// </summary>
		private ProjektGeändertEventHandler aw;

		/// <summary>
		/// Unsaved-changes flag. It is set whenever GeändertSeitCompilation becomes true and by
		/// Undo/Redo, and cleared by Save(Stream), CheckSaved and Deserialisierung. CheckSaved
		/// prompts the user only while it is true.
		/// </summary>
		private bool fGeändertSeitLoad = false;
		/// <summary>
		/// While false and cached arrays exist, Kompilieren returns copies of the cached arrays
		/// instead of building again.
		/// </summary>
		private bool fGeändertSeitCompilation = false;

		/// <summary>
		/// Copies of the last successful build's output. These are not serialized, so a loaded
		/// project has none until its first compilation.
		/// </summary>
		private ushort[] Programm;
		private ushort[] Konfig;
		private ushort[] PA;
		private ushort[] dlTexte;
		private uint[] Konstanten;
		/// <summary>
		/// Cleared at the start of every real compilation. Kompilieren reports success only when
		/// its error count is zero.
		/// </summary>
		protected CErrorList _MakeErrors = new CErrorList();

		/// <summary>
		/// Undo stack of serialized snapshots. Entries below undoEintragInfosUsed are undo states,
		/// and an entry just above can be a redo state. Not serialized: Undo and Redo pass the same
		/// list object to the restored project so the history survives the swap.
		/// </summary>
		[NonSerialized]
		private ArrayList undoEintragInfos = new ArrayList();
		[NonSerialized]
		private int undoEintragInfosUsed = 0;
		/// <summary>
		/// Time of the last snapshot. OnBeforeChange takes a new snapshot only after more than one
		/// second has passed, so a burst of edits becomes one undo step.
		/// </summary>
		[NonSerialized]
		private DateTime _changeTime = DateTime.Now;

		/// <summary>
		/// One call record per macro in the library. Call sites in program parts are separate
		/// objects. Serialized as a plain ArrayList under the key MacroAufrufe.
		/// </summary>
		protected List<MacroAufruf> _macros = new List<MacroAufruf>();

		/// <summary>
		/// Flattened program with every macro call inlined, built by MakeCProgramm. Jump offset and
		/// operator lookups use it. Any assignment to GeändertSeitCompilation resets it to null.
		/// </summary>
		private CProgramm _TempIPT = null;

		/// <summary>
		/// BeginUpdateEx result for each of the first ten program parts. BeginUpdate and EndUpdate
		/// only reach parts whose index is below the array length.
		/// </summary>
		[NonSerialized]
		private bool[] BeginUpdateExResultaten = new bool[10];
		/// <summary>
		/// While true, SetGeändert and OnBeforeChange ignore change events, so building does
		/// neither dirty the project nor push undo snapshots.
		/// </summary>
		private bool _IsBeimKompilieren = false;

		/// <summary>
		/// Makes BeginUpdate non-nesting. Only the outermost call returns true, and only the
		/// EndUpdate given that true resumes drawing.
		/// </summary>
		[NonSerialized]
		private bool IsUpdating = false;

		#region Macrobackupliste => nach Deserialisierung fixen in _macros!
		/// <summary>
		/// Macro records read by the deserialization constructor. Deserialisierung moves them into
		/// _macros and empties this list.
		/// </summary>
		private ArrayList _macroSave;

		#endregion


		#endregion

		#region Eigenschaften
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		public string Datei
		{
			get
			{
				return datei;
			}
			set
			{
				datei = value;
			}
		}

		/// <summary>
		/// Returns the live list itself, so changes made by the caller act on the project.
		/// </summary>
		public System.Collections.ArrayList ProgrammTeile
		{
			get
			{
				return Anwendung;
			}
		}

		public Form1.ProgModus progModus
		{
			get
			{
				return modus;
			}
			set
			{
				// Switching from programming mode to simulation or online first needs a passing
				// syntax check. If the check fails, the setter returns and the mode stays
				// unchanged.
				if ((value == Form1.ProgModus.Simulation || value == Form1.ProgModus.Online) && this.modus == Form1.ProgModus.Programieren)
				{
					if (!this.SyntaxCheck())
						return;
				}

				// Suspends drawing of all views while they switch mode. EndUpdate below resumes
				// drawing only if this call was the outermost one.
				bool fBeginResult = this.BeginUpdate();

				// The executor is reset only on a transition into simulation. Assigning Simulation
				// again while already simulating keeps the running state.
				if (value == Form1.ProgModus.Simulation && this.modus != Form1.ProgModus.Simulation)
				{
					//Gültigkeit der CPU-Daten verlieren
					//NeuBerechnung der Modul-Operanden im Anwendungsteil
					Abarbeitung.ProgrammReset(0);
				}
				modus = value;
				// The hardware view and every part are told the mode even when it equals the
				// current one. Deserialisierung relies on this when it assigns the stored mode to
				// itself.
				hardwareView.ViewModusChanged(modus);
				foreach (IProgrammTeil ipt in Anwendung)
				{
					ipt.ViewModusChanged(modus);
				}

				this.EndUpdate(fBeginResult);
			}
		}

		/// <summary>
		/// Testet die Syntax des Projektes. Diese Funktion ist nur zum erstmaligen Übersetzen um Stackfehler zu vermeiden
		/// </summary>
		/// <returns>true, wenn der Syntaxcheck erfolgreich war</returns>
		public bool SyntaxCheck()
		{
			// Calls the public five-output Kompilieren and discards the arrays. If nothing changed
			// since the last build, the cached results are reused.
			ushort[] prozessAbbild, modulKonfig, programm, datenloggerTexte;
			uint[] konstanten;
			return this.Kompilieren(out prozessAbbild, out modulKonfig, out programm, out konstanten, out datenloggerTexte);
		}

		public DateTime SimulationDateTime
		{
			get
			{
				return simulationDateTime;
			}
			set
			{
				simulationDateTime = value;
			}
		}

		public bool fSimulationSystemTime
		{
			get
			{
				return fsimulationSystemTime;
			}
			set
			{
				fsimulationSystemTime = value;
			}
		}

		public ProjektEigenschaften Eigenschaften
		{
			get
			{
				return this.eigenschaften;
			}
			set
			{
				this.eigenschaften = value;
			}
		}
		#endregion

        #region Forcen
		public void AddToForcedList(Operand o)
		{
			ForcedList.Add(o);
		}
		#endregion

		#region Macros
		/// <summary>
		/// Closes every snapshot stream, then empties the list and resets the index to 0.
		/// </summary>
		private void ClearUndos() 
		{
			undoEintragInfosUsed = 0;
			foreach(CUndoEintrag eintrag in undoEintragInfos)
			{
				eintrag.UndoStream.Close();
			}
			undoEintragInfos.Clear();
		}
		/// <summary>
		/// Handles BeforeChange from the hardware view and every part, and is also called directly
		/// before macro edits. It stores the state before the edit, then cuts off entries above the
		/// new top, so a fresh edit ends any pending redo.
		/// </summary>
		private void OnBeforeChange(object sender, ItemChangedInfo info) 
		{
			if(!_IsBeimKompilieren) 
			{
				// Example: with the last snapshot at t=0 s, an edit at t=0.8 s adds no snapshot
				// and an edit at t=1.2 s does.
				if(_changeTime.AddSeconds(1) < DateTime.Now) 
				{
					PushChange();
					if(undoEintragInfos.Count > undoEintragInfosUsed)
						undoEintragInfos.RemoveRange(undoEintragInfosUsed, undoEintragInfos.Count-undoEintragInfosUsed);
				}
			}
		}
		private void PushChange() 
		{
			// An undo depth of 0 or less turns snapshots off completely. IsUndoable then stays
			// false.
			if(Form1.optionen.UndoTiefe <= 0) return;
			// A full stack recycles its oldest slot. Example with depth 3 and entries [A,B,C] all
			// used: A is rewound and appended to give [B,C,A], the index drops to 2, and the new
			// snapshot then overwrites A's stream at index 2.
			if(undoEintragInfosUsed >= Form1.optionen.UndoTiefe) 
			{
				try 
				{
					CUndoEintrag eintrag = (CUndoEintrag)undoEintragInfos[0];
					eintrag.UndoStream.Position = 0;
					undoEintragInfos.RemoveAt(0);
					undoEintragInfos.Add(eintrag);
					undoEintragInfosUsed--;
				}
				catch(Exception) 
				{
				}
			}
			// Grows the list until a slot exists at index undoEintragInfosUsed.
			while(undoEintragInfos.Count <= undoEintragInfosUsed) 
			{
				undoEintragInfos.Add(new CUndoEintrag());
			}
			// Save rewinds the slot and serializes the entire project into it. The stream position
			// is non-zero afterwards, which CUndoEintrag reports as used.
			Save((undoEintragInfos[undoEintragInfosUsed] as CUndoEintrag).UndoStream);
			_changeTime = DateTime.Now;
			undoEintragInfosUsed++;
		}
		public bool IsUndoable
		{
			get
			{
				// Needs a used snapshot directly below the index, and undo is offered only in
				// programming mode.
				return undoEintragInfosUsed > 0 && (undoEintragInfos[undoEintragInfosUsed-1] as CUndoEintrag).isUsed && modus == Form1.ProgModus.Programieren;
			}
		}
		/// <summary>
		/// First pushes the current state so it can be redone, then steps back. Trace with
		/// snapshots S0,S1 and index 2: the push stores S2 and the index becomes 3, the first
		/// decrement gives 2, S1 at index 1 is deserialized, and the index ends at 1 with S2 above
		/// it for Redo.
		/// </summary>
		public CProjekt Undo()
		{
			if(IsUndoable) 
			{
				try 
				{
					PushChange();
					undoEintragInfosUsed--;
					SoapFormatter formatter = new SoapFormatter();
					// The stored bytes are copied into a new MemoryStream, so the formatter never
					// reads the slot's own stream.
					CProjekt _projekt = (CProjekt)formatter.Deserialize(new MemoryStream((undoEintragInfos[undoEintragInfosUsed-1] as CUndoEintrag).UndoStream.ToArray())); // Mono schließt den gelesenen Strom
					undoEintragInfosUsed--;
					// The result is a separate project object that the caller must use in place of
					// this one. It takes over the file name and the shared undo history, and it is
					// rewired by Deserialisierung before it is returned.
					_projekt.Datei = Datei;
					_projekt.undoEintragInfosUsed = undoEintragInfosUsed;
					_projekt.undoEintragInfos = undoEintragInfos;
					if(_projekt.Deserialisierung()) 
					{
						_projekt.fGeändertSeitLoad = true; // Rückgängig ändert das Projekt gegenüber der Datei
						return _projekt;
					}
				}
				catch(Exception) 
				{
					// Any exception during loading or rewiring makes the method return null.
					return null;
				}
			}
			return null;
		}

		public bool IsRedoable
		{
			get
			{
				// A used entry must exist directly above the index. The depth check also stops
				// redo once the index reaches UndoTiefe.
				return undoEintragInfosUsed < Form1.optionen.UndoTiefe && undoEintragInfos.Count > undoEintragInfosUsed+1 && (undoEintragInfos[undoEintragInfosUsed+1] as CUndoEintrag).isUsed && modus == Form1.ProgModus.Programieren;
			}
		}

		/// <summary>
		/// Advances the index and loads the entry it now points at, without pushing the current
		/// state. A later Undo pushes over that entry and loads the one below it.
		/// </summary>
		public CProjekt Redo()
		{
			if(IsRedoable) 
			{
				try 
				{
					undoEintragInfosUsed++;
					SoapFormatter formatter = new SoapFormatter();
					CProjekt _projekt = (CProjekt)formatter.Deserialize(new MemoryStream((undoEintragInfos[undoEintragInfosUsed] as CUndoEintrag).UndoStream.ToArray())); // Mono schließt den gelesenen Strom
					_projekt.Datei = Datei;
					_projekt.undoEintragInfosUsed = undoEintragInfosUsed;
					_projekt.undoEintragInfos = undoEintragInfos;
					if(_projekt.Deserialisierung()) 
					{
						_projekt.fGeändertSeitLoad = true; // Rückgängig ändert das Projekt gegenüber der Datei
						return _projekt;
					}
				}
				catch(Exception) 
				{
					return null;
				}
			}
			return null;
		}

        public bool Close()
        {
			// Asks whether unsaved changes should be saved first.
			return this.Close(true);
        }

        public bool Close(bool fNachfragen)
        {
			// Returns false only when the user cancels the prompt or saving fails. Otherwise the
			// documentation fields are reset, every view is unsubscribed and cleared, and the part
			// list is emptied.
			if (fNachfragen && !this.CheckSaved()) return false; //Abbruch bei Nachfrage
			bool fBeginResult = this.BeginUpdate();

			//Dokumentationsdaten löschen
			Eigenschaften.Bearbeiter = Eigenschaften.Firma = Eigenschaften.Titel = Eigenschaften.Version = "";
			Eigenschaften.Dokumentation.Alles = true;

			// Handlers are removed before Clear, so events that clearing might raise no longer
			// reach this project's dirty tracking or undo stack.
			this.hardwareView.Changed -= new ItemChangeEvntHandler(this.SetGeändert);
			this.hardwareView.BeforeChange -= new ItemChangeEvntHandler(this.OnBeforeChange);
			//Zusätzlich alle Elemente löschen
			CMakeError.BaloonFenster.Hide();
			this.hardwareView.Clear();
			foreach (IProgrammTeil ipt in this.Anwendung)
			{
				ipt.Changed -= new ItemChangeEvntHandler(this.SetGeändert);
				ipt.BeforeChange -= new ItemChangeEvntHandler(this.OnBeforeChange);
				ipt.Clear();
			}
			this.EndUpdate(fBeginResult);

			// Emptied only after EndUpdate, because EndUpdate walks Anwendung to resume each
			// part's drawing.
			this.Anwendung.Clear();

			return true;
        }

        /// <summary>
        /// Fügt ein neues ProgrammTeil hinzu
        /// </summary>
        /// <param name="IPT">das zuzufügende Element</param>
        /// <returns>true: Operation erfolgreich</returns>
        public bool AddProgrammTeil(IProgrammTeil IPT)
        {
			// Appends at the end, so the part's position decides whether it counts as the main
			// program or as a macro. Subscribing here connects its edits to dirty tracking and
			// undo.
			this.Anwendung.Add(IPT);

			IPT.Changed   += new ItemChangeEvntHandler(this.SetGeändert);
			IPT.BeforeChange += new ItemChangeEvntHandler(this.OnBeforeChange);
			return true;
		}

		/// <summary>
		/// Fügt ein neues ProgrammTeil hinzu
		/// </summary>
		public IProgrammTeil AddProgrammTeil(string Name)
		{
			// Creates a ProgrammView bound to this project and registers it the same way as the
			// overload above.
			IProgrammTeil ipt;

			if ((ipt = new ProgrammView(this, Name)) != null)
			{
				this.Anwendung.Add(ipt);

				ipt.Changed   += new ItemChangeEvntHandler(this.SetGeändert);
				ipt.BeforeChange += new ItemChangeEvntHandler(this.OnBeforeChange);
			}
			return ipt;
		}

		public IProgrammTeil AddNewMacro(string Name, uint paramCount)
		{
			// Takes the next free negative ID, registers the macro through AddMacro, then adds
			// paramCount inputs to its call record. For example, paramCount 3 calls AddMacroInput
			// three times.
			MacroProgrammView macro = new MacroProgrammView(this, Name, this.GetFreieMacroID());
			AddMacro(macro);
			for (uint iMacroParam = 0; iMacroParam < paramCount; iMacroParam++)
				macro.macroAufruf.AddMacroInput();

			return macro;
		}
		public IProgrammTeil AddNewMacro(string Name)
		{
			return this.AddNewMacro(Name, 0);
		}

		public MacroAufruf AddMacro(MacroProgrammView macro)
		{
			if (macro != null)
			{
				// The snapshot is taken before the list changes, so adding the macro can be
				// undone.
				this.OnBeforeChange(macro, new ItemChangedInfo(ItemChangedInfo.Art.Add));

				this.Anwendung.Add(macro);
				macro.Changed += new ItemChangeEvntHandler(this.SetGeändert);
				macro.BeforeChange += new ItemChangeEvntHandler(this.OnBeforeChange);
				macro.SetProjekt(this);

				// Uses the macro's own call record if it has one, otherwise builds one from its
				// name and ID. The record is stored in _macros and returned. A null macro returns
				// null with no change.
				MacroAufruf ma = macro.macroAufruf != null ? macro.macroAufruf : new MacroAufruf(macro.Name, macro.ID);
				this._macros.Add(ma);
				this.SetGeändert(macro, new ItemChangedInfo(ItemChangedInfo.Art.Changed));
				return ma;
			}
			
			return null;
		}

		public void RemoveMacro(IProgrammTeil macro)
		{
			MacroAufruf ma = this.GetMacroAufruf(macro.Name);
			// No record under that name means no change. Otherwise the state is snapshotted, both
			// the part and its record are removed, the part is cleared, and the project is marked
			// changed.
			if (macro == null || ma == null) return;
			this.OnBeforeChange(macro, new ItemChangedInfo(ItemChangedInfo.Art.Add));
			this.Anwendung.Remove(macro);
			this._macros.Remove(ma);

			macro.Clear();
			this.SetGeändert(macro, new ItemChangedInfo(ItemChangedInfo.Art.Changed));
		}

		public List<MacroAufruf> GetMacroAufrufList()
		{
			List<MacroAufruf> liste = new List<MacroAufruf>();
			List<MacroAufruf> macroNamenListe = new List<MacroAufruf>();

			// Only the main program is scanned at the top level. Macros called from other macros
			// are found through the recursion, and macros that the main program cannot reach are
			// left out.
			List<MacroAufruf> tempList = (Anwendung[0] as IProgrammTeil).GetMacroAufrufList(null);

			// Each top-level call starts a fresh name chain. Example: main calls A twice and A
			// calls B once, so the list becomes A, B, A, B. CheckMacroAufruf throws
			// CircularCallException on a cycle.
			foreach (MacroAufruf ma in tempList)
			{
				macroNamenListe.Add(ma);
				liste.AddRange(CheckMacroAufruf(ma, macroNamenListe));
				macroNamenListe.Clear();
			}

			// Counters are reset in one pass and counted up in a second. In the example above,
			// A.Instanzen and B.Instanzen both end at 2.
			foreach (MacroAufruf ma in liste)
			{
				(ma.GetMacro() as MacroProgrammView).Instanzen = 0;
			}
			foreach (MacroAufruf ma in liste)
			{
				(ma.GetMacro() as MacroProgrammView).Instanzen++;
			}

			return liste;
		}

		/// <summary>
		/// Gibt alle Aufrufe des Macros mit Namen MacroName des gegebenen Projekts zurück.
		/// Änderungen an der Liste oder den Elementen der Liste werden nicht ins Projekt übernommen.
		/// Wird ein unerlaubter Macroaufruf gefunden (Circular Calls) wird null zurückgegeben.
		/// </summary>
		/// <param name="MacroName">der Macrorelevante Theil des Projektes; Aufrufe werden gesucht</param>
		/// <returns>null mit unerlaubten Macroaufrufen; Liste der zulässigen Macroaufrufe </returns>
		public List<MacroAufruf> GetMacroAufrufList(String MacroName)
		{
			List<MacroAufruf> maList;

			// Any failure, a circular call included, is turned into null. The name filter keeps
			// every expanded call to that macro.
			try 
			{
				maList = GetMacroAufrufList();
			}
			catch 
			{                
				return null;
			}
			List<MacroAufruf> retList = new List<MacroAufruf>();
			foreach (MacroAufruf ma in maList)
			{
				if (ma.Name == MacroName)
				{
					retList.Add(ma);
				}
			}
			return retList;
		}

		/// <summary>
		/// Collects the direct call sites from every part, with no expansion of nested calls and no
		/// cycle check, unlike GetMacroAufrufList.
		/// </summary>
		public List<MacroAufruf> GetMacroAufrufe(string MacroName)
		{
			List<MacroAufruf> retList = new List<MacroAufruf>();
			foreach (IProgrammTeil ipt in Anwendung)
			{
				retList.AddRange(ipt.GetMacroAufrufList(MacroName));
			}
			return retList;
		}

		/// <summary>
		/// Erstellt eine Liste aller Macroaufrufe ausgehend von einem Macro (es
		/// wird nun alle Aufrufe eines Macros nach Macroaufrufen durchsucht). Bei 
		/// "circular Calls" wird eine Exception geworfen
		/// </summary>
		/// <param name="macroAufrufZumVertiefen"></param>
		/// <param name="AufrufListe">die bisher gefundenen Macroaufrufe</param>
		/// <returns>werfen einer Exception: innerhalb eines EditView/EditViews enthaltener Text ist ungültig</returns>
		public List<MacroAufruf> CheckMacroAufruf(MacroAufruf macroAufrufZumVertiefen
			, List<MacroAufruf> AufrufListe)
		{
			//Part des Macroaufrufs in der Macrobibliothek finden
			IProgrammTeil iPartZumVertiefen = FindMacro(macroAufrufZumVertiefen.Name);
			// A call to a name with no macro in the library contributes nothing, not even the call
			// itself.
			if (iPartZumVertiefen == null)
			{
				return new List<MacroAufruf>();
			}

            List<MacroAufruf> tempMAufrufListe = iPartZumVertiefen.GetMacroAufrufList(null);
            List<MacroAufruf> retList = new List<MacroAufruf>();
			retList.Add(macroAufrufZumVertiefen);
			
			foreach(MacroAufruf ma in tempMAufrufListe)
			{
                // AufrufListe is the chain of macro names from the top-level call down to this
                // point, and a name that appears again means a cycle. Example: with chain [A,B],
                // if B calls A, this throws and names A and B.
                foreach(MacroAufruf mOhterAufruf in AufrufListe)
				{
					if (mOhterAufruf.Name == ma.Name)
					{
						string reason = String.Format(Form1.res.GetString("txt385") //circular Macro-Call - Macro '{0}' calls itself indirectly within Macro '{1}'!
							, ma.Name, iPartZumVertiefen.Name);
						throw new CircularCallException(reason, iPartZumVertiefen, ma);
					}
                }
                // Each branch gets its own copy of the chain, so a macro that calls B twice is not
                // mistaken for a cycle.
                List<MacroAufruf> otherAufrufListe = new List<MacroAufruf>(AufrufListe);
                otherAufrufListe.Add(ma);
                retList.AddRange(this.CheckMacroAufruf(ma, otherAufrufListe));
			}
			return retList;
		}
		#endregion

		#region Merker
		public void AddMerker(IProgrammTeil ipt, Merker merker)
		{
			// The flag is also added to every expanded call record of this part's name. When the
			// call tree has a cycle the list is null, and only the part itself gets the flag.
			ipt.AddMerker(merker);
			List<MacroAufruf> lstMacroAufruf = GetMacroAufrufList(ipt.Name);
			if (lstMacroAufruf != null) 
			{
				foreach(MacroAufruf macroAufruf in lstMacroAufruf)
				{
					macroAufruf.AddMerker(merker);
				}
			}
		}

		public void AddMerker(CProgramm programm, Merker merker)
		{
			programm.AddMerker(merker);
		}

		/// <summary>
		/// The first part that holds a flag of this name is the owner. If there is none, nothing is
		/// removed and no events are raised.
		/// </summary>
		public void RemoveMerker(Merker merker)
		{
			IProgrammTeil ipt = null;
			foreach (IProgrammTeil elem in this.Anwendung)
			{
				if (elem.FindMerker(merker.Name) != null)
				{
					ipt = elem;
					break;
				}
			}
			if (ipt == null) return;
			// BeforeChange is raised on the flag before removal, and Changed only after the call
			// records are updated too.
			merker.OnBeforeChange(new ItemChangedInfo(ItemChangedInfo.Art.Delete));
			ipt.RemoveMerker(merker);

			List<MacroAufruf> lstMacroAufruf = GetMacroAufrufList(ipt.Name);
			if (lstMacroAufruf != null) 
			{
				foreach(MacroAufruf macroAufruf in lstMacroAufruf)
				{
					macroAufruf.RemoveMerker(merker);
				}
			}
			merker.OnChanged(new ItemChangedInfo(ItemChangedInfo.Art.Delete));
		}

		/// <summary>
		/// generiert einen neuen Mekrer mit eindeutiger MerkerNr
		/// </summary>
		/// <param name="ExplicitFloat">markiert den Merker als Float-Typ</param>
		/// <returns>neuen Merker</returns>
		public Merker NewMerker(bool ExplicitFloat)
		{
			Merker result = NewMerker();
			result.ExplicitFloat = ExplicitFloat;
			return result;
		}

		/// <summary>
		/// generiert einen neuen Mekrer mit eindeutiger MerkerNr
		/// </summary>
		/// <returns>neuen Merker</returns>
		public Merker NewMerker()
		{
			// Takes the lowest number that no flag in any part uses (macros counted once, not once
			// per call) and uses it as the value index too. Throws when no number below MaxMerker
			// is free.
			int i = FindeErstenFreienMerker();
			if (i < 0) 
			{
				throw new Merker.NoMoreMerkerException();
			}
			Merker m = new Merker(i);
			m.WertIndex = (ushort)m.MerkerNr;
			m.SetStandardName(this);
			return m;
		}

		/// <summary>
		/// sucht den ersten unteilbaren Merker
		/// </summary>
		/// <returns>die Nr des ersten freihen Merkers</returns>
		protected int FindeErstenFreienMerker()
		{
			int result = 0;
			List<Merker> merkerList = GetMerkerList(false, false);
			int lastResult;
			// Repeats the scan until a full pass no longer raises the candidate, so the list may
			// be in any order. Example with numbers 1, 0, 2: pass one ends at 1, pass two at 3,
			// and pass three changes nothing, so 3 is returned.
			do 
			{
				lastResult = result;
				foreach(Merker merker in merkerList) 
				{
					if(merker.MerkerNr == result) result++;
				}
			}while(lastResult != result);
			if(result >= MaxMerker) return -1;
			return result;
		}

		/// <summary>
		/// die Anzahl der Merker in der CPU
		/// </summary>
		public int MaxMerker
		{
			get 
			{
				// Read from the CPU on every access. With no CPU it falls back to MinMerker.
				ICPU cpu = this.GetCPU();
				if(cpu == null) return MinMerker;
				return cpu.GetNrMerker();
			}
		}

		/// <summary>
		/// findet einen Merker, der bereits im Projekt verwendet wird
		/// </summary>
		/// <param name="WertIndex">der gesuchte Merker</param>
		/// <returns>die Referenz auf den gesuchten Merker, null: not found</returns>
		public Merker FindMerker(int WertIndex)
		{
			// Searches the expanded list, so flags inside called macros are found too. The first
			// match wins.
			List<Merker> merkerList = this.GetMerkerList(true, true);

			foreach (Merker merker in merkerList) 
			{
				if (merker.WertIndex == WertIndex) 
				{
					return merker;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Matches by name, then also requires the same flag number. A different flag with the same
		/// name in another part does not count.
		/// </summary>
		public Merker FindMerker(Merker merker)
		{
			foreach (IProgrammTeil ipt in Anwendung) 
			{
				Merker merkerFound = ipt.FindMerker(merker.Name);
				if (merkerFound != null && merkerFound.MerkerNr == merker.MerkerNr) 
				{
					return merkerFound;
				}
			}
			return null;
		}
		
		public Merker FindMerker(string name)
		{
			foreach (IProgrammTeil ipt in Anwendung) 
			{
				Merker merker = ipt.FindMerker(name);
				if (merker != null) 
				{
					return merker;
				}
			}
			return null;
		}

		/// <summary>
		/// hole einen Merker, der bereits im Projekt verwendet wird
		/// </summary>
		/// <param name="WertIndex">der gesuchte Merker</param>
		/// <returns>die Referenz auf den gesuchten Merker</returns>
		public Merker GetMerker(int WertIndex)
		{
			// A negative index is reported as running out of flags. An unknown index creates a
			// flag with that number and adds it to the main program.
			if(WertIndex < 0) 
			{
				throw new Merker.NoMoreMerkerException();
			}
			Merker result = this.FindMerker(WertIndex);
			if(result == null) 
			{
				result = new Merker(WertIndex);
				result.WertIndex = (ushort)result.MerkerNr;
				ICPU cpu = GetCPU();
				if(cpu != null) 
				{
					// Retentive when the index lies below the sum of the CPU's bit and float
					// retentive counts. Example: 16 and 16 make indices 0 to 31 retentive.
					result.Haftmerker = (WertIndex < cpu.GetNrBitHaftMerker() + cpu.GetNrFloatHaftMerker());
				}
				result.SetStandardName(this);
				this.AddMerker((Anwendung[0] as IProgrammTeil), result);
			}
			return result;
		}

		public int GetHaftMerkerCount()
		{
			int result = 0;
			// Counts over the expanded list, so a retentive flag in a macro called twice is
			// counted twice.
			List<Merker> merkerList = this.GetMerkerList(false, true);
			foreach(Merker merker in merkerList) 
			{
				if(merker.Haftmerker) result++;
			}
			return result;
		}

		public int GetMerkerCount()
		{
			return this.GetMerkerList(false, true).Count;
		}

		public bool IsHaftMerkerBenutzt
		{
			get 
			{
				foreach (IProgrammTeil ipt in Anwendung) 
				{
					if (ipt.IsHaftMerkerBenutzt) 
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool IsHaftmerkerWertInitialisiert
		{
			get 
			{
				// True as soon as one retentive flag holds a non-zero stored value.
				List<Merker> merkerList = this.GetMerkerList(false, true);
				foreach(Merker merker in merkerList) 
				{
					if(merker.Haftmerker && merker.HaftmerkerWert != 0) 
					{
						return true;
					}
				}
				return false;
			}
		}
		
		public bool IsMerkerNameVergeben(string sNeuerName, Merker merker, bool fGlobal) 
		{
			// The name is passed through RemoveDoubleSpaces before each part checks it. The first
			// part that reports the name as taken ends the search.
			sNeuerName = ProgrammSpace.ProgrammView.RemoveDoubleSpaces(sNeuerName);
			foreach(IProgrammTeil ipt in Anwendung) 
			{
				if(ipt.IsMerkerNameVergeben(sNeuerName, merker, fGlobal)) 
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Setzt alle Haftmerker eines Projektes mit Hardware zurück.
		/// </summary>
		public void HaftmerkerWerteRESET()
		{
			// Uses the expanded list, so retentive flags inside called macros are reset as well.
			List<Merker> merkerList = this.GetMerkerList(false, true);
			foreach(Merker merker in merkerList) 
			{
				if(merker.Haftmerker) merker.HaftmerkerWert = 0;
			}
		}

		/// <summary>
		/// setzt alle neuen Haftmerkerwerte des Projektes
		/// </summary>
		/// <param name="Haftmerker">eine Liste der Haftmerkerwerte</param>
		public void InitHaftmerkerwerte(ushort[] Haftmerker)
		{
			// The same array is passed unchanged to every part.
			foreach (IProgrammTeil ipt in Anwendung) 
			{
				ipt.InitHaftmerkerwerte(Haftmerker);
			}
		}

		public Merker.AktualisierungsOptionen MerkerAktualisierungsart 
		{
			get 
			{
				return _merkerAktualisierungsart;
			}
			set 
			{
				_merkerAktualisierungsart = value;
			}
		}

		/// <summary>
		/// aktualisiert den Wert bzw. den hexcode bzw. den integerwert
		/// aller Merker gemäß art
		/// </summary>
		/// <param name="art">Wert, hexCode oder Integerwert</param>
		public void AlleMerkerwerteAktualisieren(Merker.AktualisierungsOptionen art)
		{
			// The option is stored first, so it is kept even when a circular call stops the
			// refresh.
			this.MerkerAktualisierungsart = art;
			List<Merker> merkerList;
			try 
			{
				merkerList = this.GetMerkerList(false, true);
			}
			catch (CircularCallException )
			{
				return;
			}
			foreach(Merker merker in merkerList) 
			{
				// Flags whose value index is 0xFFFF are skipped, as in GetHaftmerker and
				// GetUsedMerkerArraySpace. For the others, the executor's value replaces the
				// stored one, and the old unit is kept.
				if(merker.WertIndex != 0xFFFF) 
				{
					GFloat wert = (GFloat)Abarbeitung.GetMerkerValue(merker.WertIndex);
					wert.Einheit = merker.Wert.Einheit;
					merker.Wert = wert;
				}
			}
		}

		public List<Merker> GetMerkerList(bool nurGlobal, bool MacroAufrufeErweitern)
		{
			if (this.Anwendung[0] != null)
			{
				List<Merker> result = new List<Merker>();
				// With expansion, the main program's flags come first, then each macro's flags
				// once per call. A cycle returns only the main program's flags and leaves the
				// cache as it was.
				if (MacroAufrufeErweitern)
				{
					result.AddRange((this.Anwendung[0] as IProgrammTeil).GetMerkerList());
					List<MacroAufruf> ml;
					try 
					{
						ml = this.GetMacroAufrufList();
					}
					catch
					{
						return result;
					}
					foreach (MacroAufruf ma in ml)
					{
						result.AddRange(ma.GetMacro().GetMerkerList());
					}
					this._erweiterterMerkerList = result;
				}
				else
				{
					foreach (IProgrammTeil ipt in this.Anwendung)
					{
						result.AddRange(ipt.GetMerkerList());
					}
					this._merkerList = result;
				}
				// Local flags are removed from the same list object that was just stored as the
				// cache, and that cache is what is returned.
				if (nurGlobal)
				{
					for (int i = result.Count - 1; i >= 0; i--)
					{
						if (result[i].LokalerMerker)
						{
							result.RemoveAt(i);
						}
					}
				}
			}
			if (MacroAufrufeErweitern)
				return _erweiterterMerkerList;
			return _merkerList;
		}

		/// <summary>
		/// liefert die Haftmerkerwerte des Projektes
		/// </summary>
		/// <returns>Haftmerkerwerte [Word], die Länge entspricht der Hardware</returns>
		public ushort[] GetHaftmerker()
		{
			// Returns null with no CPU. Otherwise it returns two words per retentive slot, low
			// word at 2*index. Example: 8 bit and 8 float retentive flags give 32 words, and a
			// flag with index 3 fills words 6 and 7.
			ICPU cpu = GetCPU();
			if(cpu == null) return null;
			ushort[] hm = new ushort[2*(cpu.GetNrFloatHaftMerker() + cpu.GetNrBitHaftMerker())];
			List<Merker> merkerList = this.GetMerkerList(false, true);
			foreach(Merker merker in merkerList) 
			{
				if(merker.Haftmerker && merker.WertIndex != 0xFFFF)
				{
					hm[2*merker.WertIndex    ] = Helpers.Low(merker.HaftmerkerWert);
					hm[2*merker.WertIndex + 1] = Helpers.High(merker.HaftmerkerWert);
				}
			}
			return hm;
		}

		/// <summary>
		/// Returns the highest value index in use, not a count. Example: indices 0, 5 and 2 give 5.
		/// It returns 0 when no flag has an index.
		/// </summary>
		public int GetUsedMerkerArraySpace()
		{
			int result = 0;
			List<Merker> merkerList = this.GetMerkerList(false, true);
			foreach(Merker merker in merkerList) 
			{
				if(merker.WertIndex != 0xFFFF && result < merker.WertIndex) result = merker.WertIndex;
			}
			return result;
		}
		#endregion

		#region Konstanten
		public int MaxKonstanten
		{
			get 
			{
				ICPU cpu = GetCPU();
				// With no CPU the capacity is 0, so GetKonstanten reports an overflow as soon as
				// any constant exists.
				if(cpu == null) return 0;
				return cpu.GetNrKonstanten();
			}
		}
		public ArrayList KonstantenList
		{
			get
			{
				return konstantenList;
			}
			set
			{
				konstantenList = value;
			}
		}
		#endregion

        #region HardwareItem
        public void Remove(IModul modul, bool fFragenUnterdrücken)
        {
            if(modul == null) return;
            // Reported as a Delete before the module deletes itself. SetGeändert then drops
            // error-list entries that refer to this module.
            SetGeändert(modul, new ItemChangedInfo(ItemChangedInfo.Art.Delete));
			modul.ModulLöschen(true);
		}
		#endregion

		public event ProjektGeändertEventHandler ProjektGeändert
		{
			add 
			{
				this.aw += value;
			}
			remove 
			{
				this.aw -= value;
			}
		}

		#region Dateistatus
		public bool GeändertSeitCompilation
		{
			get 
			{
				return fGeändertSeitCompilation;
			}
			set 
			{                
				// Any assignment discards the flattened program. Setting true also empties both
				// flag caches and marks unsaved changes, while setting false leaves the unsaved
				// flag alone because of the |=.
				this._TempIPT = null;
				//wenn das Projekt nach der compilation geändert wurde, dann wird fGeändertSeitCompilation wahr
				fGeändertSeitCompilation = value;
				if (fGeändertSeitCompilation) 
				{
					this._merkerList.Clear();
					this._erweiterterMerkerList.Clear();
				}
				fGeändertSeitLoad |= value;
				if(aw != null) aw(null, this.fGeändertSeitCompilation);
			}
		}
		#endregion

		#region ErrorListe
		public CErrorList MakeErrors 
		{
			get
			{
				return _MakeErrors;
			}
		}
		public void AddError(CMakeError error) 
		{
			this._MakeErrors.Add(error);
		}
		#endregion

		#region ChangedEvntHandler
		private void SetGeändert(object sender, ItemChangedInfo info)
		{
			// Handles Changed from every view. A Delete removes error entries that refer to the
			// sender. Changes raised during compilation do not dirty the project, so a build does
			// not invalidate its own output.
			if(info.art == ItemChangedInfo.Art.Delete) this.MakeErrors.RemoveItemsContaining(sender);
			if(!_IsBeimKompilieren) this.GeändertSeitCompilation = true;
		}
		#endregion

		#region Konstruktoren und Serialisierung
		public CProjekt()
		{
			// A new project starts in programming mode with empty hardware, one main program part,
			// and simulation time following the system clock.
			this.hardwareView = new HardwareView(this);
			
			SimulationDateTime = DateTime.Now;
			fSimulationSystemTime = true;

			Anwendung = new ArrayList();
			this.AddProgrammTeil(new ProgrammView(this, Form1.res.GetString("txtProgramm")));

			modus = Form1.ProgModus.Programieren;
			eigenschaften = new ProjektEigenschaften(false);

			this.ErstelltMit = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

			this.hardwareView.Changed += new ItemChangeEvntHandler(this.SetGeändert);
			this.hardwareView.BeforeChange += new ItemChangeEvntHandler(this.OnBeforeChange);
			// Fills in editor and company from the machine's registered user and organization
			// values when the registry key exists. The other constructors run this first.
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Tele Automation\ProgEnv", false);
			if (key != null)
			{
				this.eigenschaften.Bearbeiter = (string)key.GetValue("RegisteredUser", "");
				this.eigenschaften.Firma = (string)key.GetValue("RegisteredOrganization", "");
			}
		}
		
		/// <summary>
		/// Rebuilds header data from a data-logger text array read back from a device. The search
		/// starts at word 251 and steps in 125-word blocks (0x7D) until a block's first word masked
		/// with 0xE00 equals 1024, which is 0x400, the tag GetDLText gives its ten fixed texts.
		/// </summary>
		public CProjekt(ushort[] DatenloggerTexte)
			: this()
		{
			int i;
			ushort[] subset = null;
			i = 251;
			while((i < DatenloggerTexte.Length) && ((DatenloggerTexte[i] & 0xE00) != 1024))	        //suche nach erstem Texteintrag
			{
				i += 0x7D;
			}

			// Only arrays of at least 875 words are parsed. The file name, title, editor and
			// company come from fixed blocks 0, 5, 6 and 7 (offset +625 is five blocks), each read
			// as 119 words starting at word 6 of its block.
			if(DatenloggerTexte.Length >= 875)
			{
				subset = Helpers.ArraySubset(DatenloggerTexte, i + 6, 119);
				DateiAusCPU = Helpers.ToString(Helpers.ToByteArray(subset, false));
				i += 625;
					
				subset = Helpers.ArraySubset(DatenloggerTexte, i + 6, 119);
				eigenschaften.Titel = Helpers.ToString(Helpers.ToByteArray(subset, false));
				i += 0x7D;
				
				subset = Helpers.ArraySubset(DatenloggerTexte, i + 6, 119);
				eigenschaften.Bearbeiter = Helpers.ToString(Helpers.ToByteArray(subset, false));
				i += 0x7D;

				subset = Helpers.ArraySubset(DatenloggerTexte, i + 6, 119);
				eigenschaften.Firma = Helpers.ToString(Helpers.ToByteArray(subset, false));
			}
		}
		
		public CProjekt(ushort[] BenötigteModule, bool InitMessbereich)
			: this()
		{
			int i2;
			IModul ModulNeu;
            // Word pairs are read as a group ID followed by a second word for ModulList.GetModul.
            // Reading stops at the first pair that GetModul rejects or whose group ID is 0.
            for(i2 = 0; i2 < BenötigteModule.GetLength(0); i2 += 2)
            {
                try
                {
                    ModulNeu = ModulList.GetModul(BenötigteModule[i2], BenötigteModule[i2 + 1]);
                }
                catch 
                { 
                    break; 
                }
                if(BenötigteModule[i2] <= 0) break;
                this.AddModul(ModulNeu);
            }

			IModul[] Module = this.hardwareView.GetModulArray();
			int paIndex = 0;
			i2 = 0;
			// Each module sets up its measuring range from the process image at a running offset.
			// A module that fails is removed and the offset does not advance. Example: with PA
			// lengths 4 and 6, the second module reads from offset 4.
			while(i2 < Module.Length)
			{
				IModul modul = Module[i2];
				if(modul.InitMessbereichVonPA(Form1.form.komm, paIndex))
				{
					paIndex += modul.GetPALength();
					i2++;
				}
				else
				{
					this.Remove(modul, true);
					Module = Helpers.DeleteSubset(Module, i2, 1);
				}
			}
		}

		/// <summary>
		/// A module's process-image offset is the sum of the PA lengths of all modules before it in
		/// hardware order, or -1 if the module is absent. Example: with lengths 2, 4 and 3, the
		/// third module starts at 6.
		/// </summary>
		public int GetModulPAIndex(IModul modul)
		{
			int index = 0;
			IModul[] Module = this.hardwareView.GetModulArray();
			foreach(IModul elem in Module)
			{
				if(elem == modul) return index;
				else index += elem.GetPALength();
			}
			return -1;
		}

		/// <summary>
		/// Same offset calculation as above, but the module is found by group ID.
		/// </summary>
		public int GetModulPAIndex(int GrID)
		{
			int index = 0;
			IModul[] Module = this.hardwareView.GetModulArray();
			foreach(IModul elem in Module)
			{
				if(elem.GetGrID() == GrID) return index;
				else index += elem.GetPALength();
			}
			return -1;
		}

		/// <summary>
		/// Runs the default constructor first, then replaces name, parts, hardware, mode, times and
		/// properties with the stored values. Event wiring and the macro records are completed
		/// later by Deserialisierung.
		/// </summary>
		public CProjekt(SerializationInfo info, StreamingContext context)
			: this()
		{
			try 
			{
				ApplikationsKennung		= info.GetUInt32("AppKennung");
				ApplikationsDatumUhrzeit= info.GetInt64 ("AppDatumUhrzeit");
				Name					= info.GetString("AppName");
				Anwendung				= (ArrayList)info.GetValue("AppAnwendung", typeof(ArrayList));
				hardwareView			= (HardwareView)info.GetValue("ApphardwareView",typeof(HardwareView)); 
				modus					= (Form1.ProgModus)info.GetInt32("Appmodus");
				SimulationDateTime		= new DateTime(info.GetInt64("AppSimDateTime"));
				fSimulationSystemTime   = info.GetBoolean("AppfSimSysTime");
				eigenschaften			= (ProjektEigenschaften)info.GetValue("AppEigenschaften", typeof(ProjektEigenschaften));
				ErstelltMit	= (Version)info.GetValue("AppErstelltMit", typeof(Version));

				// A stream without MacroAufrufe still loads, and _macroSave then stays null.
				try 
				{
					_macroSave = (ArrayList)info.GetValue("MacroAufrufe", typeof(ArrayList));
				}
				catch 
				{
				}
            }
			catch (Exception e)
			{
				throw e;
			}
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
			// Key names and value types must match the deserialization constructor, which reads
			// mode as Int32 and simulation time as Int64 ticks.
			info.AddValue("AppKennung",ApplikationsKennung);
			info.AddValue("AppDatumUhrzeit", ApplikationsDatumUhrzeit);
			info.AddValue("AppName",Name);
			info.AddValue("ApphardwareView",hardwareView); 
			info.AddValue("AppAnwendung",Anwendung);
			info.AddValue("Appmodus",(int)modus); // Monos SoapFormatter liest eine Aufzählung in ISerializable nicht zurück
			info.AddValue("AppSimDateTime", SimulationDateTime.Ticks); // Monos SoapFormatter liest kein xsd:dateTime
			info.AddValue("AppfSimSysTime", fSimulationSystemTime);
			info.AddValue("AppEigenschaften",eigenschaften);
			info.AddValue("AppErstelltMit", ErstelltMit);
			info.AddValue("MacroAufrufe", new ArrayList(_macros));
		}
		#endregion
		#region Dateimanipulation
		public bool Save(SaveFileDialog saveFileDialog)
		{
			bool result = false;

			try
			{
				// Falls back to Save As when there is no file name, no directory part, or the file
				// is read-only. Otherwise the existing file is truncated and overwritten.
				if(Datei.Length==0 || Path.GetDirectoryName(Datei)==""
					|| (File.GetAttributes(Datei)&FileAttributes.ReadOnly)==FileAttributes.ReadOnly) 
				{
					return this.SaveAs(saveFileDialog);
				}
				else
				{
					FileInfo f = new FileInfo(Datei);
					Stream projektStream = f.Open(FileMode.Truncate, FileAccess.Write, FileShare.None);
					result = this.Save(projektStream);
					projektStream.Close();
				}
			}
			catch (Exception e)
			{
				// Any exception is shown to the user and reported as false.
				MessageBox.Show(e.Message);
			}
			return result;
		}

		private bool Save(Stream projektStream)
		{
			// Used both for files and for undo snapshots taken by PushChange. It rewinds the
			// stream, serializes the whole object graph, and clears the unsaved-changes flag.
			if(projektStream != null) 
			{
				projektStream.Position = 0;
				ProjektGeändertEventHandler agnes = aw; //wegen Serialization Errors
				aw = null;
				// Construct a SoapFormatter and use it to serialize the data to the stream.
				SoapFormatter formatter = new SoapFormatter();
				formatter.Serialize(projektStream, this);
				aw = agnes;
				fGeändertSeitLoad = false;
				return true;
			}
			return false;
		}

		public bool SaveAs(SaveFileDialog saveFileDialog)
		{
			saveFileDialog.RestoreDirectory = true;
			if (saveFileDialog.ShowDialog() == DialogResult.OK)
			{
				Stream projektStream;
				if( (projektStream = saveFileDialog.OpenFile()) != null)
				{
					// The name is set and the project marked changed before writing, which forces
					// the next Kompilieren to rebuild. The data-logger texts include the file name
					// and folder. A cancelled dialog returns false.
					Datei = saveFileDialog.FileName;
					this.SetGeändert(this, new ItemChangedInfo(ItemChangedInfo.Art.Changed));
					bool result = this.Save(projektStream);
					projektStream.Close();
					return result;
				}
			}
			return false;
		}
		#endregion
		#region Initialisierung nach Deserialisierung
		public bool Deserialisierung()
		{
			// Must run on every project produced by SoapFormatter before use. It restores the
			// non-serialized state, lets the hardware view and each part fix themselves up, and
			// subscribes to their events.
			this.KonstantenList = new ArrayList();
			this.BeginUpdateExResultaten = new bool[10];
			this.hardwareView.Deserialisierung();
			this.hardwareView.Changed += new ItemChangeEvntHandler(this.SetGeändert);
			this.hardwareView.BeforeChange += new ItemChangeEvntHandler(this.OnBeforeChange);
			foreach (IProgrammTeil ipt in this.Anwendung)
			{
				ipt.Deserialisierung();
				ipt.Changed += new ItemChangeEvntHandler(this.SetGeändert);
				ipt.BeforeChange += new ItemChangeEvntHandler(this.OnBeforeChange);
			}

			// Saved macro records move into _macros and are attached again through
			// AddToProgrammTeil.
			if (this._macroSave != null)
			{
				foreach (MacroAufruf mAufruf in this._macroSave)
				{
					this._macros.Add(mAufruf);
					mAufruf.AddToProgrammTeil(null, null);
				}
				this._macroSave.Clear();
			}

			// modus already holds the stored value, so the setter skips the syntax check and the
			// simulation reset. It still pushes the mode to the hardware view and to every part.
			this.progModus = this.modus;
			this.fGeändertSeitLoad = false;
			// The compiled arrays are not serialized, so the first Kompilieren after loading must
			// build everything.
			this.fGeändertSeitCompilation = true;
			return true;
		}
		#endregion

        #region Kompilation
		public void Initialisiere(ref ForcenViewContent forcenView) 
		{
			hardwareView.Initialisierung();
			foreach(IProgrammTeil ipt in Anwendung) 
			{
				ipt.Initialisierung();
			}
			// The forced operands go to the forcing view, and the list is emptied so they are not
			// handed over twice.
			forcenView.FromArray(ForcedList);
			ForcedList.Clear();
		}

		public float GetZykluszeit()
		{
			float ZeitStationenModulR = 0, ZeitStationenModulRS = 0;
			float ZeitCPU = 0;

			float ZeitStationenModulW = 0, ZeitStationenModulWS = 0;

			// Modules on the low-speed bus and all other non-CPU modules are summed separately for
			// read and write time. If more than one CPU is present, the last CPU's read time
			// counts.
			foreach(IModul o in hardwareView.ToArray()) 
			{
				if(o is ICPU) 
				{
					ZeitCPU = o.LeseBusZeit;
				}
				else if (o.Bus == BUS.LowSpeedBUS)
				{
					ZeitStationenModulR  += o.LeseBusZeit;
					ZeitStationenModulW  += o.SchreibBusZeit;
				}
				else 
				{
					ZeitStationenModulRS += o.LeseBusZeit;
					ZeitStationenModulWS += o.SchreibBusZeit;
				}
			}

			// Result = larger read total + larger write total + CPU read time + 0.05 per program
			// part, rounded. Example: CPU 2, low-speed read 3 and write 1, others read 5 and write
			// 4, two parts: 5 + 4 + 2 + 0.1 = 11.1, which rounds to 11.
			float flZykluszeit = ZeitStationenModulR>ZeitStationenModulRS ? ZeitStationenModulR: ZeitStationenModulRS;
			flZykluszeit += ZeitStationenModulW>ZeitStationenModulWS ? ZeitStationenModulW: ZeitStationenModulWS;
			flZykluszeit += ZeitCPU + (float)((ArrayList)Anwendung).Count*0.05F;
			return (float)Math.Round(flZykluszeit);
		}

		public int GetModulCount()
		{
			return hardwareView.GetModulCount();
		}

		#region programmcode
		#region Kompilieren
		public ICPU GetCPU() 
		{
			// Null when the hardware list is empty. Callers then fall back to defaults (MaxMerker,
			// MaxKonstanten) or skip code generation.
			if(this.hardwareView.ToArray().Count > 0) 
			{
				return this.hardwareView.GetCPU();
			}
			return null;
		}
		protected ushort[] Make(out ProgrammSpace.CProgramm TempIPT, ICPU cpu)
		{
			// The static data-logger index counters are reset so that every build numbers from 0.
			// Returns null when flattening fails.
			ProgrammSpace.Datenlogger.NextFreeMMCIndex = ProgrammSpace.Datenlogger.NextFreeSMSIndex = 0;
			TempIPT = MakeCProgramm();
			if (TempIPT == null)
			{
				return null;
			}
			// Generated words are copied into an array of the CPU's program length, so any words
			// after the generated code stay 0.
			ushort[] Prog = new ushort[cpu.GetLängeProgrammArray()];

			//Es wird ein statischer Macrospeicher eingesetzt,
			// d.h. MacroParameterOperatoren (input/output) werden am Anfang des Programms angeordnet
			//und Jumpbefehle werden in das Macro eingefügt
            ushort[] ut = TempIPT.Make(cpu); //jedes Modul schreibt sein Modulprogramm in den gegebenen Buffer

			((Anwendung[0] as IProgrammTeil) as ProgrammView).SetMerfachBenMerkerWertAusgeben();

			ut.CopyTo(Prog, 0);
			
			return Prog;
		}
		private CProgramm MakeCProgramm() 
		{
			//vor dem Setzen der Labels ist es zwingend erforderlich, die Code-Länge zu berechnen
			try
			{
				// The call-tree walk detects circular calls and refreshes instance counts. A cycle
				// is recorded as a make error and stops the build with null.
				this.GetMacroAufrufList();
			}
			catch(CircularCallException exc) 
			{
				this.AddError(new CMakeError(exc.Message, true, exc.iProgrammTeil, exc.macroAufruf, null));
				return null;
			}

			CProgramm TempIPT = new CProgramm(this);

			foreach(IProgrammTeil ipt in Anwendung)  
			{
				// Clears the per-node output markers before copying. Make sets them again on the
				// main program after code generation.
				foreach(TreeItem node in ipt.NODES)
				{
					node.ResetfMerfachBenMerkerWertAusgeben();
				}
			}

			((IProgrammTeil) Anwendung[0]).CopyTo(ref TempIPT);
			
			int indexMacrooperator;
			//jetzt die Macros (Operatoren) ausklammern
			do 
			{
				indexMacrooperator = -1;
				for(int i = 0; i < TempIPT.NODES.Count; i++) 
				{
					IOperator op = TempIPT.NODES[i] as IOperator;
					
					if(op.IsMacroAufruf) 
					{
						indexMacrooperator = i;
						TempIPT.RemoveOperator(op);
						IProgrammTeil ipt = this.FindMacro(op.Name);
						if(ipt != null) 
						{
							TempIPT.Insert(ipt, i, (op as MacroAufruf).GetMacroParameterList());
						}
						else 
						{
							throw new Exception("Macro \"" + op.Name + "\" not found!");
						}
					}
				}
			}while(indexMacrooperator > -1);

			return TempIPT;
		}
		
		public int BerechneJumpVersatz(Jump jump)
		{
            // Uses _TempIPT, which is null after any change until GetOperatorCount, GetOperator or
            // Make builds it again.
            return this._TempIPT.BerechneJumpVersatz(jump);
		}
		
		public int BerechneJumpVersatzInWorten(Jump jump)
		{
            return this._TempIPT.BerechneJumpVersatzInWorten(jump);
		}
		
		protected uint[] GetKonstanten()
		{
			// The result always has MaxKonstanten entries. Example: with capacity 64 and 3
			// constants, entries 0 to 2 hold the ToStdFloat values in collection order and the
			// rest stay 0.
			uint[] konstArray = new uint[MaxKonstanten]; //Meldung über Konstanten-Überlauf bereits beim kompilieren!
			// Too many constants records an error and returns the unfilled array without emptying
			// the list.
			if(konstantenList.Count > MaxKonstanten)      //nicht mehr Konstanten als in der Hardware vorhanden -> aus!
			{
                string errorText = String.Format(Form1.res.GetString("txt150").Replace("\\n","\n")
					, MaxKonstanten, konstantenList.Count);
				this.AddError(new CMakeError(errorText, true, this, null, null));
				return konstArray;
			}
			
			int i = 0;
			foreach(Konstante k in konstantenList)
			{
				konstArray[i++] = k.Wert.ToStdFloat();
			}
			
			konstantenList.Clear();

			return konstArray;
		}
		#endregion
		#region Datenlogger
		protected ushort[] GetDLText(CProgramm TempIPT, uint AppKennung)
		{
            // PIN 0 means fixed text 4 gets no PIN.
            return GetDLText(TempIPT, AppKennung, 0);
		}
		/// <summary>
		/// Lays out a 251-word header, then 125-word blocks in this order: order data texts, ten
		/// fixed texts, output texts, and last the texts of a CPU_CCEasy CPU. Example: 4 collected
		/// texts and no CPU texts give 251 + 14*125 = 2001 words.
		/// </summary>
		protected ushort[] GetDLText(CProgramm TempIPT, uint AppKennung, ushort CPU_PIN)
		{
			if (TempIPT == null)
			{
				return null;
			}
			ArrayList DLTexte = TempIPT.GetDLText();
			// Reserves 10 blocks for the fixed texts. Example: with a CPU limit of 50, 40 or more
			// collected texts record an error, and the array is still built.
			if(DLTexte.Count + 10 >= GetCPU().GetNrTexte())
			{
				//Meldung über Texte-Überlauf bereits beim kompilieren!
                string errorText = String.Format(Form1.res.GetString("txt165").Replace("\\n","\n"), DLTexte.Count);
				this.AddError(new CMakeError(errorText, true, this, null, null));
			}
			ushort[] CCEasyTexte;
			if(GetCPU() is CPU_CCEasy) 
			{
				CCEasyTexte = (GetCPU() as CPU_CCEasy).GetCCEasyTexte();
			}
			else 
			{
				CCEasyTexte = new ushort[0];
			}
			
			ushort[] DLTextArray = new ushort[251 + (10 + DLTexte.Count) * 125 + CCEasyTexte.Length];
			DLTextArray[0] = (ushort)AppKennung;
			DLTextArray[1] = Helpers.High(AppKennung);
			int i = 251; //Index im DLTexte-Array
			ushort[] Text; //kurzes Array für Einzeltext
			
			foreach(ushort[] p in DLTexte) 
			{
				// Blocks whose first word masked with 0xF00 equals 0x200 come first, and header
				// word 3 counts them.
				if((p[0] & 0xF00) == 0x200) //Auftragdatentext
				{
					p.CopyTo(DLTextArray, i);
					i += 0x7D;
					DLTextArray[3]++;
				}
			}
			
			// Each fixed text has 0x400 plus its index in word 0 and 0xFF in word 1, with content
			// from word 6 on. Texts 3 and 9 stay empty, and header word 4 counts all ten.
			for(int j = 0; j < 10; j++) //Dateninterpreter-Texte 
            {
                Text = new ushort[0x7D];
                Text[0] = (ushort)(0x400 | j);
                Text[1] = 0xFF;
                switch (j) //Reihenfolge siehe MESSEN.DEF
                {
                    case 0: //Dateiname = Windowsname
                        // Each string is turned into bytes and then into words before it is copied
                        // into the block.
                        Helpers.ToWordArray(Helpers.ToByteArray(Path.GetFileName(this.Datei).ToCharArray()), false).CopyTo(Text, 6); //warum auch immer verstecken sich die PC-Pfade in WordArray!
                        break;
                    case 1: //PC-Pfadname
                        string s = this.Datei.Length == 0 ? "" : Path.GetDirectoryName(this.Datei);
                        Helpers.ToWordArray(Helpers.ToByteArray(s.ToCharArray()), false).CopyTo(Text, 6);
                        break;
                    case 2: //LogDatei-Name = ApplikationsDatumUhrzeit
                        // The 64-bit tick value is split into words starting at word 6.
                        Helpers.ToWordArray((ulong)this.ApplikationsDatumUhrzeit, false).CopyTo(Text, 6);
                        break;
                    case 4: //PIN-Nummer
                        // Only PINs from 1 to 9999 are written, low word then high word.
                        if (CPU_PIN > 0 && CPU_PIN < 10000)
                        {
                            Text[6] = Helpers.Low(CPU_PIN);
                            Text[7] = Helpers.High(CPU_PIN);
                        }
                        break;
                    case 5: //Titel
                        Helpers.ToWordArray(Helpers.ToByteArray(this.Eigenschaften.Titel.ToCharArray()), false).CopyTo(Text, 6);
                        break;
                    case 6: //Bearbeiter
                        Helpers.ToWordArray(Helpers.ToByteArray(this.Eigenschaften.Bearbeiter.ToCharArray()), false).CopyTo(Text, 6);
                        break;
                    case 7: //Firma
                        Helpers.ToWordArray(Helpers.ToByteArray(this.Eigenschaften.Firma.ToCharArray()), false).CopyTo(Text, 6);
                        break;
                    case 8: //Version
                        Helpers.ToWordArray(Helpers.ToByteArray(this.ErstelltMit.ToString().ToCharArray()), false).CopyTo(Text, 6);
                        break;
                    case 9:
                        break;
                }
                Text.CopyTo(DLTextArray, i);
                i += 0x7D;
                DLTextArray[4]++;
            }
			
			foreach(ushort[] p in DLTexte) 
			{
				// Output texts use the wider mask 0xE00 against 0x800, and header word 6 counts
				// them.
				if((p[0] & 0xE00) == 0x800) //Ausgabetext
				{
					p.CopyTo(DLTextArray, i);
					i += 0x7D;
					DLTextArray[6]++;
				}
			}
			
			CCEasyTexte.CopyTo(DLTextArray, i);
			// Header word 9 counts the CPU texts in whole 125-word blocks. For example, 375 words
			// give 3.
			DLTextArray[9] = (ushort)(CCEasyTexte.Length / 125);

			return DLTextArray;
		}
		#endregion
		#endregion
		#endregion

		#region Operator-Suche
		public void RegisterViewsForStatusEvents(Form1.OnStatusBarMessageEventHandler Handler)
		{
			// The handler is attached to every part present now and to the hardware view.
			foreach(IProgrammTeil p in Anwendung) 
			{
				p.OnStatusBarMessage += Handler;
			}
			hardwareView.OnStatusBarMessage += Handler;
		}

		/// <summary>
		/// Programmroutine zum abwählen aller derzeit angewählten Suchknoten
		/// </summary>
		public void DeselectAllProgrammViewNodes()
		{
			foreach(IProgrammTeil p in Anwendung) 
			{
				p.DeselectAllNodes();
			}
		}

		public void DeselectAllHardwareViewNodes()
		{
			this.hardwareView.SelectedNode = null;
		}

		public HardwareView GetHardwareView()
		{
			return hardwareView;
		}

		public string[] GetProgrammViewTelNummern()
		{
			ArrayList TelNummern = new ArrayList();
			// Merges the numbers of all parts in first-seen order. Duplicates are found by linear
			// search, and null entries are skipped.
			foreach(IProgrammTeil ipt in Anwendung) 
			{
				string [] NummernArray = ipt.GetTelNummern();
				foreach(string Nummer in NummernArray)
				{
					int i=0;
					for(;i<TelNummern.Count;i++)
					{
						if((string)TelNummern[i] == Nummer) break;
					}
					if(i==TelNummern.Count && Nummer != null) TelNummern.Add(Nummer);
				}
			}
			return (string[])TelNummern.ToArray(typeof(System.String));
		}

		public void DatenloggerOperatorDefaultTexte()
		{
			foreach(IProgrammTeil ipt in Anwendung) 
			{
				ipt.DatenloggerOperatorDefaultTexte();
			}
		}
		
		public int GetOperatorCount(bool fNurFunktionen)
		{
			// Builds the flattened program on demand and keeps it until the next change. Returns 0
			// when a circular call prevents the build.
			if(_TempIPT == null) 
			{
				_TempIPT = MakeCProgramm();
				if(_TempIPT == null) return 0;
			}
			return _TempIPT.GetOperatorCount(fNurFunktionen);
		}

		public IOperator GetOperator(int index)
		{
			return GetOperator(index, false);
		}

		public IOperator GetOperator(int index, bool fNurFunktionen)
		{
			// Returns null when the flattened program cannot be built.
			if(_TempIPT == null) 
			{
				_TempIPT = MakeCProgramm();
				if(_TempIPT == null) return null;
			}
			return _TempIPT.GetOperator(index, fNurFunktionen);
		}
		#endregion

		#region Module
		public void AddModul(IModul modul)
		{
			// Null is ignored. Otherwise the module is added and the project is marked changed
			// with an Add.
			if(modul == null) return;
			this.hardwareView.AddModul(modul);
			this.SetGeändert(modul, new ItemChangedInfo(ItemChangedInfo.Art.Add));
		}

		public IModul FindModul(int grid)
		{
			return this.hardwareView.FindModul(grid);
		}
		#endregion

		#region AddOperator
		public void AddOperator(IOperator op, IProgrammTeil View, TreeItem dropItem)
		{
			View.AddOperator(op, dropItem, false);
		}
		
		public void AddOperator(IOperator op, TreeItem dropItem)
		{
			// Drops into the focused program part, or into the main program when no part is
			// active.
			IProgrammTeil activeView = ProgrammViewContent.GetAktivenProgrammteil();
			if (activeView != null)
			{
				activeView.AddOperator(op, dropItem, false);
			}
			else
			{
				(Anwendung[0] as IProgrammTeil).AddOperator(op, dropItem, false);
			}
		}
		#endregion


		#region Datei (Kompilation, speichern)
		public bool CheckSaved() 
		{
			// Prompts only while there are unsaved changes. Yes saves and aborts if saving fails,
			// No discards, and Cancel aborts.
			if(fGeändertSeitLoad) 
			{
				//txt140=Es gab Aenderungen an:\n{0}\nSollen diese gesichert werden?\t
				string s = String.Format(Form1.res.GetString("txt140").Replace("\\n","\n").Replace("\\t", "\t"), Datei);
				DialogResult qres = MessageBox.Show(Form1.form
					, s, Form1.res.GetString("NameDerAnwendung")
					, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
				switch(qres) 
				{
					case DialogResult.Yes:
						if (!Save(Form1.form.saveFileDialog1)) return false;
						break;
					case DialogResult.Cancel:
						return false;
				}
			}
			
			// When continuing, both flags are cleared. The setter also drops the flattened program
			// and raises ProjektGeändert with false.
			fGeändertSeitLoad = false;
			GeändertSeitCompilation = false;
			return true;
		}
		
		public bool Kompilieren()
		{
			ushort[] prozessAbbild, modulKonfig, programm, datenloggerTexte;
			uint[] konstanten;
			return Kompilieren(out prozessAbbild, out modulKonfig, out programm, out konstanten, out datenloggerTexte, false);
		}

		public bool Kompilieren(out ushort[] prozessAbbild, out ushort[] modulKonfig
			, out ushort[] programm, out uint[] konstanten, out ushort[] datenloggerTexte)
		{
			return Kompilieren(out prozessAbbild, out modulKonfig
				, out programm, out konstanten, out datenloggerTexte, false);
		}

		private bool Kompilieren(out ushort[] prozessAbbild, out ushort[] modulKonfig
			, out ushort[] programm, out uint[] konstanten, out ushort[] datenloggerTexte
			, bool fForceCompilation)
		{
			//Wenn die Applikation noch nicht geändert wurde (GeändertSeitCompilation = false)
			// und fForceCompilation nicht wahr ist, dann brauche ich auch nicht zu kompilieren.
			if (!fGeändertSeitCompilation && !fForceCompilation
				&& this.Programm != null && this.PA != null && this.KonstantenList != null)
			{
				prozessAbbild = new ushort[this.PA.Length];
				Array.Copy(PA, prozessAbbild, PA.Length);

				modulKonfig = new ushort[this.Konfig.Length];
				Array.Copy(Konfig, modulKonfig, Konfig.Length);

				programm = new ushort[this.Programm.Length];
				Array.Copy(Programm, programm, Programm.Length);

				konstanten = new uint[this.Konstanten.Length];
				Array.Copy(Konstanten, konstanten, Konstanten.Length);

				datenloggerTexte = new ushort[this.dlTexte.Length];
				Array.Copy(dlTexte, datenloggerTexte, dlTexte.Length);
			}
			else
			{
				// Build path: change events are ignored until the finally block, errors are
				// cleared, and the process image and module configuration come from the hardware.
				this._IsBeimKompilieren = true;
				try
				{
				MakeErrors.Clear();
				prozessAbbild = hardwareView.GetPA();
				modulKonfig = hardwareView.GetModulKonfig();
				ICPU cpu = hardwareView.GetCPU();
				if (cpu != null)
				{
					KonstantenList.Clear();
					// The identifier counts 100 ms steps (ticks divided by 1,000,000) since the
					// reference date, truncated to 32 bits by the unchecked cast. Example: one
					// hour after the reference gives 36,000.
					if (GeändertSeitCompilation || this.ApplikationsKennung == 0)
					{
						DateTime referenzDatum = new DateTime(2000, 1, 1, 0, 0, 0);
						this.ApplikationsDatumUhrzeit = DateTime.Now.Ticks;
						this.ApplikationsKennung = unchecked((uint)((this.ApplikationsDatumUhrzeit - referenzDatum.Ticks) / 1000000L));
					}
					// Make stores the flattened program in _TempIPT, and GetDLText reads its texts
					// from it. With no CPU the outputs are null and the build fails.
					programm = Make(out _TempIPT, cpu);
					konstanten = GetKonstanten();
					datenloggerTexte = GetDLText(this._TempIPT, this.ApplikationsKennung);
					GetBenötigteModule();
				}
				else
				{
					programm = null;
					konstanten = null;
					datenloggerTexte = null;
				}
				// A failed build leaves the cached arrays and the changed flag as they were.
				if(programm == null || konstanten == null || modulKonfig == null)
				{
					return false;
				}
				// Clearing the flag also sets _TempIPT back to null, so later jump and operator
				// lookups build it again.
				this.GeändertSeitCompilation = false;

				PA = new ushort[prozessAbbild.Length];
				Array.Copy(prozessAbbild, PA, prozessAbbild.Length);

				Konfig = new ushort[modulKonfig.Length];
				Array.Copy(modulKonfig, Konfig, modulKonfig.Length);

				Programm = new ushort[programm.Length];
				Array.Copy(programm, Programm, programm.Length);

				Konstanten = new uint[konstanten.Length];
				Array.Copy(konstanten, Konstanten, konstanten.Length);

				dlTexte = new ushort[datenloggerTexte.Length];
				Array.Copy(datenloggerTexte, dlTexte, datenloggerTexte.Length);
				}
				finally
				{
					this._IsBeimKompilieren = false;
				}
			}
			this._IsBeimKompilieren = false;
			// Both paths report success only when no errors are recorded.
			return (MakeErrors.Errors == 0);
		}

		public ushort[] GetBenötigteModule()
		{
			return hardwareView.GetBenötigteModule();
		}

		public bool GetDLString(ushort textIndex, out string text, out int wertIndex)
		{
			wertIndex = 0;
			// Scans the cached blocks from word 251 in 125-word steps for a block whose first word
			// equals textIndex, then decodes that block. Needs a previous successful build. When
			// nothing matches, it returns false with an empty string.
			for(int DLTextArrayIndex = 251; DLTextArrayIndex < this.dlTexte.Length; DLTextArrayIndex += 125) 
			{
				if(this.dlTexte[DLTextArrayIndex] == textIndex) 
				{
					text = ProgrammSpace.Datenlogger.GetDLTextString(Helpers.ArraySubset(this.dlTexte, DLTextArrayIndex, 125)
						, out wertIndex);
					return true;
				}
			}
			text = "";
			return false;
		}

		public IProgrammTeil GetFocusedProgrammView()
		{
			return ProgrammViewContent.GetAktivenProgrammteil();
		}
		
		public void GetOperandValues() 
		{
			foreach(IProgrammTeil p in this.Anwendung) 
			{
				p.GetOperandValues();
			}
		}
		
		public void GetValuesFromPA()
		{
			hardwareView.GetValuesFromPA();
		}
		
		public void GetValuesFromPA(HardwareItem.Typen typ)
		{
			hardwareView.GetValuesFromPA(typ);
		}

		public bool KopierenInZwischenablage()
		{
			// Works only in programming mode. The hardware view handles it when it has focus,
			// otherwise the focused program part does.
			if(progModus != Form1.ProgModus.Programieren)
			{
				return false;
			}
			if(hardwareView.Focused) 
			{
				return hardwareView.KopierenInZwischenablage();
			}
			else 
			{
				return GetFocusedProgrammView().KopierenInZwischenablage();
			}
		}

		public void EinfügenAusZwischenablage()
		{
			if(progModus != Form1.ProgModus.Programieren) 
			{
				return;
			}
			if(hardwareView.Focused) 
			{
				hardwareView.EinfügenAusZwischenablage();
			}
			else 
			{
				GetFocusedProgrammView().EinfügenAusZwischenablage();
			}
		}
		
		public void MarkiertesLöschen()
		{
			MarkiertesLöschen(true);
		}

		public void MarkiertesLöschen(bool fFragen)
		{
			// Ignored outside programming mode. If the hardware view is not focused, the focused
			// part is cast to ProgrammView.
			if(progModus != Form1.ProgModus.Programieren)
			{
				return;
			}
			if(hardwareView.Focused) 
			{
				hardwareView.MarkiertesLöschen();
			}
			else 
			{
				((ProgrammView)GetFocusedProgrammView()).MarkiertesLöschen(fFragen);
			}
		}

		public void HaftmerkerHervorheben(bool EinAus)
		{
			foreach(IProgrammTeil p in Anwendung)
			{
				p.HaftmerkerHervorheben(EinAus);
			}
		}

		public bool IsModulAdresseBelegt(int GrID)
		{
			return hardwareView.IsModulAdresseBelegt(GrID);
		}

		public bool IsUsingDatenlogger
		{
			get 
			{
				foreach (IProgrammTeil ipt in Anwendung) 
				{
					if (ipt.IsUsingDatenlogger) 
					{
						return true;
					}
				}
				return false;
			}
		}

		public Jump.JumpLabel FindLabel(string Label)
		{
			// The first part in list order that knows the label wins, so the main program is
			// searched before any macro.
			Jump.JumpLabel jl = null;
			foreach(IProgrammTeil p in Anwendung)
			{
				jl = p.FindLabel(Label);
				if(jl != null) break;
			}
			return jl;
		}

		public void SetLabels()
		{
			foreach(IProgrammTeil p in Anwendung)
			{
				p.SetLabels();
			}
		}

		protected ArrayList GetUsedHardwareOperande()
		{
			ArrayList modulOperandListe = new ArrayList();
			// Gathers the distinct hardware operands of all parts. After each part, modules of
			// groups 6, 14 and 9 are reduced to their first operand.
			foreach(IProgrammTeil p in Anwendung)
			{
				ArrayList OperandListe = p.GetUsedHardwareOperande();
				foreach(HardwareOperand op in OperandListe)
				{
					if(!modulOperandListe.Contains(op)) 
					{
						modulOperandListe.Add(op);
					}
				}
				MerfacheModuleAusfiltern(ref modulOperandListe, 6);
				MerfacheModuleAusfiltern(ref modulOperandListe, 14);
				MerfacheModuleAusfiltern(ref modulOperandListe, 9);
			}
			
			return modulOperandListe;
		}

		private void MerfacheModuleAusfiltern(ref ArrayList operandListe, int modulGruppe)
		{
			try
			{
				// For each operand of the given group, later operands on a module with the same
				// group ID are removed. Any exception ends filtering and keeps the list as it
				// stands.
				for (int i = 0; i < operandListe.Count; i++)
				{
                    HardwareOperand op1 = operandListe[i] as HardwareOperand;
					if (op1.modul.GetGruppe() == modulGruppe)
					{
						for (int j = i + 1; j < operandListe.Count; j++)
						{
                            HardwareOperand op2 = operandListe[j] as HardwareOperand;
							if (op1.modul.GetGrID() == op2.modul.GetGrID()) operandListe.Remove(op2);
						}
					}
				}
			}
			catch (Exception)
			{
				//unwichtig.
			}
		}
		
		public string[,] GetAnschlußplanStrings(out string ZusatzText)
		{
			ZusatzText = "";
			ArrayList allNames = new ArrayList(); 
            ArrayList usedHardwareOp = GetUsedHardwareOperande();
            usedHardwareOp.Sort();
			// Builds one row per used operand that has a terminal name. Column 0 is the module
			// text for groups 6, 9 and 14 and the operand text otherwise, column 1 is the
			// terminal, and column 2 its description. Groups 11 and 12 also set the extra note.
			foreach(HardwareOperand op in usedHardwareOp)
			{
				string strKlemme = op.modul.GetKlemmenNamen(op.WertIndex);
				if(strKlemme != null)
				{
					string[] arrayStrings = new string[3];
					arrayStrings[1] = strKlemme;
					switch(op.modul.GetGruppe())
					{
						case 6:
						case 9:
						case 14:
							arrayStrings[0] = op.modul.GetText(true);
							break;
						case 11:
						case 12:
							arrayStrings[0] = op.GetTreeItemText();
							ZusatzText = Form1.res.GetString("txt339");
							break;
						default:
							arrayStrings[0] = op.GetTreeItemText();
							break;
					}
					arrayStrings[2] = op.modul.GetKlemmenBeschreibung(op.WertIndex);
					allNames.Add(arrayStrings);
				}
			}
			
			string[,] strArray = new string[allNames.Count, 3];
			for (int i = 0; i < allNames.Count; i++)
			{
				string[] arrayStrings = (string[]) allNames[i];
				strArray[i,0] = arrayStrings[0];
				strArray[i,1] = arrayStrings[1];
				strArray[i,2] = arrayStrings[2];
			}

			return strArray;
		}
		
		public string[,] GetHardwarekonfigurationStrings()
		{
			string[,] strArray;
			ArrayList allNames = new ArrayList(); 

			// Collects every module's configuration rows and appends one empty row at the end.
			foreach(IModul modul in hardwareView.Nodes)
			{
				allNames.AddRange(modul.GetHardwarekonfigurationStrings());
			}

			string[] arrayStrings = new string[3];
			arrayStrings[0] = "";
			arrayStrings[1] = "";
			arrayStrings[2] = "";
			allNames.Add(arrayStrings); // Leerzeile
			
			strArray = new string[allNames.Count, 3];

			for (int i = 0; i < allNames.Count; i++)
			{
				strArray[i,0] = ((string[])allNames[i])[0];
				strArray[i,1] = ((string[])allNames[i])[1];
				strArray[i,2] = ((string[])allNames[i])[2];
			}

			return strArray;
		}
		#endregion

		#region AktualisierungsEvents (Zeichnen/sichtbar setzen)
		public bool BeginUpdate()
		{
			// Only the outermost call suspends drawing and returns true, and nested calls return
			// false. Results are OR-ed into the stored flags for up to ten parts.
			if (!this.IsUpdating)
			{
				this.hardwareView.BeginUpdateEx();
				for (int i = 0; i < Anwendung.Count && i < this.BeginUpdateExResultaten.Length; i++)
				{
					this.BeginUpdateExResultaten[i] |= (Anwendung[i] as IProgrammTeil).BeginUpdateEx();
				}
				this.IsUpdating = true;
				return true;
			}
			return false;
		}
		
		public void EndUpdate(bool BeginUpdateRes)
		{
			// Takes the value returned by the matching BeginUpdate, and false does nothing. Each
			// part gets back its own stored BeginUpdateEx result.
			if (BeginUpdateRes)
			{
				this.IsUpdating = false;
				this.hardwareView.EndUpdateEx(true);
				for (int i = 0; i < Anwendung.Count && i < this.BeginUpdateExResultaten.Length; i++)
				{
					(Anwendung[i] as IProgrammTeil).EndUpdateEx(BeginUpdateExResultaten[i]);
				}
			}
		}

		public void HintergrundAktualisieren()
		{
			this.hardwareView.HintergrundAktualisieren();
			foreach (IProgrammTeil ipt in Anwendung)
			{
				ipt.HintergrundAktualisieren();
			}
		}
		#endregion
        #region IsUsed Zeug

		public bool IsUsed(Operand operand) 
		{
			foreach(IProgrammTeil ipt in Anwendung) 
			{
				if(ipt.IsUsed(operand)) 
				{
					return true;
				}
			}
			return false;
		}
        #endregion

        public System.Collections.ArrayList GetIProgrammTeilList()
        {
            return Anwendung;
        }

        /// <summary>
        /// Syncs the hardware with a module list read from the device, given as word pairs and
        /// ended by a zero group ID. Missing modules are added, and listed modules re-read their
        /// measuring range at a running offset and are removed on failure. Configured modules not
        /// in the list are skipped in the offset sum, and the user decides whether to keep them.
        /// </summary>
        public void AktualisiereHardwareList(ushort[] ModulListe)
        {
            int i = 0;
            for (; i < ModulListe.GetLength(0); i += 2)
            {
                if (ModulListe[i] == 0) break;
                if (this.FindModul(ModulListe[i]) == null)
                {
                    IModul ModulNeu;
                    try
                    {
                        ModulNeu = ModulList.GetModul(ModulListe[i], ModulListe[i + 1]);
                    }
                    catch
                    {
                        break;
                    }
                    this.AddModul(ModulNeu);
                }
            }

            IModul[] Module = this.hardwareView.GetModulArray();
            bool vorhanden = false;
            ArrayList entfernteModule = new ArrayList();
            foreach (IModul vtnModul in Module)
            {
                i = 0;
                // Linear search over the pairs, stopping at a zero group ID.
                for (; (i < ModulListe.Length) && (ModulListe[i] > 0); i += 2)
                {
                    vorhanden = ModulListe[i] == vtnModul.GetGrID();
                    if (vorhanden)
                    {
                        break;
                    }
                }
                if (!vorhanden)
                {
                    entfernteModule.Add(vtnModul);
                }
            }

            int paIndex = 0;
            i = 0;
            while (i < Module.Length)
            {
                IModul modul = Module[i];
                if (!entfernteModule.Contains(modul))
                {
                    if (modul.InitMessbereichVonPA(Form1.form.komm, paIndex))
                    {
                        paIndex += modul.GetPALength();
                        i++;
                    }
                    else
                    {
                        this.Remove(modul, true);
                        Module = Helpers.DeleteSubset(Module, i, 1);
                    }
                }
                else
                {
                    i++;
                }
            }
            if (entfernteModule.Count > 0)
            {
                string modules = "";
                foreach (IModul modul in entfernteModule)
                {
                    modules += "        " + modul.GetText(true) + "\n";
                }
                MessageBoxEx ctrlEntfernteModule = MessageBoxExManager.CreateMessageBox("MeldungHardwareAktualisieren");
                ctrlEntfernteModule.Caption = Form1.res.GetString("txt372");
                ctrlEntfernteModule.Icon = MessageBoxExIcon.Question;
                /* txt371=Einige in der Hardwarekonfiguration eingetragenen Module (siehe unten) konnten
                 *		im Zielgerät nicht gefunden werden.\n\nDie Module wurden möglicherweise 
                 *		versehentlich hinzugefügt.\n\nBetroffene Module:\n{0}\nDiese Module beibehalten oder
                 *		entfernen?\t
                 */
                ctrlEntfernteModule.Text = string.Format(Form1.res.GetString("txt371").Replace("\\n", "\n"), modules);
                ctrlEntfernteModule.AddButton(Form1.res.GetString("txtBeibehalten"), "behalten");
                ctrlEntfernteModule.AddButton(Form1.res.GetString("txtEntfernen"), "entfernen");
                // The dialog returns the value of the chosen button, and only entfernen removes
                // the modules.
                String result = ctrlEntfernteModule.Show(Form1.form);
                MessageBoxExManager.DeleteMessageBox("MeldungHardwareAktualisieren");
                if (result == "entfernen")
                {
                    foreach (IModul modul in entfernteModule)
                    {
                        this.Remove(modul, true);
                    }
                }
            }
        }

		public void GetMinimalFirmwareVersion(out uint hauptVersion,out uint subVersion)
		{
			// Keeps the highest major and minor pair over all parts and the hardware, comparing
			// major first. Example: (2,5), (3,0) and (3,1) give 3.1.
			uint hv=0,sv=0;

			hauptVersion=subVersion=0;
			foreach (IProgrammTeil ipt in Anwendung)
			{
				ipt.GetMinimalFirmwareVersion(out hv, out sv);
				if(hv > hauptVersion || (hv == hauptVersion && sv > subVersion))
				{
					hauptVersion = hv;
					subVersion = sv;
				}
			}
			this.hardwareView.GetMinimalFirmwareVersion(out hv, out sv);
			if(hv > hauptVersion || (hv == hauptVersion && sv > subVersion))
			{
				hauptVersion = hv;
				subVersion = sv;
			}
		}

		public bool IsG4DCUKompatibel
		{
			get 
			{
				// True only if every part is compatible, and true for an empty list.
				foreach (IProgrammTeil ipt in Anwendung) 
				{
					if (!ipt.IsG4DCUKompatibel) 
					{
						return false;
					}
				}
				return true;
			}
		}

		#region Macros
		public bool IsUsingMacros
		{
			get
			{
				// Any part after the main program counts as a macro.
				return this.Anwendung.Count > 1;
			}
		}

		public bool IsUsingMacro(String Name)
		{
			foreach(IProgrammTeil ipt in this.Anwendung)
			{
				if (ipt.IsUsingMacro(Name))
				{
					return true;
				}
			}
			return false;
		}

		public List<MacroAufruf> GetMacroBibliothek()
		{
			int iCount = 0;
			for (int i = 1; i < this.Anwendung.Count; i++)
			{
				if ((this.Anwendung[i] as IProgrammTeil).IsMacro) iCount += 1;
			}
			// Returns the live record list, so changes made by the caller act on the project.
			return _macros;
		}

		public bool IsMacro(IProgrammTeil iProgrammTeil)
		{
			// Position decides. Index 0 is the main program, and an unknown part gives -1 and
			// therefore false.
			return Anwendung.IndexOf(iProgrammTeil) > 0;
		}

		public bool IsMacroNameVorhanden(String Name)
		{
			for (int i = 1; i < this.Anwendung.Count; i++)
			{
				if ((this.Anwendung[i] as IProgrammTeil).IsMacro)
				{
					if((this.Anwendung[i] as IProgrammTeil).Name == Name)
					{
						return true;
					}
				}
			}
			return false;
		}

		public IProgrammTeil FindIProgrammTeil(String Name)
		{
			// Unlike FindMacro, the search includes the main program at index 0.
			for (int i = 0; i < this.Anwendung.Count; i++)
			{                
				if ((this.Anwendung[i] as IProgrammTeil).Name == Name)
				{
					return this.Anwendung[i] as IProgrammTeil;
				}
			}
			return null;
		}

		/// <summary>
		/// Die Macrobibliothek wird nach dem Macro durchsucht. 
		/// </summary>
		/// <param name="Name">den Macronamen der gesucht wird</param>
		/// <returns>null Macro nicht vorhanden sonst das Macro</returns>
		public IProgrammTeil FindMacro(String Name)
		{
			// Starts at index 1, so the main program is never returned even if it has the same
			// name.
			for (int i = 1; i < this.Anwendung.Count; i++)
			{
				if ((this.Anwendung[i] as IProgrammTeil).IsMacro)
				{
					if((this.Anwendung[i] as IProgrammTeil).Name == Name)
					{
						return this.Anwendung[i] as IProgrammTeil;
					}
				}
			}
			return null;
		}

		public IProgrammTeil FindMacro(int ID)
		{
			// Maps the ID to a name through the call records, then looks the macro up by that
			// name.
			foreach (MacroAufruf m in this._macros)
			{
				if(m.ID == ID)
				{
					return this.FindMacro(m.Name);
				}
			}
			return null;
		}

		public MacroAufruf GetMacroAufruf(String Name)
		{
			foreach(MacroAufruf m in this._macros)
			{
				if(m.Name == Name)
				{
					return m;
				}
			}
			return null;
		}

		public MacroAufruf GetMacroAufruf(int ID)
		{
			foreach(MacroAufruf m in this._macros)
			{
				if(m.ID == ID)
				{
					return m;
				}
			}
			return null;
		}

		public int GetFreieMacroID()
		{
			bool Vorhanden;
			// Macro IDs are negative. Returns the first of -1 to -999 that no record uses, so with
			// -1 and -2 taken it returns -3. Returns -1001 when all of them are taken.
			for (int iID = -1; iID > -1000; iID--)
			{
				Vorhanden = false;
				foreach(IOperator op in this._macros)
				{
					if(iID == op.GetID())
					{
						Vorhanden = true;
						break;
					}
				}
				if (!Vorhanden) return iID;
			}
			return -1001;
		}

		public MacroAufruf AddMacroInput(String name)
		{
			// Snapshots for undo, adds an input to the macro's record, and inserts an input at the
			// same index into every call site. Exceptions are swallowed, and the record is
			// returned even if it is null.
			this.OnBeforeChange(this, new ItemChangedInfo(ItemChangedInfo.Art.Changed));
			MacroAufruf ma = GetMacroAufruf(name);
			try
			{
				int index = ma.AddMacroInput();
				List<MacroAufruf> macroAufrufe = GetMacroAufrufe(name);
				foreach (MacroAufruf macroAufruf in macroAufrufe)
				{
					macroAufruf.AddMacroInput(index);
				}
			}
			catch (Exception)
			{
			}

			return ma;
		}

		public void DeleteMacroInput(MacroAufruf macroAufruf, int index, string Name)
		{
			// Removes the input operand inside the macro body by name, then the input at index
			// from the record and from every call site. Exceptions are swallowed.
			this.OnBeforeChange(this, new ItemChangedInfo(ItemChangedInfo.Art.Changed));
			try
			{
				IProgrammTeil ipt = this.FindMacro(macroAufruf.Name);
				if (ipt != null)
					(ipt as MacroProgrammView).Delete_MacroInputOperand(Name);

				GetMacroAufruf(macroAufruf.Name).DeleteInput(index);
				List<MacroAufruf> macroAufrufe = GetMacroAufrufe(macroAufruf.Name);
				foreach (MacroAufruf macroAuf in macroAufrufe)
				{
					macroAuf.DeleteInput(index);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Sucht die Macroaufrufe innerhalb eines Macros und die Hardwareoperanden
		/// </summary>
		/// <param name="sMacroName"></param>
		/// <returns></returns>
		public List<string> SucheAbhängikeiten(string sMacroName)
		{
			// Lists the macro's direct calls first, then the text of every hardware operand below
			// its operators.
			IProgrammTeil ipt = this.FindMacro(sMacroName);
			List<string> aListe = new List<string>();
			List<MacroAufruf> macroAufrufListe = ipt.GetMacroAufrufList(null);
			foreach(MacroAufruf macroAufruf in macroAufrufListe)
			{
				aListe.Add(macroAufruf.ToString());
			}
			foreach(IOperator op in ipt.NODES)
			{
				foreach(TreeItem node in op.Nodes)
				{
					if (node.operand.IsHardwareOperand)
					{
						aListe.Add(node.operand.GetTreeItemText());
					}
				}
			}
			return aListe;
		}
		#endregion

		#region EigenschaftsKlasse
		/// <summary>
		/// Documentation metadata of the project. Reading starts from the defaults of the bool
		/// constructor and reads each key in its own try, so a stream missing a key still loads
		/// with the default for that field.
		/// </summary>
		[Serializable]
		public class ProjektEigenschaften : ISerializable
		{
			public String Titel;
			public String Version;
			public String Bearbeiter;
			public DateTime Datum;
			public String Firma;
			public String sBeschreibung;
			public Image Logo;
			public ProjektDokumentation Dokumentation;

			public ProjektEigenschaften(bool nix)
			{
				Titel = Version = Bearbeiter = sBeschreibung = Firma = "";
				Datum = DateTime.Now;
				Dokumentation = new ProjektDokumentation(true);
			}

			public ProjektEigenschaften(SerializationInfo info, StreamingContext context)
				: this(true)
			{
				try
				{
					Titel = info.GetString("Titel");
				}
				catch
				{ }
				try
				{
					Version = info.GetString("Version");
				}
				catch
				{ }
				try
				{
					Bearbeiter = info.GetString("Bearbeiter");
				}
				catch
				{ }
				try
				{
					Datum = new DateTime(info.GetInt64("Datum"));
					// Clamped so the value stays inside the range a DateTimePicker accepts.
					if(this.Datum < DateTimePicker.MinDateTime) Datum = DateTimePicker.MinDateTime;
					if(this.Datum > DateTimePicker.MaxDateTime) Datum = DateTimePicker.MaxDateTime;
				}
				catch
				{ }
				try
				{
					sBeschreibung = info.GetString("Beschr");
				}
				catch
				{ }
				try
				{
					Firma = info.GetString("Firma");
				}
				catch
				{ }
				try
				{
					Logo = (Image)info.GetValue("Logo", typeof(Image));
				}
				catch
				{ }
				try
				{
					Firma = info.GetString("Firma");
				}
				catch
				{ }
				try
				{
					Dokumentation = (ProjektDokumentation)info.GetValue("Dokumentation", typeof(ProjektDokumentation));
				}
				catch
				{ }
			}

			#region ISerializable-Member
			void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
			{
				info.AddValue("Titel", Titel);
				info.AddValue("Version", Version);
				info.AddValue("Bearbeiter", Bearbeiter);
				// The date is stored as ticks and read back with GetInt64.
				info.AddValue("Datum", Datum.Ticks);
				info.AddValue("Firma", Firma);
				info.AddValue("Beschr", sBeschreibung);
				info.AddValue("Logo", Logo);
				info.AddValue("Dokumentation", Dokumentation);
			}
			#endregion

			#region Projektdokumentation
			/// <summary>
			/// Selects which parts to document. The default selects everything, and reading is key
			/// by key with defaults, as in the outer class.
			/// </summary>
			[Serializable]
			public struct ProjektDokumentation : ISerializable
			{
				public bool Alles;
				public bool Übersicht;
				public bool Programm;
				public bool HardwareAnschlussplan;

				public ProjektDokumentation(bool nix)
				{
					Alles = true;
					Übersicht = Programm = HardwareAnschlussplan = false;
				}

				private ProjektDokumentation(SerializationInfo info, StreamingContext context)
					: this(true)
				{
					try
					{
						Alles = info.GetBoolean("Alles");
					}
					catch
					{ }
					try
					{
						Übersicht = info.GetBoolean("Übersicht");
					}
					catch
					{ }
					try
					{
						Programm = info.GetBoolean("Programm");
					}
					catch
					{ }
					try
					{
						HardwareAnschlussplan = info.GetBoolean("HardwareAnschlussplan");
					}
					catch
					{ }
				}

				#region ISerializable-Member
				void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
				{
					info.AddValue("Alles", Alles);
					info.AddValue("Übersicht", Übersicht);
					info.AddValue("Programm", Programm);
					info.AddValue("HardwareAnschlussplan", HardwareAnschlussplan);
				}
				#endregion
			}
			#endregion
		}
		#endregion

		#region CUndoEintrag - Klasse
		/// <summary>
		/// One slot of the undo stack. It counts as used once a snapshot has been written, which
		/// leaves the position past 0, and PushChange rewinds a recycled slot.
		/// </summary>
		private class CUndoEintrag
		{
			public bool isUsed
			{
				get
				{
					return this.UndoStream.Position != 0;
				}
			}
			public MemoryStream UndoStream = new MemoryStream();
		}
		#endregion

		/// <summary>
		/// Thrown by CheckMacroAufruf. It carries the macro part where the cycle was found and the
		/// offending call, and MakeCProgramm passes both on to the make error.
		/// </summary>
		public class CircularCallException : Exception
		{
			public object iProgrammTeil;
			public MacroAufruf macroAufruf;
			public CircularCallException(string sMessage, object iProgrammTeil, MacroAufruf macroAufruf) : base(sMessage)
			{
				this.iProgrammTeil = iProgrammTeil;
				this.macroAufruf = macroAufruf;
			}
		}
    }
}
