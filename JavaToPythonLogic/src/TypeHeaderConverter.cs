/// <summary>
/// Rewrites Java class and interface header lines into Python class headers. It drops modifiers,
/// pulls out the implements and extends clauses, strips generic parameter lists, maps some Java
/// collection base types to list or dict, and adds Generic[...] when type hints are on. The header
/// is changed in place. When any base exists, baseList receives "(bases)" and the header gets no
/// colon; otherwise the header gets ":" and baseList is left as passed. ConvertClassHeader also
/// appends to the caller's interfaces list without clearing it.
/// </summary>
internal static class TypeHeaderConverter
{
    public static void ConvertClassHeader(string className, ref string header, System.Collections.Generic.List<string> interfaces, ConversionContext context, out string baseClass, out bool isSerializable, out bool isFinal, out bool isStatic, ref string baseList, System.Collections.Generic.List<string> typeParameters)
    {
        baseClass = "";
        int pos = 0;
        isSerializable = false;
        // Static is detected before any modifiers are removed, so it is still reported after being
        // stripped below.
        isStatic = CodeText.IndexOfWord(header, Keywords.Static, pos, true) > -1;

        header = CodeText.ReplaceFirstCode(header, "strictfp ", "", false, true);
        header = CodeText.ReplaceFirstCode(header, Keywords.Abstract + " ", "", false, true);
        isFinal = CodeText.IndexOfWord(header, Keywords.Final, 0, true) > -1;
        header = CodeText.ReplaceFirstCode(header, Keywords.Final + " ", "", false, true);
        if (isStatic)
        {
            header = CodeText.ReplaceFirstCode(header, Keywords.Static + " ", "", false, true);
        }

        // Implements is handled first, and the header is cut before it, so the extends search
        // below sees only "class X extends Y". Example: "class A<T> extends B<T> implements
        // Serializable, Comparable<A>" gives isSerializable true, interfaces [Comparable<A>] and
        // header "class A<T> extends B<T>".
        pos = CodeText.IndexOfWord(header, Keywords.Implements, pos, true);
        if (pos > -1 && !Brackets.IsInsideBrackets(header, pos, BracketType.Angle))
        {
            string implementsList = header.Substring(pos + Keywords.Implements.Length).Trim();
            System.Collections.Generic.List<string> implemented = CodeText.SplitOutsideBrackets(implementsList, ',', false);
            for (int n = 0; n < implemented.Count; n++)
            {
                if (implemented[n].Trim() == "Serializable" || implemented[n].Trim() == "java.io.Serializable")
                {
                    //implements Serializable (which we will ignore)
                    isSerializable = true;
                }
                else if (implemented[n].Trim() == "Closeable" || implemented[n].Trim() == "java.io.Closeable")
                {
                    // Closeable is recorded under its short name, and the matching helper class is
                    // marked as used.
                    interfaces.Add("Closeable");
                    HelperClassesHandling.Use(HelperClass.CloseableInterface);
                }
                else
                {
                    interfaces.Add(implemented[n].Trim());
                }
            }
            header = header.Substring(0, pos).TrimEnd();
        }

        pos = CodeText.IndexOfWord(header, Keywords.Extends, 0, true);
        // A match inside angle brackets is a type parameter's bound; the search goes on past it.
        while (pos > -1 && Brackets.IsInsideBrackets(header, pos, BracketType.Angle))
            pos = CodeText.IndexOfWord(header, Keywords.Extends, pos + 1, true);
        if (pos > -1)
        {
            string superType = header.Substring(pos + Keywords.Extends.Length).Trim();
            // Only the first operand after extends is taken as the base class; the header is then
            // cut at the keyword.
            baseClass = CodeParser.GetFollowingOperand(superType, -1, ExpressionBoundary.None);
            header = header.Substring(0, pos).TrimEnd();
        }
        // Removes the class's own parameter list, e.g. "class A<T>" becomes "class A".
        header = StripGenericParameters(header);

        MethodConversionHelper.RemoveModifiers(ref header);

        string bases;
        if (baseClass.Length > 0)
        {
            // The base class loses its type arguments and then goes through the exception-name
            // mapping, so Java exception bases get Python names.
            bases = JavaTypes.ToPythonExceptionName(StripGenericParameters(baseClass));
        }
        else
        {
            bases = "";
        }
        if (interfaces.Count > 0)
        {
            string interfaceText = "";
            foreach (string iface in interfaces)
            {
                string stripped = StripGenericParameters(iface);
                if (interfaceText.Length == 0)
                {
                    interfaceText = stripped;
                }
                else
                {
                    interfaceText = interfaceText + ", " + stripped;
                }
            }
            if (bases.Length > 0)
            {
                bases += ", ";
            }
            bases += interfaceText;
        }
        // With hints on, the type parameters become a trailing "Generic[T, U]" base, and the
        // Generic import is requested.
        if (Options.PythonOptions.IncludeTypeHints && typeParameters != null && typeParameters.Count > 0)
        {
            if (bases.Length > 0)
            {
                bases += ", ";
            }
            bases += "Generic[";
            for (int i = 0; i < typeParameters.Count; i++)
            {
                if (i > 0)
                {
                    bases += ", ";
                }
                bases += typeParameters[i];
            }
            bases += "]";
            context.Imports.AddGeneric();
        }
        if (bases.Length > 0)
        {
            // The package goes first, so the short-name replacements below cover qualified names too.
            bases = CodeText.ReplaceCode(bases, "java.util.concurrent.", "", false, true);
            bases = CodeText.ReplaceCode(bases, "java.util.", "", false, true);
            bases = CodeText.ReplaceFirstCode(bases, "ArrayList", "list", false, true);
            bases = CodeText.ReplaceFirstCode(bases, "java.util.ArrayList", "list", false, true);

            bases = CodeText.ReplaceFirstCode(bases, "List", "list", false, true);
            bases = CodeText.ReplaceFirstCode(bases, "java.util.List", "list", false, true);

            bases = CodeText.ReplaceFirstCode(bases, "Vector", "list", false, true);
            bases = CodeText.ReplaceFirstCode(bases, "java.util.Vector", "list", false, true);

            bases = CodeText.ReplaceFirstCode(bases, "HashMap", "dict", false, true);
            bases = CodeText.ReplaceFirstCode(bases, "java.util.HashMap", "dict", false, true);

            bases = CodeText.ReplaceFirstCode(bases, "Hashtable", "dict", false, true);
            bases = CodeText.ReplaceFirstCode(bases, "java.util.Hashtable", "dict", false, true);

            bases = CodeText.ReplaceFirstCode(bases, "Map", "dict", false, true);
            bases = CodeText.ReplaceFirstCode(bases, "java.util.Map", "dict", false, true);

            bases = CodeText.ReplaceFirstCode(bases, "ConcurrentHashMap", "dict", false, true);
            bases = CodeText.ReplaceFirstCode(bases, "java.util.concurrent.ConcurrentHashMap", "dict", false, true);

            bases = CodeText.ReplaceFirstCode(bases, "TreeMap", "dict", false, true);
            bases = CodeText.ReplaceFirstCode(bases, "java.util.TreeMap", "dict", false, true);

            bases = CodeText.ReplaceFirstCode(bases, "SortedMap", "dict", false, true);
            bases = CodeText.ReplaceFirstCode(bases, "java.util.SortedMap", "dict", false, true);

            // baseList is set only here, and the header is left without a colon on this path.
            baseList = "(" + bases + ")";
        }
        else
        {
            header = header + ":";
        }
    }

