// Stand-in for Script#'s [AlternateSignature]: where Script# calls the implemented overload, .NET would throw on the
// bodiless extern. This gives each such extern a body calling the overload of its name and staticness with the most
// parameters: its own arguments, a default for each missing one, a number as invariant text where a string is taken.
using System.Globalization;
using Mono.Cecil;
using Mono.Cecil.Cil;

static bool IsAlternate(MethodDefinition m) => m.CustomAttributes.Any(a => a.AttributeType.Name == "AlternateSignatureAttribute");

string path = args[0];
using var module = ModuleDefinition.ReadModule(path, new ReaderParameters { ReadWrite = true, ReadSymbols = true });
var woven = 0;
foreach (TypeDefinition type in module.GetTypes())
    foreach (MethodDefinition alt in type.Methods.Where(m => m.RVA == 0 && IsAlternate(m)).ToList())
    {
        MethodDefinition target = type.Methods.Where(m => m.Name == alt.Name && m.IsStatic == alt.IsStatic && !IsAlternate(m))
            .OrderByDescending(m => m.Parameters.Count).First();
        alt.Body = new MethodBody(alt);
        ILProcessor il = alt.Body.GetILProcessor();
        if (!alt.IsStatic) il.Emit(OpCodes.Ldarg_0);
        for (int i = 0; i < target.Parameters.Count; i++)
        {
            TypeReference want = target.Parameters[i].ParameterType;
            ParameterDefinition given = i < alt.Parameters.Count ? alt.Parameters[i] : null;
            if (given != null && given.ParameterType.FullName == want.FullName) il.Emit(OpCodes.Ldarg, given);
            else if (given != null && given.ParameterType.IsPrimitive && want.MetadataType == MetadataType.String)
            {
                il.Emit(OpCodes.Ldarg, given);
                il.Emit(OpCodes.Box, given.ParameterType);
                il.Emit(OpCodes.Call, module.ImportReference(typeof(CultureInfo).GetProperty("InvariantCulture")!.GetMethod));
                il.Emit(OpCodes.Call, module.ImportReference(typeof(Convert).GetMethod("ToString", [typeof(object), typeof(IFormatProvider)])));
            }
            else
            {
                var local = new VariableDefinition(want);
                alt.Body.Variables.Add(local);
                il.Emit(OpCodes.Ldloca, local);
                il.Emit(OpCodes.Initobj, want);
                il.Emit(OpCodes.Ldloc, local);
            }
        }
        il.Emit(target.IsStatic ? OpCodes.Call : OpCodes.Callvirt, target);
        il.Emit(OpCodes.Ret);
        woven++;
    }
if (woven > 0) module.Write(new WriterParameters { WriteSymbols = true });
Console.WriteLine($"AltSig: {woven} alternate signatures given bodies in {Path.GetFileName(path)}");
