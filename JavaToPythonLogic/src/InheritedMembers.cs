using System;
using System.Collections.Generic;
using JavaToPythonLogic;
using JavaToPythonLogicCS;

/// <summary>
/// Makes references to members the current class inherits explicit, as Java code would write
/// them: a bare instance member of its (user-declared) base class "count" or "run()" becomes
/// "this.count" / "this.run()", a static one "Base.count", and a constant of an implemented
/// interface "Config.MAX". The later member rewrites then treat them like any explicit
/// reference (this becomes self).
/// </summary>
internal static class InheritedMembers
{
    /// <param name="baseClassName">The registry key of the base class; "" when there is none.</param>
    public static void QualifyReferences(ref string line, string baseClassName)
    {
        if (string.IsNullOrWhiteSpace(line))
            return;

        baseClassName ??= "";
        MemberRegistry registry = MemberRegistry.Instance;
        string currentKey = CurrentClassKey();
        HashSet<string> ownNames = OwnMemberNames(registry, currentKey);

        // Field name -> the qualifier a static one needs ("" for an instance field: "this.").
        Dictionary<string, string> inheritedFields = new Dictionary<string, string>(StringComparer.Ordinal);
        Dictionary<string, string> inheritedMethods = new Dictionary<string, string>(StringComparer.Ordinal);
        string simpleBase = baseClassName.Substring(baseClassName.LastIndexOf('.') + 1);

        if (baseClassName.Length > 0)
        {
            foreach (MemberDataCS field in registry.GetVisibleFields(baseClassName))
            {
                // Private fields are not inherited.
                if (!field.IsPrivate && !ownNames.Contains(field.Name))
                    inheritedFields[field.Name] = field.IsStatic ? simpleBase : "";
            }

            foreach (CustomMemberDataCS method in registry.GetVisibleMethods(baseClassName))
            {
                string name = method.Member?.Name ?? "";
                if (name.Length > 0 && !method.Member.IsConstructor && !ownNames.Contains(name))
                    inheritedMethods[name] = method.Member.IsStatic ? simpleBase : "";
            }
        }

        // Constants of the interfaces the class implements (directly or through its bases).
        if (currentKey.Length > 0)
        {
            HashSet<TypeReference> interfaces = new HashSet<TypeReference>();
            registry.CollectAllInterfaces(currentKey, JavaClassTracker.Instance.CurrentTypeParameterCount, interfaces);
            foreach (TypeReference implemented in interfaces)
            {
                ClassConversionCS info = registry.FindClass(implemented.Name, implemented.GenericParameterCount);
                if (info is null)
                    continue;

                foreach (RegisteredMember member in info.Members)
                {
                    string name = member.Member?.Name ?? "";
                    if (member.IsField && name.Length > 0 && !ownNames.Contains(name) && !inheritedFields.ContainsKey(name))
                        inheritedFields[name] = info.Name;
                }
            }
        }

        if (inheritedFields.Count == 0 && inheritedMethods.Count == 0)
            return;

        int i = 0;
        while (i < line.Length)
        {
            char c = line[i];
            if (c == '"' || c == '\'')
            {
                i = CodeText.FindStringLiteralEndOrLast(line, i) + 1;
                continue;
            }

            if (c == '/' && i + 1 < line.Length && line[i + 1] == '/')
                break;

            if (!(char.IsLetter(c) || c == '_' || c == '$') || i > 0 && (CodeText.IsWordChar(line[i - 1]) || PreviousNonSpace(line, i) == '.'))
            {
                i++;
                continue;
            }

            int end = i;
            while (end < line.Length && CodeText.IsWordChar(line[end]))
                end++;

            string word = line.Substring(i, end - i);
            int next = end;
            while (next < line.Length && line[next] == ' ')
                next++;

            bool isCall = next < line.Length && line[next] == '(';
            string qualifier;
            bool inherited = isCall
                ? inheritedMethods.TryGetValue(word, out qualifier)
                : inheritedFields.TryGetValue(word, out qualifier) && !IsLocal(registry, word);

            if (inherited)
            {
                string prefix = qualifier.Length > 0 ? qualifier + "." : "this.";
                line = line.Insert(i, prefix);
                end += prefix.Length;
            }

            i = end;
        }
    }

    private static string CurrentClassKey() => JavaClassTracker.Instance.ClassName;

    /// <summary>The fields and methods the current class declares itself (they hide inherited ones).</summary>
    private static HashSet<string> OwnMemberNames(MemberRegistry registry, string currentKey)
    {
        HashSet<string> names = new HashSet<string>(StringComparer.Ordinal);
        if (string.IsNullOrEmpty(currentKey))
            return names;

        if (registry.FieldsByClass.TryGetValue(currentKey, out List<MemberDataCS> fields))
        {
            foreach (MemberDataCS field in fields)
                names.Add(field.Name);
        }

        if (registry.MethodsByClass.TryGetValue(currentKey, out List<CustomMemberDataCS> methods))
        {
            foreach (CustomMemberDataCS method in methods)
                names.Add(method.Member?.Name ?? "");
        }

        return names;
    }

    private static bool IsLocal(MemberRegistry registry, string name) => registry.LocalVariables.Exists(local => local.Name == name);

    private static char PreviousNonSpace(string text, int index)
    {
        for (int i = index - 1; i >= 0; i--)
        {
            if (text[i] != ' ')
                return text[i];
        }

        return '\0';
    }
}
