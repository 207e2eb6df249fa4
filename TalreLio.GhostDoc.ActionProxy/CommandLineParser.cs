using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace TalreLio.GhostDoc.ActionProxy
{
    internal class CommandLineParser
    {
        /// <summary>
        /// Returns the command-line arguments.
        /// </summary>
        /// <returns>Returns the command-line arguments.</returns>
        public static string[] GetCommandLineArgs()
        {
            string commandLine = Environment.CommandLine;
            // Patch slashes before double quote mark (shell32 version 6.0.2900.5512)
            const string pattern = @"[^\\]\\""";
            // A single backslash before a quote is doubled, so the quote still closes the argument
            // and the backslash is kept. For example, "C:\Dir\" becomes "C:\Dir\\", which splits
            // to C:\Dir\. A failed match reports Index 0, which ends the loop.
            int index = Regex.Match(commandLine, pattern).Index;
            while (index > 0)
            {
                // Keeps text up to the non-backslash character, inserts two backslashes, and
                // resumes at the quote, so the original backslash is replaced.
                commandLine = commandLine.Substring(0, index + 1) +
                    @"\\" + commandLine.Substring(index + 2);
                index = Regex.Match(commandLine, pattern).Index;
            }
            return SplitArgs(commandLine);
        }

        private static string[] SplitArgs(string unsplitArgumentLine)
        {
            int numberOfArgs;
            IntPtr ptrToSplitArgs = CommandLineToArgvW(unsplitArgumentLine, out numberOfArgs);

            // CommandLineToArgvW returns NULL on failure.
            if (ptrToSplitArgs == IntPtr.Zero)
            {
                // Win32Exception without arguments picks up the error saved through SetLastError
                // on the import.
                throw new ArgumentException("Unable to split argument.", new Win32Exception());
            }

            // Make sure the memory ptrToSplitArgs to is freed, even upon failure.
            try
            {
                string[] splitArgs = new string[numberOfArgs];

                // ptrToSplitArgs is an array of pointers to null terminated Strings.
                // Copy each of these strings into our split argument array.
                for (int i = 0; i < numberOfArgs; i++)
                {
                    // The block holds numberOfArgs pointers of IntPtr.Size bytes each. The first
                    // entry is the program path.
                    splitArgs[i] = Marshal.PtrToStringUni(Marshal.ReadIntPtr(ptrToSplitArgs, i * IntPtr.Size));
                }

                return splitArgs;
            }
            finally
            {
                // Free memory obtained by CommandLineToArgW.
                LocalFree(ptrToSplitArgs);
            }
        }

        // P/Invoke:
        [DllImport("shell32.dll", SetLastError = true)]
        private static extern IntPtr CommandLineToArgvW(
            [MarshalAs(UnmanagedType.LPWStr)] string lpCmdLine,
            out int pNumArgs
        );

        [DllImport("kernel32.dll")]
        private static extern IntPtr LocalFree(IntPtr hMem);
    }
}
