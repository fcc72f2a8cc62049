using System;
using System.Text;
using EvtaVel;

namespace ProgrammSpace
{
	/// <summary>
	/// Programm Konstanten (werden im Datenspeicher abgelegt (sind referenziert), können dort verändert werden 
	///												(wird zur Laufzeit verwendet))
	/// </summary>
	[Serializable]
	public class ProgrammKonstante:Operand, System.Runtime.Serialization.ISerializable
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ProgrammKonstante"/> class.
		/// </summary>
		/// <param name="wert">The wert.</param>
		public ProgrammKonstante(GFloat wert):base(wert.ToString(),Operand.Art.ProgrammKonstante)
		{
			this.Wert = wert;
			// A constant's range is the single value itself, so 5 gives the range 5 to 5.
			OriginalWertebereich=new CWertebereich(Wert,Wert);
			SetWertebereich(OriginalWertebereich,true);
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="ProgrammKonstante"/> class.
		/// </summary>
		/// <param name="stdFloat">The STD float.</param>
		public ProgrammKonstante(uint stdFloat):base("",Operand.Art.ProgrammKonstante)
		{
			// wert is set before Name, because Name is derived from it.
			this.wert=(GFloat)stdFloat;
			Name=wert.ToString();
			OriginalWertebereich=new CWertebereich(Wert,Wert);
			SetWertebereich(OriginalWertebereich,true);
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="ProgrammKonstante"/> class.
		/// </summary>
		/// <param name="i">The info.</param>
		/// <param name="context">Source and Destination of a given serialized stream</param>
		public ProgrammKonstante(System.Runtime.Serialization.SerializationInfo i,System.Runtime.Serialization.StreamingContext context):base(i,context)
		{
		}
		/// <summary>
		/// Erzeugt ein Operand aus den Ursprünglichen Werten welche bei der Programmgenerierung eingegeben wurden und der jeweiligen Hardware entsprechen
		/// </summary>
		public override ushort[] Make()
		{
			ushort[] ret =  base.Make();
			// The value is embedded in the instruction as two 16-bit words from Helpers.Low and
			// Helpers.High. Konstante, by contrast, stores a list index.
			uint val=Wert.ToStdFloat();
			ret[1]=Helpers.Low(val);
			ret[2]=Helpers.High(val);
			return ret ;
		}
		/// <summary>
		/// The edit menu item.
		/// </summary>
		protected System.Windows.Forms.MenuItem EditierenMenuItem;
		/// <summary>
		/// Applies the edited label text as new value.
		/// </summary>
		/// <returns></returns>
		public override bool AfterLabelEdit(System.Windows.Forms.NodeLabelEditEventArgs e)
		{
			// Empty or null labels are rejected with false.
			if (e.Label==null || e.Label.Length==0)
				return false;
			GFloat eingelesen;
			string error;
			if (GFloat.ParseStringForGFloat(e.Label,out eingelesen,out error))
			{
				// The notifications bracket the update, so the before-change event fires while the
				// old value is still in place.
				this.OnBeforeChange(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
				Wert=eingelesen;
				// Name follows the value, so the tree label shows the parsed form rather than the
				// typed text.
				Name=wert.ToString();
            
				OriginalWertebereich=new CWertebereich(Wert,Wert);
				SetWertebereich(OriginalWertebereich,true);
				this.OnChanged(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
			}
			else
			{
				System.Windows.Forms.DialogResult dlg=System.Windows.Forms.MessageBox.Show(EvtaVel.Form1.form,
					error,EvtaVel.Form1.res.GetString("txt62"),System.Windows.Forms.MessageBoxButtons.RetryCancel,System.Windows.Forms.MessageBoxIcon.Warning);
				// Retry returns false, as for an empty label. Cancel falls through and returns
				// true with the value unchanged.
				if (dlg==System.Windows.Forms.DialogResult.Retry)
					return false;
			}

			return true;
		}

		/// <summary>
		/// Determines whether this instance is digital.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if this instance is digital; otherwise, <c>false</c>.
		/// </returns>
		public override bool IsDigital()
		{
			// Only exact 0 or 1 count as digital.
			return Wert==1 || Wert ==0;        
		}
		/// <summary>
		/// Resets the calculated Value
		/// (used to in order to reevaluate an expression without reevaluation the operands)
		/// </summary>
		public override void Reset()
		{			
		}

		/// <summary>
		/// Outputs the string used to show the Operand in Dataview.
		/// </summary>
		public override string GetTreeItemText()
		{
			return sName;
		}
		public override System.Windows.Forms.ContextMenu GetOperandContextMenu()
		{
			// Editing is offered only in programming mode.
			EditierenMenuItem.Visible=GetProgModus()==Form1.ProgModus.Programieren;
			return base.GetOperandContextMenu();
		}
	}
	/// <summary>
	/// Fix Konstanten welche intern im Parser abgelegt sind und damit direkt in die Aktionen
	/// eingetragen werden können
	/// </summary>
	[Serializable]
	public class Konstante:Operand, System.Runtime.Serialization.ISerializable
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Konstante"/> class.
		/// </summary>
		/// <param name="wert">The wert.</param>
		public Konstante(GFloat wert):base(wert.ToString(),Operand.Art.Konstante)
		{

			Wert=wert;
			OriginalWertebereich=new CWertebereich(Wert,Wert);
			SetWertebereich(OriginalWertebereich,true);
			// Unlike ProgrammKonstante, Konstante is marked editable in every constructor, the
			// deserialization one included.
			IsEditierbar=true;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="Konstante"/> class.
		/// </summary>
		/// <param name="stdFloat">The STD float.</param>
		public Konstante(uint stdFloat):base("",Operand.Art.Konstante)
		{
			this.wert=(GFloat)stdFloat;
			Name=wert.ToString();
			OriginalWertebereich=new CWertebereich(Wert,Wert);
			SetWertebereich(OriginalWertebereich,true);
			IsEditierbar=true;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="Konstante"/> class.
		/// </summary>
		/// <param name="i">The info.</param>
		/// <param name="context">Source and Destination of a given serialized stream</param>
		public Konstante(System.Runtime.Serialization.SerializationInfo i,System.Runtime.Serialization.StreamingContext context):base(i,context)
		{
			IsEditierbar=true;
		}	

		/// <summary>
		/// Erzeugt ein Operand aus den Ursprünglichen Werten welche bei der Programmgenerierung eingegeben wurden und der jeweiligen Hardware entsprechen
		/// </summary>
		public override ushort[] Make()
		{
			ushort[] ret =  base.Make();
			IProjekt projekt=Form1.form.projekt;
			// The constant's slot is the list length before it is added, so with 4 entries it gets
			// index 4. Each call appends again, so a constant made twice takes two slots.
			ret[1]=(ushort)projekt.KonstantenList.Count;//Anzahl der Zahlenkonstanten insgesamt eintragen
			projekt.KonstantenList.Add(this);
			return ret ;
		}
		
		/// <summary>
		/// Applies the edited label text as new value.
		/// </summary>
		/// <returns></returns>
		public override bool AfterLabelEdit(System.Windows.Forms.NodeLabelEditEventArgs e)
		{
			if (e.Label==null || e.Label.Length==0)
				return false;
			GFloat eingelesen;
			string error;
			if (GFloat.ParseStringForGFloat(e.Label,out eingelesen,out error))
			{
				this.OnBeforeChange(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
				Wert=eingelesen;
				Name=wert.ToString();
				// The range field is set directly here instead of through SetWertebereich, unlike
				// in ProgrammKonstante.
				OriginalWertebereich=privWertebereich=new CWertebereich(Wert,Wert);
				this.OnChanged(new ItemChangedInfo(ItemChangedInfo.Art.Changed));
			}
			else
			{
				System.Windows.Forms.DialogResult dlg=System.Windows.Forms.MessageBox.Show(EvtaVel.Form1.form,
					error,EvtaVel.Form1.res.GetString("txt62"),
					System.Windows.Forms.MessageBoxButtons.RetryCancel,System.Windows.Forms.MessageBoxIcon.Warning);
				if (dlg==System.Windows.Forms.DialogResult.Retry)
					return false;
			}
			
			return true;
		}

		/// <summary>
		/// Determines whether this instance is digital.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if this instance is digital; otherwise, <c>false</c>.
		/// </returns>
		public override bool IsDigital()
		{
			return Wert==1 || Wert ==0;        
		}
		/// <summary>
		/// Resets the calculated Value
		/// (used to in order to reevaluate an expression without reevaluation the operands)
		/// </summary>
		public override void Reset()
		{			
		}

		/// <summary>
		/// Outputs the string used to show the Operand in Dataview.
		/// </summary>
		public override string GetTreeItemText()
		{
			return sName;
		}

		public override System.Windows.Forms.ContextMenu GetOperandContextMenu()
		{
			return base.GetOperandContextMenu();
		}
	}
}
