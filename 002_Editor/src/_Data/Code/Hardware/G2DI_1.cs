/*
 * Models a four-channel digital input module whose only setting is a 2-bit eingangKonfiguration
 * per input. GetModulKonfig packs the four settings into one word, InitKonfig unpacks such a word
 * back onto the nodes, and GetPA copies the freshly packed word into the parameter array. All
 * three reach the inputs by position in Nodes, in the order the constructor adds them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ProgrammSpace;
using System.Runtime.Serialization;
using System.Drawing;
using System.Windows.Forms;
using EvtaVel;


namespace HardwareSpace
{
    [Serializable]
    public class G2DI : Modul, ISerializable, IModul
    {
        public const ushort Gruppe = 3;
        public const int Version = 1;

        public BUS Bus { get { return BUS.LowSpeedBUS; } }
        public float LeseBusZeit { get { return 2.6735F; } }
        public float SchreibBusZeit { get { return 0F; } }
        public int ID { get { return pID; } }

        /// <summary>
        /// Parameter word that receives a copy of the packed input configuration.
        /// </summary>
        public const int T3_PA_KONFIGKOPIE = 22;

        public override ushort GetGruppe()
        {
            return Gruppe;
        }
        public override ushort GetVersion()
        {
            return Version;
        }
        /// <summary>
        /// Puts the version into bits 3 and up of word 1 and the packed configuration into word 22;
        /// ModulKonfigIndex is not used.
        /// </summary>
        public override ushort[] GetPA(ushort ModulKonfigIndex)
        {
            ushort[] PA=GetPA();
            PA[1] = (ushort)(GetVersion() << 3);
            PA[T3_PA_KONFIGKOPIE] = GetModulKonfig()[0];

            return PA;
        }

        public G2DI(int id)
            : base("G2DI4", 6, id)
        {
            Nodes.Add(new LatchedDigitalEingang(Form1.res.GetString("eingang")+"1", 0, this, Color.Gold, Color.LightGray));
            Nodes.Add(new LatchedDigitalEingang(Form1.res.GetString("eingang")+"2", 1, this, Color.Gold, Color.LightGray));
            Nodes.Add(new LatchedDigitalEingang(Form1.res.GetString("eingang")+"3", 2, this, Color.Gold, Color.LightGray));
            Nodes.Add(new LatchedDigitalEingang(Form1.res.GetString("eingang")+"4", 3, this, Color.Gold, Color.LightGray));
            description = Form1.res.GetString("txt47").Replace("\\n","\n");
        }

        /// <summary>
        /// The class declares no fields of its own, so only the base constructor runs.
        /// </summary>
        public G2DI(SerializationInfo i, StreamingContext context)
            : base(i, context)
        {
        }

        //Konfigurationstabelle für Input-Baustein füllen in Reihenfolge vonn niederwertigen zu höherwertigen Bits
        public override ushort[] GetModulKonfig()
        {
            ushort[] konfig = base.GetModulKonfig();

            int k=0;
            // Walks from input 4 down so that input 1 ends in bits 0..1, and each value has to fit
            // in two bits or it spills into the next input. Example: settings 1, 0, 2, 3 for
            // inputs 1..4 give 3, 14, 56, 225 (0xE1).
            for (int i = 3; i >= 0; i--)
            {
                k <<= 2;
                k += (int)(Nodes[i] as LatchedDigitalEingang).eingangKonfiguration;
            }

            konfig[0] = (ushort)k;
            return konfig;
        }
        /// <summary>
        /// Initialisierung der in der Konfigtabelle gegebenen Werte
        /// </summary>
        /// <param name="konfig">Konfigtabelle</param>
        /// <param name="index">Index, ab wo die Konfigtabelle des Hardwaremoduls beginnt</param>
        /// <param name="dlTextIndex">(nicht verwendet)</param>
        public override bool InitKonfig(ushort[] konfig, int index, ushort[] dlTexte, int dlTextIndex)
        {
            int k;

            k = konfig[index];
            // Reads input 1 from bits 0..1 and shifts right, the reverse of GetModulKonfig; bits
            // above 7 are ignored.
            for (int i = 0; i <= 3; i++)
            {
                (Nodes[i] as LatchedDigitalEingang).eingangKonfiguration = (LatchedDigitalEingang.EingangsKonfigurationen)(k & 3);
                k >>= 2;
            }
            return true;
        }

        /// <summary>
        /// Terminal labels for inputs 0..3; other indices return null, while GetKlemmenBeschreibung
        /// returns an empty string for them.
        /// </summary>
        public override string GetKlemmenNamen(int WertIndex)
        {
            switch (WertIndex)
            {
                case 0: return "DI1 (1T1)";
                case 1: return "DI2 (2T1)";
                case 2: return "DI3 (3T1)";
                case 3: return "DI4 (4T1)";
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
                case 3: return Form1.res.GetString("txt300");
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
