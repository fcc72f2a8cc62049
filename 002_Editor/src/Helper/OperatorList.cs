/*
 * Static lookup for operator IDs, used as a single table that maps each numeric ID to a help file,
 * an icon index and a new operator instance. Negative IDs stand for macro calls: their image is
 * 87, and GetOperator clones them from the project. The second GetOperator overload rebuilds
 * selected operators from compiled program words and falls back to the default constructors for
 * the others. GetOperand decodes one operand reference from program words, the constant table and
 * the project.
 */
using System;
using System.Text;
using System.Windows.Forms;
using HardwareSpace;
using EvtaVel;

namespace ProgrammSpace
{
    public class OperatorList
    {
        /// <summary>
        /// HilfeFiles is indexed by ID, so ID 7 gives "Over.rtf". An ID beyond the table returns an
        /// empty string, and a negative ID throws inside the try and also returns an empty string.
        /// </summary>
        public static string GetHilfeFileName(int id)
        {
            try
            {
                if (id < HilfeFiles.Length)
                    return HilfeFiles[id] + ".rtf";
                return "";
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// IDs 0 to 7 use the class constants; the others map to fixed icon indices. IDs 39 and 40
        /// and any other unlisted non-negative ID get image 0, and negative IDs get 87.
        /// </summary>
        public static int GetOperatorImage(int ID)
        {
            switch (ID)
            {
                case Zuweisung.ID: return Zuweisung.Image;
                case Gleichheit.ID: return Gleichheit.Image;
                case Ungleichheit.ID: return Ungleichheit.Image;
                case Groesser.ID: return Groesser.Image;
                case GroesserGleich.ID: return GroesserGleich.Image;
                case Kleiner.ID: return Kleiner.Image;
                case KleinerGleich.ID: return KleinerGleich.Image;
                case Over.ID: return Over.Image;
                case 8: return 5;
                case 9: return 8;
                case 10: return 9;
                case 11: return 10;
                case 12: return 13;
                case 13: return 44;
                case 14: return 21;
                case 15: return 22;
                case 16: return 23;
                case 17: return 24;
                case 18: return 25;
                case 19: return 26;
                case 20: return 81;
                case 21: return 78;
                case 22: return 32;
                case 23: return 31;
                case 24: return 33;
                case 25: return 34;
                case 26: return 35;
                case 27: return 38;
                case 28: return 39;
                case 29: return 51;
                case 30: return 45;
                case 31: return 40;
                case 32: return 53;
                case 33: return 52;
                case 34: return 49;
                case 35: return 54;
                case 36: return 56;
                case 37: return 57;
                case 38: return 58;
                case 41: return 80;
                case 42: return 82;
                case 43: return 83;
                case 44: return 85;
                case 45: return 88;
                case 46: return 90;
                case 47: return 91;
                case 48: return 97;
                default: 
                    if (ID < 0) return 87;
                    return 0;
            }
        }
        /// <summary>
        /// Returns a fresh default instance for each known ID. A negative ID is looked up as a
        /// macro call in the current project and cloned with Clone(false), and any exception there
        /// leads to null. An unknown non-negative ID, such as 39 or 40, also returns null.
        /// </summary>
        public static IOperator GetOperator(int ID)
        {
            switch (ID)
            {
                case Zuweisung.ID: return new Zuweisung();
                case Gleichheit.ID: return new Gleichheit();
                case Ungleichheit.ID: return new Ungleichheit();
                case Groesser.ID: return new Groesser();
                case GroesserGleich.ID: return new GroesserGleich();
                case Kleiner.ID: return new Kleiner();
                case KleinerGleich.ID: return new KleinerGleich();
                case Over.ID: return new Over();
                case 8: return new Under();
                case 9: return new Window();
                case 10: return new AND();
                case 11: return new OR();
                case 12: return new XOR();
                case 13: return new NOT();
                case 14: return new Plus();
                case 15: return new Minus();
                case 16: return new Multiplikation();
                case 17: return new Division();
                case 18: return new INC();
                case 19: return new DEC();
                case 20: return new Mux();
                case 21: return new Anlaufuberwachung();
                case 22: return new R();
                case 23: return new E();
                case 24: return new We();
                case 25: return new Wa();
                case 26: return new Ip();
                case 27: return new Counter();
                case 28: return new Timer();
                case 29: return new Betriebszeit();
                case 30: return new Zeitschaltuhr();
                case 31: return new Jump();
                case 32: return new While();
                case 33: return new PIDRegler2();
                case 34: return new Datenlogger();
                case 35: return new WhileEnd();
                case 36: return new Min();
                case 37: return new Max();
                case 38: return new Flanke();
                case 41: return new Modulo();
                case 42: return new Trunc();
                case 43: return new Round();
                case 44: return new ABS();
                case 45: return new RSFlipFlop();
                case 46: return new TFlipFlop();
                case 47: return new SafeState();
                case 48: return new PCounter();

                default:
                {
                    if (ID < 0)
                    {
                        try
                        {
                            IOperator op = (IOperator)Form1.form.projekt.GetMacroAufruf(ID).Clone(false);

                            return op;
                        }
                        catch { }
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Only the IDs listed here are rebuilt from the program words at index. Anlaufuberwachung
        /// also receives the constant table and Datenlogger the text table. Every other ID falls
        /// back to the default constructor, which ignores the words.
        /// </summary>
        public static IOperator GetOperator(int ID, ushort[] programm, int index, 
                                    ushort[] dlTexte, uint[] konstanten)
        {
            switch (ID)
            {
                case 10: return new AND(programm, index);
                case 11: return new OR(programm, index);
                case 12: return new XOR(programm, index);
                case 14: return new Plus(programm, index);
                case 16: return new Multiplikation(programm, index);
                case 18: return new INC(programm, index);
                case 19: return new DEC(programm, index);
                case 21: return new Anlaufuberwachung(programm, index, konstanten);
                case 28: return new Timer(programm, index);
                case 29: return new Betriebszeit(programm, index);
                case 30: return new Zeitschaltuhr(programm, index);
                case 27: return new Counter(programm, index);
                case 34: return new Datenlogger(programm, index, dlTexte);
                case 36: return new Min(programm, index);
                case 37: return new Max(programm, index);
                case 38: return new Flanke(programm, index);
                case 47: return new SafeState(programm, index);
                case 31: return new Jump(programm, index);
                case 48: return new PCounter(programm, index);
                case 45: return new RSFlipFlop(programm, index);
                default:
                    return GetOperator(ID);
            }
        }

        /// <summary>
        /// The low four bits of programm[index] select the operand kind. For module operands, the
        /// bits from bit 5 upward give the channel, so a word of 0x0043 gives kind 3 and channel 2.
        /// </summary>
        public static Operand GetOperand(ushort[] programm, uint[] konstanten, int index, IProjekt projekt)
        {
            Operand op;
            try
            {
                switch (programm[index] & 0x000F)
                {
                    case 6:
                        // The following word indexes the konstanten table.
                        op = new Konstante(konstanten[programm[index + 1]]);
                        break;
                    case 8:
                        // The 32-bit value is built from the two following words, passed to
                        // Helpers.ToUInt32 as index+2 first and index+1 second.
                        op = new ProgrammKonstante(Helpers.ToUInt32(programm[index + 2], programm[index + 1]));
                        break;
                    case 5:
                        op = projekt.GetMerker(programm[index + 1]);
                        break;
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 10:
                    case 11:
                        // Kinds 1 to 4, 10 and 11 resolve through the module numbered by
                        // programm[index + 2]; if no such module exists, the result is null and no
                        // message is shown.
                        IModul modul = projekt.FindModul(programm[index + 2]);
                        if (modul == null)
                            op = null;
                        else
                            op = modul.GetOperand(programm[index] >> 5);
                        break;
                    default:
                        // An unknown kind also yields null without a message.
                        op = null;
                        break;
                }
            }
            catch
            {
                // Any exception, such as an index past the end of programm or konstanten, shows
                // txt151 with the failing index and returns null.
                string s = String.Format(Form1.res.GetString("txt151").Replace("\\n", "\n"), index);
                MessageBox.Show(Form1.form, s, "GetOperand()");
                return null;
            }
            return op;
        }

        /// <summary>
        /// Holds exactly the 47 IDs that have a case in GetOperator, that is all IDs from 0 to 48
        /// except 39 and 40, with 35 listed before 33.
        /// </summary>
        public static int[] DefinirteOperatoren = new int[]{0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 
            14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 
            31, 32, 35, 33, 34, 36, 37, 38, 41, 42, 43, 44, 45, 46, 47, 48};

        /// <summary>
        /// Position equals operator ID: 49 entries for IDs 0 to 48. Entries 39 ("Call") and 40
        /// ("Ret") have help names even though GetOperator has no case for them.
        /// </summary>
        private static string[] HilfeFiles = new string[]{ "Zuweisung", "Gleichheit", "Ungleichheit", "Groesser",
                        "GroesserGleich", "Kleiner", "KleinerGleich", "Over", "Under", "Window", "AND", "OR",
                        "XOR", "NOT", "Plus", "Minus", "Multiplikation", "Division", "INC", "DEC", "Mux",
                        "Anlauf", "R", "E", "We", "Wa", "Ip", "Counter", "Timer", "Betriebszeit",
                        "Zeitschaltuhr", "Jump", "While", "PID", "Datenlogger", "WhileEnd", "Min", "Max", "Flanke",
                        "Call", "Ret", "Modulo", "Trunc", "Round", "ABS", "RSFlipFlop", "TFlipFlop", "Safe", "PCounter"
                        };
    }        
}
