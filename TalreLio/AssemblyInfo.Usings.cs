#region Using Directives

using System.Management;
using System.Security.Cryptography;
using System.Windows.Forms;
using Microsoft.Win32;

#endregion
