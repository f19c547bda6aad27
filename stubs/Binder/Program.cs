// Stand-in for the engine's binding step, which would join a module's extern members to its native
// side. Here each extern member gets a body that hands its arguments (the object first for an
// instance member) to the static method of the same name and signature in one stand-in class.
// Usage: Binder <assembly> <stand-in type full name>; the assembly (and its pdb) is rewritten in place.
using System;
using System.IO;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;

namespace Binder
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var symbols = File.Exists(Path.ChangeExtension(args[0], ".pdb"));
            using (var module = ModuleDefinition.ReadModule(args[0], new ReaderParameters { ReadWrite = true, ReadSymbols = symbols }))
            {
                var native = module.GetType(args[1]);
                if (native == null) { Console.Error.WriteLine($"error: binder: no type {args[1]}"); return 1; }
                var externs = module.GetTypes().Where(t => t != native && !t.IsInterface)
                    .SelectMany(t => t.Methods).Where(m => m.RVA == 0 && !m.IsAbstract && !m.IsRuntime).ToList();
                foreach (var m in externs)
                {
                    var self = m.HasThis ? new[] { m.DeclaringType.FullName + (m.DeclaringType.IsValueType ? "&" : "") } : new string[0];
                    var wanted = self.Concat(m.Parameters.Select(p => p.ParameterType.FullName));
                    var target = native.Methods.FirstOrDefault(n => n.IsStatic && n.Name == m.Name &&
                        n.ReturnType.FullName == m.ReturnType.FullName && n.Parameters.Select(p => p.ParameterType.FullName).SequenceEqual(wanted));
                    if (target == null) { Console.Error.WriteLine($"error: binder: no stand-in for {m.FullName} in {args[1]}"); return 1; }
                    m.ImplAttributes = MethodImplAttributes.IL | MethodImplAttributes.Managed;
                    m.IsPInvokeImpl = false;
                    m.Body = new MethodBody(m);
                    var il = m.Body.GetILProcessor();
                    if (m.HasThis) il.Emit(OpCodes.Ldarg, m.Body.ThisParameter);
                    foreach (var p in m.Parameters) il.Emit(OpCodes.Ldarg, p);
                    il.Emit(OpCodes.Call, target);
                    il.Emit(OpCodes.Ret);
                }
                if (externs.Count > 0) module.Write(new WriterParameters { WriteSymbols = symbols });
                Console.WriteLine($"binder: {externs.Count} extern members of {module.Name} bound to {args[1]}");
            }
            return 0;
        }
    }
}
