/*
 * List view row for an operator, keyed by ID, where negative IDs mark macros; the image comes from
 * the operator or, given only an ID, from OperatorList, and the text is ToString for macro calls
 * and Name otherwise.
 */
#region Using directives

using System.Windows.Forms;
using ProgrammSpace;

#endregion

namespace EvtaVel
{
	public class OperatorListItem : ListViewItem
	{
		public int ID;
		public bool IsMacro
		{
			get
			{
				return ID < 0;
			}
		}
		public OperatorListItem(int id)
		{
			ID = id;
			this.ImageIndex = OperatorList.GetOperatorImage(id);
		}
		public OperatorListItem(IOperator Operator)
		{
			ID = Operator.GetID();
			this.ImageIndex = Operator.GetImage();
			Name = Operator.GetName();
			SetText(Operator);
		}
		public void SetText(IOperator MA)
		{
			if (MA is MacroAufruf)
				this.Text = MA.ToString();
			else
				this.Text = MA.Name;
		}
		public void Rename(IOperator MA)
		{
			Name = MA.Name;
			SetText(MA);
		}
	}
}
