/*
 * One ResourceManager for the Status string table, reached as Resources.Status and shared as
 * Texte.Status in the Rohdaten namespace, so both names read the same table.
 */
using System.Resources;

namespace EvtaVel.Datenlogger.Rohdaten.Properties
{
  //Resources (Zeichenkettentabelle Status in Resources.resx)-------------------------------------------
  internal class Resources
  {
    internal static readonly ResourceManager Status = new ResourceManager(typeof(Resources));
  }
}


namespace EvtaVel.Datenlogger.Rohdaten
{
  //Texte (dieselbe Zeichenkettentabelle)-------------------------------------------------------------
  internal static class Texte
  {
    internal static readonly ResourceManager Status = Properties.Resources.Status;
  }
}
