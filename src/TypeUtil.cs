/*
 * Maps Types to fixed integer codes, and takes array, by-ref and pointer wrappers apart and puts
 * them back together. BuildModifierStack works from a Type and ParseModifiers from a name, and
 * both push the outermost wrapper first, which leaves the innermost on top. ApplyModifiers pops
 * that stack over a bare element type, such as one from GetRootElementType, and rebuilds the
 * wrappers from the inside out.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

internal static class TypeUtil { // TypeInfo
		private static class TypeCodeMap {
			/// <summary>
			/// Lookup is by exact type only, so derived, wrapped or unlisted types fall through to
			/// the later checks in GetTypeCode.
			/// </summary>
			public static readonly Dictionary<Type, int> Codes = new Dictionary<Type, int>() {
			{ typeof (object), 7},
			{ typeof (uint), 21},
			{ typeof (long),26},
			{ typeof (byte),23},
			{ typeof (sbyte), 18},
			{ typeof (short), 20},
			{ typeof (int), 15},
			
			{ typeof (ushort), 9},
			
			{ typeof (ulong), 17},
			{ typeof (IntPtr), 22},
			{ typeof (UIntPtr), 14},
			{ typeof (float), 24},
			{ typeof (double), 11},
			{ typeof (bool), 19},
			{ typeof (char), 4},
			{ typeof (string), 2},
		};
		}
//------------------------------------------
public static readonly Type ObjectType = typeof(object);
    public static readonly Type ValueBaseType = typeof(ValueType);
    public static readonly Type EnumBaseType = typeof(Enum);
    public static readonly Type NullableDefinition = typeof(Nullable<>);
    public static readonly Type VoidType = typeof(void);
    public static readonly Assembly DeclaringAssembly = typeof(TypeUtil).Assembly;
    /// <summary>
    /// Excludes the open Nullable&lt;&gt; definition itself, so only closed forms such as int?
    /// return true.
    /// </summary>
    public static bool IsNullable(Type type)
    => type.IsGenericType && !type.IsGenericTypeDefinition && type.GetGenericTypeDefinition() == NullableDefinition;
    
    public static Type GetRootElementType(Type type)
    { // get element type
        while (type.HasElementType)
    			type = type.GetElementType();
        return type;
    }
    public static Type UnwrapByRef(Type type)
    {   // returns element type for container or the type itself
        // Removes one by-ref or pointer level but keeps arrays, so int* gives int while int[]
        // stays as it is.
        if (type.HasElementType && !type.IsArray)
            type = type.GetElementType();
        return type;
    }
    public static Stack<TypeModifier> BuildModifierStack(Type type)
    {   // construct type name
        var modifiers = new Stack<TypeModifier>();
        var current = type;
        // For int*[] the loop pushes a rank-1 array entry, then a pointer entry, and stops at int.
        while (true)
        {   // find info about type
            if (current.IsArray)
                modifiers.Push(new TypeModifier { cmo = omi.RArray, cmp = current.GetArrayRank() });
            else if (current.IsByRef)
                modifiers.Push(new TypeModifier { cmo = omi.RByRef });
            else if (current.IsPointer)
                modifiers.Push(new TypeModifier { cmo = omi.RPointer });
            else break;
            current = current.GetElementType();
        }
        return modifiers;
    }
    public static Stack<TypeModifier> ParseModifiers(string name)
    { // construct type back
        var modifiers = new Stack<TypeModifier>();
        var rest = name;
        // Suffixes are peeled from the end, outermost first, which matches the push order of
        // BuildModifierStack.
        while (true)
        {
            if (rest.EndsWith(StringTable.akd(-598186274), StringComparison.Ordinal))
            {
                modifiers.Push(new TypeModifier { cmo = omi.RByRef });
                rest = rest.Substring(0, rest.Length - 1);
            }
            else if (rest.EndsWith(StringTable.akd(-598186282), StringComparison.Ordinal))
            {
                modifiers.Push(new TypeModifier { cmo = omi.RPointer });
                rest = rest.Substring(0, rest.Length - 1);
            }
            else if (rest.EndsWith(StringTable.akd(-598186258), StringComparison.Ordinal))
            {
                modifiers.Push(new TypeModifier { cmo = omi.RArray, cmp = 1 });
                rest = rest.Substring(0, rest.Length - 2);
            }
            else if (rest.EndsWith(StringTable.akd(-598186247), StringComparison.Ordinal))
            {
                var rank = 1;
                int i; var open = -1;
                // Scans left from just before the final character: each comma adds one to the rank
                // and '[' ends the scan, so '[', ',', ',' there give rank 3, and any other
                // character throws.
                for (i = rest.Length - 2; i >= 0; i--)
                {
                    switch (rest[i])
                    {
                        case ',':rank++;break;
                        case '[': open = i; i = -1; break;
                        default: throw new InvalidOperationException(StringTable.akd(-598186256));
                    }
                }
                // Reached when the scan passes the start of the name without finding '['.
                if (open < 0)
                    throw new InvalidOperationException(StringTable.akd(-598186354));
                rest = rest.Substring(0, open);
                modifiers.Push(new TypeModifier { cmo = omi.RArray, cmp= rank });
            }
            else break;
        }
        return modifiers;
    }
    public static Type ApplyModifiers(Type type, Stack<TypeModifier> modifiers)
    {   // construct full type name
        var result = type;
        // Empties the caller's stack and applies the innermost wrappers first.
        while (modifiers.Count > 0)
        {
            var modifier = modifiers.Pop();
            switch (modifier.cmo)
            {
                case omi.RArray:
                    // MakeArrayType(1) would give a multidimensional rank-1 array rather than a
                    // vector, so rank 1 uses the parameterless overload.
                    if (modifier.cmp == 1) result = result.MakeArrayType();
                    else result = result.MakeArrayType(modifier.cmp);
                    break;
                case omi.RByRef: result = result.MakeByRefType(); break;
                case omi.RPointer: result = result.MakePointerType(); break;
            }
        }
        return result;
    }
    public static int GetTypeCode(Type type)
	{   // get type code
		// Table entries win over the kind checks below, so int returns 15 even though it is a
		// value type.
		if (TypeCodeMap.Codes.TryGetValue(type, out int code))
			return code;
		if (type.IsArray)
			return 5; // array
		if (type.IsValueType)
		{	// check  for enums
			// A closed Nullable<T> is a value type but not an Enum subclass, so it gets past this
			// check and reaches the nullable check.
			if (type.IsSubclassOf(EnumBaseType))
				return 10; // enum
			if (IsNullable(type))
				return 0; // nullable
			return 25; // any struct args
		}
		// Classes and interfaces other than object and string, which the table catches first, end
		// here.
		return 16; //Other
	}
}
