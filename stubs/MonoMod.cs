// Stand-in for MonoMod: an ILHook patches a method for real through a Harmony transpiler that
// runs the manipulator over the method's instructions.
using System.Reflection;
using System.Reflection.Emit;
using HarmonyLib;
using MonoMod.Cil;

namespace MonoMod.RuntimeDetour
{
    public class ILHook : IDisposable
    {
        private static readonly Harmony harmony = new Harmony("stubs.ILHook");
        private static readonly Dictionary<MethodBase, Action<ILContext>> manipulators = new Dictionary<MethodBase, Action<ILContext>>();
        private static readonly MethodInfo transpiler = AccessTools.Method(typeof(ILHook), nameof(Transpiler));

        private readonly MethodBase method;

        public ILHook(MethodBase method, Action<ILContext> manipulator)
        {
            this.method = method;
            manipulators[method] = manipulator;
            harmony.Patch(method, transpiler: new HarmonyMethod(transpiler));
        }

        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions, MethodBase original)
        {
            ILContext il = new ILContext { Instrs = instructions.ToList() };
            manipulators[original](il);
            return il.Instrs;
        }

        public void Dispose()
        {
            harmony.Unpatch(method, transpiler);
            manipulators.Remove(method);
        }
    }
}

namespace MonoMod.Cil
{
    public enum MoveType
    {
        Before
    }

    public class ILContext
    {
        internal List<CodeInstruction> Instrs;
    }

    public class ILCursor
    {
        private readonly List<CodeInstruction> instrs;

        public int Index { get; set; }

        public ILCursor(ILContext context)
        {
            instrs = context.Instrs;
        }

        public bool TryGotoNext(MoveType moveType, params Func<CodeInstruction, bool>[] predicates)
        {
            for (int i = Index; i + predicates.Length <= instrs.Count; i++)
            {
                if (Enumerable.Range(0, predicates.Length).All(j => predicates[j](instrs[i + j])))
                {
                    Index = i;
                    return true;
                }
            }
            return false;
        }

        public void EmitDup() => instrs.Insert(Index++, new CodeInstruction(OpCodes.Dup));

        /// <summary>
        /// Only the delegate's method is emitted, with no target loaded, unlike MonoMod, whose
        /// EmitDelegate also handles delegates that capture state.
        /// </summary>
        public void EmitDelegate<T>(T cb) where T : Delegate => instrs.Insert(Index++, new CodeInstruction(OpCodes.Call, cb.Method));
    }

    public static class ILPatternMatchingExt
    {
        public static bool MatchLdarg0(this CodeInstruction instr) => instr.IsLdarg(0);

        public static bool MatchLdfld<T>(this CodeInstruction instr, string name) => instr.LoadsField(AccessTools.Field(typeof(T), name));
    }
}
