// Stand-in for UnityEngine.NetworkView (Unity 4 legacy networking): an RPC that this process receives
// (All, Server, or sent to this process's player) calls the [RPC] methods of that name on the scripts of the
// view's GameObject; one to Others reaches nobody, as there are no peers.
using System;
using System.Reflection;

namespace UnityEngine
{
    public sealed class NetworkView : Behaviour
    {
        public NetworkViewID viewID { get; set; }
        public Component observed { get; set; }

        // Every view in this one process is this process's own.
        public bool isMine
        {
            get { return true; }
        }

        // Server reaches this process too: it is the server, or it is connected to nobody.
        public void RPC(string name, RPCMode mode, params object[] args)
        {
            if (mode == RPCMode.Others || mode == RPCMode.OthersBuffered)
                return;
            CallHere(name, args);
        }

        public void RPC(string name, NetworkPlayer target, params object[] args)
        {
            if (target == Network.player)
                CallHere(name, args);
        }

        private void CallHere(string name, object[] args)
        {
            if (args == null)
                args = new object[0];
            NetworkMessageInfo info = new NetworkMessageInfo(Network.player, Time.realtimeSinceStartup, this);
            foreach (MonoBehaviour script in GetComponents<MonoBehaviour>())
            {
                MethodInfo method = FindRPC(script.GetType(), name, args.Length);
                if (method == null)
                    continue;
                object[] callArgs = args;
                if (method.GetParameters().Length > args.Length)
                {
                    callArgs = new object[args.Length + 1];
                    args.CopyTo(callArgs, 0);
                    callArgs[args.Length] = info;
                }
                try
                {
                    method.Invoke(script, callArgs);
                }
                catch (TargetInvocationException e)
                {
                    Engine.LogException(e.InnerException);
                }
            }
        }

        private static MethodInfo FindRPC(Type type, string name, int argCount)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (; type != null; type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(flags))
                {
                    if (method.Name != name || !method.IsDefined(typeof(UnityEngine.RPC), true))
                        continue;
                    ParameterInfo[] parameters = method.GetParameters();
                    if (parameters.Length == argCount)
                        return method;
                    if (parameters.Length == argCount + 1 && parameters[argCount].ParameterType == typeof(NetworkMessageInfo))
                        return method;
                }
            }
            return null;
        }
    }
}
