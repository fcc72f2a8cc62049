/*
 * Defines a data-logger program operator that writes text to an MMC log or sends it as an SMS. It
 * has three child nodes: node 0 is the log target, node 1 is the trigger edge and node 2 is the
 * value that is logged. The Properties dialog edits two text parts and a phone number. Make
 * assigns a text index from a counter shared by all instances, which GetDLText then writes into a
 * 125-word text entry. The static *FromArray methods read those entries back when a program is
 * loaded.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;


using HardwareSpace;
using EvtaVel; 
using EvtaVel.Dialoge;

namespace ProgrammSpace
{
	/// <summary>
	/// Zusammenfassung für OP_Datenlogger.
	/// </summary>
	[Serializable]
	public class Datenlogger:Operator, ISerializable, IOperator
	{
		/// <summary>
		/// Type bits are ORed with a running counter to form TextIndex. For example, SMS counter 3
		/// gives 0x800|3 = 0x803. GetDLTextString recognises an SMS entry by these bits.
		/// </summary>
		private const int T_Bits_Sys = 0;
		public const int T_Bits_MMC = 0x200;
		public const int T_Bits_Prj = 0x400;
		public const int T_Bits_SMS = 0x800;
		public const int TextIndexInProg = 11;		//Index im Programmstring	(siehe #define in der CPU)
		public const int FlankeInProg = 12;			//Index im Programmstring	(siehe #define in der CPU)
		public const int Image = 49;
		public const int ID = 34;
		public const int Version=1;

		private ushort TextIndex;
		/// <summary>
		/// These counters are shared by all Datenlogger instances. Each Make call takes the next
		/// number and increments it, so the counter state at compile time decides each operator's
		/// index.
		/// </summary>
		public static int NextFreeMMCIndex, NextFreeSMSIndex;

		public string text1="", text2="", TelNr="";


		public Datenlogger():base(Form1.res.GetString("txt152"),Image)
		{
			Konstruieren2();
			Konstruieren();
		}

		/// <summary>
		/// Rebuilds the operator from compiled program words. It looks up the text entry by the
		/// index stored at TextIndexInProg, and it restores the trigger edge from word
		/// FlankeInProg.
		/// </summary>
		public Datenlogger(ushort[] programm, int index, ushort[] dlTexte):base(Form1.res.GetString("txt152"),Image)
		{
			Konstruieren2();
			Konstruieren();
			text1 = Text1FromArray(dlTexte, programm[index+TextIndexInProg]);
			text2 = Text2FromArray(dlTexte, programm[index+TextIndexInProg]);
			(Nodes[1] as TriggerEingangTreeItem).Flanke = (TriggerEingangTreeItem.Flanken)programm[index+FlankeInProg];
			TelNr = TelNrFromArray(dlTexte, programm[index+TextIndexInProg]);
		}

		/// <summary>
		/// Only Konstruieren runs here. Child nodes are not added again, unlike in the default
		/// constructor.
		/// </summary>
		public Datenlogger(SerializationInfo i, StreamingContext context):base(i,context)
		{
			text1 = i.GetString("t1");
			text2 = i.GetString("t2");
			TelNr = i.GetString("TelNr");
			Konstruieren();
		}

		/// <summary>
		/// The order of these nodes fixes the Nodes[0], Nodes[1] and Nodes[2] indices used
		/// throughout this class.
		/// </summary>
		private void Konstruieren2()
		{
			Nodes.Add(new DLTreeItem());
			Nodes.Add(new TriggerEingangTreeItem(true, false, TriggerEingangTreeItem.Flanken.Steigende));
			Nodes.Add(new DLInputTreeItem());
		}

		public void GetObjectData(SerializationInfo si, StreamingContext c)
		{
			base.GetObjectData(si,c);
			si.AddValue("t1", text1);
			si.AddValue("t2", text2);
			si.AddValue("TelNr", TelNr);
		}

		private void Konstruieren()
		{
			popupMenu.MenuItems.Add("-");
			popupMenu.MenuItems.Add(Form1.res.GetString("Eigenschaften"), new EventHandler(popupEigenschaften));
		}

		public override int GetNrInputs(){return 2;}
		public override int GetNrOutputs(){return 1;}
		public override int GetID(){return ID;}
		public override int GetImage(){return Image;}

		/// <summary>
		/// TelNr is only kept (as "" instead of null) when the target is an SMS log. For any other
		/// target it is cleared to null.
		/// </summary>
		private void popupEigenschaften(object sender, EventArgs e)
		{
			if((Nodes[0] as DLTreeItem).operand!=null && (Nodes[0] as DLTreeItem).operand.art==Operand.Art.SMSLog)
			{
				if(TelNr==null)TelNr="";
			}
			else TelNr=null;

			// Reopens the dialog until the input is valid or the user cancels. A `continue` or a
			// message without `break` shows the dialog again.
			while(true)
			{
				DLDialog d;
				// A constant input value has no second text part. In that case text2 is appended
				// to text1 so that the single-text dialog shows everything.
				if((Nodes[2] as TreeItem).operand.art==Operand.Art.Konstante)
				{
					if(text2.Length!=0)
					{
						text1+=text2;
						text2="";
					}
					d = new DLDialog(text1, TelNr, GetProjekt().GetProgrammViewTelNummern());
				}
				else
				{
					d = new DLDialog(text1,text2, TelNr, GetProjekt().GetProgrammViewTelNummern());
				}
				d.ShowDialog();

				if(d.DialogResult!=DialogResult.OK)
					break;
				
				// The new values are stored before they are checked, so an invalid entry stays in
				// place while the dialog is reopened.
				OnBeforeChange(this, new ItemChangedInfo(ItemChangedInfo.Art.Changed));
				text1 = d.Text1;
				text2 = d.Text2;
				// Spaces, slashes and dashes are stripped. For example, "+49 30/123-4" becomes
				// "+49301234". After that, only digits and a '+' in the first position are
				// accepted.
				TelNr = d.TelNr.Replace(" ","").Replace("/","").Replace("-","");
				OnChanged(this, new ItemChangedInfo(ItemChangedInfo.Art.Changed));

				bool error=false;
				for(int i=0; i<TelNr.Length; i++)
				{
					if(!(char.IsDigit(TelNr[i]) || (TelNr[i]=='+' && i==0)))
					{
						error = true;
						break;
					}
				}

				// For non-SMS targets, the first OK ends the loop and no length or phone checks
				// are made.
				if((Nodes[0] as DLTreeItem).operand==null || (Nodes[0] as DLTreeItem).operand.art!=Operand.Art.SMSLog)
					break;
				else
				{
					int zeichen = text1.Length + text2.Length;

					if((Nodes[2] as TreeItem).operand!=null && ((Nodes[2] as TreeItem).operand.art==Operand.Art.DigitalEingang || (Nodes[2] as TreeItem).operand.art==Operand.Art.DigitalAusgang))
					{
						// For a digital input or output, the limit is 160 including one extra
						// character. A text of 160 characters therefore reports an excess of 1.
						if(zeichen + 1 > 160)
						{
							string error1 = String.Format(Form1.res.GetString("txt266").Replace(@"\n","\n"), zeichen+1-160);
							MessageBox.Show(TreeView, error1, "Datalogger Text", MessageBoxButtons.OK, MessageBoxIcon.Warning);
							continue;
						}
					}

					// The general SMS limit reserves 10 characters. For example, 155 characters
					// gives 155+10 > 160, and the message shows 155-150 = 5.
					if(zeichen + 10 > 160)
					{
						string error1 = String.Format(Form1.res.GetString("txt266").Replace(@"\n","\n"), zeichen-150);
						MessageBox.Show(TreeView, error1, "Datalogger Text", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
					else if(TelNr.Length<2)
					{
						string error1 = Form1.res.GetString("txt268").Replace(@"\n","\n");
						MessageBox.Show(TreeView, error1, "SMS Tel. Nr.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
					else
					{
						if(!error) break;

						string error1 = Form1.res.GetString("txt269").Replace(@"\n","\n");
						MessageBox.Show(TreeView, error1, "SMS Tel. Nr.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}
			}
		}

		/// <summary>
		/// Compiles the operator. It checks the text lengths, takes a text index from the shared
		/// counter, and patches the base program words with the index and the trigger edge.
		/// </summary>
		public override ushort[] Make()
		{
			//Fehlermeldung wenn DL-Text Null ist
			if(text1.Length + text2.Length == 0)		//wenn Text nicht funzt, dann wird Text automatisch mit "Operand="+"Einheit" gefüllt
			{
				CMakeError error;
				string[] opt;
				string msg = Form1.res.GetString("txt161").Replace(@"\n","\n");
				// For a non-constant input, the error offers Yes/No/All.
				// ErrorDialogInteractEventHandler receives the choice and can fill in default
				// texts.
				if((Nodes[2] as TreeItem).operand.art != Operand.Art.Konstante)
				{
					msg+= Form1.res.GetString("txt161a").Replace(@"\n","\n");
					msg = String.Format(msg, (Nodes[2] as TreeItem).operand.GetTreeItemText());
					string[] tmp = {Form1.res.GetString("txtYes"), Form1.res.GetString("txtNo"), Form1.res.GetString("txtAll")};
					opt = tmp;
					error = new CMakeError(msg, true, iProgrammTeil, MacroKopieVom, null, opt, new CMakeError.MakeErrorDialogInteractEventHandler(ErrorDialogInteractEventHandler));
				}
				else
				{
					error = new CMakeError(msg, true, iProgrammTeil, MacroKopieVom, null, null, new CMakeError.MakeErrorDialogInteractEventHandler(ErrorDialogInteractEventHandler));
				}
				AddError(error);
			}

			switch((Nodes[0] as DLTreeItem).operand.art)
			{
				case Operand.Art.MMCLog:
					TextIndex = (ushort)(T_Bits_MMC|NextFreeMMCIndex++);
					
					//Fehlermeldung DL-Text größer als 61*4-6=238 Zeichen
					if(text1.Length+text2.Length>(4*61-6))
					{
						string txt = String.Format(Form1.res.GetString("txt163").Replace(@"\n","\n"), (text1.Length+text2.Length));
						AddError(txt, true, iProgrammTeil, MacroKopieVom, null);
					}

					break;
				case Operand.Art.SMSLog:
					TextIndex = (ushort)(T_Bits_SMS|NextFreeSMSIndex++);
					
					//Fehlermeldung SMS-Text ab 159 Zeichen
					if(text1.Length+text2.Length>=159)
					{
						string txt = String.Format(Form1.res.GetString("txt164").Replace(@"\n","\n"), (text1.Length+text2.Length));
						AddError(txt, true, iProgrammTeil, MacroKopieVom, null);
					}

					//Tel. Nr. falsch
					if(TelNr.Length<6)
					{
						AddError(Form1.res.GetString("txt268"), true, iProgrammTeil, MacroKopieVom, null);
					}

					//Modem PIN-Nr falsch
					HardwareOperand hwo = (Nodes[0] as DLTreeItem).operand as HardwareOperand;
					if((hwo.modul as CPU).GetModemPIN1()==-1)
					{
						EvtaVel.Form1.form.projekt.GetCPU();
						AddError(Form1.res.GetString("txt271"), true, GetProjekt().GetHardwareView(), hwo.modul, hwo.modul.FindWertItem((Nodes[0] as DLTreeItem).operand));
					}


					break;
			}

			// Words TextIndexInProg and FlankeInProg of the base result are overwritten. The
			// constructor that takes a program array reads them back from the same positions.
			ushort[] ret = base.Make();
			ret[TextIndexInProg] = (ushort)TextIndex;
			ret[FlankeInProg] = (ushort)(int)(Nodes[1] as TriggerEingangTreeItem).Flanke;
				
			return ret;
		}

		//der Text, der zu diesem DL-Operator im Programm gehört
		public ushort[] GetDLText()
		{
			// Builds the 125-word text entry. Word 0 holds TextIndex, so Make must have run first.
			// Word 1 holds the length of text1, or 0xff when the input is a constant. Words 2 to 5
			// are zero. The text starts at word 6, and for SMS the phone number starts at word
			// 114.
			ushort[] text = new ushort[125];

			text[0] = TextIndex;
			if((Nodes[2] as TreeItem).operand.art==Operand.Art.Konstante)
			{
				text[1] = 0xff;
			}
			else
			{
				text[1] = (ushort)text1.Length;
			}

			//Rest vom Array auf 0 stellen
			text[2] = text[3] = text[4] = text[5] = 0;

			//Text auf den offset 6 kopieren
			string txt = text1+text2;
			Helpers.ToWordArray(Helpers.ToByteArray(txt.ToCharArray()), false).CopyTo(text, 6);

			if((Nodes[0] as DLTreeItem).operand.art==Operand.Art.SMSLog)		//SMS-Log sendet an andere Tel. Nr.
			{
				Helpers.ToWordArray(Helpers.ToByteArray(TelNr.ToCharArray()), false).CopyTo(text, 114);		//Tel. Nr. immer an offset 114
			}

			return text;
		}

		public static string GetDLTextString(ushort[] dlText, out int wertIndex)
		{
			wertIndex = dlText[1];
			// 119 words from index 6 reach the end of the 125-word entry. For SMS, 11 words are
			// removed so that the text stops at 114, where the phone number starts.
			int TextLen = 119;	//Text am Index 6

			if((dlText[0]&0xfe00)==T_Bits_SMS)
			{
				TextLen -= 11;		//ohne Tel. Nr. ab Index 114
			}

			return Helpers.ToString(Helpers.ToByteArray(Helpers.ArraySubset(dlText, 6, TextLen), false));
		}

		/// <summary>
		/// "No" changes nothing and skips the syntax check. "Yes" fills in the default text on the
		/// operator this copy came from. For example, an operand named "T1" with unit °C gives
		/// "T1=" and "°C". "All" asks the project to set default texts on every data logger. Any
		/// other result still triggers a syntax check.
		/// </summary>
		public void ErrorDialogInteractEventHandler(string result)
		{
			if(result == Form1.res.GetString("txtNo"))
			{
				return;
			}

			if(result == Form1.res.GetString("txtYes"))
			{
				OnBeforeChange(this, new ItemChangedInfo(ItemChangedInfo.Art.Changed));
				(MacroKopieVom as Datenlogger).text1= (Nodes[2] as TreeItem).operand.GetTreeItemText() + "=";
				(MacroKopieVom as Datenlogger).text2= (Nodes[2] as TreeItem).operand.Wert.Einheit.ToString();
				OnChanged(this, new ItemChangedInfo(ItemChangedInfo.Art.Changed));
			}

			if(result == Form1.res.GetString("txtAll"))
			{
				OnBeforeChange(this, new ItemChangedInfo(ItemChangedInfo.Art.Changed));
				GetProjekt().DatenloggerOperatorDefaultTexte();
				OnChanged(this, new ItemChangedInfo(ItemChangedInfo.Art.Changed));
			}

			Form1.form.SyntaxCheck();
		}

		public static string Text1FromArray(ushort[] DatenloggerTexte, ushort TextNr)
		{
			ushort[] ret=ReadTextEintrag(DatenloggerTexte, TextNr);
			if(ret==null) return "";

			//Wort 1 des DL-Textes = Länge von String1... bei 0xff geht der Text bis zum ersten '\0'
			uint Len1 = (uint)(ret[1]&0xff);

			char[] txt = Helpers.ToCharArray(Helpers.ToByteArray(ret, false));

			//CPU erlaubt noch weitere Zeichen hinter dem Text.
			if(Len1==0xff)
			{
				// With the 0xff marker, text1 runs from character offset 12 (word 6) up to the
				// first zero character. Otherwise its length is capped at 238.
				Len1 = (uint)(Helpers.IndexOf(txt, "\0".ToCharArray(), 12, 238)-12);
			}
			else if(Len1>238)Len1=238;

			string ret2 = new string(txt,12,(int)Len1);
			return ret2;
		}

		public static string Text2FromArray(ushort[] DatenloggerTexte, ushort TextNr)
		{
			ushort[] ret=ReadTextEintrag(DatenloggerTexte, TextNr);
			if(ret==null) return "";

			uint Len1 = ret[1];
			int wertIndex = TextNr&0xe00;
			int MaxLen = (wertIndex == T_Bits_SMS)?160:238;

			// A constant-input entry stores 0xff as the length. Since 255 is larger than both
			// limits, text2 comes back empty in that case.
			if(Len1>MaxLen)return "";

			char[] txt = Helpers.ToCharArray(Helpers.ToByteArray(ret, false));
			// text2 starts right after text1 and ends at the first zero character or at the end of
			// the entry.
			int ende = FindeTextEnd(txt, 12+(int)Len1);

			string ret2 = new string(txt,12+(int)Len1,(int)(ende-12-Len1));
			return ret2;
		}

		public static string TelNrFromArray(ushort[] DatenloggerTexte, ushort TextNr)
		{
			ushort[] ret=ReadTextEintrag(DatenloggerTexte, TextNr);
			if(ret==null) return "";
			// The phone number is read from the 11 words at offset 114 and ends at the first zero
			// character.
			char[] txt = Helpers.ToCharArray(Helpers.ToByteArray(Helpers.ArraySubset(ret, 114, 11), false));
			int ende = FindeTextEnd(txt, 0);

			return new string(txt, 0, ende);
		}

		/// <summary>
		/// Returns the index of the first '\0' at or after Anfang. If there is none, it returns
		/// input.Length, so callers can use the result directly as an end bound.
		/// </summary>
		private static int FindeTextEnd(char[] input, int Anfang)
		{
			int i=Anfang;
			while(i<input.Length)
			{
				if(input[i]=='\0')break;
				i++;
			}
			return i;
		}
		/// <summary>
		/// Scans entries of 125 words, starting at word 251, and compares each entry's first word
		/// with TextNr. It returns a copy of the matching entry, or null, which the callers turn
		/// into "".
		/// </summary>
		public static ushort[] ReadTextEintrag(ushort[] DatenloggerTexte, ushort TextNr)
		{
			for(int i=251;i<DatenloggerTexte.Length;i+=125)
			{
				if(DatenloggerTexte[i]==TextNr)
				{
					return Helpers.ArraySubset(DatenloggerTexte, i, 125);
				}
			}
			return null;
		}

		public override int GetVersion()
		{
			return 1;
		}

		#region IOperator Member

		string IOperator.Name
		{
			get {return Name;}
		}

		System.Windows.Forms.TreeNodeCollection IOperator.Nodes
		{
			get {return Nodes;}
		}

		int IOperator.Index
		{
			get {return Index;}
		}

		#endregion

	}
}
