// Stand-in for ReactiveUI.Fody's weaver: each [Reactive] auto-property setter of a ReactiveObject becomes
// this.RaiseAndSetIfChanged(ref <backing field>, value, "Name").
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

public class ModuleWeaver : BaseModuleWeaver
{
    public override IEnumerable<string> GetAssembliesForScanning() { yield return "ReactiveUI"; }

    /// <summary>
    /// Only [Reactive] setters are rewritten, while ReactiveUI.Fody's weaver also handles
    /// [ObservableAsProperty] properties.
    /// </summary>
    public override void Execute()
    {
        var raise = ModuleDefinition.ImportReference(FindTypeDefinition("ReactiveUI.IReactiveObjectExtensions")
            .Methods.Single(m => m.Name == "RaiseAndSetIfChanged" && m.Parameters.Count == 4));
        foreach (var type in ModuleDefinition.GetTypes().Where(IsReactiveObject))
        {
            TypeReference self = type.HasGenericParameters ? type.MakeGenericInstanceType(type.GenericParameters.ToArray()) : type;
            foreach (var property in type.Properties)
            {
                if (property.SetMethod == null || !property.CustomAttributes.Any(a => a.AttributeType.FullName == "ReactiveUI.Fody.Helpers.ReactiveAttribute")) continue;
                var field = type.Fields.SingleOrDefault(f => f.Name == $"<{property.Name}>k__BackingField");
                // A [Reactive] property with no compiler backing field is passed over silently,
                // whereas ReactiveUI.Fody reports a weaving error for it.
                if (field == null) continue;
                var call = new GenericInstanceMethod(raise);
                call.GenericArguments.Add(self);
                call.GenericArguments.Add(property.PropertyType);
                var body = property.SetMethod.Body;
                body.Instructions.Clear();
                property.SetMethod.DebugInformation.SequencePoints.Clear();
                var il = body.GetILProcessor();
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldflda, new FieldReference(field.Name, field.FieldType, self));
                il.Emit(OpCodes.Ldarg_1);
                il.Emit(OpCodes.Ldstr, property.Name);
                il.Emit(OpCodes.Call, call);
                il.Emit(OpCodes.Pop);
                il.Emit(OpCodes.Ret);
            }
        }
    }

    static bool IsReactiveObject(TypeDefinition type)
    {
        for (var t = type.BaseType?.Resolve(); t != null; t = t.BaseType?.Resolve())
            if (t.FullName == "ReactiveUI.ReactiveObject") return true;
        return false;
    }
}
