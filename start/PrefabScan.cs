// The host's reading of the game's compiled scripts: which component a script expects on the
// prefab that a serialized field holds. Unity's prefabs carry that component; here a blank prefab
// gets it. Read from the IL: a field loaded, instantiated, and asked for GetComponent<T>().
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace Start
{
    internal static class PrefabScan
    {
        private static readonly Dictionary<short, OpCode> s_opCodes = typeof(OpCodes)
            .GetFields(BindingFlags.Public | BindingFlags.Static)
            .Select(f => (OpCode)f.GetValue(null))
            .ToDictionary(o => o.Value);

        /// <summary>
        /// The fields that hold what a script instantiated (a level, a window...): the prefab
        /// leaves them empty.
        /// </summary>
        public static readonly HashSet<FieldInfo> Instances = new HashSet<FieldInfo>();

        /// <summary>
        /// The fields that scripts instantiate (prefabs), each with the component its users ask
        /// the instance for (null when they ask for none).
        /// </summary>
        public static Dictionary<FieldInfo, Type> Scan(Assembly assembly)
        {
            Dictionary<FieldInfo, Type> result = new Dictionary<FieldInfo, Type>();
            foreach (Type type in assembly.GetTypes())
            {
                foreach (MethodBase method in type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Cast<MethodBase>().Concat(type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)))
                {
                    try
                    {
                        ScanMethod(method, result);
                    }
                    catch (Exception)
                    {
                        // A body the reader cannot follow only leaves its prefabs blank.
                    }
                }
            }
            return result;
        }

        internal static Type ElementType(Type type)
        {
            if (type.IsArray)
                return type.GetElementType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return type.GetGenericArguments()[0];
            return null;
        }

        private static bool IsObjectOrList(Type type)
        {
            Type t = ElementType(type) ?? type;
            return t == typeof(UnityEngine.GameObject) || typeof(UnityEngine.Component).IsAssignableFrom(t);
        }

        private static void ScanMethod(MethodBase method, Dictionary<FieldInfo, Type> result)
        {
            byte[] il = method.GetMethodBody()?.GetILAsByteArray();
            if (il == null)
                return;
            Module module = method.Module;
            FieldInfo candidate = null;
            bool instantiated = false;
            bool instance = false;
            bool candidateJustLoaded = false;
            int pos = 0;
            while (pos < il.Length)
            {
                bool loaded = candidateJustLoaded;
                candidateJustLoaded = false;
                short value = il[pos] == 0xFE ? (short)(0xFE00 | il[pos + 1]) : il[pos];
                OpCode op = s_opCodes[value];
                pos += op.Size;
                int token = 0;
                switch (op.OperandType)
                {
                    case OperandType.InlineNone:
                        break;
                    case OperandType.ShortInlineBrTarget:
                    case OperandType.ShortInlineI:
                    case OperandType.ShortInlineVar:
                        pos += 1;
                        break;
                    case OperandType.InlineVar:
                        pos += 2;
                        break;
                    case OperandType.InlineI8:
                    case OperandType.InlineR:
                        pos += 8;
                        break;
                    case OperandType.InlineSwitch:
                        pos += 4 + 4 * BitConverter.ToInt32(il, pos);
                        break;
                    default:
                        token = BitConverter.ToInt32(il, pos);
                        pos += 4;
                        break;
                }
                if (op == OpCodes.Stfld && instance)
                {
                    FieldInfo field = module.ResolveField(token, method.DeclaringType?.GetGenericArguments(), method.IsGenericMethod ? method.GetGenericArguments() : null);
                    if (IsObjectOrList(field.FieldType))
                        Instances.Add(field);
                    instance = false;
                }
                else if (op == OpCodes.Ldfld || op == OpCodes.Ldsfld)
                {
                    // The first object field loaded since the last call is what a call to
                    // Instantiate receives first; a lambda reaches the script's fields through
                    // its captured "this" (<>4__this), which is not one.
                    FieldInfo field = module.ResolveField(token, method.DeclaringType?.GetGenericArguments(), method.IsGenericMethod ? method.GetGenericArguments() : null);
                    if (candidate == null && IsObjectOrList(field.FieldType) && !field.Name.StartsWith("<"))
                    {
                        candidate = field;
                        instantiated = false;
                        candidateJustLoaded = true;
                    }
                }
                else if (op == OpCodes.Call || op == OpCodes.Callvirt || op == OpCodes.Newobj)
                {
                    MethodBase called = module.ResolveMethod(token, method.DeclaringType?.GetGenericArguments(), method.IsGenericMethod ? method.GetGenericArguments() : null);
                    // An instance, or its component, goes on to the next field stored.
                    instance = called.Name == "Instantiate" || instance && called.Name == "GetComponent";
                    if (loaded && called.Name == "get_transform")
                    {
                        // A field whose transform is taken at once is the parent an instance
                        // goes under (Instantiate(GetPrefab(), m_parent.transform)), not the prefab.
                        candidate = null;
                    }
                    else if (candidate != null && called.Name == "Instantiate")
                    {
                        instantiated = true;
                        if (!result.ContainsKey(candidate))
                            result[candidate] = null;
                    }
                    else if (candidate != null && instantiated && called.Name == "GetComponent" && called.IsGenericMethod)
                    {
                        Type wanted = ((MethodInfo)called).GetGenericArguments()[0];
                        if (typeof(UnityEngine.Component).IsAssignableFrom(wanted) && result[candidate] == null)
                            result[candidate] = wanted;
                        candidate = null;
                    }
                    else if (!called.Name.StartsWith("get_"))
                    {
                        candidate = null;
                    }
                }
            }
        }
    }
}
