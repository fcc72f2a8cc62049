namespace HardwareSpace
{
	using System;
	using System.Windows.Forms;
	using System.Collections;
	using ProgrammSpace;
	using EvtaVel;

	[Serializable]
	public abstract class Modul : HardwareItem
	{
		/// <summary>
		/// Index in the PA array where GetGrID is stored.
		/// </summary>
		public const ushort OFFSET_MODULADRESSE = 3;
		private bool fExpandiert;

		public bool IsExpandiert
		{
			get { return fExpandiert; }
			set { fExpandiert = value; }
		}
		protected int pID; // Adresse der Modules bezüglich des SLT Mastermoduls
		private ushort _PAIndex;
		public ushort PAIndex
		{
			get { return _PAIndex; }
			set { _PAIndex = value; }
		}
		protected ushort at; // Version des HW Treibermoduls
		public string Name;
		public abstract ushort GetGruppe();
		/// <summary>
		/// Group in the high byte, pID in the low byte. For example, group 2 and pID 5 give 0x0205.
		/// pID must fit in 8 bits or it overlaps the group.
		/// </summary>
		public ushort GetGrID()
		{
			return (ushort)((GetGruppe() << 8) | pID);
		}
		public virtual ushort GetVersion()
		{
			return at;
		}
		public abstract ushort[] GetPA(ushort ModulKonfigIndex);
		public abstract string GetKlemmenNamen(int WertIndex);
		public abstract string GetKlemmenBeschreibung(int WertIndex);

		public Modul(string name, int imageIndex, int id)
			: base(name, Typen.Modul, imageIndex)
		{
			Text = Name = name;
			pID = id;
			popupMenu.MenuItems.Add(Form1.res.GetString("txt39"), new EventHandler(ModulAdresseCallBack));
			popupMenu.MenuItems.Add(Form1.res.GetString("txt40"), new EventHandler(ModulLöschenCallBack));
			this.description = Form1.res.GetString("txt41");
		}

		public Modul(string name, int imageIndex)
			: base(name, Typen.Modul, imageIndex)
		{
		}

		/// <summary>
		/// The image index is always set to 6 here, whatever was stored.
		/// </summary>
		public Modul(System.Runtime.Serialization.SerializationInfo i, System.Runtime.Serialization.StreamingContext context)
			: base(i, context)
		{
			Text = Name = i.GetString("Name");
			PAIndex = i.GetUInt16("PAIndex");
			pID = (int)i.GetInt16("ID");
			at = (ushort)i.GetUInt16("Version");

			popupMenu.MenuItems.Add(Form1.res.GetString("txt40"), new EventHandler(ModulLöschenCallBack));
			// The address entry is added only for modules with a group.
			if (GetGruppe() != 0)
				popupMenu.MenuItems.Add(Form1.res.GetString("txt39"), new EventHandler(ModulAdresseCallBack));

			ImageIndex = SelectedImageIndex = 6;

			// Streams without "IsExpandiert" load as collapsed.
			try
			{
				IsExpandiert = i.GetBoolean("IsExpandiert");
			}
			catch { }
			if (IsExpandiert)
				Expand();
		}

		public override void Dispose()
		{
			ModulLöschen(false);
		}

		public virtual void Deserialisierung()
		{
			base.Deserialisierung((IModul)this);
		}

		/// <summary>
		/// Initialisierung des Knotens nach dem Laden aus der Datendatei
		/// </summary>
		public override void Initialisierung()
		{
			/* die Initialisierungen der Untergeordneten Komponenten */
			foreach (HardwareItem hardwareItem in Nodes)
				hardwareItem.Initialisierung();
		}

		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo si, System.Runtime.Serialization.StreamingContext c)
		{
			base.GetObjectData(si, c);
			si.AddValue("Name", Name);
			si.AddValue("PAIndex", PAIndex);
			si.AddValue("ID", pID); // Adresse der Modules bezüglich des SLT Mastermoduls
			si.AddValue("Version", at);
			si.AddValue("IsExpandiert", this.IsExpanded);
		}

		protected void ModulAdresseCallBack(object sender, EventArgs e)
		{
			#region ctlModulAdressDlg
			EvtaVel.Dialoge.AdressDialog dialog = new EvtaVel.Dialoge.AdressDialog((IModul)this);

			// The dialog is shown again with a different title until the chosen address is free or
			// the user cancels. The key (group << 8) + value matches GetGrID.
			do
			{
				dialog.ShowDialog();

				if (dialog.DialogResult != DialogResult.OK)
					return;
				dialog.Text = Form1.res.GetString("txt42");
			} while (((HardwareView)TreeView).IsModulAdresseBelegt((GetGruppe() << 8) + (int)dialog.numericUpDown1.Value, (IModul)this));
			#endregion
			OnBeforeChange(new ItemChangedInfo(ItemChangedInfo.Art.Changed));

			pID = (int)dialog.numericUpDown1.Value;
			Text = GetText(true);
			((HardwareView)TreeView).Sort();

			OnChanged(new ItemChangedInfo(ItemChangedInfo.Art.Changed));

			{
				// Assigning each name to itself runs the Name setter again after the address
				// change. Only direct WertItems and those one KnotenItem level down are reached.
				foreach (TreeNode node in Nodes)
				{
					if (node is WertItem)
					{
						(node as WertItem).operand.Name = (node as WertItem).operand.Name;
					}
					else if (node is KnotenItem)
					{
						foreach (TreeNode subNode in node.Nodes)
						{
							if (subNode is WertItem)
							{
								(subNode as WertItem).operand.Name = (subNode as WertItem).operand.Name;
							}
						}
					}
				}
			}
		}

		protected void ModulLöschenCallBack(object sender, EventArgs e)
		{
			ModulLöschen();
		}

		public void ModulLöschen(bool fFragenUnterdrücken)
		{
			// Marks the node while the confirmation is open. It is reset to white if the user
			// declines.
			BackColor = System.Drawing.Color.PeachPuff;
			if (fFragenUnterdrücken || !Form1.optionen.LoeschenBestaetigen || MessageBox.Show(
				Form1.form,
				Form1.res.GetString("txt43") + Text + Form1.res.GetString("txt44"),
				Form1.res.GetString("txt45"),
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question) == DialogResult.Yes)
			{
				OnBeforeChange(new ItemChangedInfo(ItemChangedInfo.Art.Delete));

				IProjekt projekt = GetProjekt();
				bool fForcenVisible = false;

				if (projekt != null)
					fForcenVisible = projekt.BeginUpdate();

				// Children are disposed inside BeginUpdate/EndUpdate, and the flag from
				// BeginUpdate is passed back.
				foreach (HardwareItem hardwareItem in Nodes)
					hardwareItem.Dispose();

				if (projekt != null)
					projekt.EndUpdate(fForcenVisible);

				OnChanged(new ItemChangedInfo(ItemChangedInfo.Art.Delete));

				// Removed last so that both notifications still find the TreeView. After Remove
				// they would be skipped.
				Remove();
			}
			else
				BackColor = System.Drawing.Color.White;
		}

		public void ModulLöschen()
		{
			ModulLöschen(false);
		}

		public virtual void AddToTree(HardwareView tree)
		{
			OnBeforeChange(new ItemChangedInfo(ItemChangedInfo.Art.Add));

			/*
			 * Die Berechnung der Modul-ID muss von allen Treiberkomponenten unterstützt werden. Zu verschiedenen Zeiten kam
			 * es zu verschiedenen Problemen, wenn es zu Kollisionen bei der einer ID der Module kam (sprich gleiche IDs,
			 * gleiche Gruppe)
			 */

			/*
			 * grundsätzlich dürfen DL-Module eine ID von 0 oder 7F haben; wir stellen aber bei der HW-Erstkonfiguraiton
			 * fest, wann das gleiche Modul in der gleichen Gruppe bereits vorhanden ist (ID != 0 und ID != 7F).
			 * Bei diesen "Abhängigkeiten" fangen wir die ID bei 1 an zu hochzählen
			 */
			if (pID == 0)
			{
				// A pID of 0 gets the lowest ID from 1 that no grouped module in the tree uses,
				// compared on the low 7 bits. Each collision restarts the scan. Modules without a
				// group get 1.
				int nextFreeID = 1; //frei und erste ID != von 0 hochzählen
				int gruppe = GetGruppe(); // current gruppe

				if (gruppe != 0) // falls Modul eine Gruppe hat
				{
					bool flag;
					do
					{
						flag = false;
						// Every top-level node of the tree must be a Modul, or this cast throws.
						foreach (Modul modul in tree.Nodes) // alle anderen Module untersuchen ob die gleiche ID in gleicher Gruppe existiert
						{
							if (modul.GetGruppe() != 0 && (0x7F & modul.GetGrID()) == nextFreeID) // falls ja
							{
								// Past 99 the exception is thrown, so the loop never yields 100.
								if (++nextFreeID > 99) // ist der ID > 99, dann können wir nicht mehr als 99 Module der gleichen Gruppe haben
									throw new Exception(Form1.res.GetString("txt338"));
								flag = true;
								break;
							}
						}
					} while (flag && (nextFreeID < 100));
				}
				pID = nextFreeID; // freie ID zurückliefern
			}

			Text = GetText(true);

			// The module must be in the tree before the mode, controls and bounds are set up,
			// because those need TreeView and Bounds.
			tree.Nodes.Add(this);
			ChangeModus(GetProgModus());
			SubControlRegistrieren(tree);
			SubControlsAktualisieren();
			this.Expand();

			Collapse();
		}

		/// <summary>
		/// The PA length must exceed OFFSET_MODULADRESSE.
		/// </summary>
		protected ushort[] GetPA()
		{
			//Umfang PA-Bereich incl. Checksumme
			ushort[] pa = new ushort[GetPALength()];

			pa[OFFSET_MODULADRESSE] = GetGrID();
			return pa;
		}

		public virtual ushort[] GetModulKonfig()
		{
			return new ushort[GetModulKonfigLength()];
		}

		public virtual int GetPALength()
		{
			return Abarbeitung.GetPALength(GetGruppe(), 1);
		}

		public virtual int GetModulKonfigLength()
		{
			return Abarbeitung.GetModulKonfigLength(GetGruppe());
		}

		public override void ChangeModus(Form1.ProgModus mod)
		{
			foreach (HardwareItem item in Nodes)
				item.ChangeModus(mod);
		}

		public override Operand GetOperand(int index)
		{
			Operand foundOperand = null;
			foreach (HardwareItem item in Nodes)
			{
				foundOperand = item.GetOperand(index);
				if (foundOperand != null)
					break;
			}
			return foundOperand;
		}

		public override WertItem FindWertItem(ProgrammSpace.Operand operand)
		{
			WertItem foundWert = null;
			foreach (HardwareItem item in Nodes)
			{
				foundWert = item.FindWertItem(operand);
				if (foundWert != null)
					break;
			}
			return foundWert;
		}



		/*
		 * Falls einzelne Module bei Ihrer Installation abhängig ist von der PA Struktur, hier wird diese setzen
		 */
		public virtual bool InitKonfig(ushort[] konfig, int index, ushort[] dlTexte, int dlTextIndex)
		{
			return true;
		}

		public virtual bool InitMessbereichVonPA(EvtaVel.CpuComm.CPUKommunikation komm, int PAIndex)
		{
			return true;
		}

		public override bool NameVorhanden(WertItem item, string name)
		{
			foreach (HardwareItem wertItem in Nodes)
				if (wertItem.NameVorhanden(item, name))
					return true;
			return false;
		}

		public virtual string GetText(bool MitAdresse)
		{
			// For example, "Name (5)" with the address and "Name" without it.
			return Name + (MitAdresse ? " (" + pID.ToString() + ")" : "");
		}

		/// <summary>
		/// For example, 2 and 15 give "2.15".
		/// </summary>
		public static string VersionsNrToString(byte HauptVerNR, ushort SubVerNR)
		{
			return HauptVerNR.ToString() + '.' + SubVerNR.ToString();
		}

		/*
		 * liefert die physikalischen Werte falls Sie sich nicht mit den Wertebereich der DL überlappen
		 * bzw. es wird aufgrund der Skalierung, IO-Card, ... neu der Forcewertebereich bestimmt.
		 */
		public virtual ProgrammSpace.CWertebereich GetForcenWertebereich(ProgrammSpace.Operand operand)
		{
			return operand.wertebereich;
		}

		public virtual ProgrammSpace.CWertebereich GetForcenWertebereich(ProgrammSpace.Operand operand, CWertebereich wertebereich)
		{
			return wertebereich;
		}

		public override ArrayList GetHardwarekonfigurationStrings()
		{
			ArrayList result = new ArrayList();
			ArrayList strings;
			foreach (HardwareItem item in Nodes)
			{
				strings = item.GetHardwarekonfigurationStrings();
				if (strings != null && strings.Count > 0)
					result.AddRange(strings);
			}
			// The header is added only when children produced rows. The order is a blank row, the
			// module header, then the child rows, each with three columns.
			if (result.Count > 0)
			{
				result.Insert(0, GetHardwarekonfigurationString());
				result.Insert(0, new string[] { "", "", "" });
			}

			return result;
		}

		protected virtual string[] GetHardwarekonfigurationString()
		{
			string[] result = new String[3];
			result[0] = GetText(true) + ':';
			result[1] = result[2] = "";
			return result;
		}


		public override string ToString()
		{
			return GetText(true);
		}
	}
}
