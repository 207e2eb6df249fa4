/*
 * Builds a factory type at run time with Reflection.Emit. The factory finds a settings file for a
 * project, parses it as XML into an instance of a caller-supplied settings type, and caches that
 * instance by file path. CreateSettingsFactoryType defines the type's fields, constructor and Core
 * property and looks up every method the generated IL calls. It then has the three Emit methods
 * write the method bodies and bakes the type. In the emitted type, Create calls GetSettingsFile to
 * choose a path, answers from the _cache dictionary on a hit, and otherwise calls CreateSettings,
 * which builds the settings object and adds it to the cache. Create traps any exception, logs it
 * and returns null, as it also does when no usable settings file exists.
 */
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Xml;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;

namespace App.Support
{
    /// <summary>
    /// Holds nothing but the assembly builder; all factory state lives in fields of the emitted
    /// type.
    /// </summary>
    internal sealed class SettingsFactoryEmitter
    {
        /// <summary>
        /// Target of the emitted module. Each CreateSettingsFactoryType call defines a module named
        /// ProjectSettingsFactoryBuilder here, and a dynamic assembly rejects a second module with
        /// the same name, so one builder supports one call.
        /// </summary>
        private AssemblyBuilder assemblyBuilder;

        internal SettingsFactoryEmitter(AssemblyBuilder assemblyBuilder)
        {
            this.assemblyBuilder = assemblyBuilder;
        }

        /// <summary>
        /// Returns the baked factory type. coreType is the Core property type and the first
        /// settings-constructor argument; settingsType is what Create returns and the cache stores.
        /// The emitted constructor takes (defaultSettings, solutionDirectory) and leaves Core
        /// unset.
        /// </summary>
        public Type CreateSettingsFactoryType(Type coreType, Type settingsType)
        {
            ModuleBuilder moduleBuilder = assemblyBuilder.DefineDynamicModule("ProjectSettingsFactoryBuilder");
            TypeBuilder typeBuilder = moduleBuilder.DefineType("ProjectSettingsFactory");
            FieldBuilder defaultSettingsField = typeBuilder.DefineField("_defaultSettings", typeof(string), FieldAttributes.Private);
            FieldInfo solutionDirectoryField = typeBuilder.DefineField("_solutionDirectory", typeof(string), FieldAttributes.Private);
            FieldBuilder coreField = typeBuilder.DefineField("_core", coreType, FieldAttributes.Private);
            // The value type is known only at run time, so the closed Dictionary<string,
            // settingsType> comes from MakeGenericType. Its default comparer is ordinal and
            // case-sensitive, so paths differing only in letter case become separate entries.
            Type cacheType = typeof(System.Collections.Generic.Dictionary<,>).MakeGenericType(new Type[] { typeof(string), settingsType });
            FieldBuilder cacheField = typeBuilder.DefineField("_cache", cacheType, FieldAttributes.Private);

            ConstructorBuilder constructorBuilder = typeBuilder.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new Type[] { typeof(string), typeof(string) });
            constructorBuilder.DefineParameter(1, ParameterAttributes.None, "defaultSettings");
            constructorBuilder.DefineParameter(2, ParameterAttributes.None, "solutionDirectory");
            ILGenerator constructorIl = constructorBuilder.GetILGenerator();
            constructorIl.Emit(OpCodes.Ldarg_0);
            // Chains to the object base constructor before any field is stored, as every
            // constructor must call a base constructor.
            constructorIl.Emit(OpCodes.Call, typeof(object).GetConstructor(Type.EmptyTypes));
            constructorIl.Emit(OpCodes.Nop);
            constructorIl.Emit(OpCodes.Nop);
            constructorIl.Emit(OpCodes.Ldarg_0);
            constructorIl.Emit(OpCodes.Ldarg_1);
            constructorIl.Emit(OpCodes.Stfld, defaultSettingsField);
            constructorIl.Emit(OpCodes.Ldarg_0);
            constructorIl.Emit(OpCodes.Ldarg_2);
            constructorIl.Emit(OpCodes.Stfld, solutionDirectoryField);
            // Each factory instance gets its own empty cache, so instances do not share loaded
            // settings.
            constructorIl.Emit(OpCodes.Ldarg_0);
            constructorIl.Emit(OpCodes.Newobj, cacheType.GetConstructor(Type.EmptyTypes));
            constructorIl.Emit(OpCodes.Stfld, cacheField);
            constructorIl.Emit(OpCodes.Nop);
            constructorIl.Emit(OpCodes.Ret);

