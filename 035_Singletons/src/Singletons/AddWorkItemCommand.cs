/*
 * Implements a command handler that reports whether its command may run and, when run, opens a new
 * Team Foundation Bug work item filled in from the first selected code review rule. GetStatus and
 * Execute both read the selected rules from the CodeReviewService resolved through the service
 * manager on every call, so no state is kept between them. Execute walks a chain of objects
 * reached only through reflection: the IDE application object, its DocumentService and
 * TeamFoundationServerExt, the active project context, a server from GetTeamFoundationServer, a
 * work item store from GetWorkItemStore, then the team project and its Bug type. Most missing
 * links are logged and then reported by throwing a message, while the private property and method
 * helpers quietly return null when their target is null.
 */
namespace Singletons
{
    /// <summary>
    /// Sealed command handler with no fields of its own; everything it needs is fetched from
    /// ServiceManager.Services at the moment GetStatus or Execute runs.
    /// </summary>
    internal sealed class AddWorkItemCommand : CommandStatusHandler
    {
        public AddWorkItemCommand()
        {
            // The constructor only sets the inherited CommandId; no other state is prepared here.
            CommandId = 8777u;
        }

        /// <summary>
        /// Returns OLECMDF flags: 0 when the review service is missing or inactive, 3 (supported
        /// and enabled) only when exactly one rule is selected, and 1 (supported but disabled)
        /// otherwise. Example: two selected rules hit the Count &gt; 1 test and return 1; one rule
        /// passes it and reaches Count &gt; 0, returning 3; a null or empty collection falls
        /// through to the final 1.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        public override global::Microsoft.VisualStudio.OLE.Interop.OLECMDF
            GetStatus()
        {
            CodeReviewService reviewService =
                (CodeReviewService)
                    global::TalreLio.Core.Services.ServiceManager.Services.GetService(
                        InstanceHolder0802.Invoke(
                            typeof (CodeReviewService).TypeHandle));

            if (reviewService != null)
            {
                if (!reviewService.IsActive())
                    return (global::Microsoft.VisualStudio.OLE.Interop.OLECMDF) 0;

                // Checking for more than one rule before checking for any rule is what limits the
                // enabled state to a single selection; swapping the two tests would enable the
                // command for multi-rule selections.
                if (reviewService.GetSelectedRules() != null)
                {
                    if (reviewService.GetSelectedRules().Count > 1)
                        return (global::Microsoft.VisualStudio.OLE.Interop.OLECMDF) 1;
                }

                global::TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection
                    rules =
                        reviewService.GetSelectedRules();
                if (rules != null)
                {
                    if (rules.Count > 0)
                        return (global::Microsoft.VisualStudio.OLE.Interop.OLECMDF) 3;
                }

                return (global::Microsoft.VisualStudio.OLE.Interop.OLECMDF) 1;
            }

            return (global::Microsoft.VisualStudio.OLE.Interop.OLECMDF) 0;
        }


