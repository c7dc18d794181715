// Stands in for Visual Studio: its debugger, which attaches to the processes running on this
// machine by recording them and writing a line on standard output.
using System;
using System.Collections.Generic;
using System.Linq;

namespace VisualStudio
{
    public class Debugger : StandIn
    {
        private readonly List<DebuggeeProcess> attached = new List<DebuggeeProcess>();
        private readonly TransportSet transports = new TransportSet();

        public Debugger()
            : base(typeof(EnvDTE80.Debugger2), typeof(EnvDTE.Debugger))
        {
        }

        /// <summary>
        /// The processes attached so far.
        /// </summary>
        public object DebuggedProcesses
        {
            get
            {
                lock (attached)
                {
                    return new ProcessSet(attached.ToList()).Proxy;
                }
            }
        }

        public object Transports
        {
            get { return transports.Proxy; }
        }

        /// <summary>
        /// The processes running on this machine.
        /// </summary>
        public object GetProcesses(object transport, string qualifier)
        {
            // Transport and qualifier are ignored and local processes are always listed, whereas
            // the real Debugger2.GetProcesses lists the processes that the given transport sees on
            // the machine the qualifier names.
            List<DebuggeeProcess> running = System.Diagnostics.Process.GetProcesses()
                .Select(p => new DebuggeeProcess(p.ProcessName, p.Id, this))
                .ToList();
            return new ProcessSet(running).Proxy;
        }

        public void Attach(DebuggeeProcess process, string engine)
        {
            lock (attached)
            {
                attached.Add(process);
            }
            Console.WriteLine("Attached to {0} ({1}) with {2}", process.Name, process.Id, engine);
        }
    }

    public class ProcessSet : StandIn
    {
        private readonly List<DebuggeeProcess> processes;

        public ProcessSet(List<DebuggeeProcess> processes)
            : base(typeof(EnvDTE.Processes))
        {
            this.processes = processes;
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return processes.Select(p => p.Proxy).GetEnumerator();
        }

        /// <summary>
        /// Finds a process by its name, with or without ".exe", ignoring case.
        /// </summary>
        public object Item(object index)
        {
            string name = (string)index;
            DebuggeeProcess process = processes.FirstOrDefault(p =>
                string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(p.Name + ".exe", name, StringComparison.OrdinalIgnoreCase));
            if (process == null)
                throw new ArgumentException("Invalid index.");
            return process.Proxy;
        }
    }

    public class DebuggeeProcess : StandIn
    {
        private readonly Debugger debugger;

        public DebuggeeProcess(string name, int id, Debugger debugger)
            : base(typeof(EnvDTE80.Process2), typeof(EnvDTE.Process))
        {
            Name = name;
            Id = id;
            this.debugger = debugger;
        }

        public string Name { get; private set; }

        public int Id { get; private set; }

        public void Attach2(object engine)
        {
            debugger.Attach(this, Dispatcher.Target<Engine>(engine).Name);
        }
    }

    public class TransportSet : StandIn
    {
        private readonly Transport defaultTransport = new Transport();

        public TransportSet()
            : base(typeof(EnvDTE80.Transports))
        {
        }

        public object Item(object index)
        {
            if ((string)index != "Default")
                throw new ArgumentException("No transport is named " + index);
            return defaultTransport.Proxy;
        }
    }

    public class Transport : StandIn
    {
        private readonly EngineSet engines = new EngineSet();

        public Transport()
            : base(typeof(EnvDTE80.Transport))
        {
        }

        public object Engines
        {
            get { return engines.Proxy; }
        }
    }

    public class EngineSet : StandIn
    {
        private readonly Engine[] engines = { new Engine("Managed"), new Engine("Native"), new Engine("Managed/Native") };

        public EngineSet()
            : base(typeof(EnvDTE80.Engines))
        {
        }

        public object Item(object index)
        {
            Engine engine = engines.FirstOrDefault(e => e.Name == (string)index);
            if (engine == null)
                throw new ArgumentException("No debug engine is named " + index);
            return engine.Proxy;
        }
    }

    public class Engine : StandIn
    {
        public Engine(string name)
            : base(typeof(EnvDTE80.Engine))
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
