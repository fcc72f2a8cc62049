/*
 * Declares the callback shapes that hand back the result of one finished array transfer, or of a
 * whole job list together with its combined result.
 */
using System.Collections;

namespace EvtaVel.CpuComm
{
    partial class CPUKommunikation
    {
        #region async R/W
        public delegate void CPUKommCallBack(ushort[] array, CommERROR resultat, FeldTyp typ);
        public delegate void CPUKommCallBackJobs(ArrayList jobs, CommERROR resultat);
        #endregion
    }
}
