// Stands in for Visual Studio: the one dispatcher that serves the host's object model.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace VisualStudio
{
    /// <summary>
    /// Answers each call made through a host interface by calling the member of the same name on
    /// a plain object, and answers a cast only to the interfaces that object stands for.
    /// </summary>
    public class Dispatcher : RealProxy, IRemotingTypeInfo
    {
        private readonly StandIn target;
        private readonly Type[] interfaces;

        public Dispatcher(StandIn target, Type[] interfaces)
            : base(interfaces[0])
        {
            this.target = target;
            this.interfaces = interfaces;
        }

        public string TypeName { get; set; }

        public bool CanCastTo(Type fromType, object o)
        {
            return interfaces.Any(fromType.IsAssignableFrom);
        }

        public override IMessage Invoke(IMessage message)
        {
            IMethodCallMessage call = (IMethodCallMessage)message;
            object[] args = call.Args;
            MethodInfo method = target.GetType().GetMethods()
                .FirstOrDefault(m => m.Name == call.MethodName && m.GetParameters().Length == args.Length);
            if (method == null)
            {
                string member = call.MethodBase.DeclaringType.Name + "." + call.MethodName;
                return new ReturnMessage(new NotImplementedException(member + " is not served by the stand-in"), call);
            }
            try
            {
                object result = method.Invoke(target, args);
                return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
            }
            catch (TargetInvocationException e)
            {
                return new ReturnMessage(e.InnerException, call);
            }
        }

        /// <summary>
        /// The plain object behind a proxy that a caller handed back to the host.
        /// </summary>
        public static T Target<T>(object proxy) where T : StandIn
        {
            return (T)((Dispatcher)RemotingServices.GetRealProxy(proxy)).target;
        }
    }

    /// <summary>
    /// A plain object of the stand-in; Proxy is what the add-in sees of it.
    /// </summary>
    public abstract class StandIn
    {
        private readonly object proxy;

        protected StandIn(params Type[] interfaces)
        {
            proxy = new Dispatcher(this, interfaces).GetTransparentProxy();
        }

        public object Proxy
        {
            get { return proxy; }
        }
    }
}