    public static void ConvertInterfaceHeader(ref string header, System.Collections.Generic.List<string> typeParameters, ConversionContext context, ref string baseList)
    {
        // Java interfaces become ordinary Python classes. Only the first "interface" word is
        // replaced.
        header = CodeText.ReplaceFirstCode(header, "interface", "class", false, true);
        MethodConversionHelper.RemoveModifiers(ref header);
        header = CodeText.ReplaceFirstCode(header, Keywords.Final + " ", "", false, true);
        header = CodeText.ReplaceFirstCode(header, Keywords.Static + " ", "", false, true);

        string bases = "";
        int pos = CodeText.IndexOfWord(header, Keywords.Extends, 0, true);
        // An extends inside angle brackets is a type parameter's bound; the search goes on past it.
        while (pos > -1 && Brackets.IsInsideBrackets(header, pos, BracketType.Angle))
            pos = CodeText.IndexOfWord(header, Keywords.Extends, pos + 1, true);
        if (pos > -1)
        {
            string extendsList = header.Substring(pos + Keywords.Extends.Length).Trim();
            header = header.Substring(0, pos).TrimEnd();
            header = StripGenericParameters(header);

            // Each super interface is split on top-level commas and stripped of type arguments,
            // e.g. "Map<K, V>, Runnable" gives "Map, Runnable".
            System.Collections.Generic.List<string> superTypes = CodeText.SplitOutsideBrackets(extendsList, ',', false);
            for (int n = 0; n < superTypes.Count; n++)
            {
                if (bases.Length > 0)
                {
                    bases += ", ";
                }
                string superType = superTypes[n].Trim();
                bases += StripGenericParameters(superType);
            }
        }
        else
        {
            header = StripGenericParameters(header);
        }

        if (Options.PythonOptions.IncludeTypeHints && typeParameters != null && typeParameters.Count > 0)
        {
            if (bases.Length > 0)
            {
                bases += ", ";
            }
            bases += "Generic[";
            for (int i = 0; i < typeParameters.Count; i++)
            {
                if (i > 0)
                {
                    bases += ", ";
                }
                bases += typeParameters[i];
            }
            bases += "]";
            context.Imports.AddGeneric();
        }
        if (bases.Length > 0)
        {
            // Interfaces only get the package prefix removed and the List and Map mappings; the
            // other collection names handled for classes are left as written.
            bases = CodeText.ReplaceCode(bases, "java.util.", "", false, true);
            bases = CodeText.ReplaceFirstCode(bases, "List", "list", false, true);
            bases = CodeText.ReplaceFirstCode(bases, "java.util.List", "list", false, true);

            // Interfaces map Map to "dict", as class headers do.
            bases = CodeText.ReplaceFirstCode(bases, "Map", "dict", false, true);
            bases = CodeText.ReplaceFirstCode(bases, "java.util.Map", "dict", false, true);

            baseList = "(" + bases + ")";
        }
        else
        {
            header = header + ":";
        }
    }

    /// <summary>
    /// Removes one trailing type-argument group, and only when text ends with '&gt;'. For example,
    /// "Map&lt;K, List&lt;V&gt;&gt;" becomes "Map". Arguments in the middle of the text are
    /// untouched, and text whose closing '&gt;' has no matching opener comes back unchanged.
    /// </summary>
    private static string StripGenericParameters(string text)
    {
        if (text.EndsWith('>'))
        {
            int pos = Brackets.FindOpeningAngle(text, text.Length - 1);
            if (pos > -1)
            {
                return text.Substring(0, pos).TrimEnd();
            }
            else
            {
                return text;
            }
        }
        else
        {
            return text;
        }
    }
}