        /// <summary>
        /// Builds the work item in a fixed order: resolve services, locate the document service and
        /// server extension, pick the team project, create the work item, fill Title and
        /// Description from the first selected rule, show it, and finally release the document.
        /// pvaIn and pvaOut are not read.
        /// </summary>
        public override void
            Execute(global::System.IntPtr pvaIn, global::System.IntPtr pvaOut)
        {
            // Six format lines whose placeholders {0} to {5} are filled, in order, by the
            // six-element argument array built when Description is set; adding a line here needs a
            // matching argument there.
            string[] descriptionLines = new string[]
                {
                    "Project: {0}", "File: {1}", "Item Type: {2}", "Item Name: {3}", "Line Number: {4}",
                    "Description: {5}"
                };

            global::TalreLio.CodeObjectModel.Reflection.IHandledExceptionService
                exceptionService =
                    (global::TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
                        global::TalreLio.Core.Services.ServiceManager.Services.GetService(
                            InstanceHolder0802.Invoke(
                                typeof (global::TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
                                    .TypeHandle));
            // The log messages written through exceptionService mark how far Execute got, so the
            // last one written shows which link in the chain was missing.
            exceptionService.LogHandler("AddWorkItemCommand: Start");

            try
            {
                global::TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService ambienceService =
                    (global::TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService)
                        global::TalreLio.Core.Services.ServiceManager.Services.GetService(
                            InstanceHolder0802.Invoke(
                                typeof (global::TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService).TypeHandle));
                // A missing ambience service, like a missing application object below, is only
                // logged: Execute then ends without any message shown to the user.
                if (ambienceService == null)
                {
                    exceptionService.LogHandler("AddWorkItemCommand: ambienceAddInService is Null");
                }

                if (ambienceService != null)
                {
                    object applicationObject = ambienceService.ApplicationObject;

                    if (applicationObject == null)
                        exceptionService.LogHandler("AddWorkItemCommand: applicationObject is Null");

                    if (applicationObject != null)
                    {
                        // Declared outside the try so the reference stays usable for
                        // CreateWorkItem, ShowWorkItem and Release after the try ends.
                        object documentService = null;
                        // The try covers only the DocumentService lookup, so a
                        // TargetInvocationException from any later reflective call is not
                        // converted by the catch below.
                        try
                        {
                            object[] getObjectArgs =
                            {
                                "Microsoft.VisualStudio.TeamFoundation.WorkItemTracking.DocumentService"
                            };

                            documentService = this.InvokeMethod(
                                "GetObject", applicationObject, getObjectArgs);

                            if (documentService == null)
                            {
                                exceptionService.LogHandler(
                                    "AddWorkItemCommand: DocumentService is Null.");
                                throw ProjectTemplateSelector.Invoke(
                                    "Team Foundation Client is not installed.");
                            }
                        }
                        catch (global::System.Reflection.TargetInvocationException)
                        {
                            // A TargetInvocationException from the GetObject lookup is replaced by
                            // the same not-installed message used when the lookup returns null.
                            throw ProjectTemplateSelector.Invoke(
                                "Team Foundation Client is not installed.");
                        }

                        exceptionService.LogHandler(
                            "AddWorkItemCommand: documentServiceObj is NOT Null");
                        // The second GetObject call is not wrapped in a try, so a failure here
                        // surfaces as whatever exception the reflective call raises.
                        object serverExt = this.InvokeMethod(
                            "GetObject", applicationObject, new object[]
                                {
                                    "Microsoft.VisualStudio.TeamFoundation.TeamFoundationServerExt"
                                });

                        if (serverExt == null)
                        {
                            exceptionService.LogHandler("AddWorkItemCommand: TeamFoundationServerExt is Null.");
                            throw ProjectTemplateSelector.Invoke(
                                "Team Foundation Client is not installed.");
                        }

                        exceptionService.LogHandler("AddWorkItemCommand: TeamFoundationServerExt is NOT Null");

                        // The active project context supplies both the DomainUri used to reach the
                        // server and the ProjectName used to pick the team project.
                        object projectContext = this.GetPropertyValue(
                            "ActiveProjectContext", serverExt);

                        if (projectContext == null)
                        {
                            exceptionService.LogHandler("AddWorkItemCommand: ActiveProjectContext is Null.");

                            throw ProjectTemplateSelector.Invoke(
                                "Team Foundation Client is not installed.");
                        }

                        // The as cast turns a missing value and a non-string value alike into
                        // null, and both lead to the connect-using-Team-Explorer message.
                        string domainUri =
                            this.GetPropertyValue("DomainUri", projectContext) as string;
                        if (domainUri == null)
                        {
                            exceptionService.LogHandler("AddWorkItemCommand: DomainUri is Null.");

                            throw ProjectTemplateSelector.Invoke(
                                "You need to connect to Team Foundation Server using Team Explorer.");
                        }

                        object server =
                            this.GetTeamFoundationServer(domainUri);
                        if (server == null)
                        {
                            exceptionService.LogHandler("AddWorkItemCommand: TeamFoundationServerFactory.GetServer is Null.");

                            throw ProjectTemplateSelector.Invoke(
                                "You need to connect to Team Foundation Server using Team Explorer.");
                        }

                        object project = null;
                        // The store is not null-checked; if it is null, GetPropertyValue returns
                        // null for Projects, and the project lookup that follows also yields null,
                        // ending in the Team Projects message.
                        object workItemStore = this.GetWorkItemStore(server);

                        object projects =
                            this.GetPropertyValue("Projects", workItemStore);

                        // ProjectName chooses how the project is found. Example: with no name and
                        // a Projects collection of Count 3, the project at index 0 is taken; with
                        // a name, the Item indexer is called with that name.
                        string projectName =
                            this.GetPropertyValue("ProjectName", projectContext) as string;
                        if (projectName == null)
                        {
                            if (projects != null)
                            {
                                // The result of the Count read is unboxed directly to int, so this
                                // path expects Projects to expose an integer Count.
                                int projectCount =
                                    (int) this.GetPropertyValue("Count", projects);
                                if (projectCount > 0)
                                    project = this.GetPropertyValue(
                                        "Item", projects, new object[] {(int) 0});
                            }
                        }
                        else
                        {
                            // When projects is null, the null-target guard makes this return null,
                            // so a named project with no collection still ends in the Team
                            // Projects message below.
                            project = this.GetPropertyValue(
                                "Item", projects, new object[] {projectName});
                        }

                        if (project == null)
                        {
                            exceptionService.LogHandler(
                                "AddWorkItemCommand: Active Project is Null.");

                            throw ProjectTemplateSelector.Invoke(
                                "You need to access Team Projects in Team Foundation Server using Team Explorer.");
                        }

                        object workItemTypes =
                            this.GetPropertyValue("WorkItemTypes", project);
                        if (workItemTypes == null)
                        {
                            exceptionService.LogHandler(
                                "AddWorkItemCommand: WorkItemTypes is Null.");

                            throw ProjectTemplateSelector.Invoke(
                                "You need to access Team Projects in Team Foundation Server using Team Explorer.");
                        }

                        // The Bug type is fetched through the Item indexer by name and is not
                        // null-checked; if it is null, the Name and Project reads below also
                        // return null and those nulls go to CreateWorkItem.
                        object bugType = this.GetPropertyValue(
                            "Item", workItemTypes, new object[] {"Bug"});

                        string workItemTypeName =
                            this.GetPropertyValue("Name", bugType) as string;
                        object typeProject =
                            this.GetPropertyValue("Project", bugType);
                        string teamProjectName =
                            this.GetPropertyValue("Name", typeProject) as string;
                        // CreateWorkItem receives the server, team project name, work item type
                        // name and this handler; the same handler instance is passed to Release in
                        // the finally block, so the two calls must keep using the same object.
                        object document = this.InvokeMethod(
                            "CreateWorkItem", documentService, new object[]
                                {
                                    server, teamProjectName,
                                    workItemTypeName, this
                                });

                        // The finally block runs Release even when Load, the property writes or
                        // ShowWorkItem throw, as long as CreateWorkItem returned a document.
                        try
                        {
                            // IsLoaded is unboxed to bool, and Load runs only when it is false, so
                            // Item is read from a loaded document.
                            bool isLoaded =
                                (bool) this.GetPropertyValue("IsLoaded", document);
                            if (!isLoaded)
                                this.InvokeMethod("Load", document);

                            object workItem =
                                this.GetPropertyValue("Item", document);
                            // If the work item, review service or rules are missing, the fields
                            // stay unset but the document is still shown below.
                            if (workItem != null)
                            {
                                CodeReviewService reviewService =
                                    (CodeReviewService)
                                        global::TalreLio.Core.Services.ServiceManager.Services.GetService(
                                            InstanceHolder0802.Invoke(
                                                typeof (CodeReviewService).TypeHandle));
                                if (reviewService != null)
                                {
                                    global::TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection
                                        rules =
                                            reviewService.GetSelectedRules();
                                    if (rules != null)
                                    {
                                        if (rules.Count > 0)
                                        {
                                            // Index 0 is used; when GetStatus has enabled the
                                            // command, exactly one rule is selected, so this is
                                            // that rule.
                                            global::TalreLio.CodeItRight.Sdk.Core.Rules.IRule
                                                rule =
                                                    reviewService.GetSelectedRules()[0];
                                            this.SetPropertyValue(
                                                "Title", workItem, new object[]
                                                    {
                                                        OasisSlot.Invoke(
                                                            "CodeIt.Right: ",
                                                            rule.Title)
                                                    });

                                            // Starts empty so that a rule without a violation
                                            // description still fills placeholder {5} with an
                                            // empty string.
                                            string
                                                description =
                                                    string.Empty;

                                            if (rule.ViolationDescription != null)
                                            {
                                                // OnyxSlot receives the description, a pattern that
                                                // matches tag-like spans from an opening angle
                                                // bracket to the next closing one, such as <b> or
                                                // </p>, and an empty replacement; the result then
                                                // passes through InstanceHolder1293 with
                                                // DefaultGauge's value and a single space, and
                                                // through InstanceHolder1203.
                                                description =
                                                    OnyxSlot.Invoke(
                                                        rule.ViolationDescription,
                                                        "<(/?[^\\>]+)>", string.Empty);

                                                description =
                                                    InstanceHolder1203.Call(
                                                        InstanceHolder1293.Call(
                                                            description, DefaultGauge.Invoke(), " "));
                                            }
                                            // The arguments follow the placeholder order: project,
                                            // full file name, item type, item name, line number,
                                            // cleaned description; each null rule field is swapped
                                            // for an empty string before formatting.
                                            this.SetPropertyValue(
                                                "Description", workItem, new object[]
                                                    {
                                                        SelfInstanceHolder104.Invoke(
                                                            ProjectReferenceGraph.Invoke(),
                                                            SingletonHolder057.Invoke(
                                                                DefaultGauge.Invoke(),
                                                                descriptionLines),
                                                            new object[]
                                                                {
                                                                    (rule.Project ?? string.Empty),
                                                                    (rule.GetFullFileName() ??
                                                                     string.Empty), (rule.ItemType ?? string.Empty),
                                                                    (rule.ItemName ??
                                                                     string.Empty),
                                                                    (rule.LineNumber ??
                                                                     string.Empty), description
                                                                })
                                                    });
                                        }
                                    }
                                }
                            }

                            // ShowWorkItem runs whether or not Title and Description were set, so
                            // the user always sees the created item once creation succeeds.
                            this.InvokeMethod(
                                "ShowWorkItem", documentService, new object[]
                                    {
                                        document
                                    });
                        }
                        finally
                        {
                            // Release is skipped when CreateWorkItem gave back null, since there
                            // is no document to release.
                            if (document != null)
                                this.InvokeMethod(
                                    "Release", document, new object[] {this});
                        }
                    }
                }
            }
            catch (global::System.NotSupportedException ex)
            {
                // Only NotSupportedException is caught and shown as an error dialog parented to a
                // WinWrapper around the application object; exceptions of any other type leave
                // Execute unhandled.
                global::TalreLio.Core.Utils.WinWrapper window =
                    new global::TalreLio.Core.Utils.WinWrapper();
                global::TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService addInService =
                    (global::TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService)
                        global::TalreLio.Core.Services.ServiceManager.Services.GetService(
                            InstanceHolder0802.Invoke(
                                typeof(global::TalreLio.CodeObjectModel.Reflection.IAmbienceAddInService).TypeHandle));
                window.applicationObject =
                    addInService.ApplicationObject;

                global::TalreLio.CodeObjectModel.Reflection.IMessageService messageService =
                    (global::TalreLio.CodeObjectModel.Reflection.IMessageService)
                        global::TalreLio.Core.Services.ServiceManager.Services.GetService(
                            InstanceHolder0802.Invoke(
                                typeof (global::TalreLio.CodeObjectModel.Reflection.IMessageService).TypeHandle));
                messageService.ShowError(window,
                                         StaticHolder18.Call(
                                             ex), global::TalreLio.Core.Constants.ApplicationShortName);
            }
        }

        /// <summary>
        /// Reads a plain property by passing a null args array; a null literal given for a params
        /// parameter passes a null array, not an array holding null.
        /// </summary>
        private object GetPropertyValue(
            string name,
            object target)
        {
            return this.GetPropertyValue(name,
                                         target, null);
        }

        /// <summary>
        /// Returns null for a null target or when GadgetRing rejects the target's type; otherwise
        /// calls TypeMemberInvoker with GetProperty, a null binder, the target and args. For
        /// indexers such as Item, args carry the index value, e.g. { 0 } or { "Bug" }.
        /// </summary>
        private object GetPropertyValue(
            string name,
            object target,
            params object[] args)
        {
            if (target !=
                null)
            {
                global::System.Type type =
                    InstanceHolder06.Call(
                        target);
                if (GadgetRing.Invoke(
                    type, null))
                    return
                        TypeMemberInvoker.Call(type,
                                               name,
                                               global::System.Reflection.
                                                   BindingFlags.
                                                   GetProperty, null,
                                               target,
                                               args);
            }

            return null;
        }

        /// <summary>
        /// Same guard as GetPropertyValue but with SetProperty; args holds the new value, and a
        /// null target makes the call do nothing without any error.
        /// </summary>
        private void SetPropertyValue(
            string name,
            object target,
            params object[] args)
        {
            if (target !=
                null)
            {
                global::System.Type type =
                    InstanceHolder06.Call(
                        target);
                if (GadgetRing.Invoke(
                    type, null))
                    TypeMemberInvoker.Call(type,
                                           name,
                                           global::System.Reflection.
                                               BindingFlags.SetProperty,
                                           null,
                                           target,
                                           args);
            }
        }

        /// <summary>
        /// Calls a method with no arguments by passing a null args array, as used for Load.
        /// </summary>
        private object InvokeMethod(
            string name,
            object target)
        {
            return this.InvokeMethod(name,
                                     target, null);
        }

        /// <summary>
        /// Returns null for a null target or when GadgetRing rejects the type; otherwise calls the
        /// named member with the InvokeMethod flag and returns its result.
        /// </summary>
        private object InvokeMethod(
            string methodName,
            object target,
            params object[] args)
        {
            if (target !=
                null)
            {
                global::System.Type type =
                    InstanceHolder06.Call(
                        target);
                if (GadgetRing.Invoke(
                    type, null))
                    return
                        TypeMemberInvoker.Call(type,
                                               methodName,
                                               global::System.Reflection.
                                                   BindingFlags.
                                                   InvokeMethod, null,
                                               target,
                                               args);
            }

            return null;
        }

        /// <summary>
        /// Calls a public static method on the given type with a null target; returns null when
        /// GadgetRing rejects the type, which is how GetTeamFoundationServer reaches GetServer.
        /// </summary>
        private object InvokeStaticMethod(string methodName,
                                          global::System.Type type,
                                          params object[] args)
        {
            if (GadgetRing.Invoke(type,
                                  null))
                return
                    TypeMemberInvoker.Call(type,
                                           methodName,
                                           global::System.Reflection.BindingFlags
                                               .Static |
                                           global::System.Reflection.BindingFlags
                                               .Public |
                                           global::System.Reflection.BindingFlags
                                               .InvokeMethod, null,
                                           null,
                                           args);

            return null;
        }

        /// <summary>
        /// Finds the TeamFoundationServerFactory type in up to three stages and calls its static
        /// GetServer with the URI and a null second argument. Each later stage runs only while the
        /// InstanceHolder0752 test that opened the search still holds for factoryType; a null
        /// return leads Execute to the connect-using-Team-Explorer message.
        /// </summary>
        private object GetTeamFoundationServer(
            string serverUri)
        {
            global::System.Type factoryType =
                InstanceHolder1002.Invoke(
                    "Microsoft.TeamFoundation.Client.TeamFoundationServerFactory", false);
            if (InstanceHolder0752.Invoke(
                factoryType, null))
            {
                if (SlotHolder116.Invoke() != null)
                {
                    // The first stage scans the assemblies returned for SlotHolder116's value; the
                    // loop has no break, so if two assemblies match, the lookup in the later one
                    // is what remains in factoryType.
                    global::System.Reflection.Assembly[] assemblies =
                        StaticHolder54.Call(
                            SlotHolder116.Invoke());
                    if (assemblies != null)
                    {
                        // An assembly is used only when its name matches
                        // "Microsoft.TeamFoundation.Client" both through its length and
                        // through the case-insensitive SingletonHolder1002 comparison.
                        for (int count =
                            assemblies.Length, index = 0
                             ; index < count; index++)
                        {
                            global::System.Reflection.Assembly assembly =
                                assemblies[index];
                            if (CairnSlot.Invoke(
                                assembly, null))
                            {
                                if (SlotHolder024.Call(
                                    assembly) != null)
                                {
                                    // The expected name has 31 characters, so any assembly whose
                                    // name is longer, even one starting with the same text, is
                                    // rejected here before the comparison.
                                    if ("Microsoft.TeamFoundation.Client".Length ==
                                        SlotHolder024.Call(assembly).Length)
                                    {
                                        if (SingletonHolder1002.Invoke(
                                            "Microsoft.TeamFoundation.Client",
                                            SlotHolder024.Call(
                                                assembly), true,
                                            ProjectReferenceGraph.Invoke()) == 0)
                                            factoryType =
                                                InstanceHolder025.Call(
                                                    assembly,
                                                    "Microsoft.TeamFoundation.Client.TeamFoundationServerFactory",
                                                    false);
                                    }
                                }
                            }
                        }
                    }
                }

                if (InstanceHolder0752.Invoke(
                    factoryType, null))
                {
                    // The second stage builds a path to Microsoft.TeamFoundation.Client.dll under
                    // the IDE private assemblies folder and loads it through its AssemblyName only
                    // when SingletonHolder1082 accepts that path.
                    string privateAssembliesPath =
                        global::TalreLio.Core.Services.FileUtilityService.IdePrivateAssembliesPath;
                    if (privateAssembliesPath != null)
                    {
                        string assemblyPath =
                            QuarrySlot.Invoke(
                                privateAssembliesPath, "Microsoft.TeamFoundation.Client.dll");
                        if (SingletonHolder1082.Invoke(
                            assemblyPath))
                        {
                            global::System.Reflection.AssemblyName assemblyName =
                                Holder0442.Invoke(
                                    assemblyPath);
                            if (assemblyName != null)
                            {
                                global::System.Reflection.Assembly assembly = null;
                                try
                                {
                                    // A FileLoadException is logged as text and any other
                                    // exception through LogExceptionHandler; in both cases
                                    // assembly stays null and the CairnSlot test below decides
                                    // whether a type lookup happens.
                                    assembly =
                                        AnchorSlot2.Invoke(
                                            assemblyName);
                                }
                                catch (global::System.IO.FileLoadException exc)
                                {
                                    global::TalreLio.CodeObjectModel.Reflection.IHandledExceptionService
                                        exceptionService =
                                            (global::TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
                                                global::TalreLio.Core.Services.ServiceManager.Services.GetService(
                                                    InstanceHolder0802.Invoke(
                                                        typeof (global::TalreLio.CodeObjectModel.Reflection.
                                                            IHandledExceptionService).TypeHandle));
                                    exceptionService.LogHandler(
                                        StaticHolder100.Call(
                                            exc));
                                }
                                catch (global::System.Exception ex)
                                {
                                    global::TalreLio.CodeObjectModel.Reflection.IHandledExceptionService
                                        exceptionService =
                                            (global::TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
                                                global::TalreLio.Core.Services.ServiceManager.Services.GetService(
                                                    InstanceHolder0802.Invoke(
                                                        typeof (global::TalreLio.CodeObjectModel.Reflection.
                                                            IHandledExceptionService).TypeHandle));
                                    exceptionService.LogExceptionHandler(ex);
                                }

                                if (CairnSlot.Invoke(
                                    assembly, null))
                                    factoryType =
                                        InstanceHolder025.Call(
                                            assembly,
                                            "Microsoft.TeamFoundation.Client.TeamFoundationServerFactory", false);
                            }
                        }
                    }
                }

                if (InstanceHolder0752.Invoke(
                    factoryType, null))
                {
                    global::System.Reflection.Assembly assembly = null;
                    try
                    {
                        // The third stage asks InstanceHolder057 for the assembly by its bare
                        // name, with no version or path.
                        assembly =
                            InstanceHolder057.Invoke(
                                "Microsoft.TeamFoundation.Client");
                    }
                    catch (global::System.IO.FileLoadException exc)
                    {
                        global::TalreLio.CodeObjectModel.Reflection.IHandledExceptionService
                            exceptionService =
                                (global::TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
                                    global::TalreLio.Core.Services.ServiceManager.Services.GetService(
                                        InstanceHolder0802.Invoke(
                                            typeof (global::TalreLio.CodeObjectModel.Reflection.
                                                IHandledExceptionService).TypeHandle));
                        exceptionService.LogHandler(
                            StaticHolder100.Call(exc));
                    }
                    catch (global::System.IO.FileNotFoundException exc)
                    {
                        // Only this method catches FileNotFoundException separately and logs it as
                        // text; GetWorkItemStore lets the same case reach its general catch
                        // instead.
                        global::TalreLio.CodeObjectModel.Reflection.IHandledExceptionService
                            exceptionService =
                                (global::TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
                                    global::TalreLio.Core.Services.ServiceManager.Services.GetService(
                                        InstanceHolder0802.Invoke(
                                            typeof (global::TalreLio.CodeObjectModel.Reflection.
                                                IHandledExceptionService).TypeHandle));
                        exceptionService.LogHandler(
                            SelfInstanceHolder013.Call(
                                exc));
                    }
                    catch (global::System.Exception ex)
                    {
                        global::TalreLio.CodeObjectModel.Reflection.IHandledExceptionService
                            exceptionService =
                                (global::TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
                                    global::TalreLio.Core.Services.ServiceManager.Services.GetService(
                                        InstanceHolder0802.Invoke(
                                            typeof (global::TalreLio.CodeObjectModel.Reflection.
                                                IHandledExceptionService).TypeHandle));
                        exceptionService.LogExceptionHandler(ex);
                    }

                    if (CairnSlot.Invoke(
                        assembly, null))
                        factoryType =
                            InstanceHolder025.Call(
                                assembly,
                                "Microsoft.TeamFoundation.Client.TeamFoundationServerFactory", false);
                }
            }

            // If no stage produced a type that GadgetRing accepts, null is returned without
            // calling GetServer.
            if (GadgetRing.Invoke(factoryType,
                                  null))
            {
                return
                    this.InvokeStaticMethod("GetServer", factoryType, new object[]
                        {
                            serverUri, null
                        });
            }

            return null;
        }

        /// <summary>
        /// Mirrors GetTeamFoundationServer for the WorkItemStore type in
        /// Microsoft.TeamFoundation.WorkItemTracking.Client, using the same three stages, then asks
        /// the server for the store by calling its GetService method with that Type.
        /// </summary>
        private object GetWorkItemStore(object server)
        {
            global::System.Type storeType =
                InstanceHolder1002.Invoke(
                    "Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItemStore", false);
            if (InstanceHolder0752.Invoke(
                storeType, null))
            {
                if (SlotHolder116.Invoke() != null)
                {
                    global::System.Reflection.Assembly[] assemblies =
                        StaticHolder54.Call(
                            SlotHolder116.Invoke());
                    if (assemblies != null)
                    {
                        for (int count =
                            assemblies.Length, index = 0
                             ; index < count; index++)
                        {
                            global::System.Reflection.Assembly assembly =
                                assemblies[index];
                            if (CairnSlot.Invoke(
                                assembly, null))
                            {
                                if (SlotHolder024.Call(
                                    assembly) != null)
                                {
                                    // The expected name has 48 characters; the length test rejects
                                    // longer names before the comparison runs.
                                    if ("Microsoft.TeamFoundation.WorkItemTracking.Client".Length ==
                                        SlotHolder024.Call(assembly).Length)
                                    {
                                        if (SingletonHolder1002.Invoke(
                                            "Microsoft.TeamFoundation.WorkItemTracking.Client",
                                            SlotHolder024.Call(
                                                assembly), true,
                                            ProjectReferenceGraph.Invoke()) == 0)
                                            storeType =
                                                InstanceHolder025.Call(
                                                    assembly,
                                                    "Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItemStore",
                                                    false);
                                    }
                                }
                            }
                        }
                    }
                }

                if (InstanceHolder0752.Invoke(
                    storeType, null))
                {
                    string privateAssembliesPath =
                        global::TalreLio.Core.Services.FileUtilityService.IdePrivateAssembliesPath;
                    if (privateAssembliesPath != null)
                    {
                        // Uses the same private assemblies folder as the server lookup, with the
                        // WorkItemTracking client file name.
                        string assemblyPath =
                            QuarrySlot.Invoke(
                                privateAssembliesPath,
                                "Microsoft.TeamFoundation.WorkItemTracking.Client.dll");
                        if (SingletonHolder1082.Invoke(
                            assemblyPath))
                        {
                            global::System.Reflection.AssemblyName assemblyName =
                                Holder0442.Invoke(
                                    assemblyPath);
                            if (assemblyName != null)
                            {
                                global::System.Reflection.Assembly assembly = null;
                                try
                                {
                                    assembly =
                                        AnchorSlot2.Invoke(
                                            assemblyName);
                                }
                                catch (global::System.IO.FileLoadException exc)
                                {
                                    global::TalreLio.CodeObjectModel.Reflection.IHandledExceptionService
                                        exceptionService =
                                            (global::TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
                                                global::TalreLio.Core.Services.ServiceManager.Services.GetService(
                                                    InstanceHolder0802.Invoke(
                                                        typeof (global::TalreLio.CodeObjectModel.Reflection.
                                                            IHandledExceptionService).TypeHandle));
                                    exceptionService.LogHandler(
                                        StaticHolder100.Call(
                                            exc));
                                }
                                catch (global::System.Exception ex)
                                {
                                    global::TalreLio.CodeObjectModel.Reflection.IHandledExceptionService
                                        exceptionService =
                                            (global::TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
                                                global::TalreLio.Core.Services.ServiceManager.Services.GetService(
                                                    InstanceHolder0802.Invoke(
                                                        typeof (global::TalreLio.CodeObjectModel.Reflection.
                                                            IHandledExceptionService).TypeHandle));
                                    exceptionService.LogExceptionHandler(ex);
                                }

                                if (CairnSlot.Invoke(
                                    assembly, null))
                                    storeType =
                                        InstanceHolder025.Call(
                                            assembly,
                                            "Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItemStore",
                                            false);
                            }
                        }
                    }
                }

                if (InstanceHolder0752.Invoke(
                    storeType, null))
                {
                    global::System.Reflection.Assembly assembly = null;
                    try
                    {
                        // Without a separate FileNotFoundException catch here, a missing file is
                        // logged through LogExceptionHandler by the general catch rather than as a
                        // text line.
                        assembly =
                            InstanceHolder057.Invoke(
                                "Microsoft.TeamFoundation.WorkItemTracking.Client");
                    }
                    catch (global::System.IO.FileLoadException exc)
                    {
                        global::TalreLio.CodeObjectModel.Reflection.IHandledExceptionService
                            exceptionService =
                                (global::TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
                                    global::TalreLio.Core.Services.ServiceManager.Services.GetService(
                                        InstanceHolder0802.Invoke(
                                            typeof (global::TalreLio.CodeObjectModel.Reflection.
                                                IHandledExceptionService).TypeHandle));
                        exceptionService.LogHandler(
                            StaticHolder100.Call(exc));
                    }
                    catch (global::System.Exception ex)
                    {
                        global::TalreLio.CodeObjectModel.Reflection.IHandledExceptionService
                            exceptionService =
                                (global::TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)
                                    global::TalreLio.Core.Services.ServiceManager.Services.GetService(
                                        InstanceHolder0802.Invoke(
                                            typeof (global::TalreLio.CodeObjectModel.Reflection.
                                                IHandledExceptionService).TypeHandle));
                        exceptionService.LogExceptionHandler(ex);
                    }

                    if (CairnSlot.Invoke(
                        assembly, null))
                        storeType =
                            InstanceHolder025.Call(
                                assembly,
                                "Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItemStore", false);
                }
            }

            if (GadgetRing.Invoke(storeType,
                                  null))
            {
                // The store Type is passed to the server's own GetService instance method; a null
                // server makes InvokeMethod return null, and that null reaches Execute unchecked.
                return
                    this.InvokeMethod("GetService", server, new object[]
                        {
                            storeType
                        });
            }

            return null;
        }
    }
}
