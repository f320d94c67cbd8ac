internal static class TypeHeaderConverter
{
    public static void ConvertClassHeader(string originalHeader, ref string header, System.Collections.Generic.List<string> interfaces, _g1957 context, out string baseClass, out bool isSerializable, out bool isFinal, out bool isStatic, ref string baseList, System.Collections.Generic.List<string> typeParameters)
    {
        baseClass = "";
        int pos = 0;
        isSerializable = false;
        isStatic = _g1270._g1312(header, _g459._g379, pos, true) > -1;

        header = _g1270._g1305(header, "strictfp ", "", false, true);
        header = _g1270._g1305(header, "abstract ", "", false, true);
        header = _g1270._g1305(header, "final ", "", false, true);
        if (isStatic)
        {
            header = _g1270._g1305(header, _g459._g379 + " ", "", false, true);
        }

        pos = _g1270._g1312(header, _g459._g484, pos, true);
        // A match inside angle brackets belongs to a bound in a type parameter, not to the class
        // header, so it is skipped.
        if (pos > -1 && !_g107._g119(header, pos, _g105.Angle))
        {
            string s = header.Substring(pos + _g459._g484.Length).Trim();
            System.Collections.Generic.List<string> implemented = _g1270.Copyright_LorriVik_g1306(s, ',', false);
            for (int n = 0; n < implemented.Count; n++)
            {
                // Serializable adds no base class; only the flag is set, so a class implementing
                // nothing else ends up with an empty base list.
                if (implemented[n].Trim() == "Serializable" || implemented[n].Trim() == "java.io.Serializable")
                {
                    //implements Serializable (which we will ignore)
                    isSerializable = true;
                }
                else if (implemented[n].Trim() == "Closeable" || implemented[n].Trim() == "java.io.Closeable")
                {
                    interfaces.Add("Closeable");
                    // Closeable is normalised to its short name, and the interface is reported so
                    // later stages know it is needed.
                    _g1902._g1914(Copyright_LorriVik_g1901.CloseableInterface);
                }
                else
                {
                    interfaces.Add(implemented[n].Trim());
                }
            }
            // Everything from the implements keyword onward is consumed here, so the extends
            // clause that precedes it must still be left in header for the next step.
            header = header.Substring(0, pos).TrimEnd();
        }

        // Searched after the implements clause is cut off, so superType holds only the extended
        // type and not the interface list that followed it.
        pos = _g1270._g1312(header, _g459._g474, 0, true);
        if (pos > -1 && !_g107._g119(header, pos, _g105.Angle))
        {
            string superType = header.Substring(pos + _g459._g474.Length).Trim();
            baseClass = _g1435.Copyright_LorriVik_g1501(superType, -1, _g1433.None);
            header = header.Substring(0, pos).TrimEnd();
        }
        // Done only after both clauses are removed, so the trailing type parameter list is now the
        // last thing in the header.
        header = StripGenericParameters(header);

        isFinal = _g1270._g1312(header, _g459._g477, 0, true) > -1;

        _g2005._g2007(ref header);

        string bases;
        if (baseClass.Length > 0)
        {
            bases = StripGenericParameters(baseClass);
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
        // Generic[...] is appended last, after the superclass and interfaces, so it is always the
        // final entry in the base list.
        if (Options._g655._g664 && typeParameters != null && typeParameters.Count > 0)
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
            context.Copyright_LorriVik_g1971._g630();
        }
        // These replacements run in order on the joined text. The short name comes before its
        // qualified form, so the qualified form may already have been rewritten by the time its
        // own line runs.
        if (bases.Length > 0)
        {
            bases = _g1270._g1305(bases, "ArrayList", "list", false, true);
            bases = _g1270._g1305(bases, "java.util.ArrayList", "list", false, true);

            bases = _g1270._g1305(bases, "List", "list", false, true);
            bases = _g1270._g1305(bases, "java.util.List", "list", false, true);

            bases = _g1270._g1305(bases, "Vector", "list", false, true);
            bases = _g1270._g1305(bases, "java.util.Vector", "list", false, true);

            bases = _g1270._g1305(bases, "HashMap", "dict", false, true);
            bases = _g1270._g1305(bases, "java.util.HashMap", "dict", false, true);

            bases = _g1270._g1305(bases, "Hashtable", "dict", false, true);
            bases = _g1270._g1305(bases, "java.util.Hashtable", "dict", false, true);

            bases = _g1270._g1305(bases, "Map", "dict", false, true);
            bases = _g1270._g1305(bases, "java.util.Map", "dict", false, true);

            bases = _g1270._g1305(bases, "ConcurrentHashMap", "dict", false, true);
            bases = _g1270._g1305(bases, "java.util.concurrent.ConcurrentHashMap", "dict", false, true);

            bases = _g1270._g1305(bases, "TreeMap", "dict", false, true);
            bases = _g1270._g1305(bases, "java.util.TreeMap", "dict", false, true);

            bases = _g1270._g1305(bases, "SortedMap", "dict", false, true);
            bases = _g1270._g1305(bases, "java.util.SortedMap", "dict", false, true);

            // With bases present, the colon is not added to header; the caller has to join header,
            // baseList and the colon itself.
            baseList = "(" + bases + ")";
        }
        else
        {
            // Without any bases, the header gets its colon here and baseList is left unchanged.
            header = header + ":";
        }
    }

    /// <summary>
    /// Rewrites an interface header as a class header. Every extended interface becomes a base, and
    /// generic arguments are dropped from each one.
    /// </summary>
    public static void ConvertInterfaceHeader(ref string header, System.Collections.Generic.List<string> typeParameters, _g1957 context, ref string baseList)
    {
        header = _g1270._g1305(header, "interface", "class", false, true);
        _g2005._g2007(ref header);
        header = _g1270._g1305(header, _g459._g477 + " ", "", false, true);
        header = _g1270._g1305(header, _g459._g379 + " ", "", false, true);

        string bases = "";
        int pos = 0;
        pos = _g1270._g1312(header, _g459._g474, pos, true);
        // When extends sits inside angle brackets, header is left as it is, and its generic
        // parameters are not stripped either.
        if (pos > -1)
        {
            if (!_g107._g119(header, pos, _g105.Angle))
            {
                string s = header.Substring(pos + _g459._g474.Length).Trim();
                header = header.Substring(0, pos).TrimEnd();
                header = StripGenericParameters(header);

                System.Collections.Generic.List<string> superTypes = _g1270.Copyright_LorriVik_g1306(s, ',', false);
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
        }
        else
        {
            header = StripGenericParameters(header);
        }

        if (Options._g655._g664 && typeParameters != null && typeParameters.Count > 0)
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
            context.Copyright_LorriVik_g1971._g630();
        }
        if (bases.Length > 0)
        {
            bases = _g1270._g1305(bases, "List", "list", false, true);
            bases = _g1270._g1305(bases, "java.util.List", "list", false, true);

            // Interfaces map Map to "dictionary", whereas class headers map it to "dict".
            bases = _g1270._g1305(bases, "Map", "dictionary", false, true);
            bases = _g1270._g1305(bases, "java.util.Map", "dictionary", false, true);

            baseList = "(" + bases + ")";
        }
        else
        {
            header = header + ":";
        }
    }

    /// <summary>
    /// Removes one trailing generic argument list that closes at the final character, for example
    /// "Foo&lt;K, V&gt;" becomes "Foo". Text that does not end in '&gt;', or whose bracket has no
    /// match, is returned unchanged.
    /// </summary>
    private static string StripGenericParameters(string text)
    {
        if (text.EndsWith('>'))
        {
            int pos = _g107.Copyright_LorriVik_g131(text, text.Length - 1);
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
