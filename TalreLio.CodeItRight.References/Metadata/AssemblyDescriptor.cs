using System;
using System.Globalization;
using System.Reflection;

namespace Metadata
{
    /// <summary>
    /// The identity of an assembly or an assembly reference read from metadata: name, version,
    /// public key token and culture. Name gives the display name ("Name, Version=..., Culture=...,
    /// PublicKeyToken=...").
    /// </summary>
    internal sealed class AssemblyDescriptor
    {
        private string simpleName;
        private Version version;
        private byte[] publicKeyToken;
        private CultureInfo culture;

        public AssemblyDescriptor(string name, Version version, byte[] publicKeyToken, CultureInfo culture)
        {
            this.simpleName = name;
            this.version = version;
            this.publicKeyToken = publicKeyToken;
            this.culture = culture;
        }

        public string Name()
        {
            AssemblyName assemblyName = new AssemblyName();
            assemblyName.Name = simpleName;
            assemblyName.Version = version;
            assemblyName.CultureInfo = culture;
            assemblyName.SetPublicKeyToken(publicKeyToken ?? new byte[0]);
            return assemblyName.FullName;
        }

        public Version Version()
        {
            return version;
        }

        public byte[] GetPublicKeyToken()
        {
            return publicKeyToken;
        }

        public CultureInfo Culture()
        {
            return culture;
        }
    }
}
