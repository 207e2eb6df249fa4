namespace ErrorReporting
{
    using System;
    using System.Reflection;

    using EnvDTE;
    using EnvDTE80;

    using VSLangProj;
    using VSLangProj80;

    /// <summary>
    ///     Late-bound access to the members of the development environment object.
    /// </summary>
    internal sealed class DteAccessor
    {
        #region Constants

        /// <summary>
        /// The flags used to look up public instance properties.
        /// </summary>
        private const BindingFlags PublicInstanceProperty =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty;

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the properties.
        /// </summary>
        /// <param name="dte">The dte.</param>
        /// <param name="category">The category.</param>
        /// <param name="page">The page.</param>
        /// <returns></returns>
        public static Properties GetProperties(
            _DTE dte, string category, string page)
        {
            // Properties takes two index arguments, so they are passed as the index array of
            // GetValue, category first and page second. If dte is not a DTE2, the "as" cast yields
            // null and GetValue throws TargetException, because the property is an instance
            // member. The "as Properties" cast gives null rather than throwing when the result has
            // another type.
            return DteMemberCache.GetPropertiesInfo().GetValue(
                dte as DTE2,
                new object[] { category, page }) as Properties;
        }

        /// <summary>
        /// Gets the commands.
        /// </summary>
        /// <param name="dte">The dte.</param>
        /// <returns></returns>
        public static Commands GetCommands(_DTE dte)
        {
            // Every late-bound getter below shares one rule. The argument must be an object
            // implementing DTE2, otherwise the null target makes GetValue throw TargetException. A
            // result of an unexpected type comes back as null rather than an exception.
            return DteMemberCache.GetCommandsInfo().GetValue(dte as DTE2, null) as Commands;
        }

        /// <summary>
        /// Gets the documents.
        /// </summary>
        /// <param name="dte">The dte.</param>
        /// <returns></returns>
        public static Documents GetDocuments(_DTE dte)
        {
            return DteMemberCache.GetDocumentsInfo().GetValue(dte as DTE2, null) as Documents;
        }

        /// <summary>
        /// Gets the windows.
        /// </summary>
        /// <param name="dte">The dte.</param>
        /// <returns></returns>
        public static Windows GetWindows(_DTE dte)
        {
            return DteMemberCache.GetWindowsInfo().GetValue(dte as DTE2, null) as Windows;
        }

        /// <summary>
        /// Gets the solution.
        /// </summary>
        /// <param name="dte">The dte.</param>
        /// <returns></returns>
        public static Solution GetSolution(_DTE dte)
        {
            return DteMemberCache.GetSolutionInfo().GetValue(dte as DTE2, null) as Solution;
        }

        /// <summary>
        /// Gets the active document.
        /// </summary>
        /// <param name="dte">The dte.</param>
        /// <returns></returns>
        public static Document GetActiveDocument(_DTE dte)
        {
            // ActiveDocument can legitimately be null when no document is open, so a null return
            // does not by itself mean the lookup failed.
            return DteMemberCache.GetActiveDocumentInfo().GetValue(dte as DTE2, null) as Document;
        }

        /// <summary>
        /// Gets the active window.
        /// </summary>
        /// <param name="dte">The dte.</param>
        /// <returns></returns>
        public static Window GetActiveWindow(_DTE dte)
        {
            // The value is read from the editor at call time and is not cached, because only the
            // PropertyInfo is held.
            return DteMemberCache.GetActiveWindowInfo().GetValue(dte as DTE2, null) as Window;
        }

        /// <summary>
        /// Gets the undo context.
        /// </summary>
        /// <param name="dte">The dte.</param>
        /// <returns></returns>
        public static UndoContext GetUndoContext(_DTE dte)
        {
            // The UndoContext object is shared by the editor, so callers open and close it on that
            // object rather than on a copy.
            return DteMemberCache.GetUndoContextInfo().GetValue(dte as DTE2, null) as UndoContext;
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Holds the EnvDTE assembly.
        /// </summary>
        private sealed class EnvDteAssemblyHolder
        {
            /// <summary>
            /// The assembly.
            /// </summary>
            private static Assembly assembly;

            /// <summary>
            /// Gets the assembly.
            /// </summary>
            /// <returns></returns>
            public static Assembly GetAssembly()
            {
                // A null field is the only sign of an empty cache, so an assembly is never loaded
                // more than once once a load succeeds. A failed load throws, and the next call
                // tries again.
                if (assembly == null)
                {
                    // The assembly is loaded by its simple name, with no version or public key
                    // token. Binding resolves whichever EnvDTE the host process has, which keeps
                    // the add-in independent of a specific editor version.
                    assembly = Assembly.Load("EnvDTE");
                }

                return assembly;
            }
        }

        /// <summary>
        /// Holds the EnvDTE80 assembly.
        /// </summary>
        private sealed class Dte80AssemblyHolder
        {
            /// <summary>
            /// The assembly.
            /// </summary>
            private static Assembly assembly;

            /// <summary>
            /// Gets the assembly.
            /// </summary>
            /// <returns></returns>
            public static Assembly GetAssembly()
            {
                if (assembly == null)
                {
                    // This is loaded by its simple name for the same reason as EnvDTE: no version
                    // is pinned, so the host's copy of EnvDTE80 is used.
                    assembly = Assembly.Load("EnvDTE80");
                }

                return assembly;
            }
        }

        /// <summary>
        /// The cached window members.
        /// </summary>
        private sealed class WindowHandleAccessor
        {
            /// <summary>
            /// The window type.
            /// </summary>
            private static Type windowType;

            /// <summary>
            /// The window h wnd.
            /// </summary>
            private static PropertyInfo windowHWnd;

            /// <summary>
            /// Gets the window type.
            /// </summary>
            /// <returns></returns>
            public static Type GetWindowType()
            {
                if (windowType == null)
                {
                    // The type is resolved from the runtime-loaded assembly, not from the
                    // compile-time reference. A null result is not cached and is looked up again
                    // on the next call.
                    windowType = EnvDteAssemblyHolder.GetAssembly().GetType("EnvDTE.Window");
                }

                return windowType;
            }

            /// <summary>
            /// Gets the window h wnd property.
            /// </summary>
            /// <returns></returns>
            public static PropertyInfo GetHWndProperty()
            {
                if (windowHWnd == null)
                {
                    // PublicInstanceProperty restricts the match to public instance properties. If
                    // HWnd is absent, null is cached only in the sense that the check repeats, and
                    // callers then fail when they call GetValue.
                    windowHWnd = GetWindowType().GetProperty("HWnd", PublicInstanceProperty);
                }

                return windowHWnd;
            }
        }

        /// <summary>
        /// The cached members.
        /// </summary>
        private sealed class DteMemberCache
        {
            #region Static Fields

            /// <summary>
            /// The dte 2 type.
            /// </summary>
            private static Type dte2Type;

            /// <summary>
            /// The dte 2 properties.
            /// </summary>
            private static PropertyInfo dte2Properties;

            /// <summary>
            /// The dte 2 commands.
            /// </summary>
            private static PropertyInfo dte2Commands;

            /// <summary>
            /// The dte 2 documents.
            /// </summary>
            private static PropertyInfo dte2Documents;

            /// <summary>
            /// The dte 2 windows.
            /// </summary>
            private static PropertyInfo dte2Windows;

            /// <summary>
            /// The dte solution.
            /// </summary>
            private static PropertyInfo dteSolution;

            /// <summary>
            /// The dte 2 active document.
            /// </summary>
            private static PropertyInfo dte2ActiveDocument;

            /// <summary>
            /// The dte 2 active window.
            /// </summary>
            private static PropertyInfo dte2ActiveWindow;

            /// <summary>
            /// The dte 2 undo context.
            /// </summary>
            private static PropertyInfo dte2UndoContext;

            #endregion

            #region Public Methods

            /// <summary>
            /// Gets the dte 2 type.
            /// </summary>
            /// <returns></returns>
            public static Type GetDte2Type()
            {
                if (dte2Type == null)
                {
                    // GetType returns null when the name is not found, and null is not cached.
                    // Each later call repeats the lookup, and every property lookup below then
                    // fails on the null type. The name must be namespace-qualified and match case
                    // exactly.
                    dte2Type = Dte80AssemblyHolder.GetAssembly().GetType("EnvDTE80.DTE2");
                }

                return dte2Type;
            }

            /// <summary>
            /// Gets the dte2 properties.
            /// </summary>
            /// <returns></returns>
            public static PropertyInfo GetPropertiesInfo()
            {
                if (dte2Properties == null)
                {
                    // Every DTE2 member is resolved once and reused. Order matters only in that
                    // the type must resolve first, and GetDte2Type guarantees this. A missing
                    // member leaves the field null, so the lookup runs again on each call.
                    dte2Properties = GetDte2Type().GetProperty("Properties", PublicInstanceProperty);
                }

                return dte2Properties;
            }

            /// <summary>
            /// Gets the dte2 commands.
            /// </summary>
            /// <returns></returns>
            public static PropertyInfo GetCommandsInfo()
            {
                if (dte2Commands == null)
                {
                    dte2Commands = GetDte2Type().GetProperty("Commands", PublicInstanceProperty);
                }

                return dte2Commands;
            }

            /// <summary>
            /// Gets the dte2 documents.
            /// </summary>
            /// <returns></returns>
            public static PropertyInfo GetDocumentsInfo()
            {
                if (dte2Documents == null)
                {
                    dte2Documents = GetDte2Type().GetProperty("Documents", PublicInstanceProperty);
                }

                return dte2Documents;
            }

            /// <summary>
            /// Gets the dte2 windows.
            /// </summary>
            /// <returns></returns>
            public static PropertyInfo GetWindowsInfo()
            {
                if (dte2Windows == null)
                {
                    dte2Windows = GetDte2Type().GetProperty("Windows", PublicInstanceProperty);
                }

                return dte2Windows;
            }

            /// <summary>
            /// Gets the dte solution.
            /// </summary>
            /// <returns></returns>
            public static PropertyInfo GetSolutionInfo()
            {
                if (dteSolution == null)
                {
                    // The name is resolved against DTE2, so the property must be visible on that
                    // type. Solution is declared on the base DTE interface, and whether reflection
                    // finds it on DTE2 depends on how the interop type is declared.
                    dteSolution = GetDte2Type().GetProperty("Solution", PublicInstanceProperty);
                }

                return dteSolution;
            }

            /// <summary>
            /// Gets the active doc.
            /// </summary>
            /// <returns></returns>
            public static PropertyInfo GetActiveDocumentInfo()
            {
                if (dte2ActiveDocument == null)
                {
                    dte2ActiveDocument = GetDte2Type().GetProperty("ActiveDocument", PublicInstanceProperty);
                }

                return dte2ActiveDocument;
            }

            /// <summary>
            /// Gets the dte2 active window.
            /// </summary>
            /// <returns></returns>
            public static PropertyInfo GetActiveWindowInfo()
            {
                if (dte2ActiveWindow == null)
                {
                    dte2ActiveWindow = GetDte2Type().GetProperty("ActiveWindow", PublicInstanceProperty);
                }

                return dte2ActiveWindow;
            }

            /// <summary>
            /// Gets the dte2 undo context.
            /// </summary>
            /// <returns></returns>
            public static PropertyInfo GetUndoContextInfo()
            {
                if (dte2UndoContext == null)
                {
                    dte2UndoContext = GetDte2Type().GetProperty("UndoContext", PublicInstanceProperty);
                }

                return dte2UndoContext;
            }

            #endregion
        }

        /// <summary>
        /// Reads the handle of a window.
        /// </summary>
        public sealed class WindowHandleHelper
        {
            /// <summary>
            /// Gets the h wnd.
            /// </summary>
            /// <param name="window">The window.</param>
            /// <returns></returns>
            public static IntPtr GetHWnd(Window window)
            {
                // The property is looked up on EnvDTE.Window by name, so the call binds to
                // whatever Window type the loaded EnvDTE assembly exposes. A null window throws
                // TargetException because HWnd is an instance property. It is an int in older
                // EnvDTE assemblies and a native int in the current one.
                object hWnd = WindowHandleAccessor.GetHWndProperty().GetValue(window, null);
                return hWnd is int ? new IntPtr((int)hWnd) : (IntPtr)hWnd;
            }
        }

        #endregion
    }

    /// <summary>
    ///     Early-bound access to the members of a project.
    /// </summary>
    internal static class ProjectEventsAccessor
    {
        /// <summary>
        /// Gets the imports events.
        /// </summary>
        /// <param name="vsProjectEvents">The vs project events.</param>
        /// <returns></returns>
        public static ImportsEvents GetImportsEvents(VSProjectEvents vsProjectEvents)
        {
            // These members are bound at compile time, so they depend on the referenced VSLangProj
            // version being loadable. The VsProjectAccessor class below resolves the same members
            // by name at run time. A null argument throws NullReferenceException.
            return vsProjectEvents.ImportsEvents;
        }

        /// <summary>
        /// Gets the references events.
        /// </summary>
        /// <param name="vsProjectEvents">The vs project events.</param>
        /// <returns></returns>
        public static ReferencesEvents GetReferencesEvents(VSProjectEvents vsProjectEvents)
        {
            return vsProjectEvents.ReferencesEvents;
        }

        /// <summary>
        /// Gets the events.
        /// </summary>
        /// <param name="vsProject">The vs project.</param>
        /// <returns></returns>
        public static VSProjectEvents GetVsProjectEvents(VSProject2 vsProject)
        {
            // This returns the live Events object of the project. Holding the returned event
            // sources keeps subscriptions reachable for as long as they are held.
            return vsProject.Events;
        }

        /// <summary>
        /// Gets the imports.
        /// </summary>
        /// <param name="vsProject">The vs project.</param>
        /// <returns></returns>
        public static Imports GetImports(VSProject2 vsProject)
        {
            return vsProject.Imports;
        }

        /// <summary>
        /// Gets the references.
        /// </summary>
        /// <param name="vsProject">The vs project.</param>
        /// <returns></returns>
        public static References GetReferences(VSProject2 vsProject)
        {
            return vsProject.References;
        }
    }

    /// <summary>
    ///     Late-bound access to the members of a project.
    /// </summary>
    internal static class VsProjectAccessor
    {
        #region Constants

        /// <summary>
        /// The flags used to look up public instance properties.
        /// </summary>
        private const BindingFlags PublicInstanceProperty =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty;

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the imports events.
        /// </summary>
        /// <param name="vsProjectEvents">The vs project events.</param>
        /// <returns></returns>
        public static ImportsEvents GetImportsEvents(VSProjectEvents vsProjectEvents)
        {
            // A null vsProjectEvents makes GetValue throw TargetException. A result that is not an
            // ImportsEvents becomes null through the "as" cast.
            return VsProjectEventsMembers.GetImportsEventsProperty().GetValue(
                vsProjectEvents, null) as ImportsEvents;
        }

        /// <summary>
        /// Gets the references events.
        /// </summary>
        /// <param name="vsProjectEvents">The vs project events.</param>
        /// <returns></returns>
        public static ReferencesEvents GetReferencesEvents(VSProjectEvents vsProjectEvents)
        {
            // This follows the same rules as the imports events: a null argument throws, and a
            // value of the wrong type becomes null.
            return VsProjectEventsMembers.GetReferencesEventsProperty().GetValue(
                vsProjectEvents, null) as ReferencesEvents;
        }

        /// <summary>
        /// Gets the events.
        /// </summary>
        /// <param name="vsProject">The vs project.</param>
        /// <returns></returns>
        public static VSProjectEvents GetVsProjectEvents(VSProject2 vsProject)
        {
            // The Events property is resolved on VSLangProj80.VSProject2, so the object passed in
            // must be an instance of that type for GetValue to accept it.
            return VsProject2Members.GetEventsProperty().GetValue(vsProject, null) as VSProjectEvents;
        }

        /// <summary>
        /// Gets the imports.
        /// </summary>
        /// <param name="vsProject">The vs project.</param>
        /// <returns></returns>
        public static Imports GetImports(VSProject2 vsProject)
        {
            return VsProject2Members.GetImportsProperty().GetValue(vsProject, null) as Imports;
        }

        /// <summary>
        /// Gets the references.
        /// </summary>
        /// <param name="vsProject">The vs project.</param>
        /// <returns></returns>
        public static References GetReferences(VSProject2 vsProject)
        {
            return VsProject2Members.GetReferencesProperty().GetValue(vsProject, null) as References;
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// The cached project members.
        /// </summary>
        private sealed class VsProject2Members
        {
            /// <summary>
            /// The vs project 2 type.
            /// </summary>
            private static Type vsProject2Type;

            /// <summary>
            /// The vs project 2 imports.
            /// </summary>
            private static PropertyInfo vsProject2Imports;

            /// <summary>
            /// The vs project 2 references.
            /// </summary>
            private static PropertyInfo vsProject2References;

            /// <summary>
            /// The vs project 2 events.
            /// </summary>
            private static PropertyInfo vsProject2Events;

            /// <summary>
            /// Gets the vs project 2 type.
            /// </summary>
            /// <returns></returns>
            public static Type GetVsProject2Type()
            {
                if (vsProject2Type == null)
                {
                    // VSProject2 lives in VSLangProj80 while VSProjectEvents lives in VSLangProj,
                    // so the two caches load from different assemblies.
                    vsProject2Type = VsLangProj80Assembly.GetAssembly().GetType("VSLangProj80.VSProject2");
                }

                return vsProject2Type;
            }

            /// <summary>
            /// Gets the vs project 2 imports.
            /// </summary>
            /// <returns></returns>
            public static PropertyInfo GetImportsProperty()
            {
                if (vsProject2Imports == null)
                {
                    vsProject2Imports = GetVsProject2Type().GetProperty("Imports", PublicInstanceProperty);
                }

                return vsProject2Imports;
            }

            /// <summary>
            /// Gets the vs project 2 references.
            /// </summary>
            /// <returns></returns>
            public static PropertyInfo GetReferencesProperty()
            {
                if (vsProject2References == null)
                {
                    vsProject2References = GetVsProject2Type().GetProperty("References", PublicInstanceProperty);
                }

                return vsProject2References;
            }

            /// <summary>
            /// Gets the vs project 2 events.
            /// </summary>
            /// <returns></returns>
            public static PropertyInfo GetEventsProperty()
            {
                if (vsProject2Events == null)
                {
                    vsProject2Events = GetVsProject2Type().GetProperty("Events", PublicInstanceProperty);
                }

                return vsProject2Events;
            }
        }

        /// <summary>
        /// The cached project events members.
        /// </summary>
        private sealed class VsProjectEventsMembers
        {
            /// <summary>
            /// The vs project events type.
            /// </summary>
            private static Type vsProjectEventsType;

            /// <summary>
            /// The imports events.
            /// </summary>
            private static PropertyInfo importsEvents;

            /// <summary>
            /// The references events.
            /// </summary>
            private static PropertyInfo referencesEvents;

            /// <summary>
            /// Gets the vs project events type.
            /// </summary>
            /// <returns></returns>
            public static Type GetVsProjectEventsType()
            {
                if (vsProjectEventsType == null)
                {
                    // A null result from GetType is not cached, so each call retries the lookup,
                    // and the property getters then fail on the null type.
                    vsProjectEventsType = VsLangProjAssembly.GetAssembly().GetType("VSLangProj.VSProjectEvents");
                }

                return vsProjectEventsType;
            }

            /// <summary>
            /// Gets the imports events.
            /// </summary>
            /// <returns></returns>
            public static PropertyInfo GetImportsEventsProperty()
            {
                if (importsEvents == null)
                {
                    // The property is found by exact, case-sensitive name on VSProjectEvents and
                    // is reused for every later read.
                    importsEvents = GetVsProjectEventsType().GetProperty("ImportsEvents", PublicInstanceProperty);
                }

                return importsEvents;
            }

            /// <summary>
            /// Gets the references events.
            /// </summary>
            /// <returns></returns>
            public static PropertyInfo GetReferencesEventsProperty()
            {
                if (referencesEvents == null)
                {
                    referencesEvents = GetVsProjectEventsType().GetProperty("ReferencesEvents", PublicInstanceProperty);
                }

                return referencesEvents;
            }
        }

        #endregion
    }
}
