/*
 * Attaches the Visual Studio debugger, through the EnvDTE automation object, to a running process
 * found by name, using the managed, native or mixed debug engine. Each public method picks an
 * engine, makes either one attempt or repeated attempts, then reports the outcome through
 * DisplayResult. Attach first checks the processes already being debugged, then looks up the
 * "Default" transport, the engine and the target process.
 */
using EnvDTE80;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorraNia
{
    enum AttachResult
    {
        Attached,
        NotRunning,
        BeingDebugged
        
    }

    enum AttachType
    {
        Managed,
        Native,
        ManagedAndNative
    }

    public class ProcessAttacher
    {
        /// <summary>
        /// Maps each AttachType to the engine name passed to Transport.Engines.Item, so each enum
        /// member needs an entry here.
        /// </summary>
        Dictionary<AttachType, string> attachTypesMap;

        DTE2 dte;
        public ProcessAttacher(DTE2 dte)
        {
            this.dte = dte;
            this.attachTypesMap = new Dictionary<AttachType, string>();
            attachTypesMap.Add(AttachType.Managed, "Managed");
            attachTypesMap.Add(AttachType.Native, "Native");
            attachTypesMap.Add(AttachType.ManagedAndNative, "Managed/Native");
        }

        /// <summary>
        /// Returns BeingDebugged without attaching when any debugged process name contains
        /// processName. Lookup errors other than the one handled below propagate to the caller.
        /// </summary>
        AttachResult Attach(AttachType attachType, string processName)
        {
            var engineName = attachTypesMap[attachType];

            if (IsBeingDebugged(processName))
                return AttachResult.BeingDebugged;

           EnvDTE80.Debugger2 DteDebugger = dte.Debugger as EnvDTE80.Debugger2;
            EnvDTE80.Transport Transport = DteDebugger.Transports.Item("Default");
            EnvDTE80.Engine Engine = Transport.Engines.Item(engineName);
            EnvDTE80.Process2 ProcessToAttach = null;
            try
            {
                // Item(processName) throws when no process has that name, so the catch below is
                // what turns a missing process into NotRunning.
                ProcessToAttach = DteDebugger.GetProcesses(Transport, "").Item(processName) as EnvDTE80.Process2;
            }
            catch (Exception x) // this exception because there's no direct way to check if a proc is running
            {
                // Only an exception whose message contains this text counts as NotRunning, so the
                // result depends on the exact message wording; any other exception is rethrown.
                if (x.Message.Contains("Invalid index."))
                    return AttachResult.NotRunning;
                throw;
            }
          
            ProcessToAttach.Attach2(Engine);

            return AttachResult.Attached;
        }

        void DisplayResult(AttachResult attachResult)
        {
            switch (attachResult)
            {
                case AttachResult.BeingDebugged:
                    System.Windows.Forms.MessageBox.Show("The process is already being debbuged");
                    break;
                case AttachResult.NotRunning:
                    System.Windows.Forms.MessageBox.Show("The process is not running");
                    break;
                case AttachResult.Attached:
                    // A successful attach shows no message.
                    break; // Don't care
            }
        }

        bool IsBeingDebugged(string processName)
        {
            if (dte.Debugger.DebuggedProcesses != null)
            {
                foreach (EnvDTE.Process proc in dte.Debugger.DebuggedProcesses)
                {
                    // This is a substring match, so "app" matches any debugged process whose Name
                    // contains "app", and that blocks the attach.
                    if (proc.Name.IndexOf(processName) != -1)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Repeats Attach only while the result is NotRunning and waitTimeout seconds have not
        /// passed. An Attached or BeingDebugged result ends the loop at once.
        /// </summary>
        AttachResult PessimisticAttach(AttachType attachType, string processName, int waitTimeout)
        {
            AttachResult attachResult = Attach(attachType, processName);

            // The deadline is computed after the first attempt. With waitTimeout 0 it is already
            // reached, so only that one attempt is made.
            var endDate = DateTime.Now.AddSeconds(waitTimeout);
            while (attachResult == AttachResult.NotRunning &&  endDate > DateTime.Now)
            {
                attachResult = Attach(attachType, processName);
                // Each retry pauses 100 ms after the attempt, so waitTimeout 5 allows at most
                // about 50 retries, fewer when attempts are slow.
                System.Threading.Thread.Sleep(100);
            }

            return attachResult;
        }

        /// <summary>
        /// The Optimistic methods make a single attempt and report its result.
        /// </summary>
        public void OptimisticAttachNative(string processName)
        {
            var attachResult = Attach(AttachType.Native, processName);
            DisplayResult(attachResult);
        }

        /// <summary>
        /// The Pessimistic methods retry until the process starts or the timeout ends, then report
        /// the last result.
        /// </summary>
        public void PessimisticAttachNative(string processName, int waitTimeout)
        {
            var attachResult = PessimisticAttach(AttachType.Native, processName, waitTimeout);
            DisplayResult(attachResult);
        }

        public void OptimisticAttachManaged(string processName)
        {
            var attachResult = Attach(AttachType.Managed, processName);
            DisplayResult(attachResult);
        }
                                          
        public void PessimisticAttachManaged(string processName, int waitTimeout)
        {
            var attachResult = PessimisticAttach(AttachType.Managed, processName, waitTimeout);
            DisplayResult(attachResult);
        }

        public void OptimisticAttachManagedAndNative(string processName)
        {
            var attachResult = Attach(AttachType.ManagedAndNative, processName);
            DisplayResult(attachResult);
        }

        public void PessimisticAttachManagedAndNative(string processName, int waitTimeout)
        {
            var attachResult = PessimisticAttach(AttachType.ManagedAndNative, processName, waitTimeout);
            DisplayResult(attachResult);
        }
    }
}
