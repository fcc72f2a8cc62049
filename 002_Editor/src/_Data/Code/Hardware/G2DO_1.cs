/*
 * Models a four-channel digital output module with no settings of its own: GetPA only adds the
 * version to the base parameter array, and the terminal lookups cover the four outputs the
 * constructor adds.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ProgrammSpace;
using System.Drawing;
using System.Runtime.Serialization;
using EvtaVel;



namespace HardwareSpace
{
    [Serializable]
    public class G2DO : Modul, ISerializable, IModul
    {
        public const ushort Gruppe = 4;
        public const int Version = 1;

        public BUS Bus { get { return BUS.LowSpeedBUS; } }
        public float LeseBusZeit { get { return 1.3285F; } }
        public float SchreibBusZeit { get { return 1.0F; } }
        public int ID { get { return pID; } }
        public override ushort GetGruppe()
        {
            return Gruppe;
        }
        public override ushort GetVersion()
        {
            return Version;
        }
        /// <summary>
        /// The version goes into bits 3 and up of word 1, e.g. 8 for version 1; ModulKonfigIndex is
        /// not used.
        /// </summary>
        public override ushort[] GetPA(ushort ModulKonfigIndex)
        {
            ushort[] PA = GetPA();
            PA[1] = (ushort)(GetVersion() << 3);
            return PA;
        }

        /// <summary>
        /// Adds the four outputs with value indices 0..3, which the terminal lookups map to contact
        /// groups.
        /// </summary>
        public G2DO(int id)
            : base("G2DO4", 6, id)
        {
            Nodes.Add(new DigitalAusgang(Form1.res.GetString("ausgang")+"1", 0, 8, this, Color.Gold, Color.LightGray));
            Nodes.Add(new DigitalAusgang(Form1.res.GetString("ausgang")+"2", 1, 8, this, Color.Gold, Color.LightGray));
            Nodes.Add(new DigitalAusgang(Form1.res.GetString("ausgang")+"3", 2, 8, this, Color.Gold, Color.LightGray));
            Nodes.Add(new DigitalAusgang(Form1.res.GetString("ausgang")+"4", 3, 8, this, Color.Gold, Color.LightGray));
            description = Form1.res.GetString("txt48");
            description = description.Replace("\\n", "\n");
        }

        public G2DO(SerializationInfo i, StreamingContext context)
            : base(i, context)
        {
        }

        /// <summary>
        /// Each output's terminal triple; indices outside 0..3 return null, while the description
        /// lookup returns an empty string for them.
        /// </summary>
        public override string GetKlemmenNamen(int WertIndex)
        {
            switch (WertIndex)
            {
                case 0: return "11-12-14";
                case 1: return "21-22-24";
                case 2: return "31-32-34";
                case 3: return "41-42-44";
            }
            return null;
        }

        public override string GetKlemmenBeschreibung(int WertIndex)
        {
            switch (WertIndex)
            {
                case 0:
                case 1:
                case 2:
                case 3: return Form1.res.GetString("txt301");
            }
            return "";
        }

        #region IModul-Members
        void IModul.Expand()
        {
            this.Expand();
        }
        string IModul.Name
        {
            get { return this.Name; }
        }

        int IModul.Index
        {
            get { return Index; }
        }
        System.Windows.Forms.TreeNodeCollection IModul.Nodes
        {
            get { return this.Nodes; }
        }
        void IModul.Remove()
        {
            this.Remove();
        }
        #endregion
    }
}
