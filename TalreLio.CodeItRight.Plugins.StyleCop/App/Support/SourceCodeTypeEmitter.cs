/*
 * Generates, at run time, a public subclass of a caller-supplied base type whose instances serve
 * source text held in a string instead of a file. EmitSourceCodeConstructor finds the base's
 * non-public two-argument constructor, defines a module and type in the AssemblyBuilder given to
 * SourceCodeTypeEmitter, and emits IL for a four-argument constructor, a Read override and several
 * getters. The constructor fills four private fields that Read and the getters only read, so
 * construction must finish before any other member is used. The caller gets back the finished
 * type's constructor and creates instances through it.
 */
namespace App.Support {
    using System;
    using System.IO;
    using System.Reflection;
    using System.Reflection.Emit;

    /// <summary>
    /// Takes a string argument but stores nothing, so applying it attaches no readable value.
    /// </summary>
    public class AssemblyInfoAttribute : Attribute {
        public AssemblyInfoAttribute(string str) { }
    }

    internal sealed class SourceCodeTypeEmitter {
        private const string typeName = "StringSourceCode";
        private AssemblyBuilder assemblyBuilder;

        public SourceCodeTypeEmitter(AssemblyBuilder assemblyBuilder) {
            this.assemblyBuilder = assemblyBuilder;
        }