            // FamANDAssem (2) ORed with Family (4) gives 6, the same access bits as Public, so
            // these accessors end up public.
            MethodAttributes accessorAttributes = MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.HideBySig | MethodAttributes.SpecialName;
            // Plain field accessors. Only set_Core writes _core, so it stays null until Core is
            // assigned, and CreateSettings then passes that null to the settings constructor.
            MethodBuilder getCoreMethod = typeBuilder.DefineMethod("get_Core", accessorAttributes, CallingConventions.Standard, coreType, Type.EmptyTypes);
            ILGenerator getCoreIl = getCoreMethod.GetILGenerator();
            getCoreIl.Emit(OpCodes.Ldarg_0);
            getCoreIl.Emit(OpCodes.Ldfld, coreField);
            getCoreIl.Emit(OpCodes.Ret);

            MethodBuilder setCoreMethod = typeBuilder.DefineMethod("set_Core", accessorAttributes, CallingConventions.Standard, null, new Type[] { coreType });
            ILGenerator setCoreIl = setCoreMethod.GetILGenerator();
            setCoreIl.Emit(OpCodes.Ldarg_0);
            setCoreIl.Emit(OpCodes.Ldarg_1);
            setCoreIl.Emit(OpCodes.Stfld, coreField);
            setCoreIl.Emit(OpCodes.Ret);

            PropertyBuilder coreProperty = typeBuilder.DefineProperty("Core", PropertyAttributes.None, coreType, new Type[] { coreType });
            coreProperty.SetGetMethod(getCoreMethod);
            coreProperty.SetSetMethod(setCoreMethod);

            BindingFlags publicStatic = BindingFlags.Public | BindingFlags.Static;
            BindingFlags publicInstance = BindingFlags.Public | BindingFlags.Instance;

            // Handles for every external call the IL makes. Each lookup names an exact parameter
            // list so the intended overload is bound; a lookup that matches nothing gives null.
            MethodInfo concat = typeof(string).GetMethod("Concat", publicStatic, null, new Type[] { typeof(string), typeof(string) }, null);
            MethodInfo logHandler = typeof(UnhandledExceptionManager).GetMethod("LogHandler", publicStatic, null, new Type[] { typeof(string) }, null);
            MethodInfo fileExists = typeof(File).GetMethod("Exists", publicStatic, null, new Type[] { typeof(string) }, null);
            MethodInfo getDirectoryName = typeof(Path).GetMethod("GetDirectoryName", publicStatic, null, new Type[] { typeof(string) }, null);
            MethodInfo combine = typeof(Path).GetMethod("Combine", publicStatic, null, new Type[] { typeof(string), typeof(string) }, null);
            // MakeByRefType yields the by-reference string type that an out string parameter uses,
            // which selects the (string, out string) signature.
            MethodInfo getContentFromFile = typeof(FileUtilityService).GetMethod("GetContentFromFile", publicStatic, null, new Type[] { typeof(string), typeof(string).MakeByRefType() }, null);
            ConstructorInfo xmlDocumentConstructor = typeof(XmlDocument).GetConstructor(BindingFlags.Public | BindingFlags.Instance, null, new Type[0], null);
            MethodInfo loadXml = typeof(XmlDocument).GetMethod("LoadXml", publicInstance, null, new Type[] { typeof(string) }, null);
            MethodInfo getLastWriteTime = typeof(File).GetMethod("GetLastWriteTime", publicStatic, null, new Type[] { typeof(string) }, null);
            // settingsType needs a public instance constructor taking (coreType, string,
            // XmlDocument, DateTime). CreateSettings pushes the core, the path, the parsed
            // document and the last write time in exactly that order.
            ConstructorInfo settingsConstructor = settingsType.GetConstructor(publicInstance, null, new Type[] { coreType, typeof(string), typeof(XmlDocument), typeof(DateTime) }, null);
            MethodInfo cacheAdd = cacheType.GetMethod("Add", publicInstance, null, new Type[] { typeof(string), settingsType }, null);
            MethodInfo cacheContainsKey = cacheType.GetMethod("ContainsKey", publicInstance, null, new Type[] { typeof(string) }, null);
            MethodInfo cacheGetItem = cacheType.GetMethod("get_Item", publicInstance, null, new Type[] { typeof(string) }, null);
            MethodInfo formatOne = typeof(string).GetMethod("Format", publicStatic, null, new Type[] { typeof(string), typeof(object) }, null);
            MethodInfo formatTwo = typeof(string).GetMethod("Format", publicStatic, null, new Type[] { typeof(string), typeof(object), typeof(object) }, null);

