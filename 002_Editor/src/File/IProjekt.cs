/*
 * Declares the contract for a whole editor project: named flag operands (Merker), with a retentive
 * subset exchanged as ushort arrays; constants; hardware modules; operators; macros and their
 * calls; jump labels; compilation into word arrays; undo and redo; clipboard editing; and change
 * notification through the ProjektGeändert event. Only signatures are declared, so the order in
 * which calls must be made is fixed only where the signatures tie members together, as with
 * BeginUpdate and EndUpdate.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;
using HardwareSpace;
using ProgrammSpace;
using DruckUtilities;
using WeifenLuo.WinFormsUI.Docking;

namespace EvtaVel 
{
    public interface IProjekt
    {
        string Name { get; }
        string Datei { get; set; }
        /// <summary>
        /// The mode type is nested in Form1, so any implementer and caller depends on that form
        /// class.
        /// </summary>
        Form1.ProgModus progModus { get; set; }
        DateTime SimulationDateTime { get; set; }
        bool fSimulationSystemTime { get; set; }
        CProjekt.ProjektEigenschaften Eigenschaften { get; set; }

        void AddToForcedList(Operand o);
        void AddMerker(IProgrammTeil ipt, Merker merker);
        void AddMerker(CProgramm programm, Merker merker);
        int MaxMerker { get; }
        /// <summary>
        /// FindMerker has three overloads, looking a flag up by value index, by name or by another
        /// Merker instance; GetMerker also takes a value index.
        /// </summary>
        Merker FindMerker(int WertIndex);
        Merker NewMerker();
        Merker NewMerker(bool ExplicitFloat);
        Merker FindMerker(string name);
        Merker FindMerker(Merker merker);
        Merker GetMerker(int WertIndex);
        int GetHaftMerkerCount();
        int GetMerkerCount();
        bool IsHaftMerkerBenutzt { get; }
        bool IsHaftmerkerWertInitialisiert { get; }
        bool IsMerkerNameVergeben(string sNeuerName, Merker merker, bool fGlobal);
        void HaftmerkerWerteRESET();
        /// <summary>
        /// InitHaftmerkerwerte takes a ushort array of the same shape that GetHaftmerker returns,
        /// so the retentive values can be read out and written back in that form.
        /// </summary>
        void InitHaftmerkerwerte(ushort[] Haftmerker);
        Merker.AktualisierungsOptionen MerkerAktualisierungsart { get; set; }
        void AlleMerkerwerteAktualisieren(Merker.AktualisierungsOptionen art);
        List<ProgrammSpace.Merker> GetMerkerList(bool nurGlobal, bool MacroAufrufeErweitern);
        ushort[] GetHaftmerker();
        void RemoveMerker(Merker merker);
        int GetUsedMerkerArraySpace();
        int MaxKonstanten { get; }
        ArrayList KonstantenList { get; set; }
        /// <summary>
        /// Subscribers receive the sender and a bool through the ProjektGeändertEventHandler
        /// delegate declared at the end of this file.
        /// </summary>
        event ProjektGeändertEventHandler ProjektGeändert;
        bool GeändertSeitCompilation { get; }
        bool Close();
        /// <summary>
        /// The parameterless Close and this overload both return bool, so callers learn whether the
        /// project was actually closed.
        /// </summary>
        bool Close(bool fNachfragen);
        bool Save(SaveFileDialog saveFileDialog);
        bool SaveAs(SaveFileDialog saveFileDialog);
        bool Deserialisierung();
        void Initialisiere(ref ForcenViewContent forcenView);
        float GetZykluszeit();
        int GetModulCount();
        ICPU GetCPU();
        void RegisterViewsForStatusEvents(Form1.OnStatusBarMessageEventHandler Handler);
        void DeselectAllProgrammViewNodes();
        void DeselectAllHardwareViewNodes();
        HardwareView GetHardwareView();
        string[] GetProgrammViewTelNummern();
        void DatenloggerOperatorDefaultTexte();
        int GetOperatorCount(bool fNurFunktionen);
        IOperator GetOperator(int index);
        IOperator GetOperator(int nummer, bool fNurFunktionen);
        void AddModul(IModul modul);
        IModul FindModul(int grid);
        void AddOperator(IOperator op, IProgrammTeil View, TreeItem dropItem);
        void AddOperator(IOperator op, TreeItem dropItem);
        bool CheckSaved();
        /// <summary>
        /// Because these are out parameters, every implementation has to assign all five arrays
        /// before it returns, even when it returns false, so callers always get a value back in
        /// each of them.
        /// </summary>
        bool Kompilieren(out ushort[] prozessAbbild, out ushort[] modulKonfig, out ushort[] programm, out uint[] konstanten, out ushort[] datenloggerTexte);
        bool Kompilieren();
        ushort[] GetBenötigteModule();
        IProgrammTeil GetFocusedProgrammView();
        void GetOperandValues();
        void GetValuesFromPA();
        void GetValuesFromPA(HardwareItem.Typen typ);
        bool KopierenInZwischenablage();
        void EinfügenAusZwischenablage();
        void MarkiertesLöschen();
        void HaftmerkerHervorheben(bool EinAus);
        bool IsModulAdresseBelegt(int GrID);
        bool IsUsingDatenlogger { get; }
        Jump.JumpLabel FindLabel(string Label);
        void SetLabels();
        string[,] GetAnschlußplanStrings(out string ZusatzText);
        string[,] GetHardwarekonfigurationStrings();
        /// <summary>
        /// The bool returned here is the argument EndUpdate expects, so every BeginUpdate call must
        /// be paired with an EndUpdate call that passes on that same result.
        /// </summary>
        bool BeginUpdate();
        void EndUpdate(bool BeginUpdateRes);
        void HintergrundAktualisieren();
        bool IsUsed(Operand operand);
        ArrayList GetIProgrammTeilList();
        void AktualisiereHardwareList(ushort[] ModulListe);
        /// <summary>
        /// The main and sub version come back as two separate out values rather than as one
        /// combined number.
        /// </summary>
        void GetMinimalFirmwareVersion(out uint hauptVersion, out uint subVersion);
        CErrorList MakeErrors { get; }
        void AddError(CMakeError error);
        /// <summary>
        /// Follows the try pattern: the text and value index come back through out parameters, and
        /// the bool return reports success.
        /// </summary>
        bool GetDLString(ushort textIndex, out string text, out int wertIndex);
        bool IsUndoable { get; }
        /// <summary>
        /// Undo and Redo return a CProjekt instance rather than changing the object in place;
        /// IsUndoable and IsRedoable let callers check first.
        /// </summary>
        CProjekt Undo();
        bool IsRedoable { get; }
        CProjekt Redo();
        bool IsG4DCUKompatibel { get; }
        /// <summary>
        /// A module's process image index can be asked for either with the module object or with
        /// its GrID number.
        /// </summary>
        int GetModulPAIndex(IModul modul);
        int GetModulPAIndex(int GrID);
        bool AddProgrammTeil(IProgrammTeil IPT);
        IProgrammTeil AddProgrammTeil(string Name);
        IProgrammTeil AddNewMacro(string Name);
        IProgrammTeil AddNewMacro(string Name, uint paramCount);
        MacroAufruf AddMacro(MacroProgrammView macro);
        void RemoveMacro(IProgrammTeil macro);
        List<MacroAufruf> GetMacroAufrufList();
        List<MacroAufruf> GetMacroAufrufe(string MacroName);
        List<MacroAufruf> GetMacroBibliothek();
        MacroAufruf GetMacroAufruf(string Name);
        MacroAufruf GetMacroAufruf(int ID);
        bool IsMacro(IProgrammTeil iProgrammTeil);
        bool IsMacroNameVorhanden(string Name);
        IProgrammTeil FindMacro(string Name);
        IProgrammTeil FindIProgrammTeil(string Name);
        IProgrammTeil FindMacro(int ID);
        bool IsUsingMacros { get; }
        bool IsUsingMacro(string Name);
        MacroAufruf AddMacroInput(string name);
        void DeleteMacroInput(MacroAufruf macroAufruf, int index, string Name);
        /// <summary>
        /// There are two offset calculations for the same jump; the second one states in its name
        /// that it counts in words.
        /// </summary>
        int BerechneJumpVersatz(Jump jump);
        int BerechneJumpVersatzInWorten(Jump jump);
        List<string> SucheAbhängikeiten(string sMacroName);
        /// <summary>
        /// Takes the macro call to examine together with a list of calls and returns a list of
        /// macro calls.
        /// </summary>
        List<MacroAufruf> CheckMacroAufruf(MacroAufruf macroAufrufZumVertiefen, List<MacroAufruf> AufrufListe);
    }

    /// <summary>
    /// Eventhandler Definition für OnItemChange-Event
    /// </summary>
    public delegate void ItemChangeEvntHandler(object sender, ItemChangedInfo info);

    /// <summary>
    /// Eventhandler Definition für OnProjektChange-Event
    /// </summary>
    public delegate void ProjektGeändertEventHandler(object sender, bool Value);
}