        /// <summary>
        /// basePath and stringType must be the parameter types of a non-public instance constructor
        /// on baseType; the returned constructor takes those two, then the file path, then the
        /// source text.
        /// </summary>
        public ConstructorInfo EmitSourceCodeConstructor(Type basePath, Type stringType, Type baseType) {
            var c =
                baseType.GetConstructor(
                    BindingFlags.CreateInstance | BindingFlags.NonPublic | BindingFlags.Instance,
                    null,
                    CallingConventions.Any,
                    new Type[] { basePath, stringType },
                    null);
            var module = assemblyBuilder.DefineDynamicModule("StringSourceCodeModule");
            var type = module.DefineType(typeName, TypeAttributes.Public);
            type.SetParent(baseType);
            var path = type.DefineField("_path", typeof(string), FieldAttributes.Private);
            var name = type.DefineField("_name", typeof(string), FieldAttributes.Private);
            var fileType = type.DefineField("_fileType", typeof(string), FieldAttributes.Private);
            var sourceCode = type.DefineField("_sourceCode", typeof(string), FieldAttributes.Private);
            var empty = typeof(string).GetField("Empty");
            // Arguments one and two go to the base constructor; argument three is the path and
            // argument four the source text.
            var constructor = type.DefineConstructor(
                MethodAttributes.Public,
                CallingConventions.Standard,
                new Type[] { basePath, stringType, typeof(string), typeof(string) });
            var constructorIL = constructor.GetILGenerator();
            var lblr = constructorIL.DefineLabel();
            var lbln = constructorIL.DefineLabel();
            var lblt = constructorIL.DefineLabel();
            var lblg = constructorIL.DefineLabel();

            // ctor base
            constructorIL.Emit(OpCodes.Ldarg_0);
            constructorIL.Emit(OpCodes.Ldarg_1);
            constructorIL.Emit(OpCodes.Ldarg_2);
            constructorIL.Emit(OpCodes.Call, c);
            // set source code
            constructorIL.Emit(OpCodes.Ldarg_0);
            // Each field store uses the same pattern: duplicate the value, keep it if non-null,
            // otherwise pop it and push string.Empty, so a null source text is stored as an empty
            // string.
            constructorIL.Emit(OpCodes.Ldarg_S, (byte)4);
            constructorIL.Emit(OpCodes.Dup);
            constructorIL.Emit(OpCodes.Brtrue_S, lblr);
            constructorIL.Emit(OpCodes.Pop);
            constructorIL.Emit(OpCodes.Ldsfld, empty);
            constructorIL.MarkLabel(lblr);
            constructorIL.Emit(OpCodes.Stfld, sourceCode);
            // set path
            constructorIL.Emit(OpCodes.Ldarg_0);
            // The path is stored, with null replaced by empty, before name and type are derived
            // from it, so the later Path calls never receive null.
            constructorIL.Emit(OpCodes.Ldarg_3);
            constructorIL.Emit(OpCodes.Dup);
            constructorIL.Emit(OpCodes.Brtrue_S, lbln);
            constructorIL.Emit(OpCodes.Pop);
            constructorIL.Emit(OpCodes.Ldsfld, empty);
            constructorIL.MarkLabel(lbln);
            constructorIL.Emit(OpCodes.Stfld, path);
            // set name
            constructorIL.Emit(OpCodes.Ldarg_0);
            constructorIL.Emit(OpCodes.Ldarg_0);
            constructorIL.Emit(OpCodes.Ldfld, path);
            // Reads the stored path back from the field; for "src\Foo.cs" the name becomes
            // "Foo.cs", and an empty path gives an empty name.
            constructorIL.Emit(OpCodes.Call, typeof(Path).GetMethod("GetFileName", new Type[] { typeof(string) }));
            constructorIL.Emit(OpCodes.Dup);
            constructorIL.Emit(OpCodes.Brtrue_S, lblt);
            constructorIL.Emit(OpCodes.Pop);
            constructorIL.Emit(OpCodes.Ldsfld, empty);
            constructorIL.MarkLabel(lblt);
            constructorIL.Emit(OpCodes.Stfld, name);
            // set file type
            constructorIL.Emit(OpCodes.Ldarg_0);
            constructorIL.Emit(OpCodes.Ldarg_0);
            constructorIL.Emit(OpCodes.Ldfld, path);
            // Path.GetExtension of "src\Foo.cs" gives ".cs", which the steps below turn into "CS".
            constructorIL.Emit(OpCodes.Call, typeof(Path).GetMethod("GetExtension", new Type[] { typeof(string) }));
            constructorIL.Emit(OpCodes.Dup);
            constructorIL.Emit(OpCodes.Brtrue_S, lblg);
            constructorIL.Emit(OpCodes.Pop);
            constructorIL.Emit(OpCodes.Ldsfld, empty);
            constructorIL.MarkLabel(lblg);
            constructorIL.Emit(OpCodes.Stfld, fileType);
            constructorIL.Emit(OpCodes.Ldarg_0);
            constructorIL.Emit(OpCodes.Ldarg_0);
            constructorIL.Emit(OpCodes.Ldfld, fileType);
            // Upper-cases the extension and removes every dot, tracing ".cs" to ".CS" to "CS"; a
            // path with no extension leaves an empty type.
            constructorIL.Emit(OpCodes.Callvirt, typeof(string).GetMethod("ToUpperInvariant", Type.EmptyTypes));
            constructorIL.Emit(OpCodes.Ldstr, ".");
            constructorIL.Emit(OpCodes.Ldstr, "");
            constructorIL.Emit(OpCodes.Callvirt, typeof(string).GetMethod("Replace", new Type[] { typeof(string), typeof(string) }));
            constructorIL.Emit(OpCodes.Stfld, fileType);
            constructorIL.Emit(OpCodes.Ret);

            // read
            var read = type.DefineMethod("Read", MethodAttributes.Public | MethodAttributes.Virtual, CallingConventions.Standard, typeof(TextReader), Type.EmptyTypes);
            // Binds the emitted Read explicitly to the base's parameterless Read, so calls made
            // through the base type reach it.
            type.DefineMethodOverride(read, baseType.GetMethod("Read", Type.EmptyTypes));
            var readIL = read.GetILGenerator();
            readIL.Emit(OpCodes.Ldarg_0);
            readIL.Emit(OpCodes.Ldfld, sourceCode);
            // Each Read call wraps the stored text in a new StringReader, so every caller gets its
            // own reader starting at the beginning.
            readIL.Emit(OpCodes.Newobj, typeof(System.IO.StringReader).GetConstructor(new Type[] { typeof(string) }));
            readIL.Emit(OpCodes.Ret);

            // get_Exists
            var attrib = MethodAttributes.Public | MethodAttributes.HideBySig | MethodAttributes.SpecialName | MethodAttributes.Virtual;
            var getExistsBuilder = type.DefineMethod("get_Exists", attrib, CallingConventions.Standard, typeof(bool), Type.EmptyTypes);
            var getExistsIL = getExistsBuilder.GetILGenerator();
            // Returns true unconditionally, because the text lives in memory and there is no file
            // to check.
            getExistsIL.Emit(OpCodes.Ldc_I4_1);
            getExistsIL.Emit(OpCodes.Ret);
            // get_Name
            var getName = type.DefineMethod("get_Name", attrib, CallingConventions.Standard, typeof(string), Type.EmptyTypes);
            var getNameIL = getName.GetILGenerator();
            getNameIL.Emit(OpCodes.Ldarg_0);
            getNameIL.Emit(OpCodes.Ldfld, name);
            getNameIL.Emit(OpCodes.Ret);
            // get_Path
            var getPath = type.DefineMethod("get_Path", attrib, CallingConventions.Standard, typeof(string), Type.EmptyTypes);
            var getPathIL = getPath.GetILGenerator();
            getPathIL.Emit(OpCodes.Ldarg_0);
            getPathIL.Emit(OpCodes.Ldfld, path);
            getPathIL.Emit(OpCodes.Ret);
            // get_TimeStamp
            var getTimeStamp = type.DefineMethod("get_TimeStamp", attrib, CallingConventions.Standard, typeof(DateTime), Type.EmptyTypes);
            var getTimeStampIL = getTimeStamp.GetILGenerator();
            // Returns the current local time on every call instead of a stored value, so two reads
            // can differ.
            getTimeStampIL.Emit(OpCodes.Call, typeof(DateTime).GetProperty("Now").GetGetMethod());
            getTimeStampIL.Emit(OpCodes.Ret);
            // get_Type
            var getType = type.DefineMethod("get_Type", attrib, CallingConventions.Standard, typeof(string), Type.EmptyTypes);
            var getTypeIL = getType.GetILGenerator();
            getTypeIL.Emit(OpCodes.Ldarg_0);
            getTypeIL.Emit(OpCodes.Ldfld, fileType);
            getTypeIL.Emit(OpCodes.Ret);

            var createdType = type.CreateType();
            // The emitted type declares exactly one public constructor, so index zero is the one
            // built above.
            return createdType.GetConstructors()[0];
        }
    }
}