            // GetSettingsFile and CreateSettings are emitted first because Create's IL calls their
            // MethodBuilders.
            MethodBuilder getSettingsFileMethod = EmitGetSettingsFileMethod(typeBuilder, concat, logHandler, fileExists, getDirectoryName, combine, solutionDirectoryField);
            MethodBuilder createSettingsMethod = EmitCreateSettingsMethod(typeBuilder, settingsType, coreType, xmlDocumentConstructor, settingsConstructor, getContentFromFile, loadXml, getLastWriteTime, cacheAdd, coreField, cacheField);
            EmitCreateMethod(typeBuilder, settingsType, logHandler, concat, getSettingsFileMethod, fileExists, cacheContainsKey, cacheGetItem, formatOne, formatTwo, createSettingsMethod, defaultSettingsField, cacheField);
            // Once CreateType runs, no members can be added, so every method body must already be
            // written.
            Type factoryType = typeBuilder.CreateType();
            return factoryType;
        }

        /// <summary>
        /// Emits Create(projectFilePath, readOnly). It sets path = GetSettingsFile(projectFilePath,
        /// _defaultSettings). If path is null or the file is missing, Create logs and returns null.
        /// If _cache holds path, it returns that entry; otherwise it logs the path and returns
        /// CreateSettings(path). An exception is logged and ends in the same null return.
        /// </summary>
        public MethodBuilder EmitCreateMethod(TypeBuilder typeBuilder, Type settingsType, MethodInfo logHandler, MethodInfo concat, MethodInfo getSettingsFile, MethodInfo fileExists, MethodInfo cacheContainsKey, MethodInfo cacheGetItem, MethodInfo formatOne, MethodInfo formatTwo, MethodInfo createSettings, FieldInfo defaultSettingsField, FieldInfo cacheField)
        {
            // Same access bits as the Core accessors, so Create is public.
            MethodAttributes attributes = MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.HideBySig;
            MethodBuilder methodBuilder = typeBuilder.DefineMethod("Create", attributes);
            MethodInfo logExceptionHandler = typeof(UnhandledExceptionManager).GetMethod("LogExceptionHandler", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(string), typeof(Exception) }, null);
            methodBuilder.SetReturnType(settingsType);
            methodBuilder.SetParameters(new Type[] { typeof(string), typeof(bool) });
            methodBuilder.DefineParameter(1, ParameterAttributes.None, "projectFilePath");
            methodBuilder.DefineParameter(2, ParameterAttributes.None, "readOnly");
            ILGenerator il = methodBuilder.GetILGenerator();
            // Local 0 is the chosen settings path, 1 the caught exception, 2 the result and 3 the
            // bool each branch tests.
            il.DeclareLocal(typeof(string));
            il.DeclareLocal(typeof(Exception));
            il.DeclareLocal(settingsType);
            il.DeclareLocal(typeof(bool));
            // All branches here use short forms, whose target must lie within a signed one-byte
            // offset (-128 to 127 bytes), so inserting much IL between a branch and its label
            // calls for the long form.
            Label noSettingsFile = il.DefineLabel();
            Label settingsFileChecked = il.DefineLabel();
            Label skipLoad = il.DefineLabel();
            Label notCached = il.DefineLabel();
            Label returnResult = il.DefineLabel();
            Label returnNothing = il.DefineLabel();
            il.Emit(OpCodes.Nop);
            // The try covers path selection, the cache lookup and CreateSettings, so failures from
            // file access, XML parsing or a duplicate cache key all reach the catch.
            il.BeginExceptionBlock();
            il.Emit(OpCodes.Nop);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, defaultSettingsField);
            il.Emit(OpCodes.Call, getSettingsFile);
            il.Emit(OpCodes.Stloc_0);
            il.Emit(OpCodes.Ldloc_0);
            // A null path pushes 1 (true) without calling File.Exists. Otherwise File.Exists
            // compared with 0 pushes true when the file is missing, and both arms meet at
            // settingsFileChecked with one bool on the stack.
            il.Emit(OpCodes.Brfalse_S, noSettingsFile);
            il.Emit(OpCodes.Ldloc_0);
            il.Emit(OpCodes.Call, fileExists);
            il.Emit(OpCodes.Ldc_I4_0);
            il.Emit(OpCodes.Ceq);
            il.Emit(OpCodes.Br_S, settingsFileChecked);
            il.MarkLabel(noSettingsFile);
            il.Emit(OpCodes.Ldc_I4_1);
            il.MarkLabel(settingsFileChecked);
            il.Emit(OpCodes.Stloc_3);
            il.Emit(OpCodes.Ldloc_3);
            // True means no usable file, so control goes straight to the null-returning exit.
            il.Emit(OpCodes.Brtrue_S, skipLoad);
            il.Emit(OpCodes.Nop);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, cacheField);
            il.Emit(OpCodes.Ldloc_0);
            // Comparing ContainsKey with 0 inverts it, so local 3 is true on a cache miss.
            il.Emit(OpCodes.Callvirt, cacheContainsKey);
            il.Emit(OpCodes.Ldc_I4_0);
            il.Emit(OpCodes.Ceq);
            il.Emit(OpCodes.Stloc_3);
            il.Emit(OpCodes.Ldloc_3);
            il.Emit(OpCodes.Brtrue_S, notCached);
            il.Emit(OpCodes.Nop);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, cacheField);
            il.Emit(OpCodes.Ldloc_0);
            il.Emit(OpCodes.Callvirt, cacheGetItem);
            il.Emit(OpCodes.Stloc_2);
            // A protected region must be exited with Leave, not a plain branch; this jumps to
            // returnResult outside the try.
            il.Emit(OpCodes.Leave_S, returnResult);
            il.MarkLabel(notCached);
            il.Emit(OpCodes.Nop);
            // Only a miss logs. For path s\Settings.StyleCop the message reads StyleCop:
            // LoadSettings From -> "s\Settings.StyleCop".
            il.Emit(OpCodes.Ldstr, "StyleCop: LoadSettings From -> \"{0}\"");
            il.Emit(OpCodes.Ldloc_0);
            il.Emit(OpCodes.Call, formatOne);
            il.Emit(OpCodes.Call, logHandler);
            il.Emit(OpCodes.Nop);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldloc_0);
            // CreateSettings also stores the new instance in _cache, so the next Create for the
            // same path takes the hit branch and returns that same object. Nothing in the type
            // removes or refreshes entries.
            il.Emit(OpCodes.Call, createSettings);
            il.Emit(OpCodes.Stloc_2);
            il.Emit(OpCodes.Leave_S, returnResult);
            il.MarkLabel(skipLoad);
            il.Emit(OpCodes.Nop);
            il.Emit(OpCodes.Leave_S, returnNothing);
            // The caught exception arrives on the stack, is kept in local 1 and is passed with a
            // fixed prefix to LogExceptionHandler. Control then leaves to the same exit as a
            // missing file.
            il.BeginCatchBlock(typeof(Exception));
            il.Emit(OpCodes.Stloc_1);
            il.Emit(OpCodes.Nop);
            il.Emit(OpCodes.Ldstr, "StyleCop: LoadSettings error: ");
            il.Emit(OpCodes.Ldloc_1);
            il.Emit(OpCodes.Call, logExceptionHandler);
            il.Emit(OpCodes.Nop);
            il.Emit(OpCodes.Nop);
            il.Emit(OpCodes.Leave_S, returnNothing);
            il.EndExceptionBlock();
            // Shared exit for the no-file and error cases. It logs projectFilePath and
            // _defaultSettings as {0};{1} and sets the result to null. Both are strings, so they
            // pass to Format's object parameters without boxing.
            il.MarkLabel(returnNothing);
            il.Emit(OpCodes.Nop);
            il.Emit(OpCodes.Ldstr, "StyleCop: LoadSettings returns nothing -> {0};{1}");
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, defaultSettingsField);
            il.Emit(OpCodes.Call, formatTwo);
            il.Emit(OpCodes.Call, logHandler);
            il.Emit(OpCodes.Nop);
            il.Emit(OpCodes.Ldnull);
            il.Emit(OpCodes.Stloc_2);
            il.Emit(OpCodes.Br_S, returnResult);
            // Single return point: local 2 holds a cached instance, a new instance, or null.
            il.MarkLabel(returnResult);
            il.Emit(OpCodes.Nop);
            il.Emit(OpCodes.Ldloc_2);
            il.Emit(OpCodes.Ret);
            return methodBuilder;
        }

        /// <summary>
        /// Emits private CreateSettings(settingsFilePath). It reads the file text, parses it into
        /// an XmlDocument, wraps it with _core and the file's last write time in a new settings
        /// instance, adds that instance to _cache under the path and returns it. It does no checks
        /// of its own; Create calls it only for an existing, uncached path, which keeps
        /// Dictionary.Add from meeting a duplicate key.
        /// </summary>
        public MethodBuilder EmitCreateSettingsMethod(TypeBuilder typeBuilder, Type settingsType, Type coreType, ConstructorInfo xmlDocumentConstructor, ConstructorInfo settingsConstructor, MethodInfo getContentFromFile, MethodInfo loadXml, MethodInfo getLastWriteTime, MethodInfo cacheAdd, FieldInfo coreField, FieldInfo cacheField)
        {
            MethodAttributes attributes = MethodAttributes.Private | MethodAttributes.HideBySig;
            MethodBuilder methodBuilder = typeBuilder.DefineMethod("CreateSettings", attributes);
            // The XmlResolver setter is called with null so that LoadXml does not resolve external
            // resources such as DTDs or external entities.
            MethodInfo setXmlResolver = typeof(XmlDocument).GetProperty("XmlResolver").GetSetMethod();
            methodBuilder.SetReturnType(settingsType);
            methodBuilder.SetParameters(new Type[] { typeof(string) });
            methodBuilder.DefineParameter(1, ParameterAttributes.None, "settingsFilePath");
            ILGenerator il = methodBuilder.GetILGenerator();
            // Local 0 is the file text, filled through the out argument; 1 is the document; 2 the
            // new settings; 3 a copy read at the single exit.
            il.DeclareLocal(typeof(string));
            il.DeclareLocal(typeof(XmlDocument));
            il.DeclareLocal(settingsType);
            il.DeclareLocal(settingsType);
            Label returnResult = il.DefineLabel();
            il.Emit(OpCodes.Nop);
            il.Emit(OpCodes.Ldarg_1);
            // Ldloca passes the address of local 0, so after the call local 0 holds the text read
            // from the file.
            il.Emit(OpCodes.Ldloca_S, (byte)0);
            il.Emit(OpCodes.Call, getContentFromFile);
            il.Emit(OpCodes.Nop);
            il.Emit(OpCodes.Newobj, xmlDocumentConstructor);
            il.Emit(OpCodes.Stloc_1);
            il.Emit(OpCodes.Ldloc_1);
            il.Emit(OpCodes.Ldnull);
            il.Emit(OpCodes.Callvirt, setXmlResolver);
            il.Emit(OpCodes.Ldloc_1);
            il.Emit(OpCodes.Ldloc_0);
            il.Emit(OpCodes.Callvirt, loadXml);
            il.Emit(OpCodes.Nop);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, coreField);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ldloc_1);
            il.Emit(OpCodes.Ldarg_1);
            // The modification time is read here, after the content, and is stored in the settings
            // object.
            il.Emit(OpCodes.Call, getLastWriteTime);
            il.Emit(OpCodes.Newobj, settingsConstructor);
            il.Emit(OpCodes.Stloc_2);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, cacheField);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ldloc_2);
            // Dictionary.Add throws ArgumentException if the path is already a key; such an
            // exception reaches Create's catch.
            il.Emit(OpCodes.Callvirt, cacheAdd);
            il.Emit(OpCodes.Nop);
            il.Emit(OpCodes.Ldloc_2);
            il.Emit(OpCodes.Stloc_3);
            il.Emit(OpCodes.Br_S, returnResult);
            il.MarkLabel(returnResult);
            il.Emit(OpCodes.Ldloc_3);
            il.Emit(OpCodes.Ret);
            return methodBuilder;
        }

        /// <summary>
        /// Emits private GetSettingsFile(projectFilePath, defaultSettingsFilePath). It returns the
        /// first existing file among Settings.StyleCop and Settings.SourceAnalysis in the project's
        /// directory, then the same two names in _solutionDirectory. Otherwise it returns
        /// defaultSettingsFilePath, without checking that path; Create checks it.
        /// </summary>
        public MethodBuilder EmitGetSettingsFileMethod(TypeBuilder typeBuilder, MethodInfo concat, MethodInfo logHandler, MethodInfo fileExists, MethodInfo getDirectoryName, MethodInfo combine, FieldInfo solutionDirectoryField)
        {
            MethodAttributes attributes = MethodAttributes.Private | MethodAttributes.HideBySig;
            MethodBuilder methodBuilder = typeBuilder.DefineMethod("GetSettingsFile", attributes);
            methodBuilder.SetReturnType(typeof(string));
            methodBuilder.SetParameters(new Type[] { typeof(string), typeof(string) });
            methodBuilder.DefineParameter(1, ParameterAttributes.None, "projectFilePath");
            methodBuilder.DefineParameter(2, ParameterAttributes.None, "defaultSettingsFilePath");
            ILGenerator il = methodBuilder.GetILGenerator();
            // Local 0 is the project directory, 1 the current candidate, 2 the result and 3 the
            // branch condition.
            il.DeclareLocal(typeof(string));
            il.DeclareLocal(typeof(string));
            il.DeclareLocal(typeof(string));
            il.DeclareLocal(typeof(bool));
            Label noProjectFile = il.DefineLabel();
            Label projectFileChecked = il.DefineLabel();
            Label directoryResolved = il.DefineLabel();
            Label returnDefault = il.DefineLabel();
            Label checkCandidate = il.DefineLabel();
            Label afterProjectSourceAnalysis = il.DefineLabel();
            Label afterSolutionStyleCop = il.DefineLabel();
            Label candidateMissing = il.DefineLabel();
            Label returnResult = il.DefineLabel();
            il.Emit(OpCodes.Nop);
            il.Emit(OpCodes.Ldnull);
            il.Emit(OpCodes.Stloc_0);
            il.Emit(OpCodes.Ldarg_1);
            // As in Create, a null projectFilePath pushes true directly, and an existing file
            // yields false through the comparison with 0. Only an existing project file gets its
            // directory taken.
            il.Emit(OpCodes.Brfalse_S, noProjectFile);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Call, fileExists);
            il.Emit(OpCodes.Ldc_I4_0);
            il.Emit(OpCodes.Ceq);
            il.Emit(OpCodes.Br_S, projectFileChecked);
            il.MarkLabel(noProjectFile);
            il.Emit(OpCodes.Ldc_I4_1);
            il.MarkLabel(projectFileChecked);
            il.Emit(OpCodes.Stloc_3);
            il.Emit(OpCodes.Ldloc_3);
            il.Emit(OpCodes.Brtrue_S, directoryResolved);
            il.Emit(OpCodes.Nop);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Call, getDirectoryName);
            il.Emit(OpCodes.Stloc_0);
            il.Emit(OpCodes.Nop);
            il.MarkLabel(directoryResolved);
            // Local 0 stays null when the project file was unusable or GetDirectoryName returned
            // null, as for a root path; then the default is returned without probing.
            il.Emit(OpCodes.Ldnull);
            il.Emit(OpCodes.Stloc_1);
            il.Emit(OpCodes.Ldloc_0);
            il.Emit(OpCodes.Ldnull);
            il.Emit(OpCodes.Ceq);
            il.Emit(OpCodes.Stloc_3);
            il.Emit(OpCodes.Ldloc_3);
            il.Emit(OpCodes.Brtrue_S, returnDefault);
            il.Emit(OpCodes.Nop);
            il.Emit(OpCodes.Ldloc_0);
            il.Emit(OpCodes.Ldstr, "Settings.StyleCop");
            il.Emit(OpCodes.Call, combine);
            il.Emit(OpCodes.Stloc_1);
            il.Emit(OpCodes.Ldloc_1);
            il.Emit(OpCodes.Call, fileExists);
            il.Emit(OpCodes.Stloc_3);
            il.Emit(OpCodes.Ldloc_3);
            // Each probe jumps to the shared check as soon as a candidate exists, leaving it in
            // local 1; a miss overwrites local 1 with the next candidate.
            il.Emit(OpCodes.Brtrue_S, checkCandidate);
            il.Emit(OpCodes.Nop);
            il.Emit(OpCodes.Ldloc_0);
            il.Emit(OpCodes.Ldstr, "Settings.SourceAnalysis");
            il.Emit(OpCodes.Call, combine);
            il.Emit(OpCodes.Stloc_1);
            il.Emit(OpCodes.Ldloc_1);
            il.Emit(OpCodes.Call, fileExists);
            il.Emit(OpCodes.Stloc_3);
            il.Emit(OpCodes.Ldloc_3);
            il.Emit(OpCodes.Brtrue_S, afterProjectSourceAnalysis);
            il.Emit(OpCodes.Nop);
            // Solution-level probes start only after both project-directory files are missing.
            // Path.Combine throws ArgumentNullException for a null _solutionDirectory, which
            // Create's catch logs. Example: for s\App\App.csproj with only s\Settings.StyleCop
            // present and _solutionDirectory s, this probe hits and s\Settings.StyleCop is
            // returned.
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, solutionDirectoryField);
            il.Emit(OpCodes.Ldstr, "Settings.StyleCop");
            il.Emit(OpCodes.Call, combine);
            il.Emit(OpCodes.Stloc_1);
            il.Emit(OpCodes.Ldloc_1);
            il.Emit(OpCodes.Call, fileExists);
            il.Emit(OpCodes.Stloc_3);
            il.Emit(OpCodes.Ldloc_3);
            il.Emit(OpCodes.Brtrue_S, afterSolutionStyleCop);
            il.Emit(OpCodes.Nop);
            // The last candidate is not tested here; the shared check below decides for it.
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, solutionDirectoryField);
            il.Emit(OpCodes.Ldstr, "Settings.SourceAnalysis");
            il.Emit(OpCodes.Call, combine);
            il.Emit(OpCodes.Stloc_1);
            il.Emit(OpCodes.Nop);
            il.MarkLabel(afterSolutionStyleCop);
            il.Emit(OpCodes.Nop);
            il.MarkLabel(afterProjectSourceAnalysis);
            il.Emit(OpCodes.Nop);
            il.MarkLabel(checkCandidate);
            // All four probes meet here, so one File.Exists chooses between candidate and default.
            // It repeats an already true test for the first three candidates and is the only test
            // for the fourth.
            il.Emit(OpCodes.Ldloc_1);
            il.Emit(OpCodes.Call, fileExists);
            il.Emit(OpCodes.Ldc_I4_0);
            il.Emit(OpCodes.Ceq);
            il.Emit(OpCodes.Stloc_3);
            il.Emit(OpCodes.Ldloc_3);
            il.Emit(OpCodes.Brtrue_S, candidateMissing);
            il.Emit(OpCodes.Nop);
            il.Emit(OpCodes.Ldloc_1);
            il.Emit(OpCodes.Stloc_2);
            il.Emit(OpCodes.Br_S, returnResult);
            il.MarkLabel(candidateMissing);
            il.Emit(OpCodes.Nop);
            // Reached by falling through from a missing last candidate, or directly when there was
            // no project directory.
            il.MarkLabel(returnDefault);
            il.Emit(OpCodes.Ldarg_2);
            il.Emit(OpCodes.Stloc_2);
            il.Emit(OpCodes.Br_S, returnResult);
            il.MarkLabel(returnResult);
            il.Emit(OpCodes.Ldloc_2);
            il.Emit(OpCodes.Ret);
            return methodBuilder;
        }
    }
}
