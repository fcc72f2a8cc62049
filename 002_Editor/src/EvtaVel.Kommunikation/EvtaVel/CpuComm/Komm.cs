/*
 * Handles all traffic with the CPU through a priority job queue served by one BackgroundWorker
 * thread. The Read, Write and DoJobs methods append CommInfo jobs to commInfos. KommThreadProc
 * picks the next job with GetNextComm and moves one block per pass over lowComm through
 * KommThreadProcRead or KommThreadProcWrite. A job stays queued until its result is set; then
 * Beenden removes it and reports it through ReportProgress, whose handler raises PercentCompleted
 * and the job's callback. The synchronous Get/Set wrappers queue a job and pump the UI loop until
 * its fDone flag is set. Higher-level helpers for run, stop, reset, project transfer and PIN build
 * on these wrappers, refresh Status and ask the user to retry through message boxes.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using EvtaVel.CpuComm;

namespace EvtaVel.CpuComm
{
    public partial class CPUKommunikation
    {
        /// <summary>
        /// Number of attempts for one block: a block read or write is tried at most this often
        /// before the job ends with the last error.
        /// </summary>
        private const int MaxVersuche = 3;

        /// <summary>
        /// Words per frame. The 4-byte header (type, length, two index bytes) takes 2 of them, so
        /// 24 data words remain for one block.
        /// </summary>
        public const int MAX_MESSAGE_WORDS = 26;
        public const int MAX_DATA_WORDS = MAX_MESSAGE_WORDS - 2;
        /// <summary>
        /// Queue limit: the Read/Write enqueue methods refuse a new job when this many entries are
        /// already pending.
        /// </summary>
        private const int MAX_JOBS = 10;

        /// <summary>
        /// Shared status object refreshed by Status.Aktualisiere(this); the Check, Run and Stop
        /// helpers read its flags after each refresh.
        /// </summary>
        public CPUStatus Status = new CPUStatus();
        public bool online;
        public bool bussy; //wird benutzt um im communic tracer die anzeige auszusetzen falls thread läuft !
        public bool CPUgefunden;
        /// <summary>
        /// While true, every Read/Write enqueue method refuses new jobs. Only the two-argument
        /// constructor clears it, so an instance made with the parameterless constructor queues no
        /// reads or writes.
        /// </summary>
        public bool KommunikationGesperrt = true;

        private System.ComponentModel.BackgroundWorker backgroundWorker;
        public string port;
        private byte[] rxPuffer = new byte[100];
        /// <summary>
        /// Frame buffer reused for every request the worker thread sends. 100 bytes hold the
        /// largest frame of 26 words (52 bytes).
        /// </summary>
        private byte[] txPuffer = new byte[100];
        /// <summary>
        /// Job queue shared by the UI thread (enqueue, Break, IsWorkingOn) and the worker thread
        /// (GetNextComm, Beenden). Every change to it is made under lock(commInfos).
        /// </summary>
        private volatile ArrayList commInfos = new ArrayList();
        /// <summary>
        /// Holds the latest result. It is set by the channel open, by the worker after each
        /// finished job and by the two receive handlers; SetProjekt shows it in its retry dialog.
        /// </summary>
        public CommERROR readError;
        /// <summary>
        ///   index brauchen wir temporär, um bei der Fehlerausgabe den ÜbertragungsIndex zu erhalten
        /// </summary>
        private int index;

        public UntersterLayer lowComm;
        public event Completed PercentCompleted;
        private KommunikationsArten privKommkanal;
        public volatile bool warteAufEmpfang;
        /// <summary>
        /// Result of the latest block attempt. The read and write loops share it, and it becomes
        /// the job result once the transfer ends or the retries run out.
        /// </summary>
        private CommERROR RE;
        /// <summary>
        /// Set after IsOnline has shown its offline warning once, so later calls stay silent until
        /// the link is seen online again.
        /// </summary>
        public bool fKeinKommMeldung;

        /// <summary>
        /// Assigning a channel closes the current link, then creates an RS232 or TCP/IP link and
        /// opens it on port, so port must be set first. online follows the result of that open.
        /// </summary>
        public KommunikationsArten kommunikationsKanal
        {
            get { return privKommkanal; }
            set
            {
                if (lowComm != null) lowComm.Close();
                privKommkanal = value;

                try
                {
                    // Modem creates nothing, and Keine has no case at all. In both cases lowComm
                    // keeps the previous, now closed link, and online is taken from whatever
                    // readError already holds.
                    switch (privKommkanal)
                    {
                        case KommunikationsArten.COM:
                            lowComm = new RS232Comm();
                            readError = lowComm.Open(port);
                            break;
                        case KommunikationsArten.TCPIP:
                            lowComm = new TCPIPComm();
                            readError = lowComm.Open(port);
                            break;
                        case KommunikationsArten.Modem:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // An exception from creating or opening the link leaves online false and is
                    // passed on to the caller.
                    online = false;
                    throw ex;
                }
                if (readError.errorState == CommERROR.ERRORs.OK) online = true;
                else online = false;
            }
        }

        /// <summary>
        ///  Konstruktor 
        /// </summary>
        public CPUKommunikation() { }
        /// <param name="ch"></param>
        /// <param name="cport">serial port name (z.B. COM1)</param>
        public CPUKommunikation(KommunikationsArten ch, string cport)
        {
            // port and the unlock must be in place before the channel assignment below, because
            // that assignment opens the link on this port.
            port = cport;
            KommunikationGesperrt = false;
            kommunikationsKanal = ch;

            // The worker runs KommThreadProc for the object's life. ProgressChanged carries each
            // job's progress and completion back to the thread that started the worker.
            backgroundWorker = new System.ComponentModel.BackgroundWorker();
            backgroundWorker.WorkerSupportsCancellation = backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(KommThreadProc);
            backgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
            backgroundWorker.RunWorkerAsync();
            // Pauses 10 ms, the value of MAX_JOBS, after starting the worker.
            Thread.Sleep(MAX_JOBS);
        }

        /// <summary>
        /// Receives every ReportProgress call, once per transferred block and once on completion.
        /// The job arrives in UserState, and its fDone flag decides between a progress update and
        /// the final notification.
        /// </summary>
        void backgroundWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            CommInfo ci = e.UserState as CommInfo;
            if (ci.fDone)
            {
                // A finished single job reports 101 percent as its completion mark. Job lists
                // raise no PercentCompleted here and get only their list callback.
                if (PercentCompleted != null && !ci.IsJobArray)
                {
                    ci.compinfo.percent = 101;
                    PercentCompleted(this, ci.compinfo);
                }
                // A job list always calls its list callback with the sub-job list. A single job
                // calls its callback only if one was given; the synchronous wrappers queue jobs
                // without a callback.
                if (ci.IsJobArray) ci.callBackFunktionJobs(ci.SubJobs, ci.resultat);
                else if (ci.callBackFunktion != null) ci.callBackFunktion(ci.array, ci.resultat, ci.typ);
                return;
            }
            else if (PercentCompleted != null) PercentCompleted(this, ci.compinfo);
        }
        /// <summary>
        /// Returns the new online state. Without a link it opens a COM link on the new port through
        /// kommunikationsKanal; otherwise the existing link changes its own port. Any exception
        /// gives false.
        /// </summary>
        public bool ChangePort(string Port)
        {
            try
            {
                port = Port;
                if (lowComm == null)
                {
                    kommunikationsKanal = KommunikationsArten.COM;
                }
                else
                    online = lowComm.ChangePort(Port);
            }
            catch { online = false; }
            return online;
        }

        public void Close()
        {
            // Ends every queued job first, so synchronous callers waiting on them return. It then
            // asks the worker to stop and unhooks its handlers; if closing the link throws, it
            // falls back to Dispose.
            Break();
            if (backgroundWorker != null)
            {
                backgroundWorker.CancelAsync();
                // Removing with a new delegate instance works because delegates compare equal by
                // target and method.
                backgroundWorker.DoWork -= new System.ComponentModel.DoWorkEventHandler(KommThreadProc);
                backgroundWorker.ProgressChanged -= new System.ComponentModel.ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
            }
            try
            {
                if (lowComm != null) lowComm.Close();
            }
            catch
            {
                try
                {
                    lowComm.Dispose();
                }
                catch { }
            }
        }
        public void Dispose()
        {
            // Runs Close, then also disposes the link.
            Close();
            if (lowComm != null) lowComm.Dispose();
        }
        public UntersterLayer GetLowComm()
        {
            return lowComm;
        }
        //Synchron-Schreib-Befehl
        public bool SetCPUArray(FeldTyp typ, ushort[] array, int timeout)
        {
            // Writes starting at CPU index 0.
            return SetCPUArray(typ, array, timeout, 0);
        }


        /// <summary>
        /// Liest synchron ein Array vom CPU
        /// </summary>
        /// <param name="typ"></param>
        /// <param name="array">Zu füllendes Array. Länge des Array's wird als Länge für die Datenanfrage benutzt!</param>
        /// <returns>Fehlercode</returns>
        public CommERROR GetCPUArray(FeldTyp typ, ref ushort[] array)
        {
            // Passes -1 as the timeout.
            return GetCPUArray(typ, ref array, -1);
        }

        /// <summary>
        /// Liest synchron ein Array vom CPU
        /// </summary>
        /// <param name="typ"></param>
        /// <param name="array">Zu füllendes Array. Länge des Array's wird als Länge für die Datenanfrage benutzt!</param>
        /// <param name="timeout">Timeout für die Datenübertragung</param>
        /// <returns>Fehlercode</returns>
        public CommERROR GetCPUArray(FeldTyp typ, ref ushort[] array, int timeout)
        {
            return GetCPUArray(typ, ref array, timeout, 0);
        }
        public CommERROR GetCPUArray(FeldTyp typ, ref ushort[] array, int timeout, int anfangsindex)
        {
            // Reads the whole array from CPU index anfangsindex, with output mode Alles and
            // priority 0.
            return GetCPUArray(typ, ref array, timeout, anfangsindex, CompletedInfo.Ausgabe.Alles, 0);
        }
        public CommERROR GetPartOfCPUArray(FeldTyp typ, ref ushort[] array, int timeout, int anfangsindex, int länge)
        {
            return GetPartOfCPUArray(typ, ref array, timeout, anfangsindex, länge, CompletedInfo.Ausgabe.Alles);
        }
        public CommERROR GetPartOfCPUArray(FeldTyp typ, ref ushort[] array, int timeout, int anfangsindex,
            int länge, CompletedInfo.Ausgabe amode)
        {
            // Passes anfangsindex twice, as the CPU start index and as the position in the
            // destination array. The words therefore land at the same index they have in the CPU.
            return GetPartOfCPUArray(typ, ref array, anfangsindex, timeout, anfangsindex, länge, amode);
        }
        /// <summary>
        /// Reads länge words from CPU index anfangsindex into array starting at ArrayAnfangsindex.
        /// The caller blocks while the UI message loop keeps running. It returns a Bussy error when
        /// the job can't be queued: queue full, a job of the same FeldTyp pending, or communication
        /// locked.
        /// </summary>
        public CommERROR GetPartOfCPUArray(FeldTyp typ, ref ushort[] array, int ArrayAnfangsindex, int timeout,
            int anfangsindex, int länge, CompletedInfo.Ausgabe amode)
        {
            CommInfo ci = ReadCPUArray(typ, anfangsindex, länge, timeout, amode, 0);
            if (ci == null) return new CommERROR(CommERROR.ERRORs.Bussy);
            // Application.DoEvents keeps the UI responsive and lets the worker's ProgressChanged
            // calls be delivered while waiting. fDone is set by Beenden on the worker thread.
            while (!ci.fDone)
            {
                Application.DoEvents();
                Thread.Sleep(1);
            }
            // When the destination is too short, the received data is cut to what fits. For
            // example, array length 10, ArrayAnfangsindex 8 and länge 5 keep 2 words. No room at
            // all returns null instead of an error object.
            if (array.Length < ArrayAnfangsindex + länge)
            {
                int möglicheLänge = array.Length - ArrayAnfangsindex;
                if (möglicheLänge > 0) ci.array = Helpers.ArraySubset(ci.array, 0, möglicheLänge);
                else return null;
            }
            ci.array.CopyTo(array, ArrayAnfangsindex);
            return ci.resultat;
        }
        public CommERROR GetCPUArray(FeldTyp typ, ref ushort[] array, int timeout, int anfangsindex,
            CompletedInfo.Ausgabe amode, int priorität)
        {
            // The array's length sets how many words are requested, so callers size the array to
            // the count they want.
            CommInfo ci = ReadCPUArray(typ, anfangsindex, array.Length, timeout, amode, priorität);
            if (ci == null) return new CommERROR(CommERROR.ERRORs.Bussy);
            while (!ci.fDone)
            {
                Application.DoEvents();
                Thread.Sleep(1);
            }
            // ci.array has exactly array.Length words, so the copy fills the whole caller array.
            // Words never received stay 0.
            ci.array.CopyTo(array, 0);
            return ci.resultat;
        }

        /// <summary>
        /// Schreibt synchron ein Array zum CPU
        /// </summary>
        /// <param name="typ">Typ: Merker, Fehlerspeicher, Konstanten,...</param>
        /// <param name="array">zu schreibendes Array</param>
        /// <param name="timeout">max. Dauer des Sendens in ms</param>
        /// <returns></returns>
        public bool SetCPUArray(FeldTyp typ, ushort[] array, int timeout, int anfangsindex)
        {
            return SetCPUArray(typ, array, timeout, anfangsindex, CompletedInfo.Ausgabe.Alles, 0);
        }
        public bool SetCPUArray(FeldTyp typ, ushort[] array, int timeout, int anfangsindex,
            CompletedInfo.Ausgabe amode, int priorität)
        {
            // Queues a write of the whole array and waits like GetCPUArray. Returns true only for
            // an OK result, and false when the job couldn't be queued.
            CommInfo ci = WriteCPUArray(typ, array, anfangsindex, array.Length, timeout,
                amode, priorität);
            if (ci == null) return false;
            while (!ci.fDone)
            {
                Application.DoEvents();
                Thread.Sleep(1);
            }
            return ci.resultat.errorState == CommERROR.ERRORs.OK;
        }
        #region Asyncron-R/W
        /// <summary>
        /// Chooses the job the worker serves next. The highest-priority entry (the first one on
        /// ties) replaces the previous job only if its priority is strictly higher; otherwise the
        /// previous job continues. For example, a priority-0 read in progress keeps running when
        /// another priority-0 job is queued, but after its current block it yields to a priority-2
        /// status read.
        /// </summary>
        private CommInfo GetNextComm(CommInfo LastCommInfo)
        {
            lock (commInfos)
            {
                int lastPrio = -1, i, maxIndex;
                CommInfo ci;
                if (commInfos.Count == 0) return null;
                // With no previous job, lastPrio stays -1, so the top entry is taken only when its
                // priority is 0 or more.
                if (LastCommInfo != null) lastPrio = LastCommInfo.priorität;
                maxIndex = -1;
                for (i = 0; i < commInfos.Count; i++)
                    if (commInfos[i] != null && (maxIndex < 0 ||
                        ((CommInfo)commInfos[i]).priorität > ((CommInfo)commInfos[maxIndex]).priorität)) maxIndex = i;
                if (lastPrio < ((CommInfo)commInfos[maxIndex]).priorität)
                {
                    ci = (CommInfo)commInfos[maxIndex];
                    // A job list hands out its first sub-job that has no result yet. When every
                    // sub-job has a result, the list is ended and nothing is returned on this
                    // pass.
                    if (!ci.IsJobArray) return ci;
                    foreach (CommInfo job in ci.SubJobs)
                        if (job.resultat == null) return job;
                    ci.Beenden(commInfos, backgroundWorker);
                    return null;
                }
                else if (LastCommInfo != null) return LastCommInfo;
            }
            return null;
        }

        /// <summary>
        /// Asynchronous read: queues the job and returns at once, and the callback later runs from
        /// backgroundWorker_ProgressChanged. Returns false when MAX_JOBS entries are queued, a job
        /// of the same FeldTyp is pending, or communication is locked.
        /// </summary>
        public bool ReadCPUArray(FeldTyp typ, int anfangsindex, int length, int timeout, CompletedInfo.Ausgabe ausgabeMode,
            CPUKommCallBack callBack, int priorität)
        {
            if ((commInfos.Count < MAX_JOBS) && !IsWorkingOn(typ) && !KommunikationGesperrt)
            {
                int maxDataPorDataBlock = -1;
                // Merker replies are limited to MAX_DATA_WORDS words per block. Other types take
                // as many words as the reply length allows.
                if (typ == FeldTyp.Merker) maxDataPorDataBlock = (MAX_DATA_WORDS);

                lock (commInfos) commInfos.Add(new CommInfo(typ, anfangsindex, length, timeout,
                    callBack, ausgabeMode, priorität, maxDataPorDataBlock));
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Makes the same checks as the callback overload but returns the queued job, so a
        /// synchronous caller can wait on its fDone flag. null means the job was refused.
        /// </summary>
        public CommInfo ReadCPUArray(FeldTyp typ, int anfangsindex, int length, int timeout, CompletedInfo.Ausgabe ausgabeMode,
            int priorität)
        {
            if ((commInfos.Count < MAX_JOBS) && !IsWorkingOn(typ) && !KommunikationGesperrt)
            {
                int maxDataPorDataBlock = -1;
                if (typ == FeldTyp.Merker) maxDataPorDataBlock = (MAX_DATA_WORDS);

                CommInfo t = new CommInfo(typ, anfangsindex, length, timeout,
                    null, ausgabeMode, priorität, maxDataPorDataBlock);
                lock (commInfos) commInfos.Add(t); return t;
            }
            else
                return null;
        }
        /// <returns>return false wenn Kommunikation busy</returns>
        public bool WriteCPUArray(FeldTyp typ, ushort[] array, int anfangsindex, int length, int timeout,
            CompletedInfo.Ausgabe ausgabeMode, CPUKommCallBack callBack, int priorität)
        {
            // Queues an asynchronous write. The job works on its own copy of array, so the caller
            // may reuse its array afterwards.
            if ((commInfos.Count < MAX_JOBS) && !IsWorkingOn(typ) && !KommunikationGesperrt)
            {
                lock (commInfos) commInfos.Add(new CommInfo(typ, array, anfangsindex, length, timeout,
                    callBack, ausgabeMode, priorität));
                return true;
            }
            else
                return false;
        }
        public CommInfo WriteCPUArray(FeldTyp typ, ushort[] array, int anfangsindex, int length, int timeout,
           CompletedInfo.Ausgabe ausgabeMode, int priorität)
        {
            // Returns the queued job for the synchronous SetCPUArray, or null when refused.
            if ((commInfos.Count < MAX_JOBS) && !IsWorkingOn(typ) && !KommunikationGesperrt)
            {
                CommInfo ci = new CommInfo(typ, array, anfangsindex, length, timeout,
                    null, ausgabeMode, priorität);
                lock (commInfos) commInfos.Add(ci);
                return ci;
            }
            else
                return null;
        }
        /// <summary>
        /// Queues a list of prepared CommInfo jobs as one entry, served sub-job by sub-job at one
        /// priority. Unlike the single-job methods it checks neither queue size, pending types nor
        /// the lock.
        /// </summary>
        public void DoJobs(ArrayList jobs, CPUKommCallBackJobs callBack,
            CompletedInfo.Ausgabe ausgabeMode, int priorität)
        {
            lock (commInfos) commInfos.Add(new CommInfo(jobs, callBack, ausgabeMode, priorität));
        }

        /// <summary>
        /// Checks only top-level queue entries, so sub-jobs of a job list don't block their
        /// FeldTyp, and a job list itself counts as Leer0. An exception during the scan yields
        /// false.
        /// </summary>
        public bool IsWorkingOn(FeldTyp typ)
        {
            try
            {
                lock (commInfos) foreach (CommInfo ci in commInfos)
                    if (typ == ci.typ) return true;
            }
            catch { }
            return false;
        }
        /// <summary>
        /// One queued transfer: request parameters, the word buffer to fill or send, the running
        /// absolute CPU index and the result. A job-list entry holds SubJobs and a list callback
        /// instead.
        /// </summary>
        public class CommInfo
        {
            protected internal FeldTyp typ;
            protected internal bool fWrite;
            protected internal int anfangsindex;
            protected internal int length;
            protected internal int timeout;
            protected internal CompletedInfo.Ausgabe ausgabeMode;
            protected internal CPUKommCallBack callBackFunktion;
            protected internal CPUKommCallBackJobs callBackFunktionJobs;
            protected internal int priorität;
            protected internal ArrayList SubJobs;

            protected internal ushort[] array;
            /// <summary>
            /// Next CPU index to transfer. It starts at anfangsindex and grows by each block's word
            /// count.
            /// </summary>
            protected internal int index;
            /// <summary>
            /// Stays null while the transfer runs; once it is set, the worker ends the job.
            /// </summary>
            protected internal CommERROR resultat;
            /// <summary>
            /// Set by Beenden and polled by the synchronous wrappers.
            /// </summary>
            protected internal bool fDone;

            protected internal bool IsJobArray = false;
            protected internal bool IsJobArrayPart = false;
            protected internal CommInfo ParentJob;
            protected internal CompletedInfo compinfo;
            /// <summary>
            /// Cap on the data words taken from one reply; -1 means no cap.
            /// </summary>
            protected internal int MaxMessageDataLen = -1;

            /// <summary>
            /// Builds a job list. Every sub-job takes the list's priority and output mode, is
            /// linked back through ParentJob and gets a fresh CompletedInfo; the list itself is a
            /// dummy Leer0 read of length 0.
            /// </summary>
            protected internal CommInfo(ArrayList Jobs, CPUKommCallBackJobs callBack,
                CompletedInfo.Ausgabe ausgabeMode, int priorität)
            {
                callBackFunktionJobs = callBack;
                this.priorität = priorität;
                SubJobs = Jobs;
                IsJobArray = true;
                foreach (CommInfo job in Jobs)
                {
                    job.priorität = priorität;
                    job.ausgabeMode = ausgabeMode;
                    job.IsJobArrayPart = true;
                    job.ParentJob = this;
                    job.compinfo = new CompletedInfo(job.typ, 0, ausgabeMode);
                }
                typ = FeldTyp.Leer0;
                fWrite = false;
                index = anfangsindex = 0;
                length = 0;
                timeout = 0;
                this.ausgabeMode = ausgabeMode;
            }
            /// <summary>
            /// Chains with MaxMessageDataBlock -1 to the constructor that sets no compinfo.
            /// </summary>
            protected internal CommInfo(FeldTyp typ, int anfangsindex, int length, int timeout)
                : this(typ, anfangsindex, length, timeout, -1)
            { }
            protected internal CommInfo(FeldTyp typ, int anfangsindex, int length, int timeout,
                CPUKommCallBack callBack, CompletedInfo.Ausgabe ausgabeMode, int priorität)
                : this(typ, anfangsindex, length, timeout, callBack, ausgabeMode, priorität, -1) { }
            /// <summary>
            /// Read job: allocates a target buffer of length words and a CompletedInfo starting at
            /// 0 percent.
            /// </summary>
            protected internal CommInfo(FeldTyp typ, int anfangsindex, int length, int timeout,
                CPUKommCallBack callBack, CompletedInfo.Ausgabe ausgabeMode, int priorität,
                int MaxMessageDataBlock)
            {
                this.typ = typ;
                index = this.anfangsindex = anfangsindex;
                this.length = length;
                this.timeout = timeout;
                this.ausgabeMode = ausgabeMode;
                this.callBackFunktion = callBack;
                this.priorität = priorität;
                array = new ushort[length];
                compinfo = new CompletedInfo(typ, 0, ausgabeMode);
                this.MaxMessageDataLen = MaxMessageDataBlock;
            }
            protected internal CommInfo(FeldTyp typ, int anfangsindex, int length, int timeout,
                int MaxMessageDataBlock)
            {
                this.typ = typ;
                fWrite = false;
                index = this.anfangsindex = anfangsindex;
                this.length = length;
                this.timeout = timeout;
                array = new ushort[length];
                this.MaxMessageDataLen = MaxMessageDataBlock;
            }
            /// <summary>
            /// Write job that works on its own copy of Array.
            /// </summary>
            protected internal CommInfo(FeldTyp typ, ushort[] Array, int anfangsindex, int length, int timeout)
            {
                this.typ = typ;
                fWrite = true;
                index = this.anfangsindex = anfangsindex;
                this.length = length;
                this.timeout = timeout;
                array = (ushort[])Array.Clone();
                // For Firmware, the low byte of the first word selects the progress text. 0x80 and
                // 0x81 each have a resource text; any other value is appended to the bank label,
                // so 0x05 gives BankNr.:5.
                if (typ == FeldTyp.Firmware)
                {
                    compinfo.ZusatzText = "BankNr.:";
                    int bank = array[0] & 0x00FF;
                    switch (bank)
                    {

                        case 0x80:
                            compinfo.ZusatzText = Form1.res.GetString("txt170");
                            break;
                        case 0x81:
                            compinfo.ZusatzText = Form1.res.GetString("txt171");
                            break;
                        default:
                            compinfo.ZusatzText += (array[0] & 0x00FF).ToString();
                            break;
                    }
                }
            }
            /// <summary>
            /// Chains to the read constructor for the common fields and compinfo. It then replaces
            /// the freshly allocated buffer with a copy of Array and marks the job as a write.
            /// </summary>
            protected internal CommInfo(FeldTyp typ, ushort[] Array, int anfangsindex, int length, int timeout,
                CPUKommCallBack callBack, CompletedInfo.Ausgabe ausgabeMode, int priorität)
                : this(typ, anfangsindex, length, timeout, callBack, ausgabeMode, priorität)
            {
                fWrite = true;
                array = (ushort[])Array.Clone();
                if (typ == FeldTyp.Firmware)
                {
                    compinfo.ZusatzText = "BankNr.:";
                    int bank = array[0] & 0x00FF;
                    switch (bank)
                    {
                        
                        case 0x80:
                            compinfo.ZusatzText = Form1.res.GetString("txt170");
                            break;
                        case 0x81:
                            compinfo.ZusatzText = Form1.res.GetString("txt171");
                            break;
                        default:
                            compinfo.ZusatzText += (array[0] & 0x00FF).ToString();
                            break;
                    }
                }
            }
            /// <summary>
            /// Ends a job. A single job is removed, marked done and reported, and gets a Bussy
            /// result if it has none, as happens after Break. Every caller here holds the commInfos
            /// lock.
            /// </summary>
            protected internal void Beenden(ArrayList CommInfos, System.ComponentModel.BackgroundWorker bckgndWorker)
            {
                // For a sub-job, the parent takes this result and is marked done at once. If the
                // result is OK and some sibling has no result yet, the parent stays queued.
                // Otherwise any failed sibling's result becomes the parent's, and the parent is
                // removed and reported.
                if (IsJobArrayPart)
                {
                    ParentJob.resultat = resultat;
                    ParentJob.fDone = fDone = true;
                    if (resultat.errorState == CommERROR.ERRORs.OK)
                    {
                        foreach (CommInfo ci in ParentJob.SubJobs)
                        {
                            if (ci.resultat == null) return; //noch nicht alle fertig
                            else if (ci.resultat.errorState != CommERROR.ERRORs.OK)
                                ParentJob.resultat = ci.resultat;
                        }
                    }
                    CommInfos.Remove(ParentJob);
                    // An exception from ReportProgress is swallowed, so the removal still stands.
                    try
                    {
                        bckgndWorker.ReportProgress(0, ParentJob);
                    }
                    catch { }
                }
                else
                {
                    if (resultat == null) resultat = new CommERROR(CommERROR.ERRORs.Bussy);
                    CommInfos.Remove(this);
                    fDone = true;
                    try
                    {
                        bckgndWorker.ReportProgress(0, this);
                    }
                    catch { }
                }
            }
        }
        #endregion

        /// <summary>
        /// Cancels only the first queued job of that type. The job is removed before Beenden, which
        /// then ends it with Bussy if it had no result. Returning right after the removal keeps the
        /// foreach from going on over the changed list.
        /// </summary>
        public bool Break(FeldTyp typ)
        {
            lock (commInfos)
            {
                foreach (CommInfo ci in commInfos)
                    if (typ == ci.typ)
                    {
                        commInfos.Remove(ci);
                        ci.Beenden(commInfos, backgroundWorker);
                        return true;
                    }
            }
            return false;
        }
        /// <summary>
        /// Ends every queued job, and waiting synchronous callers get Bussy. Each Beenden call
        /// removes the entry at index 0, which lets the loop end.
        /// </summary>
        public void Break()
        {
            lock (commInfos)
            {
                while (commInfos.Count > 0) (commInfos[0] as CommInfo).Beenden(commInfos, backgroundWorker);
                commInfos.Clear();
            }
        }
        /// <summary>
        /// Worker loop: each pass serves one block of the chosen job. A job without a result stays
        /// in lastJob, so GetNextComm can continue it or preempt it with a higher-priority job. Any
        /// exception drops lastJob, and the loop goes on with that job still queued.
        /// </summary>
        private void KommThreadProc(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            CommInfo lastJob = null;
            //sicherheitshalber in try-catch gesetzt, weil beim Clientinterface 
            // de.CommInfo gelöscht wird und somit Fehler auslöst
            while (true)
            {
                try
                {
                    // CancelAsync from Close is seen here at the top of a pass; a block already in
                    // progress finishes first.
                    if (backgroundWorker.CancellationPending) return;
                    lastJob = GetNextComm(lastJob);
                    if (lastJob == null) Thread.Sleep(1);//damit nicht grundlos CPU-Kapazität aufgebraucht wird
                    if (e.Cancel) return;
                    if (lastJob != null)
                    {
                        // Resets the receive side of the link before each block's request is sent.
                        lowComm.ResetRXD();

                        bussy = true;
                        if (lastJob.fWrite) KommThreadProcWrite(lastJob);
                        else KommThreadProcRead(ref lastJob);
                        bussy = false;

                        if (e.Cancel) return;

                        if (lastJob.resultat != null)
                        {
                            // readError keeps the last finished job's result; SetProjekt shows it
                            // in its retry dialog.
                            readError = lastJob.resultat;
                            lock (commInfos) lastJob.Beenden(commInfos, backgroundWorker);
                            lastJob = null;
                        }
                    }
                }
                catch
                {
                    lastJob = null;
                }
            }
        }
        /// <summary>
        /// Moves one block: sends a read request for ci.index and stores the reply's words at the
        /// index the reply names, retrying up to MaxVersuche times on error. It returns after one
        /// good block; ci.resultat stays null until the whole range is read, so the worker calls
        /// again for the next block.
        /// </summary>
        private void KommThreadProcRead(ref CommInfo ci)
        {
            int CommError = 0;
            index = ci.index;
            RE = new CommERROR(CommERROR.ERRORs.Bussy);
            do
            {
                // Request frame: type code, length 2 (header only), then ci.index low byte and
                // high byte.
                txPuffer[0] = (byte)ci.typ;
                txPuffer[1] = 2;
                txPuffer[2] = (byte)ci.index;
                txPuffer[3] = (byte)(ci.index >> 8);
                try
                {
                    if (!lowComm.SendRecMessage(txPuffer, ci.timeout)) RE = new CommERROR(CommERROR.ERRORs.TimeOut, txPuffer, lowComm.Buffer);
                    else RE = CRC.FehlerPrüfen(lowComm.Buffer, ci.index);
                }
                catch (Exception ex)
                {
                    Dbg.WriteLine("KommThreadProcRead() catch.\n" + ex.Message);
                    ci.resultat = new CommERROR(CommERROR.ERRORs.LowLevel, txPuffer, lowComm.Buffer);
                    break;
                }
                if (RE.errorState == CommERROR.ERRORs.OK)
                {
                    // The reply names the index it answers and how many words it carries. An index
                    // before the start or beyond the buffer end ends the job with LängeFalsch.
                    int getIndex = CRC.GetIndex(lowComm.Buffer);
                    int len = CRC.GetDataLength(lowComm.Buffer);
                    if (getIndex < ci.anfangsindex || getIndex - ci.anfangsindex > ci.array.Length)
                    {
                        ci.resultat = new CommERROR(CommERROR.ERRORs.LängeFalsch, txPuffer, lowComm.Buffer);
                        break;
                    }
                    // len is clamped to the reply buffer's room after its 4 header bytes, to the
                    // job length, to the space left in ci.array and to MaxMessageDataLen. For
                    // example, a 50-word array from index 0 with a reply at index 48 carrying 24
                    // words has room for 2, so 2 words are stored.
                    if (len > (lowComm.Buffer.Length - 4) / 2) len = (lowComm.Buffer.Length - 4) / 2;
                    if (len > ci.length) len = ci.length;
                    if (len > ci.array.Length - (getIndex - ci.anfangsindex)) len = ci.array.Length - (getIndex - ci.anfangsindex);
                    if ((ci.MaxMessageDataLen > 0) && (len > ci.MaxMessageDataLen)) len = ci.MaxMessageDataLen;
                    if (len < 0) { ci.resultat = new CommERROR(CommERROR.ERRORs.LängeFalsch, txPuffer, lowComm.Buffer); break; }
                    // Each word arrives low byte first, starting at byte 4.
                    for (int i = 0; i < len; i++)
                        ci.array[getIndex - ci.anfangsindex + i] = (ushort)(lowComm.Buffer[2 * i + 4] + (lowComm.Buffer[2 * i + 5] << 8));

                    ci.index += len;
                    CommError = 0;

                    // Percentage of words done, where Math.Max avoids a division by zero for an
                    // empty request. For example, 24 of 50 words gives 48.
                    ci.compinfo.percent = 100 * (ci.index - ci.anfangsindex) / Math.Max(ci.length, 1);
                    backgroundWorker.ReportProgress(101, ci);

                    CPUgefunden = true;
                }
                else
                {
                    Thread.Sleep(4);//warte, bis auch noch kurz verspätete antwort angekommen ist
                    lowComm.ResetRXD();
                    CommError++;
                }
            }
            while ((RE.errorState != CommERROR.ERRORs.OK) && ci.resultat == null && CommError < MaxVersuche);
            // The job is complete once ci.index reaches both the end of the requested range and
            // the buffer length; the last block's OK result then becomes the job result. With
            // anfangsindex 0 both bounds are equal, e.g. 50.
            if (ci.resultat == null && ci.index >= ci.anfangsindex + ci.length && ci.index >= ci.array.Length) ci.resultat = RE;
            // After three failed attempts the last error ends the job.
            if (CommError >= 3) ci.resultat = RE;
        }

        /// <summary>
        /// Sends one block of up to MAX_DATA_WORDS words from ci.index, retrying the same frame up
        /// to MaxVersuche times. Like the read, it returns after one good block, and the worker
        /// calls again until the whole array is sent.
        /// </summary>
        private void KommThreadProcWrite(CommInfo ci)
        {
            int CommError = 0;
            index = ci.index;
            int len;
            // Block size is the number of words still unsent, capped at 24; for example, 50 words
            // go out in blocks of 24, 24 and 2. MaxMessageDataLen stays -1 for write jobs built by
            // the shown constructors.
            if (ci.array.GetLength(0) - ci.index + ci.anfangsindex < MAX_DATA_WORDS) len = ci.array.GetLength(0) - ci.index + ci.anfangsindex;
            else len = MAX_DATA_WORDS;
            if ((ci.MaxMessageDataLen > 0) && (len > ci.MaxMessageDataLen)) len = ci.MaxMessageDataLen;
            do
            {
                // Write frames carry the type code with bit 0x80 set, so type codes must stay
                // below 0x80. Byte 1 holds the data words plus the 2 header words.
                txPuffer[0] = (byte)((byte)(ci.typ) | 0x80);
                txPuffer[1] = (byte)(len + 2);
                txPuffer[2] = (byte)ci.index;
                txPuffer[3] = (byte)(ci.index >> 8);
                for (int i = 0; i < len; i++)
                {
                    // Data words go out low byte first, starting at byte 4.
                    txPuffer[4 + 2 * i] = Helpers.Low(ci.array[ci.index - ci.anfangsindex + i]);
                    txPuffer[5 + 2 * i] = Helpers.High(ci.array[ci.index - ci.anfangsindex + i]);
                }
                try
                {
                    bool ssr;
                    // The two flash types pass ci.timeout to SendRecMessage a second time.
                    if ((ci.typ == FeldTyp.FlashenExtern) || (ci.typ == FeldTyp.FlashenInternReset))
                    {
                        ssr = lowComm.SendRecMessage(txPuffer, ci.timeout, ci.timeout);
                    }
                    else
                    {
                        ssr = lowComm.SendRecMessage(txPuffer, ci.timeout);
                    }
                    if (!ssr) RE = new CommERROR(CommERROR.ERRORs.TimeOut, txPuffer, lowComm.Buffer);
                    else RE = CRC.FehlerPrüfen(lowComm.Buffer, ci.index);
                }
                catch (Exception ex)
                {
                    Dbg.WriteLine("KommThreadProcWrite() catch.\n" + ex.Message);
                    ci.resultat = new CommERROR(CommERROR.ERRORs.LowLevel, txPuffer, lowComm.Buffer);
                    break;
                }
                if (RE.errorState == CommERROR.ERRORs.OK)
                {
                    // Moves the index on by the data length taken from the frame just sent.
                    ci.index += CRC.GetDataLength(txPuffer);
                    CommError = 0;

                    // Write progress is measured against the array length; for example, 24 of 50
                    // words gives 48.
                    ci.compinfo.percent = 100 * (ci.index - ci.anfangsindex) / Math.Max(ci.array.GetLength(0), 1);
                    backgroundWorker.ReportProgress(101, ci);

                    CPUgefunden = true;
                }
                else
                {
                    Thread.Sleep(1);
                    lowComm.ResetRXD();
                    CommError++;
                }
            }
            while ((RE.errorState != CommERROR.ERRORs.OK) && ci.resultat == null && CommError < MaxVersuche);
            if (ci.resultat == null && ci.index >= ci.anfangsindex + ci.length && ci.index >= ci.array.Length) ci.resultat = RE;
            if (CommError >= 3) ci.resultat = RE;
        }

        public bool FlashBefehl(uint RamFlash, ulong Zeitstempel)
        {
            // Three-word flash command: RamFlash in word 0, then the low 32 bits of Zeitstempel
            // split into words 1 and 2 by Helpers.ToWordArray, sent with a 30 s time-out.
            ushort[] dataOut = new ushort[3];
            dataOut[0] = (ushort)RamFlash;
            Helpers.ToWordArray((uint)Zeitstempel, false).CopyTo(dataOut, 1);
            bool erfolg = SetCPUArray(FeldTyp.FlashenExtern, dataOut, 30000);
            return erfolg;
        }
        private void OnAntwortTimeOut(object sender)
        {
            // Time-out handler: records a TimeOut error, resets the receive side and clears
            // warteAufEmpfang.
            readError = new CommERROR(CommERROR.ERRORs.TimeOut, RS232Comm.txDebug, (byte[])null);
            lowComm.ResetRXD();
            warteAufEmpfang = false;
        }
        private void OnAntwortEmpfangen(object sender, ReceivedInfo info)
        {
            // Answer handler: checks the frame against the index the worker last stored in the
            // index field, keeps the buffer and clears warteAufEmpfang. A bad frame also resets
            // the receive side.
            readError = CRC.FehlerPrüfen(info.Buffer, index);
            rxPuffer = info.Buffer;
            warteAufEmpfang = false;
            if (readError.errorState != CommERROR.ERRORs.OK) lowComm.ResetRXD();
        }

        #region read odt
        /// <summary>
        /// Progress data sent with PercentCompleted: percent runs from 0 to 100 during a transfer,
        /// and 101 marks completion.
        /// </summary>
        public class CompletedInfo : EventArgs
        {
            public enum Ausgabe
            {
                Still = 0,
                ProgressBar = 1,
                Alles = 2//dies beinhaltet "ProgressBar" !!
            }
            public Ausgabe ausgabe;
            public FeldTyp feldTyp;
            public int percent;
            /// <summary>
            /// Filled from the bank number for Firmware writes.
            /// </summary>
            public string ZusatzText = "";
            public CompletedInfo(FeldTyp typ, int procent)
                : this(typ, procent, Ausgabe.Alles)
            { }
            public CompletedInfo(FeldTyp typ, int procent, Ausgabe amode)
            {
                this.feldTyp = typ;
                this.percent = procent;
                this.ausgabe = amode;
            }
            public CompletedInfo(FeldTyp i, int procent, string zusatzText)
                : this(i, procent)
            {
                ZusatzText = zusatzText;
            }
        }
        /// <summary>
        /// Area codes. The value is sent as the first frame byte, so for writes it must fit in
        /// seven bits; Leer0 marks job-list entries.
        /// </summary>
        public enum FeldTyp
        {
            Leer0,
            PINCode,
            CPUBefehl,      //  Für Reset starten-Stop
            DatumZeit,
            Konfiguration,
            Programm,
            Merker,
            PA,
            Konstanten,     //  auch externe Konstanten 'K###'
            FehlerInfo,
            ForceArray,
            Reserviert1,    //  keinesfalls verwenden!
            FlashenExtern,
            FlashenInternReset,
            BenötigteModule,
            PAModule,
            DLTexte,
            Status,
            MMCTabelle,
            ReservePresentation,
            Firmware,
            TestModSet,     //  CPU-Test für Diagnose-Befehl
            TestArray,      //  CPU-Test für Diagnose-Befehl
            SerienNr,
            ProjektID,
            Timerwerte = 27,
            UNBEKANT = 99
        }

        public delegate void Completed(object sender, CompletedInfo info);

        /// <summary>
        /// Maps an area to its resource display text. Timerwerte has a fixed text, and every area
        /// without a case gives an empty string.
        /// </summary>
        public static string GetString(FeldTyp feldTyp)
        {
            switch (feldTyp)
            {
                case FeldTyp.BenötigteModule:
                    return Form1.res.GetString("txtBenoetigteModule");
                case FeldTyp.DatumZeit:
                    return Form1.res.GetString("txtDatumZeit");
                case FeldTyp.DLTexte:
                    return Form1.res.GetString("txtDLTexte");
                case FeldTyp.Firmware:
                    return Form1.res.GetString("txtFirmware");
                case FeldTyp.FlashenExtern:
                    return Form1.res.GetString("txtFlashenExtern");
                case FeldTyp.FlashenInternReset:
                    return Form1.res.GetString("txtFlashenIntern");
                case FeldTyp.ForceArray:
                    return Form1.res.GetString("txtForce");
                case FeldTyp.Konfiguration:
                    return Form1.res.GetString("txtKonfig");
                case FeldTyp.Konstanten:
                    return Form1.res.GetString("txtKonstanten");
                case FeldTyp.Merker:
                    return Form1.res.GetString("txtMerker");
                case FeldTyp.MMCTabelle:
                    return Form1.res.GetString("txtMMCTab");
                case FeldTyp.PA:
                    return Form1.res.GetString("txtPA");
                case FeldTyp.PAModule:
                    return Form1.res.GetString("txtPAModule");
                case FeldTyp.PINCode:
                    return Form1.res.GetString("txtPIN");
                case FeldTyp.Programm:
                    return Form1.res.GetString("txtProgramm");
                case FeldTyp.ProjektID:
                    return Form1.res.GetString("txtProjektID");
                case FeldTyp.Status:
                    return Form1.res.GetString("txtStatus");
                case FeldTyp.Timerwerte:
                    return "Timer";
                default:
                    return "";
            }
        }
        #endregion


        #region Sonstige
        /// <summary>
        /// Only COM and TCPIP open a link in the kommunikationsKanal setter.
        /// </summary>
        public enum KommunikationsArten
		{
			COM=0,
			TCPIP=1,
			Modem=2,
			Keine=3,
		}
        public ushort[] GetCPUStatus()
        {
            // Reads four status words at priority 2, so the read preempts lower-priority jobs
            // between their blocks; returns null on any failure.
            ushort[] data = new ushort[4];
            if (GetCPUArray(CPUKommunikation.FeldTyp.Status, ref data, 300, 0,
                CPUKommunikation.CompletedInfo.Ausgabe.ProgressBar, 2).errorState == CommERROR.ERRORs.OK) return data;
            return null;
        }
        public ushort[] GetCPUFehlerInfo()
        {
            // Same as GetCPUStatus, but reads six error-info words.
            ushort[] data = new ushort[6];
            if (GetCPUArray(CPUKommunikation.FeldTyp.FehlerInfo, ref data, 300, 0,
                CPUKommunikation.CompletedInfo.Ausgabe.ProgressBar, 2).errorState == CommERROR.ERRORs.OK) return data;
            return null;
        }
        /// <summary>
        /// Returns the online flag. The offline warning appears only on the first call after the
        /// link goes offline; fKeinKommMeldung suppresses repeats until online is seen again.
        /// </summary>
        public bool IsOnline()
        {
            if (!online)
            {
                if (!fKeinKommMeldung)
                {
                    MessageBox.Show(Form1.form, Form1.res.GetString("txt129"), Form1.res.GetString("txt128"),
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                fKeinKommMeldung = true;
            }
            else
            {
                fKeinKommMeldung = false;
            }
            return online;
        }
        /// <returns>true=erfolg, false= Run konnte nicht gesetzt werden</returns>
        public bool RunCPU()
        {
            // Checks connection, PIN and remote mode, then writes command word 1 and confirms Run
            // with status refreshes after 100 ms and again after another 100 ms. A failed write
            // returns false, a CPU error ends with false, and otherwise the user may retry.
            if (!IsOnline()) return false;
            // Cancels any queued CPU command first, because a pending job of the same FeldTyp
            // would make the new write be refused.
            Break(FeldTyp.CPUBefehl);
            Status.KeineVerbindung = false;
            ushort[] dataOut = new ushort[1];
            do
            {
                Status.Aktualisiere(this);
                if (Status.PINCodeFehlt) return false;
                if (Status.KeineVerbindung) return false;
                if (!CheckAuto(Status)) return false;
                dataOut[0] = 1;
                if (SetCPUArray(CPUKommunikation.FeldTyp.CPUBefehl, dataOut, -1, 0, CompletedInfo.Ausgabe.ProgressBar, 2))
                {
                    Thread.Sleep(100);
                    if (Status.Aktualisiere(this).Run) return true;
                }
                else return false;
                Thread.Sleep(100);
                if (Status.Aktualisiere(this).Run) return true;
                if (Status.Error) return false;
            }
            while (MessageBox.Show(Form1.form, Form1.res.GetString("txt12").Replace("\\n", "\n"), Form1.res.GetString("NameDerAnwendung"), MessageBoxButtons.RetryCancel, MessageBoxIcon.Question) != DialogResult.Cancel);
            return false;
        }
        /// <returns>false, wenn CPU auf Run bleibt oder eine Kommunikation nicht funktioniert</returns>
        public bool StopCPU()
        {
            // Writes command word 2 and then refreshes the status up to 20 times until Run clears.
            // Unlike RunCPU, a failed write leads to the retry dialog instead of returning.
            if (!IsOnline()) return false;
            Status.KeineVerbindung = false;
            ushort[] dataOut = new ushort[1];
            do
            {
                Status.Aktualisiere(this);
                if (Status.KeineVerbindung) return false;
                if (!CheckAuto(Status)) return false;
                if (Status.PINCodeFehlt) return false;
                dataOut[0] = 2;
                if (SetCPUArray(CPUKommunikation.FeldTyp.CPUBefehl, dataOut, -1, 0, CompletedInfo.Ausgabe.ProgressBar, 2))
                {
                    Thread.Sleep(100);
                    for (int i = 0; i < 20; i++)
                        if (!Status.Aktualisiere(this).Run) return true;
                }
            }
            while (MessageBox.Show(Form1.form, Form1.res.GetString("txt13").Replace("\\n", "\n"), Form1.res.GetString("NameDerAnwendung"), MessageBoxButtons.RetryCancel, MessageBoxIcon.Question) != DialogResult.Cancel);
            return false;
        }
        /// <returns>false wenn remote false ist oder eine Kommunikation nicht funktioniert</returns>
        public bool ResetCPU()
        {
            if (!IsOnline()) return false;
            Status.KeineVerbindung = false;
            ushort[] dataOut = new ushort[1];
            do
            {
                Status.Aktualisiere(this);
                if (Status.KeineVerbindung) return false;
                if (!CheckAuto(Status)) return false;
                if (Status.PINCodeFehlt) return false;
                dataOut[0] = 4;
                // Writes command word 4 with a 4000 ms time-out. A successful write counts as
                // success without a status check afterwards.
                if (SetCPUArray(CPUKommunikation.FeldTyp.CPUBefehl, dataOut, 4000, 0,
                    CompletedInfo.Ausgabe.ProgressBar, 0)) return true;
            }
            while (MessageBox.Show(Form1.form, Form1.res.GetString("txt14").Replace("\\n", "\n"), Form1.res.GetString("Error"), MessageBoxButtons.RetryCancel, MessageBoxIcon.Error) != DialogResult.Cancel);               
            return false;
        }
        /// <summary>
        /// gibt die aktuelle Version der CPU als ushort zur guten Vergleichbarkeit zurück
        /// </summary>
        /// <returns>Variante</returns>
        public ushort GetCPUVersion()
        {
            if (!IsOnline()) return 0;
            ushort[] data = new ushort[3];
            // The CPU version is word 1 of the first three PA words; 0 means offline or a failed
            // read.
            if (GetCPUArray(CPUKommunikation.FeldTyp.PA, ref data).errorState == CommERROR.ERRORs.OK) return data[1];
            return 0;
        }
        public void GetCPUFirmwareVersion(out uint? hauptVersion, out uint? subVersion)
        {
            subVersion = hauptVersion = null;
            if (!IsOnline()) return;
            ushort[] data = new ushort[16];
            if (GetCPUArray(CPUKommunikation.FeldTyp.PA, ref data).errorState == CommERROR.ERRORs.OK)
            {
                // The main version is the high byte of PA word 4 and the sub-version is PA word
                // 15; both stay null on failure.
                hauptVersion = (uint)(data[4] >> 8);
                subVersion = data[15];
            }
        }
        /// <returns>0 bei Fehler oder noch nicht bekannt</returns>
        public int GetCPUVariante()
        {
            if (!IsOnline()) return 0;
            ushort[] data = new ushort[40];
            // Reads only PA word 39, into data[39]. Offline gives 0 and a failed read gives -1.
            CommERROR cE = GetPartOfCPUArray(FeldTyp.PA, ref data, 100, 39, 1,
                   CompletedInfo.Ausgabe.Alles);
            if (cE.errorState != CommERROR.ERRORs.OK)
                return -1;
            return (int)(data[39]);
        }
        /// <param name="PA"></param>
        /// <returns>Gibt false, wenn die CPU einen Fehler auf einer Prozessanzeige meldet,
        /// nicht in Remote ist, oder die Anzeige nicht geholt werden konnte</returns>
        public bool GetCPUPA(ref ushort[] PA)
        {
            if (!IsOnline()) return false;
            // Reads PA only while the CPU reports Remote; the length of PA sets how many words are
            // read.
            if (Status.Aktualisiere(this).Remote)
            {
                if (GetCPUArray(FeldTyp.PA, ref PA).errorState != CommERROR.ERRORs.OK) return false;
            }
            else return false;
            return true;
        }
        public bool GetProjektArrays(out ushort[] benModule, out ushort[] konfiguration, out ushort[] programm,
            out uint[] konstanten, out ushort[] datenloggerTexte)
        {
            // All outputs start as null, so callers see null for anything that was not read.
            benModule = konfiguration = programm = null;
            konstanten = null; datenloggerTexte = null;
            if (!IsOnline()) return false;
            Status.Aktualisiere(this);
            if (Status.PINCodeFehlt) return false;
            if (Status.KeineVerbindung) return false;
            HardwareSpace.CPU cPU;
            try
            {
                // The CPU model for the current version supplies the array sizes; an unknown model
                // ends with false.
                cPU = (HardwareSpace.CPU)HardwareSpace.ModulList.GetModul(1, GetCPUVersion());
            }
            catch { return false; }
            benModule = new ushort[cPU.GetLängeBenötigteModule()];
            konfiguration = new ushort[cPU.GetLängeKonfigurationArray()];
            programm = new ushort[cPU.GetLängeProgrammArray()];
            // Two words per constant; they are joined into 32-bit values after reading.
            ushort[] k = new ushort[cPU.GetNrKonstanten() * 2];
            ushort[] konfigTimerGesamt = new ushort[25];
            //Timer Länge holen
            while (GetCPUArray(FeldTyp.DLTexte, ref konfigTimerGesamt, 1000).errorState != CommERROR.ERRORs.OK)
            {
                // Each failed read asks the user, and Cancel aborts the whole download.
                if (!Kommunikationsfehlermelden()) return false;
            }
            // Sum of header words 2 to 9 times 125; a sum of 4 gives 500.
            int DLLänge = (konfigTimerGesamt[2] + konfigTimerGesamt[3] + konfigTimerGesamt[4] + konfigTimerGesamt[5]
                + konfigTimerGesamt[6] + konfigTimerGesamt[7] + konfigTimerGesamt[8] + konfigTimerGesamt[9])*125;
            if (DLLänge > 0)
            {
                // Adds 251 words to the computed length, so 500 becomes a 751-word read.
                datenloggerTexte = new ushort[DLLänge + 251];
                while (GetCPUArray(FeldTyp.DLTexte, ref datenloggerTexte, 10000).errorState != CommERROR.ERRORs.OK)
                {
                    if (!Kommunikationsfehlermelden()) return false;
                }
            }
            else
                datenloggerTexte = new ushort[0];

            // The four project areas are read in order; any failure restarts all four once the
            // user chooses Retry.
            do
            {
                if (GetCPUArray(FeldTyp.BenötigteModule, ref benModule).errorState == CommERROR.ERRORs.OK)
                    if (GetCPUArray(FeldTyp.Konfiguration, ref konfiguration).errorState == CommERROR.ERRORs.OK)
                        if (GetCPUArray(FeldTyp.Programm, ref programm).errorState == CommERROR.ERRORs.OK)
                            if (GetCPUArray(FeldTyp.Konstanten, ref k).errorState == CommERROR.ERRORs.OK)
                            {
                                // Konstanten words are paired into uint values by
                                // Helpers.ToUInt32Array.
                                konstanten = Helpers.ToUInt32Array(k, false);
                                return true;
                            }
            }
            while (Kommunikationsfehlermelden());
            return false;
        }
        private bool Kommunikationsfehlermelden()
        {
            // true means the user chose Retry. Cancel, or any exception while showing the dialog,
            // gives false.
            try
            {
                if (MessageBox.Show(Form1.form, Form1.res.GetString("txt15").Replace("\\n", "\n")
                , Form1.res.GetString("Error"), MessageBoxButtons.RetryCancel, MessageBoxIcon.Error) == DialogResult.Cancel)
                {
                    return false;
                }
                return true;
            }
            catch { return false;}
        }
        /// <param name="benModule"></param>
        /// <param name="konfiguration"></param>
        /// <param name="programm"></param>
        /// <param name="konstanten"></param>
        /// <returns>false wenn Kommunikation Fehler bricht</returns>
        public bool SetProjekt(ushort[] benModule, ushort[] konfiguration, ushort[] programm, uint[] konstanten, ushort[] DLTexte)
        {
            // Needs Remote and Stop. Then, with one shared time stamp, it sends the datalogger
            // texts, the first flash command, the modules, program, configuration and constants,
            // and the closing flash command.
            if (!IsOnline()) return false;
            Status.Aktualisiere(this);
            if (!CheckAuto(Status)) return false;
            if (!CheckStop(Status)) return false;
            bool gutBis = true;
            ulong Zeitstempel = (ulong)DateTime.Now.Ticks;
            do
            {
                // The && chain stops at the first failed step, and Retry starts again from the
                // datalogger texts.
                if (SetCPUArray(FeldTyp.DLTexte, DLTexte, 5000)
                    && FlashBefehl((uint)(0x100 | 0x3), Zeitstempel)
                    && SetCPUArray(FeldTyp.BenötigteModule, benModule, -1)
                    && SetCPUArray(FeldTyp.Programm, programm, -1)
                    && SetCPUArray(FeldTyp.Konfiguration, konfiguration, -1)
                    && SetCPUArray(FeldTyp.Konstanten, Helpers.ToWordArray(konstanten, false), -1)
                    && FlashBefehl((uint)(0x100 | 0x100 | 0xFF), Zeitstempel)) gutBis = false;
                // gutBis is cleared once every step succeeds, which makes the method return true.
                if (!gutBis) return true;
            }
            // The dialog caption shows the error state of the last finished job.
            while (MessageBox.Show(Form1.form, Form1.res.GetString("txt16").Replace("\\n", "\n")
                , readError.errorState.ToString(), MessageBoxButtons.RetryCancel, MessageBoxIcon.Error) != DialogResult.Cancel);
            return false;
        }
        /// <summary>
        /// Versucht, CPU in Automatik zu bringen.
        /// </summary>
        /// <returns>false, wenn eine Kommunikation nicht funktioniert oder der Anwender es abbricht</returns>
        public bool CheckAuto()
        {
            // Refreshes Status until the CPU reports Remote, asking the user between tries. A lost
            // connection clears CPUgefunden, shows a warning and returns false.
            if (!IsOnline()) return false;
            while (true)
            {
                if (Status.Aktualisiere(this).KeineVerbindung)
                {
                    CPUgefunden = false;
                    MessageBox.Show(Form1.form, Form1.res.GetString("txt10"),
                        Form1.res.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
                if (!Status.KeineVerbindung && Status.Remote) return true;
                if (MessageBox.Show(Form1.form, Form1.res.GetString("txt17").Replace("\\n", "\n")
                , Form1.res.GetString("NameDerAnwendung"), MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                    return false;
            }
        }
        public bool CheckAuto(CPUStatus status)
        {
            if (!IsOnline()) return false;
            // When the passed status reports no connection, one refresh of the shared Status must
            // confirm it before giving up. The warning is shown only while the main form is
            // visible.
            if (status.KeineVerbindung && Status.Aktualisiere(this).KeineVerbindung)
            {
                CPUgefunden = false;
                if (Form1.form.Visible)
                    MessageBox.Show(Form1.form, Form1.res.GetString("txt10"), Form1.res.GetString("Error"),
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            while (true)
            {
                if (!status.KeineVerbindung && status.Remote) return true;
                if (MessageBox.Show(Form1.form, Form1.res.GetString("txt17").Replace("\\n", "\n")
                , Form1.res.GetString("NameDerAnwendung"), MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                    return false;
                // Each retry refreshes the passed status; the callers in this class pass the
                // shared Status.
                status.Aktualisiere(this);
            }
        }
        /// <summary>
        /// Versucht CPU-Stop zu erreichen.
        /// </summary>
        /// <returns>true, wenn Stop, false, wenn Anwender STOP nicht eintastet und somit
        /// Projekt nicht geladen werden kann.</returns>
        public bool CheckStop()
        {
            if (!IsOnline()) return false;
            // If the CPU is already stopped this returns true. Otherwise the user is asked whether
            // to stop, and command word 2 is sent until a refresh 100 ms later shows Run cleared
            // or the user cancels.
            if (!Status.Aktualisiere(this).KeineVerbindung && !Status.Run) return true;
            if (MessageBox.Show(Form1.form, Form1.res.GetString("txt18").Replace("\\n", "\n"),
                Form1.res.GetString("NameDerAnwendung"), MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.No) return false;
            ushort[] dataOut = new ushort[1];
            dataOut[0] = 2;
            do
            {
                bool s = SetCPUArray(FeldTyp.CPUBefehl, dataOut, -1);
                Thread.Sleep(100);
                // & evaluates both sides, so Status is refreshed even after a failed write.
                if (s & !Status.Aktualisiere(this).Run) return true;
            }
            while (MessageBox.Show(Form1.form, Form1.res.GetString("txt19").Replace("\\n", "\n")
                , Form1.res.GetString("NameDerAnwendung"), MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning) != DialogResult.Cancel);
            return false;
        }
        public bool CheckStop(CPUStatus status)
        {
            if (!IsOnline()) return false;
            // The first decision comes from the passed status; the checks after each write use the
            // shared Status.
            if (!status.KeineVerbindung && !status.Run) return true;
            if (MessageBox.Show(Form1.form, Form1.res.GetString("txt18").Replace("\\n", "\n"),
                Form1.res.GetString("NameDerAnwendung"), MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.No) return false;
            ushort[] dataOut = new ushort[1];
            dataOut[0] = 2;
            do
            {
                bool s = SetCPUArray(FeldTyp.CPUBefehl, dataOut, -1);
                Thread.Sleep(100);
                if (s & !Status.Aktualisiere(this).Run) return true;
            }
            while (MessageBox.Show(Form1.form, Form1.res.GetString("txt19").Replace("\\n", "\n")
                , Form1.res.GetString("NameDerAnwendung"), MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning) != DialogResult.Cancel);
            return false;
        }
        public bool CheckRun()
        {
            if (!IsOnline()) return false;
            // Counterpart of CheckStop: asks whether to start and sends command word 1 until Run
            // is reported.
            if (!Status.Aktualisiere(this).KeineVerbindung && Status.Run) return true;
            if (MessageBox.Show(Form1.form, Form1.res.GetString("txt22").Replace("\\n", "\n"), Form1.res.GetString("NameDerAnwendung"),
                MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.No) return false;
            ushort[] dataOut = new ushort[1];
            dataOut[0] = 1;
            do
            {
                bool s = SetCPUArray(FeldTyp.CPUBefehl, dataOut, -1);
                Thread.Sleep(100);
                if (s && Status.Aktualisiere(this).Run) return true;
            }
            while (MessageBox.Show(Form1.form, Form1.res.GetString("txt20").Replace("\\n", "\n")
                , Form1.res.GetString("NameDerAnwendung"), MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning) != DialogResult.Cancel);
            return false;
        }
        public bool CheckRun(int StatusW)
        {
            if (!IsOnline()) return false;
            // A non-negative StatusW with bit 0x100 set counts as running without asking. This
            // variant checks the status right after the write, without the 100 ms pause.
            if (0 <= StatusW && (StatusW & 0x100) > 0) return true;
            if (MessageBox.Show(Form1.form, Form1.res.GetString("txt22").Replace("\\n", "\n"), Form1.res.GetString("NameDerAnwendung"),
                MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.No) return false;
            ushort[] dataOut = new ushort[1];
            dataOut[0] = 1;
            do
            {
                bool s = SetCPUArray(FeldTyp.CPUBefehl, dataOut, -1);
                if (s && Status.Aktualisiere(this).Run) return true;
            }
            while (MessageBox.Show(Form1.form, Form1.res.GetString("txt20").Replace("\\n", "\n")
                , Form1.res.GetString("NameDerAnwendung"), MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning) != DialogResult.Cancel);
            return false;
        }
        public ushort[] GetHardware()
        {
            // Needs Remote and Stop. It sends command word 16 silently at priority 0, waits for
            // the hardware scan and then reads the modules found.
            if (!IsOnline()) return null;
            Status.Aktualisiere(this);
            if (!CheckAuto(Status)) return null;
            if (!CheckStop(Status)) return null;
            ushort[] dataOut = new ushort[1];
            bool gesendet = false;
            do
            {
                dataOut[0] = 16;
                if (SetCPUArray(FeldTyp.CPUBefehl, dataOut, -1, 0, CompletedInfo.Ausgabe.Still, 0))
                {
                    gesendet = true;
                    break;
                }
            }
            while (MessageBox.Show(Form1.form, Form1.res.GetString("txt21").Replace("\\n", "\n")
                , Form1.res.GetString("NameDerAnwendung"), MessageBoxButtons.RetryCancel, MessageBoxIcon.Error) != DialogResult.Cancel);
            if (!gesendet) return null;

            // Polls every 500 ms under a wait cursor, and the body runs at most 22 times, about 11
            // s (i counts from 0 until the test 21 <= 20 fails). It stops early once there is a
            // connection and the scan flag is clear.
            int i = 0;
            do
            {
                Form1.form.Cursor = Cursors.WaitCursor;
                Thread.Sleep(500);
                Status.Aktualisiere(this);
                if(!(Status.KeineVerbindung  || Status.HardwareEinlesenLaeuft )) break;
            } while (i++ <= 20);
            // If there is still no connection, or the scan is still running after the wait, the
            // result is null.
            if (Status.KeineVerbindung || Status.HardwareEinlesenLaeuft) return null;
            HardwareSpace.CPU cPU;
            try
            {
                cPU = (HardwareSpace.CPU)HardwareSpace.ModulList.GetModul(1, GetCPUVersion());
            }
            catch { return null; }
            //ermittelt die Anzahl der gefundene Module und Prozess-Anzeigen
            ushort[] benModule = new ushort[cPU.GetLängeBenötigteModule()];
            // The PAModule area is read into an array sized by the CPU model's module list length.
            do
            {
                if (GetCPUArray(FeldTyp.PAModule, ref benModule).errorState == CommERROR.ERRORs.OK) return benModule;
            } while (MessageBox.Show(Form1.form, Form1.res.GetString("txt23").Replace("\\n", "\n")
                , Form1.res.GetString("Error"), MessageBoxButtons.RetryCancel, MessageBoxIcon.Error) != DialogResult.Cancel);
            return null;
        }
        public bool SendPINCode(ushort PINCode)
        {
            // Sends the PIN as a single PINCode word.
            if (!IsOnline()) return false;
            ushort[] dataOut = new ushort[1];
            dataOut[0] = PINCode;
            return SetCPUArray(FeldTyp.PINCode, dataOut, -1);
        }
        public bool SetCPUPINCode(ushort PINCode)
        {
            ushort[] dataOut = new ushort[1];
            // Differs from SendPINCode by setting bit 0x8000 in the word and by skipping the
            // IsOnline check.
            dataOut[0] = (ushort)(PINCode | 0x8000);
            return SetCPUArray(FeldTyp.PINCode, dataOut, -1);
        }
        #endregion
    }
}
