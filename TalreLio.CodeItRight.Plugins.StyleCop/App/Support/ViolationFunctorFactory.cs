/*
 * Emits at run time a small class that collects violations into a list, and returns an
 * EventHandler<T> bound to it, where T is known only as a System.Type. Each Build call defines a
 * new module and emits two members: a constructor that stores the list, and a handler that wraps
 * each event argument with ViolationEventArgsAdapter.Create before adding it. Build then
 * instantiates the type over the caller's list.
 */
namespace App.Support {
    
    
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Reflection.Emit;

    using TalreLio.CodeItRight.Plugins.StyleCop.Adapters;
    #endregion
    
    
    internal sealed class ViolationFunctorFactory {
        
        private AssemblyBuilder assemblyBuilder;
        
        public ViolationFunctorFactory(AssemblyBuilder assemblyBuilder) {
            this.assemblyBuilder = assemblyBuilder;
        }
        
        /// <summary>Builds a new System.EventHandler that inserts the raised violations in the violations list.</summary>
        /// <param name="violations">The list to store the new violations in.</param>
        /// <param name="violationEventArgsType">The event argument type of the handler.</param>
        public Delegate Build(List<ViolationEventArgsAdapter> violations, System.Type violationEventArgsType) {
            
            var violationsType = typeof(List<ViolationEventArgsAdapter>);
            
            // Module names must be unique within an assembly, so a GUID in N format keeps repeated
            // Build calls from clashing.
            var moduleBuilder = assemblyBuilder.DefineDynamicModule("ViolationFunctorBuilder" + Guid.NewGuid().ToString("N"));
            var typeBuilder = moduleBuilder.DefineType("ViolationFunctor", TypeAttributes.Public);
            var violationsField = typeBuilder.DefineField("_violations", violationsType, FieldAttributes.Private);
            
            var ctorBuilder = typeBuilder.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new[] {violationsField.FieldType});
            var ctorGenerator = ctorBuilder.GetILGenerator();
            // The constructor first calls the object base constructor, then stores its single
            // argument in _violations.
            ctorGenerator.Emit(OpCodes.Ldarg_0);
            ctorGenerator.Emit(OpCodes.Call, typeof(object).GetConstructor(Type.EmptyTypes));
            ctorGenerator.Emit(OpCodes.Ldarg_0);
            ctorGenerator.Emit(OpCodes.Ldarg_1);
            ctorGenerator.Emit(OpCodes.Stfld, violationsField);
            ctorGenerator.Emit(OpCodes.Ret);
            
            // Define code functor method
            var ruleBuildMethod = typeBuilder.DefineMethod("AddNewViolation", MethodAttributes.Public, CallingConventions.Standard, typeof(void), new[] {typeof(object), violationEventArgsType});
            var methodGenerator = ruleBuildMethod.GetILGenerator();
            methodGenerator.Emit(OpCodes.Ldarg_0);
            methodGenerator.Emit(OpCodes.Ldfld, violationsField);
            // Argument 2 is the event argument; argument 1, the sender, is ignored.
            methodGenerator.Emit(OpCodes.Ldarg_2);
            // GetMethod by name needs exactly one public Create. It must be static, accept
            // violationEventArgsType and return a ViolationEventArgsAdapter for Add to take.
            methodGenerator.Emit(OpCodes.Call, typeof(ViolationEventArgsAdapter).GetMethod("Create"));
            methodGenerator.Emit(OpCodes.Callvirt, violationsType.GetMethod("Add", new[] {typeof(ViolationEventArgsAdapter)}));
            methodGenerator.Emit(OpCodes.Ret);
            
            // create type
            var functorType = typeof(EventHandler<>).MakeGenericType(violationEventArgsType);
            var createdType = typeBuilder.CreateType();
            
            // create instance
            var functorTypeConstructor = createdType.GetConstructor(new[] {violationsType});
            object functorInstance = functorTypeConstructor.Invoke(new object[] {violations});
            
            // The emitted method matches the (object, T) signature of EventHandler<T>, so the
            // delegate binds directly to the instance holding the caller's list. Each raised event
            // appends to that same list.
            return Delegate.CreateDelegate(functorType, functorInstance, createdType.GetMethod("AddNewViolation"));
        }
    }
}
