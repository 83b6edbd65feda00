// Stand-in for Netcode for GameObjects' IL post-processor. Run after the game assembly is compiled
// (target in src/Gogyo.csproj): at the start of each [ServerRpc]/[ClientRpc] method it inserts
//     if (!this.__RpcHere("Name", new object[] { args… })) return;
// so that the Netcode stand-in decides whether the call runs here or is sent to the other peers.
using Mono.Cecil;
using Mono.Cecil.Cil;

var path = args[0];
using var module = ModuleDefinition.ReadModule(path, new ReaderParameters { ReadWrite = true, ReadSymbols = File.Exists(Path.ChangeExtension(path, ".pdb")) });
var behaviour = module.GetTypeReferences().FirstOrDefault(t => t.FullName == "Unity.Netcode.NetworkBehaviour");
if (behaviour == null) return;
var here = new MethodReference("__RpcHere", module.TypeSystem.Boolean, behaviour) { HasThis = true };
here.Parameters.Add(new ParameterDefinition(module.TypeSystem.String));
here.Parameters.Add(new ParameterDefinition(new ArrayType(module.TypeSystem.Object)));
int count = 0;
foreach (var type in module.GetTypes())
    foreach (var method in type.Methods.Where(m => m.HasBody && m.CustomAttributes.Any(a =>
                 a.AttributeType.FullName is "Unity.Netcode.ServerRpcAttribute" or "Unity.Netcode.ClientRpcAttribute")))
    {
        var body = method.Body;
        if (body.Instructions.Any(i => i.Operand is MethodReference r && r.Name == "__RpcHere")) continue; // déjà fait
        var il = body.GetILProcessor();
        var first = body.Instructions[0];
        var code = new List<Instruction>
        {
            il.Create(OpCodes.Ldarg_0),
            il.Create(OpCodes.Ldstr, method.Name),
            il.Create(OpCodes.Ldc_I4, method.Parameters.Count),
            il.Create(OpCodes.Newarr, module.TypeSystem.Object),
        };
        foreach (var p in method.Parameters)
        {
            code.Add(il.Create(OpCodes.Dup));
            code.Add(il.Create(OpCodes.Ldc_I4, p.Index));
            code.Add(il.Create(OpCodes.Ldarg, p));
            if (p.ParameterType.IsValueType || p.ParameterType.IsPrimitive) code.Add(il.Create(OpCodes.Box, p.ParameterType));
            code.Add(il.Create(OpCodes.Stelem_Ref));
        }
        code.Add(il.Create(OpCodes.Call, here));
        code.Add(il.Create(OpCodes.Brtrue, first));
        code.Add(il.Create(OpCodes.Ret));
        foreach (var i in code) il.InsertBefore(first, i);
        count++;
    }
if (count == 0) return;
module.Write(new WriterParameters { WriteSymbols = module.HasSymbols });
Console.WriteLine($"RpcWeaver: {count} RPC methods rewritten in {Path.GetFileName(path)}");
