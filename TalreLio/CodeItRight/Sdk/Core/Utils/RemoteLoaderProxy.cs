/*
 * Creates the RemoteLoader type from the references assembly in the current application domain and
 * calls its GetAssemblyPublicKeyToken method by name through reflection. The call passes the
 * assembly path and the exception log file name. The as cast yields null whenever the result is
 * not a byte array.
 */
using System;
using TalreLio.Core.Utils;
using TalreLio.Core.ExceptionHandling;

namespace TalreLio.CodeItRight.Sdk.Core.Utils
{
    public sealed class RemoteLoaderProxy
    {
        private RemoteLoaderProxy()
        {
        }

        public static byte[] GetAssemblyPublicKeyToken(string assemblyFileName)
        {
            object remoteLoaderInstance = AppDomain.CurrentDomain.CreateInstanceAndUnwrap("TalreLio.CodeItRight.References", "TalreLio.References.RemoteLoader");

            return ReflectionUtility.RunMethod(
                "GetAssemblyPublicKeyToken",
                remoteLoaderInstance,
                new object[2] { assemblyFileName, UnhandledExceptionManager.LogFileName }) as byte[];
        }
    }
}
