/*
 * Rewrites Java source text into Python text by textual substitution on a string passed by ref.
 * Each public Translate method finds a Java library call or idiom, locates its bracketed argument
 * list, splits the arguments at top-level commas and replaces the whole span with a Python form.
 * Most search loops restart one past the last match, so inserted text is scanned again and must
 * not re-match the pattern. The methods that take a name with its start and end indexes by ref
 * update them after each rewrite, so the caller keeps pointing at the same name. Others record
 * imports on an ImportTracker, mark helper classes as used or add conversion messages, and most
 * loops return early once AppCore.IsAborted is set.
 */
using System.Collections.Generic;
using LorriVik_for_Java_To_Python_Logic;
using JavaToPythonLogic;

/// <summary>
/// A collection of methods that translate Java code to Python
/// using the source code text of both languages.
/// </summary>
internal static class JavaToPythonMethodTranslator
{
    /// <summary>
    /// Maps a Java Math method name to the name written after "math." in Python. The static
    /// constructor fills it once, and TranslateMathMethods tries every key as "Math.key" and, under
    /// a static import of Math, also unqualified.
    /// </summary>
    private readonly static Dictionary<string, string> MathMethods
         = new Dictionary<string, string>();

    /// <summary>
    /// Maps a Java Character method name to the Python str method used in its place.
    /// TranslateCharacterMethods hands each pair to CallTranslator.ReplaceWithMethodCall.
    /// </summary>
    private readonly static Dictionary<string, string> CharacterMethods
         = new Dictionary<string, string>();

    /// <summary>
    /// The unit suffixes of LocalDateTime's plusX and minusX methods. Each unit is lower-cased and
    /// stripped of trailing 's' to name the datetime field, so "Days" gives "day" and "Minutes"
    /// gives "minute".
    /// </summary>
    private readonly static IReadOnlyList<string> TimeUnits
         = ["Years", "Months", "Days", "Hours", "Minutes", "Seconds"];

    /// <summary>
    /// Runs once, before the class is first used. The keys added here are the only method names the
    /// Math and Character table loops translate, so a new mapping belongs here. A duplicate key
    /// would make Add throw, which fails the type's initialization.
    /// </summary>
    static JavaToPythonMethodTranslator()
    {
        // Java Math methods that match Python methods.
        MathMethods.Add("acos", "acos");
        MathMethods.Add("asin", "asin");
        MathMethods.Add("atan", "atan");
        MathMethods.Add("atan2", "atan2");
        MathMethods.Add("ceil", "ceil");
        MathMethods.Add("copySign", "copysign");
        MathMethods.Add("cos", "cos");
        MathMethods.Add("cosh", "cosh");
        MathMethods.Add("exp", "exp");
        MathMethods.Add("expm1", "expm1");
        MathMethods.Add("floor", "floor");
        MathMethods.Add("hypot", "hypot");
        MathMethods.Add("isfinite", "isfinite");
        MathMethods.Add("isinf", "isinf");
        MathMethods.Add("isnan", "isnan");
        MathMethods.Add("log", "log");
        MathMethods.Add("log10", "log10");
        MathMethods.Add("log1p", "log1p");
        MathMethods.Add("remainder", "remainder");
        MathMethods.Add("sin", "sin");
        MathMethods.Add("sinh", "sinh");
        MathMethods.Add("sqrt", "sqrt");
        MathMethods.Add("tan", "tan");
        MathMethods.Add("tanh", "tanh");

        // Java Character methods that match Python methods.
        CharacterMethods.Add("isDigit", "isdigit");
        CharacterMethods.Add("isLowerCase", "islower");
        CharacterMethods.Add("isUpperCase", "isupper");
        CharacterMethods.Add("isWhitespace", "isspace");
        CharacterMethods.Add("toLowerCase", "casefold");
        CharacterMethods.Add("toUpperCase", "upper");
        CharacterMethods.Add("isLetter", "isalpha");
        CharacterMethods.Add("isLetterOrDigit", "isalnum");
    }

    /// <summary>
    /// Translates Objects methods from Java to Python.
    /// </summary>
    public static void TranslateObjectsMethods(ref string source)
    {
        // Each of the three loops handles one Objects method. index starts at -1 so the first
        // search begins at 0. After a rewrite, the next search starts one past the start of the
        // new comparison, which no longer contains the pattern.
        int index = -1;
        // The pattern includes its '(' so that only calls match and a field or method reference
        // does not.
        while ((index = CodeText.IndexOfWord(source, "Objects.equals(", index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            // The '(' is searched for from the match start, so it is the one that ends
            // "Objects.equals(". When FindClosingBracket gives -1, the call is left untouched and
            // the loop moves on.
            int open_index = source.IndexOf('(', index);
            int close_index = Brackets.FindClosingBracket(source, open_index);
            if (close_index > -1)
            {
                string expression = Brackets.GetContents(source, open_index, close_index);
                if (expression.Length > 0)
                {
                    // Arguments are split only at commas outside brackets, so Objects.equals(f(a,
                    // b), c) yields "f(a, b)" and " c". Any count other than two leaves the call
                    // as written.
                    List<string> arguments = CodeText.SplitOutsideBrackets(expression, ',', false);
                    if (arguments.Count == 2)
                    {
                        // Java's Objects.equals compares by value and is null-safe; Python's "=="
                        // is used in its place. A leading '!' is removed along with the call and
                        // becomes " != ". The range replaced starts at the '!'.
                        if (index > 0 && CodeText.PreviousNonSpaceChar(source, index - 1) == '!')
                        {
                            // PreviousNonSpaceChar saw a '!' with only whitespace after it, so
                            // LastIndexOf from index - 1 finds that same '!'. Example:
                            // "!Objects.equals(a, b)" becomes "a != b".
                            int not_index = source.LastIndexOf('!', index - 1);
                            source = StringHelper.ReplaceAt(source, not_index, close_index + 1 - not_index,
                                arguments[0].Trim() + " != " + arguments[1].Trim());
                        }
                        else
                            source = StringHelper.ReplaceAt(source, index, close_index + 1 - index,
                                arguments[0].Trim() + " == " + arguments[1].Trim());
                    }
                }
            }
        }

        // Objects.isNull(x) becomes x, " is " and Keywords.NullValue. With a leading '!' it uses "
        // is not " instead. The argument is inserted exactly as it stood inside the brackets,
        // without trimming.
        int isNull_index = -1;
        while ((isNull_index = CodeText.IndexOfWord(source, "Objects.isNull(",
            isNull_index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            int open_index = source.IndexOf('(', isNull_index);
            int close_index = Brackets.FindClosingBracket(source, open_index);
            if (close_index > -1)
            {
                string argument = Brackets.GetContents(source, open_index, close_index);
                // Only a single non-empty argument is accepted, so a call with a stray comma is
                // left alone.
                if (argument.Length > 0 && CodeText.SplitOutsideBrackets(argument, ',', false).Count == 1)
                {
                    // index > 0 keeps the index - 1 passed to PreviousNonSpaceChar from being -1
                    // when the call starts the text.
                    if (isNull_index > 0 && CodeText.PreviousNonSpaceChar(source, isNull_index - 1) == '!')
                    {
                        int not_index = source.LastIndexOf('!', isNull_index - 1);
                        source = StringHelper.ReplaceAt(source, not_index, close_index + 1 - not_index,
                            argument + " is not " + Keywords.NullValue);
                    }
                    else
                        source = StringHelper.ReplaceAt(source, isNull_index, close_index + 1 - isNull_index,
                            argument + " is " + Keywords.NullValue);
                }
            }
        }

        // nonNull is the inverse of isNull: it yields " is not " and, when negated with '!', " is
        // ". Example: "!Objects.nonNull(p)" becomes "p is " followed by the null keyword.
        int nonNull_index = -1;
        while ((nonNull_index = CodeText.IndexOfWord(source, "Objects.nonNull(",
            nonNull_index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            int open_index = source.IndexOf('(', nonNull_index);
            int close_index = Brackets.FindClosingBracket(source, open_index);
            if (close_index > -1)
            {
                string argument = Brackets.GetContents(source, open_index, close_index);
                if (argument.Length > 0 && CodeText.SplitOutsideBrackets(argument, ',', false).Count == 1)
                {
                    if (nonNull_index > 0 && CodeText.PreviousNonSpaceChar(source, nonNull_index - 1) == '!')
                    {
                        int not_index = source.LastIndexOf('!', nonNull_index - 1);
                        source = StringHelper.ReplaceAt(source, not_index, close_index + 1 - not_index,
                            argument + " is " + Keywords.NullValue);
                    }
                    else
                        source = StringHelper.ReplaceAt(source, nonNull_index, close_index + 1 - nonNull_index,
                            argument + " is not " + Keywords.NullValue);
                }
            }
        }
    }

    /// <summary>
    /// Translates Arrays methods from Java to Python.
    /// </summary>
    public static void TranslateArraysMethods(ref string source)
    {
        // System.arraycopy is handled only when the statement begins with it after leading
        // whitespace. The result, "to = from.copy()", is a whole assignment statement.
        if (StringHelper.StartsWithOrdinal(source.TrimStart(), "System.arraycopy("))
        {
            int arraycopy_index = StringHelper.IndexOf(source, "System.arraycopy(");
            int arraycopy_open_index = source.IndexOf('(', arraycopy_index);
            int arraycopy_close_index = Brackets.FindClosingBracket(source, arraycopy_open_index);
            if (arraycopy_close_index > -1)
            {
                string expression = Brackets.GetContents(source, arraycopy_open_index, arraycopy_close_index);
                if (expression.Length > 0)
                {
                    List<string> arguments = CodeText.SplitOutsideBrackets(expression, ',', false);
                    // Only a full copy is translated. Both offsets must be the literal 0, and the
                    // length must be the source array's length, written as Java's "a.length" or as
                    // an already translated "len(a)". Example: System.arraycopy(src, 0, dst, 0,
                    // src.length) becomes "dst = src.copy()".
                    if (arguments.Count == 5 && arguments[1].Trim() == "0" && arguments[3].Trim() == "0")
                    {
                        string from_array = arguments[0].Trim();
                        string to_array = arguments[2].Trim();
                        if (arguments[4].Trim() == from_array + ".length" ||
                            arguments[4].Trim() == "len(" + from_array + ")")
                            source = StringHelper.ReplaceAt(source, arraycopy_index, arraycopy_close_index + 1 - arraycopy_index,
                                to_array + " = " + from_array + ".copy()");
                    }
                }
            }
        }

        // When Arrays is imported from java.util, short names are expanded to "java.util.Arrays"
        // first. The loops below then search only for the qualified form.
        if (TypeAnalyzer.IsImported("Arrays", "java.util.Arrays"))
            source = CodeText.ReplaceCode(source, "Arrays", "java.util.Arrays", true, true);

        // Arrays.fill with two arguments (array, value) or four (array, from, to, value) only has
        // its name changed to the helper class's fill. The arguments stay as written, and
        // HelperClassesHandling.Use records that the helper class is needed.
        int fill_index = -1;
        while ((fill_index = CodeText.IndexOfWord(source, "java.util.Arrays.fill(", fill_index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            int open_index = source.IndexOf('(', fill_index);
            int close_index = Brackets.FindClosingBracket(source, open_index);
            if (close_index > -1)
            {
                string arguments = Brackets.GetContents(source, open_index, close_index);
                if (arguments.Length > 0)
                {
                    List<string> argument_list = CodeText.SplitOutsideBrackets(arguments, ',', false);
                    if (argument_list.Count == 2 || argument_list.Count == 4)
                    {
                        // The replaced span is only the length of "java.util.Arrays.fill". The '('
                        // and arguments found above stay in place.
                        source = StringHelper.ReplaceAt(source, fill_index, "java.util.Arrays.fill".Length,
                            HelperClasses.ArrayHelperClassName + ".fill");

                        HelperClassesHandling.Use(HelperClass.ArrayHelper);
                    }
                }
            }
        }

        // The same scan-and-replace shape as fill. copyOf either becomes a plain list copy or a
        // call to the helper class's copyOf.
        int copyOf_index = -1;
        while ((copyOf_index = CodeText.IndexOfWord(source, "java.util.Arrays.copyOf(", copyOf_index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            int open_index = source.IndexOf('(', copyOf_index);
            int close_index = Brackets.FindClosingBracket(source, open_index);
            if (close_index > -1)
            {
                string arguments = Brackets.GetContents(source, open_index, close_index);
                if (arguments.Length > 0)
                {
                    List<string> argument_list = CodeText.SplitOutsideBrackets(arguments, ',', false);
                    if (argument_list.Count == 2)
                    {
                        // id is the trimmed first argument, the array being copied.
                        string id = argument_list[0].Trim();

                        // A new length equal to the old one is a plain copy: Arrays.copyOf(a,
                        // a.length) becomes "a.copy()".
                        if (argument_list[1].Trim() == id + ".length" ||
                            argument_list[1].Trim() == "len(" + id + ")")
                            source = StringHelper.ReplaceAt(source, copyOf_index, close_index + 1 - copyOf_index,
                                id + ".copy()");
                        else
                        {
                            // Otherwise the helper's copyOf is used with a third argument, a
                            // default value for the element type. That type is taken from
                            // SplitTypeName applied to the first argument, which must report
                            // exactly one "[]"; otherwise the call stays.
                            if (TypeAnalyzer.SplitTypeName(argument_list[0], out string type_name, out _, out string array_brackets, false, false) &&
                                array_brackets == "[]")
                            {
                                BuiltInType element_type = TypeAnalyzer.GetBuiltInType(type_name);

                                // The default follows Java's default array values: 0 for numeric
                                // types, False for boolean, '\0' for char and None for anything
                                // else. The verbatim string keeps the backslash, so the Python
                                // text is the escape '\0'.
                                string initialization_value;
                                if (TypeAnalyzer.IsNumeric(element_type))
                                    initialization_value = "0";
                                else if (element_type == BuiltInType.Boolean)
                                    initialization_value = "False";
                                else if (element_type == BuiltInType.Char)
                                    initialization_value = @"'\0'";
                                else
                                    initialization_value = "None";

                                source = StringHelper.ReplaceAt(source, copyOf_index, close_index + 1 - copyOf_index,
                                    HelperClasses.ArrayHelperClassName + "." + HelperClasses.ArrayHelperCopyOfMethodName + "(" +
                                    argument_list[0].Trim() + ", " + argument_list[1].Trim() + ", " + initialization_value + ")");

                                HelperClassesHandling.Use(HelperClass.ArrayHelper);
                            }
                        }
                    }
                }
            }
        }

        // Arrays.copyOfRange(a, from, to) becomes the slice "a[from:to]". A Python slice excludes
        // its end index, as copyOfRange's "to" is exclusive.
        int copyOfRange_index = -1;
        while ((copyOfRange_index = CodeText.IndexOfWord(source, "java.util.Arrays.copyOfRange(",
            copyOfRange_index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            int open_index = source.IndexOf('(', copyOfRange_index);
            int close_index = Brackets.FindClosingBracket(source, open_index);
            if (close_index > -1)
            {
                string arguments = Brackets.GetContents(source, open_index, close_index);
                if (arguments.Length > 0)
                {
                    List<string> argument_list = CodeText.SplitOutsideBrackets(arguments, ',', false);
                    if (argument_list.Count == 3)
                    {
                        string array = argument_list[0].Trim();
                        string from_index = argument_list[1].Trim();
                        string to_index = argument_list[2].Trim();

                        source = StringHelper.ReplaceAt(source, copyOfRange_index, close_index + 1 - copyOfRange_index,
                            array + "[" + from_index + ":" + to_index + "]");
                    }
                }
            }
        }

        // Only the one-argument form becomes an in-place "a.sort()". Forms with more arguments are
        // left unchanged here, and TranslateComparatorSorts handles the two-argument comparator
        // form.
        int sort_index = -1;
        while ((sort_index = CodeText.IndexOfWord(source, "java.util.Arrays.sort(", sort_index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            int open_index = source.IndexOf('(', sort_index);
            int close_index = Brackets.FindClosingBracket(source, open_index);
            if (close_index > -1)
            {
                string arguments = Brackets.GetContents(source, open_index, close_index);
                if (arguments.Length > 0)
                {
                    List<string> argument_list = CodeText.SplitOutsideBrackets(arguments, ',', false);
                    if (argument_list.Count == 1)
                    {
                        source = StringHelper.ReplaceAt(source, sort_index, close_index + 1 - sort_index,
                            argument_list[0].Trim() + ".sort()");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Translates System & PrintStream methods from Java to Python.
    /// </summary>
    public static void TranslateSystemMethods(ref string source, TranslationContext context)
    {
        // Under a static import of System or System.out, bare calls are qualified first so the
        // replacements below, written for "System.out", also catch them. "out.println(x)" already
        // matches "out.print", since wholeWord is false, and becomes "System.out.println(x)". The
        // second call then finds it after a '.' and leaves it.
        if (context.OutStaticImport || context.SystemStaticImport)
        {
            source = ReplaceUnqualified(source, "out.print", "System.out.print", false);
            source = ReplaceUnqualified(source, "out.println", "System.out.println", false);
        }

        // The four Scanner forms, with and without the java.util qualifier and the extra
        // parentheses, each turn an inline read of one line into Python's input().
        source = CodeText.ReplaceCode(source, "new java.util.Scanner(System.in).nextLine()",
            "input()", true, true);

        source = CodeText.ReplaceCode(source, "(new java.util.Scanner(System.in)).nextLine()",
            "input()", true, true);

        source = CodeText.ReplaceCode(source, "new Scanner(System.in).nextLine()",
            "input()", true, true);

        source = CodeText.ReplaceCode(source, "(new Scanner(System.in)).nextLine()",
            "input()", true, true);

        // println keeps Python print's default newline, so only its name changes, to python_print.
        source = CodeText.ReplaceCode(source, "System.out.println",
            "python_print", true, true);

        // System.out.print is translated only at the start of the statement and with exactly one
        // argument. It becomes python_print(arg, end = "") so no newline is written. Example:
        // "System.out.print(x);" becomes "python_print(x, end = \"\");".
        if (StringHelper.StartsWithOrdinal(source.TrimStart(), "System.out.print("))
        {
            // The first '(' in the text belongs to the call, because the statement begins with
            // "System.out.print(" after whitespace.
            int open_index = source.IndexOf('(');
            int close_index = Brackets.FindClosingBracket(source, open_index);
            if (close_index > -1)
            {
                string argument = Brackets.GetContents(source, open_index, close_index);
                if (argument.Length > 0 && CodeText.SplitOutsideBrackets(argument, ',', false).Count == 1)
                {
                    // For the same reason, the first "System" in the text is the start of the
                    // call.
                    int print_index = StringHelper.IndexOf(source, "System");

                    source = StringHelper.ReplaceAt(source, print_index, close_index + 1 - print_index,
                        "python_print(" + argument + ", end = \"\")");
                }
            }
        }

        // printf and format calls are left to TranslatePrintf. Its bool result is not used here.
        TranslatePrintf(ref source, context);
    }

    /// <summary>
    /// Translates System and PrintStream printf methods from Java to Python.
    /// </summary>
    private static bool TranslatePrintf(ref string source, TranslationContext context)
    {
        // System.out.format behaves like printf in Java, so it is renamed first and handled by the
        // same code.
        source = CodeText.ReplaceCode(source, "System.out.format", "System.out.printf", false, true);

        if (context.OutStaticImport || context.SystemStaticImport)
        {
            source = ReplaceUnqualified(source, "out.printf", "System.out.printf", false);
        }

        // Only the first printf in the text is looked at; there is no loop, so at most one call
        // per statement is translated.
        int printf_index = CodeText.IndexOfWord(source, "System.out.printf", 0, true);
        if (printf_index > -1)
        {
            // The call is translated in two positions only: as the start of the statement, or as
            // the right side of an assignment.
            bool startsWithPrintf = CodeText.MatchesAt(source, 0, "System.out.printf", true, true);

            bool isFormatAssignedToString = false;
            if (!startsWithPrintf && CodeText.PreviousNonSpaceChar(source, printf_index - 1) == '=')
            {
                // LastIndexOf from printf_index finds the '=' just before the call. The text
                // before it must be a lone identifier (x = ...), or the statement must parse as a
                // declaration.
                int assignment_index = source.LastIndexOf('=', printf_index);
                if (Identifiers.IsIdentifier(source.Substring(0, assignment_index).Trim()) || CodeParser.IsDeclaration(source))
                    isFormatAssignedToString = true;
            }

            // The next non-space character after the name must be '(' so that only a call is
            // rewritten.
            if ((startsWithPrintf || isFormatAssignedToString) && CodeText.NextNonSpaceChar(source, printf_index + "System.out.printf".Length) == '(')
            {
                int open_index = source.IndexOf('(', printf_index);
                int close_index = Brackets.FindClosingBracket(source, open_index);

                // Each early false return leaves the printf text as it was, though the format and
                // static-import renames above have already been applied.
                if (close_index == -1) // malformed code
                    return false;

                string arguments = Brackets.GetContents(source, open_index, close_index);
                if (arguments.Length == 0)
                    return false;

                List<string> argument_list = CodeText.SplitOutsideBrackets(arguments, ',', false);

                if (argument_list.Count == 1)
                {
                    // With only a format string there are no arguments to apply, so the call is
                    // printed as is, with no trailing newline. A literal still has its "%n" line
                    // separators and "%%" escapes to resolve.
                    string format_literal = argument_list[0].Trim();
                    if (TypeAnalyzer.IsStringLiteral(format_literal))
                    {
                        // The regex matches "%%" or "%n" in one pass, so in "100%%n" the pair "%%"
                        // is consumed first and the n is left alone, giving "100%n". A lone "%n"
                        // becomes a backslash and n, which Python reads as a newline inside the
                        // literal.
                        string resolved = System.Text.RegularExpressions.Regex.Replace(format_literal, "%(%|n)", m => m.Value == "%%" ? "%" : "\\n");
                        // Only the literal between the brackets is replaced. close_index is then
                        // recomputed from the new literal's length, so it again points at the ')'.
                        source = StringHelper.ReplaceAt(source, open_index + 1, close_index - open_index - 1, resolved);
                        close_index = open_index + 1 + resolved.Length;
                    }
                    // Inserting at close_index puts the keyword argument inside the parentheses,
                    // as in python_print("x", end = "").
                    source = source.Insert(close_index, ", end = \"\"");

                    // The name is replaced last. It lies before every index used above, so
                    // changing its length earlier would have shifted them.
                    source = StringHelper.ReplaceAt(source, printf_index, "System.out.printf".Length, "python_print");

                    // For an assignment, the text from printf_index on replaces the whole
                    // statement. The left side and '=' are dropped, and the statement's indent is
                    // put back in front.
                    if (isFormatAssignedToString)
                        source = CodeText.GetIndent(source) + source.Substring(printf_index);
                }
                else
                {
                    // With arguments, the format string must be a literal so its specifiers can be
                    // rewritten here. Otherwise false is returned and the call stays as Java text.
                    string format_literal = argument_list[0].Trim();
                    if (format_literal.Length == 0) // malformed code
                        return false;

                    if (!StringHelper.StartsWithOrdinal(format_literal, "\"")) // format string is not a literal
                        return false;

                    // ConvertFormatString turns the Java specifiers into str.format fields and %n
                    // into a newline escape.
                    format_literal = ConvertFormatString(format_literal);

                    // The remaining arguments are trimmed and joined with ", " inside format(...),
                    // and end = "" keeps printf's lack of a trailing newline. Example:
                    // System.out.printf("%d%n", n) gives python_print("{0:d}\n".format(n), end =
                    // "") when argument 1 maps to field 0.
                    string print_call = "python_print(" + format_literal + ".format(";
                    for (int i = 1; i < argument_list.Count; i++)
                    {
                        if (i > 1)
                            print_call += ", ";
                        print_call += argument_list[i].Trim();
                    }
                    print_call += "), end = \"\")";

                    source = StringHelper.ReplaceAt(source, printf_index, close_index + 1 - printf_index, print_call);

                    if (isFormatAssignedToString)
                        source = CodeText.GetIndent(source) + source.Substring(printf_index);
                }

                // true means a printf or format call was rewritten into python_print.
                return true;
            }
            else
                return false;
        }
        else
            return false;
    }

    /// <summary>
    /// Translates Math methods from Java to Python.
    /// </summary>
    public static void TranslateMathMethods(ref string source, TranslationContext context, ImportTracker imports)
    {
        // Integer division is rewritten first, so its operand type checks see the expression
        // before the Math renames below change it.
        TranslateIntegerDivision(ref source);

        source = CodeText.ReplaceCode(source, "Math.abs", "abs", true, true);
        source = CodeText.ReplaceCode(source, "Math.max", "max", true, true);
        source = CodeText.ReplaceCode(source, "Math.min", "min", true, true);
        source = CodeText.ReplaceCode(source, "Math.round", "round", true, true);
        // rint maps to Python's round, which also rounds halves to the even neighbour. abs, max,
        // min and round are built-ins and need no import.
        source = CodeText.ReplaceCode(source, "Math.rint", "round", true, true);

        if (context.MathStaticImport)
        {
            source = ReplaceUnqualified(source, "rint", "round", true);
        }

        // The random import is recorded only when a call is present. The else branch covers a bare
        // random() brought in by a static import of Math.
        if (CodeText.IndexOfWord(source, "Math.random", 0, true) > -1)
        {
            imports.AddRandomImport();
            source = CodeText.ReplaceCode(source, "Math.random()", "random.random()", true, true);
        }
        else if (context.MathStaticImport && CodeText.IndexOfWord(source, "random()", 0, true) > -1)
        {
            imports.AddRandomImport();
            source = ReplaceUnqualified(source, "random()", "random.random()", true);
        }

        // Double.NaN and the Math constants map into the math module as attributes, not calls.
        source = CodeText.ReplaceCode(source, "Double.NaN", "math.nan", true, true);
        source = CodeText.ReplaceCode(source, "Math.PI", "math.pi", true, true);

        if (context.MathStaticImport)
        {
            // Bare PI and E are replaced only under a static import of Math. They must be whole
            // words not preceded by '.' or part of a longer name, so E1 and obj.E stay as they
            // are.
            source = ReplaceUnqualified(source, "PI", "math.pi", true);
        }

        source = CodeText.ReplaceCode(source, "Math.E", "math.e", true, true);

        if (context.MathStaticImport)
        {
            source = ReplaceUnqualified(source, "E", "math.e", true);
        }

        // floorMod takes the divisor's sign, as Python's % does; math.fmod would take the
        // dividend's. "Math.floorMod(a, b)" becomes "((a) % (b))".
        if (context.MathStaticImport)
        {
            // A bare floorMod( is qualified first so the single loop below handles both forms.
            source = ReplaceUnqualified(source, "floorMod(", "Math.floorMod(", true);
        }

        int floor_mod_index = -1;
        while ((floor_mod_index = CodeText.IndexOfWord(source, "Math.floorMod(", floor_mod_index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            int open_index = source.IndexOf('(', floor_mod_index);
            int close_index = Brackets.FindClosingBracket(source, open_index);
            if (close_index > -1)
            {
                // Each operand is wrapped in its own parentheses so lower-precedence operators
                // inside it stay grouped: Math.floorMod(a - 1, n) becomes ((a - 1) % (n)). Calls
                // without exactly two operands are left.
                List<string> operands = CodeText.SplitOutsideBrackets(Brackets.GetContents(source, open_index, close_index), ',', false);
                if (operands.Count == 2)
                {
                    source = StringHelper.ReplaceAt(source, floor_mod_index, close_index + 1 - floor_mod_index,
                        "((" + operands[0].Trim() + ") % (" + operands[1].Trim() + "))");
                }
            }
        }

        // The table lookups run only when some "Math." text remains or Math is statically
        // imported. Each key is tried as Math.key and, under the static import, unqualified, and
        // both become "math." plus the Python name.
        if (CodeText.IndexOfWord(source, "Math.", 0, true) > -1 || context.MathStaticImport)
        {
            foreach (string method in MathMethods.Keys)
            {
                source = CodeText.ReplaceCode(source, "Math." + method, "math." + MathMethods[method], true, true);

                if (context.MathStaticImport)
                {
                    source = ReplaceUnqualified(source, method, "math." + MathMethods[method], true);
                }
            }
        }

        // pow is handled outside the table, with its '(' in the pattern, so only calls are
        // rewritten.
        source = CodeText.ReplaceCode(source, "Math.pow(", "math.pow(", true, true);

        if (context.MathStaticImport)
        {
            source = ReplaceUnqualified(source, "pow(", "math.pow(", true);
        }

        int signum_index = -1;
        while ((signum_index = CodeText.IndexOfWord(source, "Math.signum(",
            signum_index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            int open_index = source.IndexOf('(', signum_index);
            int close_index = Brackets.FindClosingBracket(source, open_index);
            if (close_index > -1)
            {
                string expression = Brackets.GetContents(source, open_index, close_index);
                // Only a single-argument call is rewritten. The argument text is copied unchanged
                // into both positions of copysign.
                if (expression.Length > 0 && CodeText.SplitOutsideBrackets(expression, ',', false).Count == 1)
                {
                    // copysign(bool(x), x) gives ±1.0, and ±0.0 for a zero argument, as signum does.
                    source = StringHelper.ReplaceAt(source, signum_index, close_index + 1 - signum_index,
                        "math.copysign(bool(" + expression + "), " + expression + ")");
                }
            }
        }
    }

    /// <summary>
    /// Translates Character methods from Java to Python.
    /// </summary>
    public static void TranslateCharacterMethods(ref string source, TranslationContext context)
    {
        // Char arithmetic and char casts are rewritten before the Character method names, on the
        // statement as it reaches this method.
        TranslateCharArithmetic(ref source);
        TranslateCharCasts(ref source);

        // As with Math, the table loop runs only when "Character." occurs or Character is
        // statically imported.
        if (CodeText.IndexOfWord(source, "Character.", 0, true) > -1 || context.CharacterStaticImport)
        {
            foreach (string method in CharacterMethods.Keys)
            {
                // Each Java name is handed to CallTranslator.ReplaceWithMethodCall with its Python
                // str method, qualified first and, under the static import, bare.
                CallTranslator.ReplaceWithMethodCall(ref source, "Character." + method, CharacterMethods[method]);

                if (context.CharacterStaticImport)
                {
                    CallTranslator.ReplaceWithMethodCall(ref source, method, CharacterMethods[method]);
                }
            }

            // After the renames, any isalpha() or isalnum() in the text adds a message about how
            // it differs from Java's isLetter or isLetterOrDigit. The check looks at the whole
            // text, so a call that was already there also triggers it.
            if (CodeText.IndexOfWord(source, ".isalpha()", 0, true) > -1)
            {
                ConversionMessages.AddMessage(MessageKind.JavaIsLetterVsPythonIsAlpha);
            }
            if (CodeText.IndexOfWord(source, ".isalnum()", 0, true) > -1)
            {
                ConversionMessages.AddMessage(MessageKind.JavaIsLetterOrDigitVsPythonIsAlnum);
            }
        }
    }

    /// <summary>
    /// Translates BigInteger methods from Java to Python.
    /// </summary>
    public static void TranslateBigInteger(ref string source)
    {
        // The qualified constructor is shortened first so the loop searches for one form only.
        source = CodeText.ReplaceCode(source, Keywords.New + " java.math.BigInteger", Keywords.New + " BigInteger", true, true);

        int constructor_index = -1;
        while ((constructor_index = CodeText.IndexOfWord(source, Keywords.New + " BigInteger(", constructor_index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            int open_index = source.IndexOf('(', constructor_index);
            int close_index = Brackets.FindClosingBracket(source, open_index);
            // A malformed call ends the whole method, not just this match, so later BigInteger
            // constructors in the same text stay as they are.
            if (close_index == -1) // malformed code
                return;

            string arguments = Brackets.GetContents(source, open_index, close_index);
            if (arguments.Length == 0) // malformed code
                return;

            List<string> argument_list = CodeText.SplitOutsideBrackets(arguments, ',', false);
            // Only constructors from a string literal are rewritten. One argument gives
            // int(literal), and a second radix argument is accepted when it is 10 or 16: new
            // BigInteger("ff", 16) becomes int("ff", 16). Other radixes and non-literal arguments
            // leave the call, and the loop moves on.
            if (TypeAnalyzer.IsStringLiteral(argument_list[0].Trim())) //String literal
            {
                string literal = argument_list[0].Trim();

                // Length > 2 rules out the empty literal "", which int() cannot parse.
                if (literal.Length > 2)
                {
                    if (argument_list.Count == 1)
                        source = StringHelper.ReplaceAt(source, constructor_index, close_index + 1 - constructor_index, "int(" + literal + ")");
                    else if (argument_list.Count == 2)
                    {
                        if (argument_list[1].Trim() == "10")
                            source = StringHelper.ReplaceAt(source, constructor_index, close_index + 1 - constructor_index, "int(" + literal + ")");
                        else if (argument_list[1].Trim() == "16")
                            source = StringHelper.ReplaceAt(source, constructor_index, close_index + 1 - constructor_index, "int(" + literal + ", 16)");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Translates the static methods of the wrapper classes (parseX, toString, valueOf) from Java
    /// to Python.
    /// </summary>
    public static void TranslateWrapperClassMethods(ref string source)
    {
        // Every pattern below contains a '.', so text without one is returned at once.
        if (source.IndexOf('.') == -1)
            return;

        // Each parseX and toString becomes a call to the Python conversion function with the same
        // single argument. For example, Integer.parseInt(s) becomes int(s), and Double.toString(d)
        // becomes str(d).
        CallTranslator.ReplaceWithFunctionCall(ref source, "Boolean.parseBoolean", "bool", 1);
        CallTranslator.ReplaceWithFunctionCall(ref source, "Float.parseFloat", "float", 1);
        CallTranslator.ReplaceWithFunctionCall(ref source, "Double.parseDouble", "float", 1);
        CallTranslator.ReplaceWithFunctionCall(ref source, "Integer.parseInt", "int", 1);
        CallTranslator.ReplaceWithFunctionCall(ref source, "Byte.parseByte", "int", 1);
        CallTranslator.ReplaceWithFunctionCall(ref source, "Short.parseShort", "int", 1);
        CallTranslator.ReplaceWithFunctionCall(ref source, "Long.parseLong", "int", 1);

        CallTranslator.ReplaceWithFunctionCall(ref source, "Boolean.toString", "str", 1);
        CallTranslator.ReplaceWithFunctionCall(ref source, "Float.toString", "str", 1);
        CallTranslator.ReplaceWithFunctionCall(ref source, "Double.toString", "str", 1);
        CallTranslator.ReplaceWithFunctionCall(ref source, "Integer.toString", "str", 1);
        CallTranslator.ReplaceWithFunctionCall(ref source, "Long.toString", "str", 1);
        CallTranslator.ReplaceWithFunctionCall(ref source, "Byte.toString", "str", 1);
        CallTranslator.ReplaceWithFunctionCall(ref source, "Short.toString", "str", 1);
        // Character.toString(c) loses its call wrapper and leaves only the argument, since a char
        // is already a one-character str in Python.
        CallTranslator.RemoveCallWrapper(ref source, "Character.toString", 1, true);

        int valueOf_index = -1;
        // valueOf is found by its ".valueOf(" suffix outside string literals, and the qualifier
        // before it decides what happens. The continue in the default case applies to the while
        // loop, so a class not listed, such as String, is skipped.
        while ((valueOf_index = CodeText.IndexOfOutsideLiterals(source, ".valueOf(", valueOf_index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            string wrapper_name = Qualifiers.GetQualifier(source, valueOf_index + 1);
            switch (wrapper_name)
            {
                case "Boolean":
                case "Integer":
                case "Float":
                case "Short":
                case "Double":
                case "Long":
                case "Byte":
                case "Character":
                    break;
                default:
                    continue;
            }

            int open_index = source.IndexOf('(', valueOf_index);
            int close_index = Brackets.FindClosingBracket(source, open_index);
            if (close_index > -1)
            {
                string argument = Brackets.GetContents(source, open_index);
                if (argument.Length > 0 && CodeText.SplitOutsideBrackets(argument, ',', false).Count == 1)
                {
                    int wrapper_index = StringHelper.LastIndexOfOrdinal(source, wrapper_name, valueOf_index);

                    bool argument_conversion_done = false;

                    // When the type that TypeAnalyzer reports for the argument is the wrapper's
                    // own primitive, the conversion adds nothing. The whole call then collapses to
                    // the argument, so Integer.valueOf(n) with int n becomes n.
                    if (TypeAnalyzer.SplitTypeName(argument, out string argument_type_name, out _, out string argument_brackets, false, false) && argument_brackets.Length == 0)
                    {
                        BuiltInType argument_type = TypeAnalyzer.GetBuiltInType(argument_type_name);
                        BuiltInType wrapper_type = TypeAnalyzer.GetBuiltInType(JavaTypes.ToPrimitiveName(wrapper_name));
                        if (argument_type == wrapper_type)
                        {
                            argument_conversion_done = true;
                            source = StringHelper.ReplaceAt(source, wrapper_index, close_index + 1 - wrapper_index, argument);
                        }
                    }

                    if (!argument_conversion_done)
                    {
                        // Otherwise only the text from the wrapper name to '(' is replaced by the
                        // Python conversion name, keeping the brackets and argument:
                        // Long.valueOf(s) becomes int(s). Character falls to the default case, and
                        // its call stays.
                        switch (wrapper_name)
                        {
                            case "Boolean":
                                source = StringHelper.ReplaceAt(source, wrapper_index, open_index - wrapper_index, "bool");
                                continue;
                            case "Float":
                            case "Double":
                                source = StringHelper.ReplaceAt(source, wrapper_index, open_index - wrapper_index, "float");
                                continue;
                            case "Integer":
                            case "Short":
                            case "Long":
                            case "Byte":
                                source = StringHelper.ReplaceAt(source, wrapper_index, open_index - wrapper_index, "int");
                                continue;
                            default:
                                continue;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Translates givenObject.booleanValue(), intValue(), floatValue(), and doubleValue()
    /// from Java to Python by translating 'givenObject' as necessary
    /// before removing the hard-coded portions of the method invocations.
    /// </summary>
    public static void TranslateWrapperValueMethods(ref string source, string name,
        ref int nameIndex,
        ref int nameEndIndex)
    {
        // nameEndIndex equal to the length means nothing follows the name, so there is no call to
        // match.
        if (nameEndIndex == source.Length)
            return;

        // The five checks run in sequence, not as else-if. After a rewrite, nameEndIndex points
        // just past the name inside the new call, at its ')', so the later checks do not match
        // again.
        if (CodeText.MatchesAt(source, nameEndIndex, ".booleanValue()", false, true))
        {
            int close_index = source.IndexOf(')', nameEndIndex);
            source = StringHelper.ReplaceAt(source, nameIndex, close_index + 1 - nameIndex,
                "bool(" + name + ")");
            nameIndex = nameIndex + "bool(".Length;
            nameEndIndex = nameIndex + name.Length;
        }
        if (CodeText.MatchesAt(source, nameEndIndex, ".intValue()", false, true))
        {
            int close_index = source.IndexOf(')', nameEndIndex);
            source = StringHelper.ReplaceAt(source, nameIndex, close_index + 1 - nameIndex,
                "int(" + name + ")");
            // Example: with "x.intValue()" at index 10, the text becomes "int(x)", nameIndex moves
            // to 14 and nameEndIndex to 15, so the caller still points at x.
            nameIndex = nameIndex + "int(".Length;
            nameEndIndex = nameIndex + name.Length;
        }
        // longValue maps to int as well, since Python has one integer type. Likewise, floatValue
        // and doubleValue both map to float.
        if (CodeText.MatchesAt(source, nameEndIndex, ".longValue()", false, true))
        {
            int close_index = source.IndexOf(')', nameEndIndex);
            source = StringHelper.ReplaceAt(source, nameIndex, close_index + 1 - nameIndex,
                "int(" + name + ")");
            nameIndex = nameIndex + "int(".Length;
            nameEndIndex = nameIndex + name.Length;
        }
        if (CodeText.MatchesAt(source, nameEndIndex, ".floatValue()", false, true))
        {
            int close_index = source.IndexOf(')', nameEndIndex);
            source = StringHelper.ReplaceAt(source, nameIndex, close_index + 1 - nameIndex,
                "float(" + name + ")");
            nameIndex = nameIndex + "float(".Length;
            nameEndIndex = nameIndex + name.Length;
        }
        if (CodeText.MatchesAt(source, nameEndIndex, ".doubleValue()", false, true))
        {
            int close_index = source.IndexOf(')', nameEndIndex);
            source = StringHelper.ReplaceAt(source, nameIndex, close_index + 1 - nameIndex,
                "float(" + name + ")");
            nameIndex = nameIndex + "float(".Length;
            nameEndIndex = nameIndex + name.Length;
        }
    }

    /// <summary>
    /// Translates clone(), equals(), toString(), hashCode(), and getClass() methods
    /// from Java to Python.
    /// </summary>
    public static void TranslateObjectMethods(ref string source, ImportTracker imports)
    {
        // The specialised passes run before the generic rewrites below. For example,
        // TranslateExceptions turns e.getMessage() into str(e) before the generic loops see the
        // text.
        TranslateExceptions(ref source);

        TranslateEnumMethods(ref source);

        TranslateEntryMethods(ref source);

        TranslateComparatorSorts(ref source, imports);

        TranslateStringBuilders(ref source);

        int index = -1;
        // clone() becomes copy.copy(x), a shallow copy, when the symbol table has no entry for
        // "x.clone()". The copy import is recorded each time this happens.
        while ((index = CodeText.IndexOfOutsideLiterals(source, ".clone()", index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            string id = Qualifiers.GetQualifier(source, index + 1);
            if (id.Length > 0 && SymbolTables.Current.Find(id + ".clone()", true) == null)
            {
                imports.AddCopyImport();

                // LastIndexOfOrdinal from the dot finds where the qualifier starts, and the span
                // up to the end of "()" is replaced. Example: "a.clone()" becomes "copy.copy(a)".
                int id_index = StringHelper.LastIndexOfOrdinal(source, id, index);
                int end = index + ".clone()".Length;
                source = StringHelper.ReplaceAt(source, id_index, end - id_index, "copy.copy(" + id + ")");
            }
        }

        index = -1;
        while ((index = CodeText.IndexOfOutsideLiterals(source, ".equals(", index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            string left_operand = Qualifiers.GetQualifier(source, index + 1);
            if (left_operand.Length > 0)
            {
                // A string literal on the left, as in "yes".equals(s), is compared by value with
                // == or !=.
                if (TypeAnalyzer.IsStringLiteral(left_operand)) // string literal
                {
                    int open_index = source.IndexOf('(', index);
                    int close_index = Brackets.FindClosingBracket(source, open_index);
                    if (close_index > -1)
                    {
                        string argument = Brackets.GetContents(source, open_index, close_index);
                        if (argument.Length > 0 && CodeText.SplitOutsideBrackets(argument, ',', false).Count == 1)
                        {
                            int left_operand_index = StringHelper.LastIndexOfOrdinal(source, left_operand, index);
                            // In the negated form, the literal and call are replaced first. The
                            // '!' before them is then removed, and runs of spaces are collapsed.
                            if (left_operand_index > 0 && CodeText.EndsWithAt(source, left_operand_index - 1, '!', true))
                            {
                                source = StringHelper.ReplaceAt(source, left_operand_index, close_index + 1 - left_operand_index,
                                    left_operand + " != " + argument);
                                // The '!' lies before left_operand_index, so the replacement does
                                // not move it, and LastIndexOf from that index still finds it.
                                int not_index = source.LastIndexOf('!', left_operand_index);
                                source = source.Remove(not_index, 1);
                                CodeText.CollapseSpaces(ref source);
                            }
                            else
                            {
                                source = StringHelper.ReplaceAt(source, left_operand_index, close_index + 1 - left_operand_index,
                                    left_operand + " == " + argument);
                            }
                        }
                    }
                }
                else if (SymbolTables.Current.Find(left_operand + ".equals", false) == null)
                {
                    int open_index = source.IndexOf('(', index);
                    int close_index = Brackets.FindClosingBracket(source, open_index);
                    if (close_index > -1)
                    {
                        string argument = Brackets.GetContents(source, open_index, close_index);
                        if (argument.Length > 0 && CodeText.SplitOutsideBrackets(argument, ',', false).Count == 1)
                        {
                            int left_operand_index = StringHelper.LastIndexOfOrdinal(source, left_operand, index);

                            if (TypeAnalyzer.SplitTypeName(left_operand, out string type_name, out string generics, out string array_brackets, false, false))
                            {
                                // A plain primitive or String type, with no generics or array
                                // brackets, becomes == or !=. Any other type, and any operand
                                // SplitTypeName cannot split, becomes is or is not. Example:
                                // "!a.equals(b)" gives "a != b" for a String but "a is not b" for
                                // a List.
                                if (generics.Length == 0 && array_brackets.Length == 0 && JavaTypes.IsPrimitiveOrString(type_name))
                                {
                                    if (left_operand_index > 0 && CodeText.EndsWithAt(source, left_operand_index - 1, '!', true))
                                    {
                                        int not_index = source.LastIndexOf('!', left_operand_index - 1);
                                        source = StringHelper.ReplaceAt(source, not_index, close_index + 1 - not_index,
                                            left_operand + " != " + argument);
                                    }
                                    else
                                        source = StringHelper.ReplaceAt(source, left_operand_index, close_index + 1 - left_operand_index,
                                            left_operand + " == " + argument);
                                }
                                else
                                {
                                    if (left_operand_index > 0 && CodeText.EndsWithAt(source, left_operand_index - 1, '!', true))
                                    {
                                        int not_index = source.LastIndexOf('!', left_operand_index - 1);
                                        source = StringHelper.ReplaceAt(source, not_index, close_index + 1 - not_index,
                                            left_operand + " is not " + argument);
                                    }
                                    else
                                        source = StringHelper.ReplaceAt(source, left_operand_index, close_index + 1 - left_operand_index,
                                            left_operand + " is " + argument);
                                }
                            }
                            else
                            {
                                if (left_operand_index > 0 && CodeText.EndsWithAt(source, left_operand_index - 1, '!', true))
                                {
                                    int not_index = source.LastIndexOf('!', left_operand_index - 1);
                                    source = StringHelper.ReplaceAt(source, not_index, close_index + 1 - not_index,
                                        left_operand + " is not " + argument);
                                }
                                else
                                    source = StringHelper.ReplaceAt(source, left_operand_index, close_index + 1 - left_operand_index,
                                        left_operand + " is " + argument);
                            }
                        }
                    }
                }
            }
        }

        // Same shape as clone: x.toString() becomes str(x) unless the symbol table has an entry
        // for "x.toString()".
        index = -1;
        while ((index = CodeText.IndexOfOutsideLiterals(source, ".toString()", index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            string id = Qualifiers.GetQualifier(source, index + 1);
            if (id.Length > 0 && SymbolTables.Current.Find(id + ".toString()", true) == null)
            {
                int id_index = StringHelper.LastIndexOfOrdinal(source, id, index);
                int end = index + ".toString()".Length;
                source = StringHelper.ReplaceAt(source, id_index, end - id_index, "str(" + id + ")");
            }
        }

        // x.hashCode() becomes hash(x) under the same symbol table condition.
        index = -1;
        while ((index = CodeText.IndexOfOutsideLiterals(source, ".hashCode()", index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            string id = Qualifiers.GetQualifier(source, index + 1);
            if (id.Length > 0 && SymbolTables.Current.Find(id + ".hashCode()", true) == null)
            {
                int id_index = StringHelper.LastIndexOfOrdinal(source, id, index);
                int end = index + ".hashCode()".Length;
                source = StringHelper.ReplaceAt(source, id_index, end - id_index, "hash(" + id + ")");
            }
        }

        // There is no symbol table check here. getClass is final in Java, so no class can declare
        // its own; x.getClass() becomes type(x).
        index = -1;
        while ((index = CodeText.IndexOfOutsideLiterals(source, ".getClass()", index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            string id = Qualifiers.GetQualifier(source, index + 1);
            if (id.Length > 0)
            {
                int id_index = StringHelper.LastIndexOfOrdinal(source, id, index);
                int end = index + ".getClass()".Length;
                source = StringHelper.ReplaceAt(source, id_index, end - id_index, "type(" + id + ")");
            }
        }
    }

    /// <summary>
    /// Translates Java Date and Calendar methods to Python.
    /// </summary>
    public static void TranslateDateTime(ref string source, ImportTracker imports)
    {
        // The order matters here. The first two passes leave "new DateTimeFromDate()" and "new
        // DateTimeFromCalendar()" in the text, and TranslateCustomDateTimeCalls turns these into
        // datetime values.
        TranslateDate(ref source, imports); // Date
        TranslateLocalDateTime(ref source, imports); //LocalDateTime
        TranslateCustomDateTimeCalls(ref source, imports); // custom method calls
    }
    /// <summary>
    /// Rewrites java.util.Date constructors. No arguments gives datetime.datetime.now(), and three
    /// or more are passed unchanged to datetime.datetime(...); every other form stays.
    /// </summary>
    private static void TranslateDate(ref string source, ImportTracker imports)
    {
        // Date(0) becomes the DateTimeFromDate form in both its qualified and short spellings. The
        // loop below searches only the qualified "new java.util.Date(".
        source = CodeText.ReplaceCode(source, "new java.util.Date(0)", "new DateTimeFromDate()", true, true);
        source = CodeText.ReplaceCode(source, "new Date(0)", "new DateTimeFromDate()", true, true);

        int index = -1;
        while ((index = CodeText.IndexOfWord(source, "new java.util.Date(", index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            int parametersOpenIndex = source.IndexOf('(', index);
            int parametersCloseIndex = Brackets.FindClosingBracket(source, parametersOpenIndex);
            if (parametersCloseIndex > -1)
            {
                string arguments = Brackets.GetContents(source, parametersOpenIndex);
                if (arguments.Length == 0)
                {
                    source = StringHelper.ReplaceAt(source, index, parametersCloseIndex + 1 - index, "datetime.datetime.now()");
                    imports.AddDateTimeImport();
                }
                else if (CodeText.SplitOutsideBrackets(arguments, ',', false).Count >= 3)
                {
                    // Three or more arguments are passed on in their order as
                    // datetime.datetime(...)'s year, month, day and further fields.
                    source = StringHelper.ReplaceAt(source, index, parametersCloseIndex + 1 - index, "datetime.datetime(" + arguments + ")");
                    imports.AddDateTimeImport();
                }
            }
        }
    }
    /// <summary>
    /// Handles java.time constants and factories: epoch seconds, MIN and MAX, of(...), now(), and
    /// the Month, DayOfWeek and Calendar constants that become integers.
    /// </summary>
    private static void TranslateLocalDateTime(ref string source, ImportTracker imports)
    {
        if (source.IndexOf('.') == -1)
            return;

        // Instant.now().getEpochSecond() becomes int(time.time()), the whole seconds since the
        // epoch, and the time module import is recorded.
        if (CodeText.IndexOfWord(source, "Instant.now().getEpochSecond()", 0, true) > -1)
            imports.AddTimeImport();
        source = CodeText.ReplaceCode(source, "java.time.Instant.now().getEpochSecond()", "int(time.time())", true, true);
        source = CodeText.ReplaceCode(source, "Instant.now().getEpochSecond()", "int(time.time())", true, true);

        // MIN and MAX map to datetime's min and max, each recording the datetime import only when
        // it occurs.
        if (CodeText.IndexOfOutsideLiterals(source, "LocalDateTime.MIN", 0, true) > -1)
        {
            imports.AddDateTimeImport();

            source = CodeText.ReplaceCode(source, "java.time.LocalDateTime.MIN", "datetime.datetime.min", true, true);
            source = CodeText.ReplaceCode(source, "LocalDateTime.MIN", "datetime.datetime.min", true, true);
        }
        if (CodeText.IndexOfOutsideLiterals(source, "LocalDateTime.MAX", 0, true) > -1)
        {
            imports.AddDateTimeImport();

            source = CodeText.ReplaceCode(source, "java.time.LocalDateTime.MAX", "datetime.datetime.max", true, true);
            source = CodeText.ReplaceCode(source, "LocalDateTime.MAX", "datetime.datetime.max", true, true);
        }

        // The qualified of( is shortened first so the loop searches for one form.
        source = CodeText.ReplaceCode(source, "java.time.LocalDateTime.of(", "LocalDateTime.of(", true, true);

        int index = -1;
        while ((index = CodeText.IndexOfWord(source, "LocalDateTime.of(", index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            int parametersOpenIndex = source.IndexOf('(', index);
            int parametersCloseIndex = Brackets.FindClosingBracket(source, parametersOpenIndex);
            if (parametersCloseIndex > -1)
            {
                string arguments = Brackets.GetContents(source, parametersOpenIndex);
                if (arguments.Length > 0)
                {
                    int argument_count = CodeText.SplitOutsideBrackets(arguments, ',', false).Count;
                    // Only five or six arguments, ending at minute or second, are translated, and
                    // datetime.datetime takes them in the same order. Example: LocalDateTime.of(y,
                    // mo, d, h, mi) becomes datetime.datetime(y, mo, d, h, mi).
                    if (argument_count == 5 || argument_count == 6)
                    {
                        source = StringHelper.ReplaceAt(source, index, parametersCloseIndex + 1 - index, "datetime.datetime(" + arguments + ")");
                        imports.AddDateTimeImport();
                    }
                }
            }
        }

        source = CodeText.ReplaceCode(source, "java.time.LocalDateTime.now()", "LocalDateTime.now()", true, true);

        // now() becomes datetime.datetime.now(), and the import is recorded only when it occurs.
        if (CodeText.IndexOfWord(source, "LocalDateTime.now()", 0, true) > -1)
        {
            imports.AddDateTimeImport();
            source = CodeText.ReplaceCode(source, "LocalDateTime.now()", "datetime.datetime.now()", true, true);
        }

        //Month enum
        if (StringHelper.IndexOf(source, "Month.") > -1)
        {
            // Month constants become the month numbers 1 to 12, as in datetime's month field. The
            // java.time.Month prefix is stripped first, so one name per month is enough.
            source = CodeText.ReplaceCode(source, "java.time.Month", "Month", true, true);
            source = CodeText.ReplaceCode(source, "Month.JANUARY", "1", true, true);
            source = CodeText.ReplaceCode(source, "Month.FEBRUARY", "2", true, true);
            source = CodeText.ReplaceCode(source, "Month.MARCH", "3", true, true);
            source = CodeText.ReplaceCode(source, "Month.APRIL", "4", true, true);
            source = CodeText.ReplaceCode(source, "Month.MAY", "5", true, true);
            source = CodeText.ReplaceCode(source, "Month.JUNE", "6", true, true);
            source = CodeText.ReplaceCode(source, "Month.JULY", "7", true, true);
            source = CodeText.ReplaceCode(source, "Month.AUGUST", "8", true, true);
            source = CodeText.ReplaceCode(source, "Month.SEPTEMBER", "9", true, true);
            source = CodeText.ReplaceCode(source, "Month.OCTOBER", "10", true, true);
            source = CodeText.ReplaceCode(source, "Month.NOVEMBER", "11", true, true);
            source = CodeText.ReplaceCode(source, "Month.DECEMBER", "12", true, true);
        }

        //DayOfWeek enum
        if (StringHelper.IndexOf(source, "DayOfWeek.") > -1)
        {
            // DayOfWeek constants become 0 for MONDAY through 6 for SUNDAY, the numbering of
            // Python's datetime.weekday().
            source = CodeText.ReplaceCode(source, "java.time.DayOfWeek", "DayOfWeek", true, true);
            source = CodeText.ReplaceCode(source, "DayOfWeek.MONDAY", "0", true, true);
            source = CodeText.ReplaceCode(source, "DayOfWeek.TUESDAY", "1", true, true);
            source = CodeText.ReplaceCode(source, "DayOfWeek.WEDNESDAY", "2", true, true);
            source = CodeText.ReplaceCode(source, "DayOfWeek.THURSDAY", "3", true, true);
            source = CodeText.ReplaceCode(source, "DayOfWeek.FRIDAY", "4", true, true);
            source = CodeText.ReplaceCode(source, "DayOfWeek.SATURDAY", "5", true, true);
            source = CodeText.ReplaceCode(source, "DayOfWeek.SUNDAY", "6", true, true);
        }

        //Calendar enum constants
        if (StringHelper.IndexOf(source, "Calendar.") > -1)
        {
            // getInstance().getTime() is replaced before plain getInstance(). The shorter pattern
            // is part of the longer one and, replaced first, would leave a dangling .getTime().
            source = CodeText.ReplaceCode(source, "java.util.Calendar.getInstance().getTime()",
                Keywords.New + " DateTimeFromDate()", true, true);
            source = CodeText.ReplaceCode(source, "Calendar.getInstance().getTime()",
                Keywords.New + " DateTimeFromDate()", true, true);
            source = CodeText.ReplaceCode(source, "java.util.Calendar.getInstance()",
                Keywords.New + " DateTimeFromCalendar()", true, true);
            source = CodeText.ReplaceCode(source, "Calendar.getInstance()",
                Keywords.New + " DateTimeFromCalendar()", true, true);
            // Each constant is replaced in its qualified form before its short form. Otherwise
            // "Calendar.JANUARY" would match inside "java.util.Calendar.JANUARY" and leave
            // "java.util." in front of the number.
            source = CodeText.ReplaceCode(source, "java.util.Calendar.JANUARY", "1", true, true);
            source = CodeText.ReplaceCode(source, "Calendar.JANUARY", "1", true, true);
            source = CodeText.ReplaceCode(source, "java.util.Calendar.FEBRUARY", "2", true, true);
            source = CodeText.ReplaceCode(source, "Calendar.FEBRUARY", "2", true, true);
            source = CodeText.ReplaceCode(source, "java.util.Calendar.MARCH", "3", true, true);
            source = CodeText.ReplaceCode(source, "Calendar.MARCH", "3", true, true);
            source = CodeText.ReplaceCode(source, "java.util.Calendar.APRIL", "4", true, true);
            source = CodeText.ReplaceCode(source, "Calendar.APRIL", "4", true, true);
            source = CodeText.ReplaceCode(source, "java.util.Calendar.MAY", "5", true, true);
            source = CodeText.ReplaceCode(source, "Calendar.MAY", "5", true, true);
            source = CodeText.ReplaceCode(source, "java.util.Calendar.JUNE", "6", true, true);
            source = CodeText.ReplaceCode(source, "Calendar.JUNE", "6", true, true);
            source = CodeText.ReplaceCode(source, "java.util.Calendar.JULY", "7", true, true);
            source = CodeText.ReplaceCode(source, "Calendar.JULY", "7", true, true);
            source = CodeText.ReplaceCode(source, "java.util.Calendar.AUGUST", "8", true, true);
            source = CodeText.ReplaceCode(source, "Calendar.AUGUST", "8", true, true);
            source = CodeText.ReplaceCode(source, "java.util.Calendar.SEPTEMBER", "9", true, true);
            source = CodeText.ReplaceCode(source, "Calendar.SEPTEMBER", "9", true, true);
            source = CodeText.ReplaceCode(source, "java.util.Calendar.OCTOBER", "10", true, true);
            source = CodeText.ReplaceCode(source, "Calendar.OCTOBER", "10", true, true);
            source = CodeText.ReplaceCode(source, "java.util.Calendar.NOVEMBER", "11", true, true);
            source = CodeText.ReplaceCode(source, "Calendar.NOVEMBER", "11", true, true);
            source = CodeText.ReplaceCode(source, "java.util.Calendar.DECEMBER", "12", true, true);
            source = CodeText.ReplaceCode(source, "Calendar.DECEMBER", "12", true, true);
            source = CodeText.ReplaceCode(source, "java.util.Calendar.MONDAY", "0", true, true);
            source = CodeText.ReplaceCode(source, "Calendar.MONDAY", "0", true, true);
            source = CodeText.ReplaceCode(source, "java.util.Calendar.TUESDAY", "1", true, true);
            source = CodeText.ReplaceCode(source, "Calendar.TUESDAY", "1", true, true);
            source = CodeText.ReplaceCode(source, "java.util.Calendar.WEDNESDAY", "2", true, true);
            source = CodeText.ReplaceCode(source, "Calendar.WEDNESDAY", "2", true, true);
            source = CodeText.ReplaceCode(source, "java.util.Calendar.THURSDAY", "3", true, true);
            source = CodeText.ReplaceCode(source, "Calendar.THURSDAY", "3", true, true);
            source = CodeText.ReplaceCode(source, "java.util.Calendar.FRIDAY", "4", true, true);
            source = CodeText.ReplaceCode(source, "Calendar.FRIDAY", "4", true, true);
            source = CodeText.ReplaceCode(source, "java.util.Calendar.SATURDAY", "5", true, true);
            source = CodeText.ReplaceCode(source, "Calendar.SATURDAY", "5", true, true);
            source = CodeText.ReplaceCode(source, "java.util.Calendar.SUNDAY", "6", true, true);
            source = CodeText.ReplaceCode(source, "Calendar.SUNDAY", "6", true, true);
        }
    }
    /// <summary>
    /// Finishes the DateTimeFromDate and DateTimeFromCalendar forms. A member call chained on one
    /// is first converted as a Date or Calendar use, and then every remaining one becomes
    /// datetime.datetime.now().
    /// </summary>
    private static void TranslateCustomDateTimeCalls(ref string source, ImportTracker imports)
    {
        if (CodeText.IndexOfWord(source, "DateTimeFromDate()", 0, true) > -1)
        {
            imports.AddDateTimeImport();

            int index = -1;
            while ((index = CodeText.IndexOfWord(source, Keywords.New + " DateTimeFromDate()", index + 1, true)) > -1)
            {
                if (AppCore.IsAborted)
                    return;

                // markerIndex points just past "new ", at "DateTimeFromDate()".
                // TranslateChainedCall searches from there for the '(' of the call.
                int markerIndex = index + Keywords.New.Length + 1; //+1 for the space after the keyword

                // TranslateChainedCall may rewrite what is chained after the call and move index,
                // which is passed by ref. The next search starts just after it.
                TranslateChainedCall(ref source, "java.util.Date", ref index, ref markerIndex);
            }

            // Only after the chains are handled are the constructors themselves replaced. One with
            // nothing chained becomes datetime.datetime.now() directly.
            source = CodeText.ReplaceCode(source, Keywords.New + " DateTimeFromDate()", "datetime.datetime.now()", true, true);
        }
        if (CodeText.IndexOfWord(source, "DateTimeFromCalendar()", 0, true) > -1)
        {
            imports.AddDateTimeImport();

            int index = -1;
            while ((index = CodeText.IndexOfWord(source, Keywords.New + " DateTimeFromCalendar()", index + 1, true)) > -1)
            {
                if (AppCore.IsAborted)
                    return;

                // Same offset as above: the name starts one character after the keyword.
                int markerIndex = index + Keywords.New.Length + 1; //+1 for the space after the keyword

                TranslateChainedCall(ref source, "java.util.Calendar", ref index, ref markerIndex);
            }

            source = CodeText.ReplaceCode(source, Keywords.New + " DateTimeFromCalendar()", "datetime.datetime.now()", true, true);
        }
    }
    /// <summary>
    /// Finds the first '(' at or after nameEndIndex and its closing bracket. If more text follows,
    /// the expression is treated as a value of typeName, and VariablePrivateInfo.ConvertUsage
    /// translates what is chained after it.
    /// </summary>
    private static void TranslateChainedCall(ref string source, string typeName,
        ref int nameIndex,
        ref int nameEndIndex)
    {
        int parametersOpenIndex = source.IndexOf('(', nameEndIndex);
        if (parametersOpenIndex > -1)
        {
            int parametersCloseIndex = Brackets.FindClosingBracket(source, parametersOpenIndex);
            if (parametersCloseIndex > -1)
            {
                int checkIndex = parametersCloseIndex + 1;
                // A call that ends the text, or is followed by ';' or ')', has nothing chained
                // after it, so the method returns. For "x.getTime().getYear()" the character after
                // "getTime()" is '.', and conversion goes on.
                if (checkIndex == source.Length || source[checkIndex] == ';' || source[checkIndex] == ')')
                    return;

                int previousIndex = nameIndex;
                // checkIndex, just past the ')', is passed as the end of the value whose usage is
                // converted.
                VariablePrivateInfo.ConvertUsage(new VariablePrivateInfo(typeName, "", ""), ref source, ref nameIndex, ref checkIndex);
                // ConvertUsage can move nameIndex, so the end index is shifted by the same
                // amount to keep the span length unchanged.
                nameEndIndex = nameEndIndex + (nameIndex - previousIndex);
            }
        }
    }
    /// <summary>
    /// Same as TranslateChainedCall but for a '[' index or slice, such as the "[a:b]" produced from
    /// substring. What follows the ']' is converted as a use of typeName.
    /// </summary>
    private static void TranslateChainedIndexer(ref string source, string typeName,
        ref int nameIndex,
        ref int nameEndIndex)
    {
        int parametersOpenIndex = source.IndexOf('[', nameEndIndex);
        if (parametersOpenIndex > -1)
        {
            int parametersCloseIndex = Brackets.FindClosingBracket(source, parametersOpenIndex);
            if (parametersCloseIndex > -1)
            {
                int checkIndex = parametersCloseIndex + 1;
                if (checkIndex == source.Length || source[checkIndex] == ';' || source[checkIndex] == ')')
                    return;

                int previousIndex = nameIndex;
                VariablePrivateInfo.ConvertUsage(new VariablePrivateInfo(typeName, "", ""), ref source, ref nameIndex, ref checkIndex);
                // nameEndIndex is moved by the same amount as nameIndex, as in
                // TranslateChainedCall.
                nameEndIndex = nameEndIndex + (nameIndex - previousIndex);
            }
        }
    }

    /// <summary>
    /// Rewrites Date getters after a name into datetime attributes, stopping at the first that
    /// matches. d.getYear() becomes d.year, getDate() day, getHours() hour, getMinutes() minute and
    /// getSeconds() second.
    /// </summary>
    public static void TranslateDateGetters(ref string source, string name,
        ref int nameIndex,
        ref int nameEndIndex)
    {
        if (nameEndIndex == source.Length)
            return;

        //DateTimeFromDate or DateTimeFromCalendar methods
        if (CallTranslator.ReplaceGetter(ref source, nameEndIndex, "getYear()", "year"))
            return;
        if (CallTranslator.ReplaceGetter(ref source, nameEndIndex, "getDate()", "day"))
            return;
        if (CallTranslator.ReplaceGetter(ref source, nameEndIndex, "getHours()", "hour"))
            return;
        if (CallTranslator.ReplaceGetter(ref source, nameEndIndex, "getMinutes()", "minute"))
            return;
        if (CallTranslator.ReplaceGetter(ref source, nameEndIndex, "getSeconds()", "second"))
            return;
    }

    /// <summary>
    /// Converts Java java.util.Calendar methods to Python's datetime.datetime.
    /// </summary>
    public static void TranslateCalendarMethods(ref string source, string name,
        ref int nameIndex, ref int nameEndIndex)
    {
        if (nameEndIndex == source.Length)
            return;

        // getTime() on a Calendar is dropped, so c.getTime() becomes just c.
        if (CodeText.MatchesAt(source, nameEndIndex, ".getTime()", false, true))
        {
            source = source.Remove(nameEndIndex, ".getTime()".Length);
            return;
        }

        // setTime(x) becomes an assignment of its one argument: c.setTime(d) becomes "c = d". The
        // replaced span starts at nameIndex, so the name is written again in front.
        if (CodeText.MatchesAt(source, nameEndIndex, ".setTime(", false, true))
        {
            int open_index = source.IndexOf('(', nameEndIndex);
            int close_index = Brackets.FindClosingBracket(source, open_index);
            if (close_index > -1)
            {
                string arguments = Brackets.GetContents(source, open_index, close_index);
                if (arguments.Length > 0)
                {
                    List<string> argument_list = CodeText.SplitOutsideBrackets(arguments, ',', false);
                    if (argument_list.Count == 1)
                    {
                        source = StringHelper.ReplaceAt(source, nameIndex, close_index + 1 - nameIndex, name + " = " + argument_list[0].Trim());
                    }
                }
            }
            return;
        }

        // Only this exact text is handled. The "())" after nameEndIndex is the end of
        // currentTimeMillis() plus the outer ')', and adding 2 points at that outer ')'.
        // c.setTimeInMillis(System.currentTimeMillis()) becomes "c = datetime.datetime.now()".
        if (CodeText.MatchesAt(source, nameEndIndex, ".setTimeInMillis(System.currentTimeMillis())", false, true))
        {
            int close_index = StringHelper.IndexOf(source, "())", nameEndIndex) + 2;
            source = StringHelper.ReplaceAt(source, nameEndIndex, close_index + 1 - nameEndIndex, " = datetime.datetime.now()");
            return;
        }

        // add is recognised only where the text starts with "name.add(", so only a statement of
        // its own is rewritten.
        if (CodeText.MatchesAt(source, 0, name + ".add(", true, true))
        {
            int open_index = source.IndexOf('(', nameEndIndex);
            int close_index = Brackets.FindClosingBracket(source, open_index);
            if (close_index > -1)
            {
                string arguments = Brackets.GetContents(source, open_index, close_index);
                if (arguments.Length > 0)
                {
                    List<string> argument_list = CodeText.SplitOutsideBrackets(arguments, ',', false);
                    if (argument_list.Count == 2)
                    {
                        // The field is given as a Calendar constant or its int value: 1 YEAR, 2
                        // MONTH, 5 DATE, 11 HOUR_OF_DAY, 12 MINUTE, 13 SECOND. Any other field
                        // leaves change empty and the call untouched.
                        string change = "";
                        switch (argument_list[0].Trim())
                        {
                            case "java.util.Calendar.YEAR":
                            case "Calendar.YEAR":
                            case "1":
                                change = "year = " + name + ".year + " + argument_list[1].Trim();
                                break;
                            case "java.util.Calendar.MONTH":
                            case "Calendar.MONTH":
                            case "2":
                                change = "month = " + name + ".month + " + argument_list[1].Trim();
                                break;
                            case "java.util.Calendar.DATE":
                            case "Calendar.DATE":
                            case "java.util.Calendar.DAY_OF_MONTH":
                            case "Calendar.DAY_OF_MONTH":
                            case "5":
                                change = "day = " + name + ".day + " + argument_list[1].Trim();
                                break;
                            case "java.util.Calendar.HOUR_OF_DAY":
                            case "Calendar.HOUR_OF_DAY":
                            case "11":
                                change = "hour = " + name + ".hour + " + argument_list[1].Trim();
                                break;
                            case "java.util.Calendar.MINUTE":
                            case "Calendar.MINUTE":
                            case "12":
                                change = "minute = " + name + ".minute + " + argument_list[1].Trim();
                                break;
                            case "java.util.Calendar.SECOND":
                            case "Calendar.SECOND":
                            case "13":
                                change = "second = " + name + ".second + " + argument_list[1].Trim();
                                break;
                        }

                        if (change.Length > 0)
                        {
                            // A datetime cannot be changed in place, so add becomes a reassignment
                            // through replace(). Example: c.add(Calendar.DATE, 3) becomes "c =
                            // c.replace(day = c.day + 3)".
                            source = StringHelper.ReplaceAt(source, nameIndex, close_index + 1 - nameIndex,
                                name + " = " +
                                name +
                                ".replace(" + change + ")");
                        }
                    }
                }
            }
            return;
        }

        // get(field) becomes an attribute read with the same field numbering as add:
        // c.get(Calendar.YEAR) becomes c.year. Unknown fields leave the call.
        if (CodeText.MatchesAt(source, nameEndIndex, ".get(", false, true))
        {
            int open_index = source.IndexOf('(', nameEndIndex);
            int close_index = Brackets.FindClosingBracket(source, open_index);
            if (close_index > -1)
            {
                string argument = Brackets.GetContents(source, open_index, close_index);
                if (argument.Length > 0 && CodeText.SplitOutsideBrackets(argument, ',', false).Count == 1)
                {
                    string field = "";
                    switch (argument)
                    {
                        case "java.util.Calendar.YEAR":
                        case "Calendar.YEAR":
                        case "1":
                            field = "year";
                            break;
                        case "java.util.Calendar.MONTH":
                        case "Calendar.MONTH":
                        case "2":
                            field = "month";
                            break;
                        case "java.util.Calendar.DATE":
                        case "Calendar.DATE":
                        case "java.util.Calendar.DAY_OF_MONTH":
                        case "Calendar.DAY_OF_MONTH":
                        case "5":
                            field = "day";
                            break;
                        case "java.util.Calendar.HOUR_OF_DAY":
                        case "Calendar.HOUR_OF_DAY":
                        case "11":
                            field = "hour";
                            break;
                        case "java.util.Calendar.MINUTE":
                        case "Calendar.MINUTE":
                        case "12":
                            field = "minute";
                            break;
                        case "java.util.Calendar.SECOND":
                        case "Calendar.SECOND":
                        case "13":
                            field = "second";
                            break;
                    }

                    if (field.Length > 0)
                    {
                        source = StringHelper.ReplaceAt(source, nameEndIndex, close_index + 1 - nameEndIndex,
                            "." + field);
                    }
                }
            }
            return;
        }

        // set with three, five or six arguments rebuilds the value from them: c.set(y, m, d)
        // becomes "c = datetime.datetime(y, m, d)". The replacement starts at nameEndIndex, so the
        // name itself stays.
        if (CodeText.MatchesAt(source, nameEndIndex, ".set(", false, true))
        {
            int open_index = source.IndexOf('(', nameEndIndex);
            int close_index = Brackets.FindClosingBracket(source, open_index);
            if (close_index > -1)
            {
                string arguments = Brackets.GetContents(source, open_index, close_index);
                if (arguments.Length > 0)
                {
                    List<string> argument_list = CodeText.SplitOutsideBrackets(arguments, ',', false);
                    if (argument_list.Count == 3 ||
                        argument_list.Count == 5 ||
                        argument_list.Count == 6)
                    {
                        source = StringHelper.ReplaceAt(source, nameEndIndex, close_index + 1 - nameEndIndex,
                            " = datetime.datetime(" + arguments + ")");
                    }
                }
            }
            return;
        }
    }

    /// <summary>
    /// Translates Java java.time.LocalDateTime methods to Python.
    /// </summary>
    public static void TranslateLocalDateTimeMethods(ref string source, string name,
        ref int nameIndex,
        ref int nameEndIndex)
    {
        if (nameEndIndex == source.Length)
            return;

        // The getters become datetime attributes, as in TranslateDateGetters, and the first match
        // ends the method.
        if (CallTranslator.ReplaceGetter(ref source, nameEndIndex, "getYear()", "year"))
            return;
        if (CallTranslator.ReplaceGetter(ref source, nameEndIndex, "getMonthValue()", "month"))
            return;
        if (CallTranslator.ReplaceGetter(ref source, nameEndIndex, "getDayOfMonth()", "day"))
            return;
        if (CallTranslator.ReplaceGetter(ref source, nameEndIndex, "getHour()", "hour"))
            return;
        if (CallTranslator.ReplaceGetter(ref source, nameEndIndex, "getMinute()", "minute"))
            return;
        if (CallTranslator.ReplaceGetter(ref source, nameEndIndex, "getSecond()", "second"))
            return;

        // plusX(n) and minusX(n) for each unit become replace() with that field changed by n.
        // Example: t.plusHours(2) becomes t.replace(hour = t.hour + 2).
        foreach (string unit in TimeUnits)
        {
            if (CodeText.MatchesAt(source, nameEndIndex, ".plus" + unit + "(",
                false, true))
            {
                int open_index = source.IndexOf('(', nameEndIndex);
                int close_index = Brackets.FindClosingBracket(source, open_index);
                if (close_index > -1)
                {
                    string arguments = Brackets.GetContents(source, open_index, close_index);
                    if (arguments.Length > 0 && CodeText.SplitOutsideBrackets(arguments, ',', false).Count == 1)
                    {
                        string change = unit.ToLower().TrimEnd('s') + " = " +
                            name + "." + unit.ToLower().TrimEnd('s') + " + " + arguments;

                        source = StringHelper.ReplaceAt(source, nameEndIndex, close_index + 1 - nameEndIndex,
                            ".replace(" + change + ")");

                        // Whatever is chained after replace(...) is then converted as a further
                        // LocalDateTime use.
                        TranslateChainedCall(ref source, "java.time.LocalDateTime", ref nameIndex, ref nameEndIndex);
                    }
                    // The method returns once a plus form with a balanced argument list is seen,
                    // even when the argument count was wrong and nothing changed.
                    return;
                }
            }

            if (CodeText.MatchesAt(source, nameEndIndex, ".minus" + unit + "(",
                false, true))
            {
                int open_index = source.IndexOf('(', nameEndIndex);
                int close_index = Brackets.FindClosingBracket(source, open_index);
                if (close_index > -1)
                {
                    string arguments = Brackets.GetContents(source, open_index, close_index);
                    if (arguments.Length > 0 && CodeText.SplitOutsideBrackets(arguments, ',', false).Count == 1)
                    {
                        string change = unit.ToLower().TrimEnd('s') + " = " +
                            name + "." + unit.ToLower().TrimEnd('s') + " - " + arguments;

                        source = StringHelper.ReplaceAt(source, nameEndIndex, close_index + 1 - nameEndIndex,
                            ".replace(" + change + ")");

                        TranslateChainedCall(ref source, "java.time.LocalDateTime", ref nameIndex, ref nameEndIndex);
                    }
                    return;
                }
            }
        }

        // compareTo is rewritten only when a comparison with 0 directly follows the call. The call
        // and the comparison then fold into one: a.compareTo(b) < 0 becomes a < b.
        if (CodeText.MatchesAt(source, nameEndIndex, ".compareTo(", false, true))
        {
            int open_index = source.IndexOf('(', nameEndIndex);
            int close_index = Brackets.FindClosingBracket(source, open_index);
            if (close_index > -1 && close_index + 1 < source.Length)
            {
                string argument = Brackets.GetContents(source, open_index, close_index);
                if (CodeText.SplitOutsideBrackets(argument, ',', false).Count == 1)
                {
                    // after_call has its leading whitespace removed so the comparison can be
                    // matched from its operator.
                    string after_call = source.Substring(close_index + 1).TrimStart();

                    string operatorString = "";
                    char afterArg = CodeText.NextNonSpaceChar(source, close_index + 1);
                    if (afterArg == '<')
                    {
                        if (StringHelper.StartsWithOrdinal(after_call, "<= 0") || StringHelper.StartsWithOrdinal(after_call, "<=0"))
                            operatorString = "<=";
                        else if (StringHelper.StartsWithOrdinal(after_call, "< 0") || StringHelper.StartsWithOrdinal(after_call, "<0"))
                            operatorString = "<";
                    }
                    else if (afterArg == '>')
                    {
                        if (StringHelper.StartsWithOrdinal(after_call, ">= 0") || StringHelper.StartsWithOrdinal(after_call, ">=0"))
                            operatorString = ">=";
                        else if (StringHelper.StartsWithOrdinal(after_call, "> 0") || StringHelper.StartsWithOrdinal(after_call, ">0"))
                            operatorString = ">";
                    }
                    else if (afterArg == '=')
                    {
                        if (StringHelper.StartsWithOrdinal(after_call, "== 0") || StringHelper.StartsWithOrdinal(after_call, "==0"))
                            operatorString = "==";
                    }

                    if (operatorString.Length > 0)
                    {
                        // The first '0' after the call is the one in the matched comparison, so
                        // the span from the name up to it is replaced.
                        int zeroIndex = source.IndexOf('0', close_index + 1);
                        source = StringHelper.ReplaceAt(source, nameIndex, zeroIndex + 1 - nameIndex,
                            name + " " + operatorString + " " + argument);
                    }
                }
            }
            return;
        }
    }

    /// <summary>
    /// Translates Java Map methods to Python.
    /// </summary>
    public static void TranslateMapMethods(ref string source, string name,
        ref int nameIndex,
        ref int nameEndIndex)
    {
        // get and put are handed to CallTranslator.GetToIndexer and SetToIndexer. When the
        // receiver is super it is renamed to self, and nameEndIndex is shortened by the difference
        // in length.
        if (CallTranslator.GetToIndexer(ref source, name, nameIndex, "get"))
        {
            if (name == Keywords.Super)
            {
                source = StringHelper.ReplaceAt(source, nameIndex, Keywords.Super.Length, "self");
                nameEndIndex = nameEndIndex - (Keywords.Super.Length - "self".Length);
            }
            return;
        }
        if (CallTranslator.SetToIndexer(ref source, name, "put"))
        {
            if (name == Keywords.Super)
            {
                source = StringHelper.ReplaceAt(source, nameIndex, Keywords.Super.Length, "self");
                nameEndIndex = nameEndIndex - (Keywords.Super.Length - "self".Length);
            }
            return;
        }

        // containsKey becomes a membership test on keys(), which Membership brackets when an
        // operator is next to it. Example: "!m.containsKey(k)" becomes "k not in m.keys()".
        if (nameEndIndex < source.Length && CodeText.MatchesAt(source, nameEndIndex, ".containsKey(", false, true))
        {
            int open_index = source.IndexOf('(', nameEndIndex);
            int close_index = Brackets.FindClosingBracket(source, open_index);
            if (close_index > -1)
            {
                string arguments = Brackets.GetContents(source, open_index, close_index);
                if (arguments.Length > 0 && CodeText.SplitOutsideBrackets(arguments, ',', false).Count == 1)
                {
                    if (nameIndex > 0 && CodeText.PreviousNonSpaceChar(source, nameIndex - 1) == '!')
                    {
                        // The '!' is removed after the replacement: it lies before nameIndex, so the
                        // replacement does not move it. The name's indexes are found again below.
                        int not_index = source.LastIndexOf('!', nameIndex);

                        source = StringHelper.ReplaceAt(source, nameIndex, close_index + 1 - nameIndex,
                            Membership(source, nameIndex, close_index + 1, arguments + " not in " + name + ".keys()"));
                        source = source.Remove(not_index, 1);
                    }
                    else
                        source = StringHelper.ReplaceAt(source, nameIndex, close_index + 1 - nameIndex,
                            Membership(source, nameIndex, close_index + 1, arguments + " in " + name + ".keys()"));

                    // The name is found again in the new text, so the caller's indexes point at m
                    // in "m.keys()".
                    nameIndex = StringHelper.IndexOf(source, name + ".keys()", nameIndex);
                    nameEndIndex = nameIndex + name.Length;
                }
            }
            return;
        }

        // containsValue(v) becomes "v in m.values()", with the indexes moved the same way.
        if (nameEndIndex < source.Length && CodeText.MatchesAt(source, nameEndIndex, ".containsValue(", false, true))
        {
            int open_index = source.IndexOf('(', nameEndIndex);
            int close_index = Brackets.FindClosingBracket(source, open_index);
            if (close_index > -1)
            {
                string argument = Brackets.GetContents(source, open_index, close_index);
                if (argument.Length > 0 && CodeText.SplitOutsideBrackets(argument, ',', false).Count == 1)
                {
                    source = StringHelper.ReplaceAt(source, nameIndex, close_index + 1 - nameIndex,
                        Membership(source, nameIndex, close_index + 1, argument + " in " + name + ".values()"));

                    nameIndex = StringHelper.IndexOf(source, name + ".values()", nameIndex);
                    nameEndIndex = nameIndex + name.Length;
                }
            }
            return;
        }

        // contains on a map is treated the same as containsValue.
        if (nameEndIndex < source.Length && CodeText.MatchesAt(source, nameEndIndex, ".contains(", false, true))
        {
            int open_index = source.IndexOf('(', nameEndIndex);
            int close_index = Brackets.FindClosingBracket(source, open_index);
            if (close_index > -1)
            {
                string argument = Brackets.GetContents(source, open_index, close_index);
                if (argument.Length > 0 && CodeText.SplitOutsideBrackets(argument, ',', false).Count == 1)
                {
                    source = StringHelper.ReplaceAt(source, nameIndex, close_index + 1 - nameIndex,
                        Membership(source, nameIndex, close_index + 1, argument + " in " + name + ".values()"));

                    nameIndex = StringHelper.IndexOf(source, name + ".values()", nameIndex);
                    nameEndIndex = nameIndex + name.Length;
                }
            }
            return;
        }

        // These renames keep the argument list and change only the method name, each given the
        // Java method's argument count. The first that applies ends the method.
        if (CallTranslator.RenameMethod(ref source, nameEndIndex, "remove", "pop", 1))
            return;

        if (CallTranslator.RenameMethod(ref source, nameEndIndex, "clone", "copy", 0))
            return;

        if (CallTranslator.RenameMethod(ref source, nameEndIndex, "getOrDefault", "get", 2))
            return;

        if (CallTranslator.RenameMethod(ref source, nameEndIndex, "putIfAbsent", "setdefault", 2))
            return;

        if (CallTranslator.RenameMethod(ref source, nameEndIndex, "entrySet", "items", 0))
            return;

        //ArrayList and HashMap

        if (nameEndIndex < source.Length && CodeText.MatchesAt(source, nameEndIndex, ".size()", false, true))
        {
            // size() becomes len(m), and the indexes move past "len(" to the name inside it.
            source = StringHelper.ReplaceAt(source, nameIndex, name.Length + ".size()".Length, "len(" + name + ")");
            nameIndex = nameIndex + "len(".Length;
            nameEndIndex = nameIndex + name.Length;
            return;
        }
        // isEmpty becomes a length test. With a '!' before the name, the '!' is included in the
        // replaced span and the test becomes len(m) > 0.
        if (nameEndIndex < source.Length && CodeText.MatchesAt(source, nameEndIndex, ".isEmpty()", false, true))
        {
            if (nameIndex > 0 && CodeText.PreviousNonSpaceChar(source, nameIndex - 1) == '!')
            {
                int not_index = source.LastIndexOf('!', nameIndex);
                source = StringHelper.ReplaceAt(source, not_index, nameEndIndex + ".isEmpty()".Length - not_index, "len(" + name + ") > 0");

                nameIndex = StringHelper.IndexOf(source, name, nameIndex);
                nameEndIndex = nameIndex + name.Length;
            }
            else
            {
                source = StringHelper.ReplaceAt(source, nameIndex, nameEndIndex + ".isEmpty()".Length - nameIndex, "len(" + name + ") == 0");

                nameIndex = StringHelper.IndexOf(source, name, nameIndex);
                nameEndIndex = nameIndex + name.Length;
            }
            return;
        }
        // values() and keySet() are renamed, and the view is then treated as a name of its own. A
        // call chained after it, such as m.keySet().contains(k), is handled by
        // TranslateCommonCollectionMethods, starting from the end of "()".
        if (CallTranslator.RenameMethod(ref source, nameEndIndex, "values", "values", 0))
        {
            string values_variable = name + ".values()";
            int values_variable_close_index = nameEndIndex + ".values()".Length;
            TranslateCommonCollectionMethods(ref source, values_variable, ref nameIndex, ref values_variable_close_index);
            return;
        }
        if (CallTranslator.RenameMethod(ref source, nameEndIndex, "keySet", "keys", 0))
        {
            string keys_variable = name + ".keys()";
            int keys_variable_close_index = nameEndIndex + ".keys()".Length;
            TranslateCommonCollectionMethods(ref source, keys_variable, ref nameIndex, ref keys_variable_close_index);
            return;
        }
    }

    /// <summary>
    /// Translates the methods of a class that extends AbstractList.
    /// </summary>
    public static void TranslateAbstractListMethods(ref string source, string name, int nameIndex, int nameEndIndex)
    {
        // In a class derived from AbstractList, a two-argument add(i, x) becomes insert. The other
        // methods then go through the list-specific and common collection rewrites, and set and
        // get become indexing. The indexes here are local copies and are not passed back.
        if (CallTranslator.RenameMethod(ref source, nameEndIndex, "add", "insert", 2))
            return;

        if (TranslateListSpecificMethods(ref source, name, ref nameIndex, ref nameEndIndex))
            return;

        if (TranslateCommonCollectionMethods(ref source, name, ref nameIndex, ref nameEndIndex))
            return;

        if (CallTranslator.SetToIndexer(ref source, name, "set"))
        {
            if (name == Keywords.Super)
            {
                source = StringHelper.ReplaceAt(source, nameIndex, Keywords.Super.Length, "self");
                nameEndIndex -= Keywords.Super.Length - "self".Length;
            }
            return;
        }

        if (CallTranslator.GetToIndexer(ref source, name, nameIndex, "get"))
        {
            if (name == Keywords.Super)
            {
                source = StringHelper.ReplaceAt(source, nameIndex, Keywords.Super.Length, "self");
                nameEndIndex -= Keywords.Super.Length - "self".Length;
            }
        }
    }

    /// <summary>
    /// Translates Java List methods to Python.
    /// </summary>
    public static void TranslateListMethods(ref string source, string name,
        ref int nameIndex,
        ref int nameEndIndex)
    {
        // Tried in order: list-only methods, then those shared with other collections, then set
        // and get as indexing. The first that applies ends the method.
        if (TranslateListSpecificMethods(ref source, name, ref nameIndex, ref nameEndIndex))
            return;

        if (TranslateCommonCollectionMethods(ref source, name, ref nameIndex, ref nameEndIndex))
            return;

        if (CallTranslator.SetToIndexer(ref source, name, "set"))
        {
            if (name == Keywords.Super)
            {
                source = StringHelper.ReplaceAt(source, nameIndex, Keywords.Super.Length, "self");
                nameEndIndex = nameEndIndex - (Keywords.Super.Length - "self".Length);
            }
            return;
        }

        if (CallTranslator.GetToIndexer(ref source, name, nameIndex, "get"))
        {
            if (name == Keywords.Super)
            {
                source = StringHelper.ReplaceAt(source, nameIndex, Keywords.Super.Length, "self");
                nameEndIndex = nameEndIndex - (Keywords.Super.Length - "self".Length);
            }

            // After get(...) has become an index, an index of the form [name.size()-1] (spaces
            // ignored) becomes [-1], Python's last element. So list.get(list.size() - 1) becomes
            // list[-1].
            if (CodeText.NextNonSpaceChar(source, nameEndIndex) == '[')
            {
                int arrayOpenIndex = source.IndexOf('[', nameEndIndex);
                int arrayCloseIndex = Brackets.FindClosingBracket(source, arrayOpenIndex);
                if (arrayCloseIndex > -1 &&
                    StringHelper.RemoveWhitespace(Brackets.GetContents(source, arrayOpenIndex, arrayCloseIndex)) ==
                    name + ".size()-1")
                {
                    source = StringHelper.ReplaceAt(source, arrayOpenIndex + 1, arrayCloseIndex - arrayOpenIndex - 1, "-1");
                }
            }
            return;
        }

        // addAll becomes extend and clone becomes copy, with the arguments kept.
        if (CallTranslator.RenameMethod(ref source, nameEndIndex, "addAll", "extend", 1))
            return;

        if (CallTranslator.RenameMethod(ref source, nameEndIndex, "clone", "copy", 0))
            return;

        // add with one argument becomes append, and with two (index, element) insert. Only the
        // ".add" text is swapped, so the arguments stay; other counts leave the call.
        if (nameEndIndex < source.Length && CodeText.MatchesAt(source, nameEndIndex, ".add(", false, true))
        {
            int open_index = source.IndexOf('(', nameEndIndex);
            string arguments = Brackets.GetInnerText(source, open_index);
            if (arguments.Length > 0)
            {
                List<string> argument_list = CodeText.SplitOutsideBrackets(arguments, ',', false);
                if (argument_list.Count == 1)
                    source = StringHelper.ReplaceAt(source, nameEndIndex, ".add".Length, ".append");
                else if (argument_list.Count == 2)
                    source = StringHelper.ReplaceAt(source, nameEndIndex, ".add".Length, ".insert");
            }
            return;
        }
    }

    /// <summary>
    /// Translates isEmpty(), size() and contains() on any collection (also on a map's keys()/values()
    /// view); true when one was translated.
    /// </summary>
    public static bool TranslateCommonCollectionMethods(ref string source, string name,
        ref int nameIndex,
        ref int nameEndIndex)
    {
        // isEmpty becomes len(x) == 0, or len(x) > 0 when a '!' before the name is taken into the
        // span.
        if (nameEndIndex < source.Length && CodeText.MatchesAt(source, nameEndIndex, ".isEmpty()", false, true))
        {
            if (nameIndex > 0 && CodeText.PreviousNonSpaceChar(source, nameIndex - 1) == '!')
            {
                int not_index = source.LastIndexOf('!', nameIndex);
                source = StringHelper.ReplaceAt(source, not_index, nameEndIndex + ".isEmpty()".Length - not_index, "len(" + name + ") > 0");

                nameIndex = StringHelper.IndexOf(source, name, nameIndex);
                nameEndIndex = nameIndex + name.Length;
            }
            else
            {
                source = StringHelper.ReplaceAt(source, nameIndex, nameEndIndex + ".isEmpty()".Length - nameIndex, "len(" + name + ") == 0");

                nameIndex = StringHelper.IndexOf(source, name, nameIndex);
                nameEndIndex = nameIndex + name.Length;
            }
            return true;
        }
        // size() becomes len(x).
        if (nameEndIndex < source.Length && CodeText.MatchesAt(source, nameEndIndex, ".size()", false, true))
        {
            source = StringHelper.ReplaceAt(source, nameIndex,
                name.Length + ".size()".Length,
                "len(" + name + ")");
            nameIndex = nameIndex + "len(".Length;
            nameEndIndex = nameIndex + name.Length;
            return true;
        }
        // x.contains(y) becomes "y in x", in brackets from Membership when an operator is next to
        // it. true is returned once a contains( call is seen, even if its arguments were not
        // usable.
        if (nameEndIndex < source.Length && CodeText.MatchesAt(source, nameEndIndex, ".contains(", false, true))
        {
            int open_index = source.IndexOf('(', nameEndIndex);
            int close_index = Brackets.FindClosingBracket(source, open_index);
            if (close_index > -1)
            {
                string argument = Brackets.GetContents(source, open_index, close_index);
                if (argument.Length > 0 && CodeText.SplitOutsideBrackets(argument, ',', false).Count == 1)
                {
                    source = StringHelper.ReplaceAt(source, nameIndex, close_index + 1 - nameIndex, Membership(source, nameIndex, close_index + 1, argument + " in " + name));
                }
            }
            return true;
        }
        // false tells the caller that no common method matched, so it can try the others.
        return false;
    }

    /// <summary>
    /// Handles list methods with no common-collection form: indexOf, remove, and
    /// Collections.reverse and sort with the list as their only argument. Returns true when the
    /// caller should stop trying other rewrites.
    /// </summary>
    private static bool TranslateListSpecificMethods(ref string source, string name,
        ref int nameIndex,
        ref int nameEndIndex)
    {
        if (nameEndIndex < source.Length && CodeText.MatchesAt(source, nameEndIndex, ".indexOf(", false, true))
        {
            int open_index = source.IndexOf('(', nameEndIndex);
            int close_index = Brackets.FindClosingBracket(source, open_index);
            if (close_index > -1)
            {
                string argument = Brackets.GetContents(source, open_index, close_index);
                if (argument.Length > 0 && CodeText.SplitOutsideBrackets(argument, ',', false).Count == 1)
                {
                    // Python's list.index raises ValueError for a missing item, so the conditional
                    // gives -1 as Java does: a.indexOf(x) becomes (a.index(x) if x in a else -1).
                    source = StringHelper.ReplaceAt(source, nameIndex, close_index + 1 - nameIndex,
                        "(" + name + ".index(" + argument + ") if " + argument + " in " + name + " else -1)");
                    // nameIndex moves to the name just before " else -1)", its last occurrence in
                    // the new text.
                    nameIndex = StringHelper.IndexOf(source, name + " else -1)", nameIndex);
                    nameEndIndex = nameIndex + name.Length;
                }
            }
            return true;
        }
        if (nameEndIndex < source.Length && CodeText.MatchesAt(source, nameEndIndex, ".remove(", false, true))
        {
            int open_index = source.IndexOf('(', nameEndIndex);
            string arguments = Brackets.GetContents(source, open_index);
            if (arguments.Length > 0 && CodeText.SplitOutsideBrackets(arguments, ',', false).Count == 1)
            {
                // An int-typed argument (literal or expression) is read as a position, so it
                // becomes pop; anything else is treated as a value to remove.
                if (TypeAnalyzer.IsIntegerExpression(arguments))
                    source = StringHelper.ReplaceAt(source, nameEndIndex, ".remove".Length, ".pop");
                // true is returned for any single-argument remove. A value argument keeps remove,
                // which in Python removes the first equal item, as Java's remove(Object) does.
                // With another argument count, the checks below still run.
                return true;
            }
        }
        // The text just before the name must end with "Collections.reverse(", and the name must be
        // the call's whole argument. The call, qualified or not, then becomes name.reverse().
        if (nameIndex > 0 && CodeText.EndsWithAt(source, nameIndex - 1, "Collections.reverse(", false, true))
        {
            // LastIndexOf from nameIndex finds the '(' just before the name.
            int open_index = source.LastIndexOf('(', nameIndex);
            int close_index = Brackets.FindClosingBracket(source, open_index);
            if (close_index > -1)
            {
                string arguments = Brackets.GetContents(source, open_index, close_index);
                if (arguments == name)
                {
                    int Collections_index;
                    // The span starts at "java" for the qualified form and at "Collections"
                    // otherwise, so the qualifier is replaced too.
                    if (CodeText.EndsWithAt(source, nameIndex - 1, "java.util.Collections.reverse(", false, true))
                        Collections_index = StringHelper.LastIndexOfOrdinal(source, "java", nameIndex);
                    else
                        Collections_index = StringHelper.LastIndexOfOrdinal(source, "Collections", nameIndex);

                    source = StringHelper.ReplaceAt(source, Collections_index, close_index + 1 - Collections_index, name + ".reverse()");

                    // The name is found again from where the call began, now inside
                    // "name.reverse()".
                    nameIndex = CodeText.IndexOfWord(source, name, Collections_index, true);
                    nameEndIndex = nameIndex + name.Length;
                    return true;
                }
            }
        }
        // Collections.sort(list) with only the list as argument becomes list.sort(). The
        // comparator form is left for TranslateComparatorSorts.
        if (nameIndex > 0 && CodeText.EndsWithAt(source, nameIndex - 1, "Collections.sort(", false, true))
        {
            int open_index = source.LastIndexOf('(', nameIndex);
            int close_index = Brackets.FindClosingBracket(source, open_index);
            if (close_index > -1)
            {
                string arguments = Brackets.GetContents(source, open_index, close_index);
                List<string> argument_list = CodeText.SplitOutsideBrackets(arguments, ',', false);
                if (argument_list.Count == 1)
                {
                    if (argument_list[0].Trim() == name)
                    {
                        int Collections_index;
                        if (CodeText.EndsWithAt(source, nameIndex - 1, "java.util.Collections.sort(", false, true))
                            Collections_index = StringHelper.LastIndexOfOrdinal(source, "java", nameIndex);
                        else
                            Collections_index = StringHelper.LastIndexOfOrdinal(source, "Collections", nameIndex);

                        source = StringHelper.ReplaceAt(source, Collections_index, close_index + 1 - Collections_index, name + ".sort()");

                        nameIndex = CodeText.IndexOfWord(source, name, Collections_index, true);
                        nameEndIndex = nameIndex + name.Length;
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Translates String.format method calls from Java to Python.
    /// </summary>
    public static void TranslateStringFormat(ref string source)
    {
        // String.join and String.valueOf are translated first, on the same text, before
        // String.format.
        TranslateStringJoin(ref source);

        CallTranslator.ReplaceWithFunctionCall(ref source, "String.valueOf", "str", 1);


        int index = -1;
        while ((index = CodeText.IndexOfWord(source, "String.format(", index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            int open_index = source.IndexOf('(', index);
            int close_index = Brackets.FindClosingBracket(source, open_index);
            // An unbalanced call ends the method; an empty argument list only skips this match.
            if (close_index == -1) // malformed code
                return;

            string arguments = Brackets.GetContents(source, open_index, close_index);
            if (arguments.Length == 0) // malformed code
                continue;

            List<string> argument_list = CodeText.SplitOutsideBrackets(arguments, ',', false);

            // With only a format string, String.format and its brackets are removed. The ')' goes
            // first and the name last, so the earlier indexes stay valid: String.format("x")
            // becomes "x".
            if (argument_list.Count == 1)
            {
                source = source.Remove(close_index, 1);
                source = source.Remove(open_index, 1);
                source = source.Remove(index, "String.format".Length);
            }
            else
            {
                string format_String = argument_list[0].Trim();

                // A format string that is not a literal leaves the call as it is.
                if (StringHelper.StartsWithOrdinal(format_String, "\"")) // format string is a literal
                {
                    // Example: String.format("%5.2f", x) becomes "{0:>5.2f}".format(x) when
                    // argument 1 maps to field 0.
                    string format = ConvertFormatString(format_String) + ".format(";
                    for (int i = 1; i < argument_list.Count; i++)
                    {
                        if (i > 1)
                            format += ", ";
                        format += argument_list[i].Trim();
                    }
                    format += ")";
                    source = StringHelper.ReplaceAt(source, index, close_index + 1 - index, format);
                }
            }
        }
    }
    /// <summary>
    /// Turns a Java format literal into a str.format template. Braces are doubled, %n becomes a
    /// newline escape and %% a single %, and each other specifier becomes a {index:spec} field. A
    /// specifier that cannot be converted adds a message and returns the text as it stood before
    /// that specifier.
    /// </summary>
    private static string ConvertFormatString(string formatLiteral)
    {
        string result = formatLiteral;
        // Braces are doubled before any fields are added, so only the text's own braces are
        // escaped: "{a} %d" becomes "{{a}} {0:d}".
        result = result.Replace("{", "{{");
        result = result.Replace("}", "}}");
        // "%n" is a line separator and takes no argument; an escaped "%%n" stays as it is.
        result = System.Text.RegularExpressions.Regex.Replace(result, "(?<!%)((?:%%)*)%n", "$1\\n");

        // implicitArgumentNumber counts the specifiers that take an argument, starting at 1.
        // ParseFormatSpecifier receives it and reports the argument number to use.
        int implicitArgumentNumber = 1;
        int percentIndex = -1;
        // Each search starts one past the last '%'. For "%%d", the second '%' is removed and the
        // next search starts after the first, so "%d" stays as text.
        while ((percentIndex = result.IndexOf('%', percentIndex + 1)) > -1)
        {
            if (AppCore.IsAborted)
                return "";

            // A '%' that is the last character has nothing after it and is passed over.
            if (percentIndex + 1 < result.Length)
            {
                if (result[percentIndex + 1] == '%')
                    result = result.Remove(percentIndex + 1, 1);
                else
                {
                    string originalResult = result; // set aside in case of error

                    // ParseFormatSpecifier reads the specifier starting at percentIndex and
                    // reports lastCharacterIndex, its last character, which bounds the span
                    // replaced below.
                    JavaTypes.ParseFormatSpecifier(ref result, percentIndex, implicitArgumentNumber, out int lastCharacterIndex,
                        out bool isLeftJustified, out int number, out string width, out string precision, out bool isZeroFilled,
                        out char specifier);

                    char pythonConversion;
                    bool isStringSpecifier = false;
                    // '\0' and 's' take no conversion letter in Python, and the listed letters
                    // carry over unchanged. Any other specifier stops the conversion.
                    switch (specifier)
                    {
                        case '\0':
                            pythonConversion = '\0';
                            break;
                        case 's':
                            pythonConversion = '\0';
                            isStringSpecifier = true;
                            break;
                        case 'E':
                        case 'G':
                        case 'X':
                        case 'c':
                        case 'd':
                        case 'e':
                        case 'f':
                        case 'g':
                        case 'o':
                        case 'x':
                            pythonConversion = specifier;
                            break;
                        default:
                            ConversionMessages.AddMessage(MessageKind.JavaFormatSpecifierCannotBeConverted);
                            return originalResult;
                    }

                    // Java numbers its arguments from 1 and str.format from 0, so argument 1
                    // becomes field {0}.
                    string substitution = "{" + (number - 1); // - 1 for 0 based index
                    // The ':' part is added only for a width, precision or conversion letter, so a
                    // plain %s becomes just {0}.
                    if (width.Length > 0 || pythonConversion != '\0' || precision.Length > 0)
                    {
                        substitution += ":";

                        if (width.Length > 0)
                        {
                            // Zero fill goes before the alignment character, so %05d becomes
                            // "{0:0>5d}".
                            if (isZeroFilled)
                                substitution += "0";

                            // Without left justification, '>' is written explicitly, since
                            // Python's default alignment for strings is left.
                            if (isLeftJustified)
                                substitution += "<";
                            else
                                substitution += ">";

                            substitution += width;
                        }

                        if (precision.Length > 0)
                        {
                            // A precision on %s is not carried over into the field; a message is
                            // added instead.
                            if (isStringSpecifier)
                                ConversionMessages.AddMessage(MessageKind.SettingFormatSpecifierMaximumStringWidth);
                            else
                                substitution += "." + precision;
                        }

                        if (pythonConversion != '\0')
                            substitution += pythonConversion;
                    }
                    substitution += "}";

                    // The specifier's whole span, from '%' to lastCharacterIndex, is replaced. The
                    // next search starts just after percentIndex, inside the new field, which
                    // holds no '%'.
                    result = StringHelper.ReplaceAt(result, percentIndex, lastCharacterIndex + 1 - percentIndex, substitution);

                    implicitArgumentNumber++;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Translates String methods from Java to Python.
    /// </summary>
    public static void TranslateStringMethods(ref string source, string name,
        ref int nameIndex,
        ref int nameEndIndex)
    {
        // Concatenation operands are converted first. This can move nameIndex and nameEndIndex,
        // which the checks below rely on.
        ConvertConcatenationOperands(ref source, name, ref nameIndex, ref nameEndIndex);

        if (nameEndIndex < source.Length)
        {
            // == and != after a String name become is and is not. The spaces around the new
            // operators are then collapsed.
            if (CodeText.MatchesAt(source, nameEndIndex, "==", true, true))
            {
                int operator_index = StringHelper.IndexOf(source, "==", nameEndIndex);
                source = StringHelper.ReplaceAt(source, operator_index, "==".Length, " is ");
                CodeText.CollapseSpaces(ref source);
                return;
            }
            if (CodeText.MatchesAt(source, nameEndIndex, "!=", true, true))
            {
                int operator_index = StringHelper.IndexOf(source, "!=", nameEndIndex);
                source = StringHelper.ReplaceAt(source, operator_index, "!=".Length, " is not ");
                CodeText.CollapseSpaces(ref source);
                return;
            }
        }
        // The case conversions return a String, so anything chained after them is converted as a
        // further String use.
        if (CallTranslator.RenameMethod(ref source, nameEndIndex, "toLowerCase", "casefold", 0))
        {
            TranslateChainedCall(ref source, "String", ref nameIndex, ref nameEndIndex);
            return;
        }
        if (CallTranslator.RenameMethod(ref source, nameEndIndex, "toUpperCase", "upper", 0))
        {
            TranslateChainedCall(ref source, "String", ref nameIndex, ref nameEndIndex);
            return;
        }
        if (CallTranslator.RenameMethod(ref source, nameEndIndex, "endsWith", "endswith", 1))
            return;

        if (CallTranslator.RenameMethod(ref source, nameEndIndex, "startsWith", "startswith", 1))
            return;

        // charAt(i) is handed to GetToIndexer and becomes indexing on the string.
        if (CallTranslator.GetToIndexer(ref source, name, nameIndex, "charAt"))
            return;

        // indexOf and lastIndexOf become find and rfind, which give -1 when not found, as Java
        // does. Each argument count is tried in turn.
        if (CallTranslator.RenameMethod(ref source, nameEndIndex, "indexOf", "find", 1))
            return;

        if (CallTranslator.RenameMethod(ref source, nameEndIndex, "indexOf", "find", 2))
            return;

        if (CallTranslator.RenameMethod(ref source, nameEndIndex, "indexOf", "find", 3))
            return;

        if (CallTranslator.RenameMethod(ref source, nameEndIndex, "lastIndexOf", "rfind", 1))
            return;

        if (CallTranslator.RenameMethod(ref source, nameEndIndex, "lastIndexOf", "rfind", 2))
            return;

        // isEmpty becomes a length test, and a '!' before the name turns it into len(s) > 0.
        if (nameEndIndex < source.Length && CodeText.MatchesAt(source, nameEndIndex, ".isEmpty()", false, true))
        {
            if (nameIndex > 0 && CodeText.PreviousNonSpaceChar(source, nameIndex - 1) == '!')
            {
                int not_index = source.LastIndexOf('!', nameIndex);
                source = StringHelper.ReplaceAt(source, not_index, nameEndIndex + ".isEmpty()".Length - not_index, "len(" + name + ") > 0");

                nameIndex = StringHelper.IndexOf(source, name, nameIndex);
                nameEndIndex = nameIndex + name.Length;
            }
            else
            {
                source = StringHelper.ReplaceAt(source, nameIndex, nameEndIndex + ".isEmpty()".Length - nameIndex, "len(" + name + ") == 0");

                nameIndex = StringHelper.IndexOf(source, name, nameIndex);
                nameEndIndex = nameIndex + name.Length;
            }
            return;
        }
        // s.contains(x) becomes "x in s", in brackets from Membership when needed.
        if (nameEndIndex < source.Length && CodeText.MatchesAt(source, nameEndIndex, ".contains(", false, true))
        {
            int open_index = source.IndexOf('(', nameEndIndex);
            int close_index = Brackets.FindClosingBracket(source, open_index);
            if (close_index > -1)
            {
                string argument = Brackets.GetContents(source, open_index, close_index);
                if (argument.Length > 0 && CodeText.SplitOutsideBrackets(argument, ',', false).Count == 1)
                {
                    source = StringHelper.ReplaceAt(source, nameIndex, close_index + 1 - nameIndex, Membership(source, nameIndex, close_index + 1, argument + " in " + name));
                }
            }
            return;
        }
        if (CallTranslator.RenameMethod(ref source, nameEndIndex, "stripLeading", "lstrip", 0))
        {
            TranslateChainedCall(ref source, "String", ref nameIndex, ref nameEndIndex);
            return;
        }
        if (CallTranslator.RenameMethod(ref source, nameEndIndex, "stripTrailing", "rstrip", 0))
        {
            TranslateChainedCall(ref source, "String", ref nameIndex, ref nameEndIndex);
            return;
        }
        // toCharArray becomes list(s), a list of one-character strings.
        if (nameEndIndex < source.Length && CodeText.MatchesAt(source, nameEndIndex, ".toCharArray()", false, true))
        {
            source = StringHelper.ReplaceAt(source, nameIndex, name.Length + ".toCharArray()".Length, "list(" + name + ")");
            nameIndex = nameIndex + "list(".Length;
            nameEndIndex = nameIndex + name.Length;
            return;
        }
        if (nameEndIndex < source.Length && CodeText.MatchesAt(source, nameEndIndex, ".length()", false, true))
        {
            source = StringHelper.ReplaceAt(source, nameIndex,
                name.Length + ".length()".Length,
                "len(" + name + ")");
            nameIndex = nameIndex + "len(".Length;
            nameEndIndex = nameIndex + name.Length;
            return;
        }
        // substring(a) becomes the slice [a:] and substring(a, b) becomes [a:b]. What follows the
        // slice is then converted as a String use through TranslateChainedIndexer.
        if (nameEndIndex < source.Length && CodeText.MatchesAt(source, nameEndIndex, ".substring(", false, true))
        {
            int open_index = source.IndexOf('(', nameEndIndex);
            int close_index = Brackets.FindClosingBracket(source, open_index);
            if (close_index > -1)
            {
                string arguments = Brackets.GetContents(source, open_index);
                if (arguments.Length > 0)
                {
                    List<string> argument_list = CodeText.SplitOutsideBrackets(arguments, ',', false);
                    if (argument_list.Count == 1)
                        source = StringHelper.ReplaceAt(source, nameEndIndex, close_index + 1 - nameEndIndex, "[" + arguments + ":]");
                    else if (argument_list.Count == 2)
                        source = StringHelper.ReplaceAt(source, nameEndIndex, close_index + 1 - nameEndIndex, "[" + argument_list[0].Trim() + ":" + argument_list[1].Trim() + "]");

                    TranslateChainedIndexer(ref source, "String", ref nameIndex, ref nameEndIndex);
                }
            }
            return;
        }

        if (nameEndIndex < source.Length)
        {
            // compareTo and compareToIgnoreCase are rewritten only when a comparison with 0
            // follows directly. a.compareTo(b) > 0 becomes a > b, and the ignore-case form
            // compares upper() of both sides; any other following text returns without change.
            bool isCompareToCalled = CodeText.MatchesAt(source, nameEndIndex, ".compareTo(", false, true);
            bool isCompareToIgnoreCaseCalled = CodeText.MatchesAt(source, nameEndIndex, ".compareToIgnoreCase(", false, true);

            if (isCompareToCalled || isCompareToIgnoreCaseCalled)
            {
                int open_index = source.IndexOf('(', nameEndIndex);
                int close_index = Brackets.FindClosingBracket(source, open_index);
                if (close_index > -1)
                {
                    string argument = Brackets.GetContents(source, open_index);
                    if (argument.Length > 0 && CodeText.SplitOutsideBrackets(argument, ',', false).Count == 1)
                    {
                        string operatorString;
                        if (CodeText.MatchesAt(source, close_index + 1, "== 0", true, true) ||
                            CodeText.MatchesAt(source, close_index + 1, "==0", true, true))
                        {
                            operatorString = "==";
                        }
                        else if (CodeText.MatchesAt(source, close_index + 1, "!= 0", true, true) ||
                        CodeText.MatchesAt(source, close_index + 1, "!=0", true, true))
                        {
                            operatorString = "!=";
                        }
                        else if (CodeText.MatchesAt(source, close_index + 1, "> 0", true, true) ||
                        CodeText.MatchesAt(source, close_index + 1, ">0", true, true))
                        {
                            operatorString = ">";
                        }
                        else if (CodeText.MatchesAt(source, close_index + 1, ">= 0", true, true) ||
                        CodeText.MatchesAt(source, close_index + 1, ">=0", true, true))
                        {
                            operatorString = ">=";
                        }
                        else if (CodeText.MatchesAt(source, close_index + 1, "< 0", true, true) ||
                        CodeText.MatchesAt(source, close_index + 1, "<0", true, true))
                        {
                            operatorString = "<";
                        }
                        else if (CodeText.MatchesAt(source, close_index + 1, "<= 0", true, true) ||
                        CodeText.MatchesAt(source, close_index + 1, "<=0", true, true))
                        {
                            operatorString = "<=";
                        }
                        else
                            return;

                        // The first '0' after the call is the one in the matched comparison, so
                        // the span up to it is replaced.
                        int zeroIndex = source.IndexOf('0', close_index + 1);
                        if (isCompareToCalled)
                            source = StringHelper.ReplaceAt(source, nameIndex, zeroIndex + 1 - nameIndex,
                                name + " " + operatorString + " " + argument);
                        else if (isCompareToIgnoreCaseCalled)
                            source = StringHelper.ReplaceAt(source, nameIndex, zeroIndex + 1 - nameIndex,
                                name + ".upper() " + operatorString + " " + argument + ".upper()");
                    }
                }
                return;
            }
        }
    }
    /// <summary>
    /// Where the String name sits in a "+" chain, numeric and boolean operands are wrapped in
    /// str(). The walk goes left from the name through preceding operands, then right through
    /// following ones, and updates nameIndex and nameEndIndex after each insertion.
    /// </summary>
    private static void ConvertConcatenationOperands(ref string source, string name,
        ref int nameIndex,
        ref int nameEndIndex)
    {
        char rightChar;
        if (nameEndIndex < source.Length)
        {
            rightChar = CodeText.NextNonSpaceChar(source, nameEndIndex);
            // A '.' after the name means a member call follows, which its own rewrite handles, so
            // no concatenation check is done.
            if (rightChar == '.')
                return;
        }
        else
            rightChar = '\0';

        if (nameIndex > 0 && CodeText.PreviousNonSpaceChar(source, nameIndex - 1) == '+')
        {
            char char_to_left = '+';
            int index = nameIndex - 1;
            while (char_to_left == '+')
            {
                if (AppCore.IsAborted)
                    return;

                int plusOperatorIndex = source.LastIndexOf('+', index);
                // A '+' at index 0 has no operand before it.
                if (plusOperatorIndex == 0)
                    break;

                string operandToLeft = CodeParser.GetPrecedingOperand(source, plusOperatorIndex, ExpressionBoundary.Multiplicative).Trim();
                if (operandToLeft.Length == 0 || operandToLeft.StartsWith('+')) // for String + String + int
                    break;

                // The operand is found at its last occurrence before the operator, and its type is
                // inferred. Any type other than numeric or boolean ends the left walk.
                int operandIndex = StringHelper.LastIndexOfOrdinal(source, operandToLeft, plusOperatorIndex);
                // Booleans need str() as well; numbers and booleans are the operands Python will not add to a str.
                BuiltInType operandToLeftType = TypeAnalyzer.GetBuiltInType(TypeAnalyzer.InferTypeName(operandToLeft));
                if (!TypeAnalyzer.IsNumeric(operandToLeftType) && operandToLeftType != BuiltInType.Boolean)
                    break;

                int operandToLeftLength = operandToLeft.Length;
                // Outer parentheses are stripped before wrapping, so "(a + b)" becomes str(a + b)
                // rather than str((a + b)).
                operandToLeft = CodeParser.StripOuterParentheses(operandToLeft);  //remove left-associative parentheses
                source = StringHelper.ReplaceAt(source, operandIndex, operandToLeftLength, "str(" + operandToLeft + ")");
                // The name has moved right by the inserted text, so it is searched for after the
                // new str(...).
                nameIndex = StringHelper.IndexOf(source, name, operandIndex + ("str(" + operandToLeft + ")").Length);
                nameEndIndex = nameIndex + name.Length;

                // The walk stops at the start of the text; otherwise it goes on from the character
                // before the operand.
                if (operandIndex == 0)
                    break;

                index = operandIndex - 1;
                char_to_left = CodeText.PreviousNonSpaceChar(source, index);
            }
        }

        // The right walk is skipped for "+=", an assignment rather than a chain with the name on
        // the left.
        if (nameEndIndex < source.Length && !CodeText.MatchesAt(source, nameEndIndex, "+=", true, true))
        {
            int plusOperatorIndex = nameEndIndex;
            while (rightChar == '+')
            {
                if (AppCore.IsAborted)
                    return;

                int nextPlusIndex = source.IndexOf('+', plusOperatorIndex);
                // A '+' in the last position has no operand after it.
                if (nextPlusIndex == source.Length - 1)
                    break;

                string operandToRight = CodeParser.GetFollowingOperand(source, nextPlusIndex, ExpressionBoundary.Multiplicative).Trim();
                if (operandToRight.Length == 0)
                    break;
                // The operand is searched for from plusOperatorIndex on, so its first occurrence
                // after the previous operand is used.
                int operandToRightIndex = StringHelper.IndexOf(source, operandToRight, plusOperatorIndex);
                int operandToRightEnd = operandToRightIndex + operandToRight.Length;
                // Booleans need str() as well; numbers and booleans are the operands Python will not add to a str.
                BuiltInType operandToRightType = TypeAnalyzer.GetBuiltInType(TypeAnalyzer.InferTypeName(operandToRight));
                if (operandToRightType == BuiltInType.Char || operandToRightType == BuiltInType.String)
                {
                    // Already text in Python: the walk goes on past it.
                    plusOperatorIndex = operandToRightEnd;
                    if (plusOperatorIndex == source.Length)
                        break;
                    rightChar = CodeText.NextNonSpaceChar(source, plusOperatorIndex);
                    continue;
                }
                // A Char or String operand was skipped above. Any other type that is not numeric
                // or boolean ends the right walk.
                if (!TypeAnalyzer.IsNumeric(operandToRightType) && operandToRightType != BuiltInType.Boolean)
                    break;

                int operandToRightLength = operandToRight.Length;
                operandToRight = CodeParser.StripOuterParentheses(operandToRight);  //remove left-associative parentheses
                source = StringHelper.ReplaceAt(source, operandToRightIndex, operandToRightLength, "str(" + operandToRight + ")");

                // The next operator is searched for after the operand and the five characters of
                // "str()".
                plusOperatorIndex = operandToRightEnd + "str()".Length;

                if (plusOperatorIndex == source.Length)
                    break;

                rightChar = CodeText.NextNonSpaceChar(source, plusOperatorIndex);
            }
        }
    }

    /// <summary>
    /// Translates member calls on string-returning calls (input()) and on String literals, alone or
    /// in a "+" concatenation, as calls on a String.
    /// </summary>
    public static void TranslateStringLiteralMethods(ref string source)
    {
        int index;

        // First, each call listed in StringCalls.StringReturningCalls, such as input(), is
        // converted as a String use, so methods chained on its result are translated.
        foreach (string method in StringCalls.StringReturningCalls)
        {
            index = -1;
            while ((index = CodeText.IndexOfWord(source, method, index + 1, true)) > -1)
            {
                if (AppCore.IsAborted)
                    return;

                // closeIndex is the end of the matched call text, passed as the end of the String
                // value.
                int closeIndex = index + method.Length;
                VariablePrivateInfo.ConvertUsage(new VariablePrivateInfo("String", "", ""), ref source, ref index, ref closeIndex);
            }
        }

        index = -1;
        // Then each string literal is examined, found by its opening quote outside other literals.
        while ((index = CodeText.IndexOfOutsideLiterals(source, "\"", index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            // FindStringLiteralEnd gives the index of the closing quote. -1 means the literal is
            // not closed, which ends the method.
            int end_index = CodeText.FindStringLiteralEnd(source, index);
            if (end_index == -1) // non-terminating string literal
                return;

            string stringLiteral = "";
            int stringLiteralIndex = -1;
            if (end_index + 1 < source.Length)
            {
                // A '.' directly after the closing quote is a member call on the literal itself,
                // such as "abc".length().
                if (source[end_index + 1] == '.')
                {
                    stringLiteral = source.Substring(index, end_index + 1 - index);
                    stringLiteralIndex = index;
                }
                else if (CodeText.NextNonSpaceChar(source, end_index + 1) == '+' || (index > 0 && CodeText.PreviousNonSpaceChar(source, index - 1) == '+'))
                {
                    // In a "+" chain inside round brackets, the receiver depends on those
                    // brackets. If a name comes right before the '(', the brackets are a call's
                    // argument list and only the literal is taken. Otherwise the whole bracketed
                    // expression, as in ("a" + b).length(), is the String value.
                    if (Brackets.IsInsideBrackets(source, index, BracketType.Round))
                    {
                        int startIndex = Brackets.FindOpen(source, index, BracketType.Round);
                        if (startIndex > 0 && Identifiers.IsIdentifierCharacter(CodeText.PreviousNonSpaceChar(source, startIndex - 1)))
                        {
                            stringLiteral = source.Substring(index, end_index + 1 - index);
                            stringLiteralIndex = index;
                        }
                        else
                        {
                            int roundCloseIndex = Brackets.FindClosingBracket(source, startIndex);
                            // The bracket group is used only if it closes before the end of the
                            // text, so that something can follow it.
                            if (roundCloseIndex > -1 && roundCloseIndex + 1 < source.Length)
                            {
                                stringLiteral = source.Substring(startIndex, roundCloseIndex + 1 - startIndex);
                                stringLiteralIndex = startIndex;
                            }
                        }
                    }
                    else
                    {
                        // Outside brackets, the literal alone is taken as the operand.
                        stringLiteral = source.Substring(index, end_index + 1 - index);
                        stringLiteralIndex = index;
                    }
                }
            }

            if (stringLiteral.Length > 0 && stringLiteralIndex > -1)
            {
                // The receiver text is swapped for the name uniquetempvar so ConvertUsage works on
                // a plain identifier. That name is then replaced by the original text again.
                source = StringHelper.ReplaceAt(source, stringLiteralIndex, stringLiteral.Length, "uniquetempvar");
                int uniquetempvarCloseIndex = stringLiteralIndex + "uniquetempvar".Length;
                VariablePrivateInfo.ConvertUsage(new VariablePrivateInfo("String", "", ""), ref source, ref stringLiteralIndex, ref uniquetempvarCloseIndex);
                source = CodeText.ReplaceCode(source, "uniquetempvar", stringLiteral, true, true);
            }

            // index moves to the closing quote found before the rewrite, and the next search
            // starts one past it.
            index = end_index;
        }
    }

    /// <summary>
    /// Replaces find (a name brought in by a static import) where it is not already a member of
    /// something: an occurrence after '.' or inside a longer name is left alone, so that a name
    /// is qualified once ("out.print" in "System.out.print" stays). With wholeWord, find must also
    /// end at a word boundary.
    /// </summary>
    private static string ReplaceUnqualified(string source, string find, string replacement, bool wholeWord)
    {
        int index = -1;
        while ((index = CodeText.IndexOfOutsideLiterals(source, find, index + 1, true)) > -1)
        {
            // after is the index just past the match. With wholeWord, it must not continue an
            // identifier, so "PI" matches in "PI * r" but not in "PIVOT".
            int after = index + find.Length;
            // A match is also skipped when the character before it is part of an identifier, or
            // the previous non-space character is '.', as in "Math.PI" or "myPI".
            if ((index > 0 && (Identifiers.IsIdentifierCharacter(source[index - 1]) || CodeText.PreviousNonSpaceChar(source, index - 1) == '.')) ||
                (wholeWord && Identifiers.IsIdentifierCharacter(find[^1]) && after < source.Length && Identifiers.IsIdentifierCharacter(source[after])))
                continue;

            source = StringHelper.ReplaceAt(source, index, find.Length, replacement);
            // index moves to the last character of the replacement, so the next search starts
            // after it. A replacement that contains find, as "Math.floorMod(" contains
            // "floorMod(", is not matched again.
            index += replacement.Length - 1;
        }
        return source;
    }

    /// <summary>
    /// Rewrites the casts between char and the integer types that depend on the operand's type,
    /// which only the main pass knows: an integer cast of a char becomes ord(c), and a char cast
    /// of a char is dropped. The untyped final pass turns the remaining casts into int(...) and
    /// chr(...).
    /// </summary>
    private static void TranslateCharCasts(ref string source)
    {
        // Each cast text is searched for on its own, outside literals.
        foreach (string cast in new[] { "(int)", "(long)", "(short)", "(byte)", "(char)" })
        {
            int index = -1;
            while ((index = CodeText.IndexOfOutsideLiterals(source, cast, index + 1, true)) > -1)
            {
                if (AppCore.IsAborted)
                    return;

                // After a name the text is a call's argument list, not a cast.
                if (index > 0 && Identifiers.IsIdentifierCharacter(CodeText.PreviousNonSpaceChar(source, index - 1)))
                    continue;

                // index + cast.Length - 1 is the cast's ')', from which GetFollowingOperand reads
                // the operand. Only a char operand is rewritten; other casts stay.
                string operand = CodeParser.GetFollowingOperand(source, index + cast.Length - 1, ExpressionBoundary.None).Trim();
                if (operand.Length == 0 || TypeAnalyzer.GetBuiltInType(TypeAnalyzer.InferTypeName(operand)) != BuiltInType.Char)
                    continue;

                int operand_index = StringHelper.IndexOf(source, operand, index + cast.Length);
                // Example: (int) c with char c becomes ord(c), and (char) c becomes c. The span
                // ends after the operand, so spaces between cast and operand go too.
                source = StringHelper.ReplaceAt(source, index, operand_index + operand.Length - index,
                    cast == "(char)" ? operand : "ord(" + operand + ")");
            }
        }
    }

    /// <summary>
    /// Returns the membership test that replaces source[start..end), in parentheses when an
    /// arithmetic or comparison operator is next to it: Python's "in" binds more loosely than
    /// those, and "x in s == y" would chain the comparisons.
    /// </summary>
    private static string Membership(string source, int start, int end, string membership)
    {
        char before = start > 0 ? CodeText.PreviousNonSpaceChar(source, start - 1) : '\0';
        // For an operand after a '=', the character before that '=' decides. In "b = k in m" it is
        // a space and adds no brackets, while in "b == k in m" it is '=' and adds them. A '!'
        // before is ignored, because containsKey calls this while the negation's '!' is still in
        // the text.
        if (before == '=')
        {
            int equals_index = source.LastIndexOf('=', start - 1);
            before = equals_index > 0 ? source[equals_index - 1] : '\0';
        }
        // The character after the span is checked too, so "s.contains(x) == b" gives "(x in s) ==
        // b".
        char after = end < source.Length ? CodeText.NextNonSpaceChar(source, end) : '\0';
        if ("+-*/%<>=!".IndexOf(before) > -1 && before != '\0' && before != '!' || "+-*/%<>=!".IndexOf(after) > -1 && after != '\0')
            return "(" + membership + ")";
        return membership;
    }

    /// <summary>
    /// Java divides two integers with truncation, while Python's "/" always gives a float. Where
    /// both operands of "/" are integral by their static types, the division becomes
    /// int(a / b), which truncates toward zero as Java does ("//" would floor negative results).
    /// </summary>
    private static void TranslateIntegerDivision(ref string source)
    {
        int index = -1;
        while ((index = CodeText.IndexOfOutsideLiterals(source, "/", index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            if (index + 1 < source.Length && (source[index + 1] == '/' || source[index + 1] == '*'))
                return; // a comment
            if (index + 1 < source.Length && source[index + 1] == '=')
                continue; // "/=" is an assignment

            // Both operands must infer to int, long, short or byte. Anything else, such as a
            // double operand, leaves the '/' as it is.
            string left = CodeParser.GetPrecedingOperand(source, index, ExpressionBoundary.Multiplicative);
            string right = CodeParser.GetFollowingOperand(source, index, ExpressionBoundary.None);
            if (!IsIntegralOperand(left) || !IsIntegralOperand(right))
                continue;

            // left_index skips the operand's leading whitespace, and right_end is just past the
            // right operand without trailing spaces. In "x = a / b;" with operands " a " and " b",
            // the span is 4 to 9, "a / b", which becomes "int(a / b)".
            int left_index = index - left.Length + (left.Length - left.TrimStart().Length);
            int right_end = index + 1 + right.TrimEnd().Length;

            // A cast binds tighter than "/": in "(double) a / b" the left operand is the cast.
            string cast_type = CastBefore(source, left_index, out int cast_index);
            // An integer cast is taken into the wrapped span, so "(int) a / b" becomes "int((int)
            // a / b)". Any other cast, such as (double), leaves the division alone.
            if (cast_type.Length > 0)
            {
                if (cast_type != "int" && cast_type != "long" && cast_type != "short" && cast_type != "byte")
                    continue;
                left_index = cast_index;
            }
            source = StringHelper.ReplaceAt(source, left_index, right_end - left_index,
                "int(" + source.Substring(left_index, right_end - left_index) + ")");
            // index moves past the inserted "int(", so it points at the same '/', and the next
            // search starts after it.
            index += "int(".Length;
        }
    }

    /// <summary>
    /// The type of the cast just before index, such as "(double) " (cast_index is its '('), or ""
    /// when the text there is not a cast (a parenthesized type name that is not a call's
    /// argument list).
    /// </summary>
    private static string CastBefore(string source, int index, out int cast_index)
    {
        cast_index = -1;
        int close_index = index - 1;
        // Spaces between the cast and the operand are stepped back over.
        while (close_index >= 0 && source[close_index] == ' ')
            close_index--;
        if (close_index < 0 || source[close_index] != ')')
            return "";

        int open_index = source.LastIndexOf('(', close_index);
        // An identifier character right before '(' means the brackets belong to a call or
        // declaration, not a cast.
        if (open_index == -1 || (open_index > 0 && Identifiers.IsIdentifierCharacter(CodeText.PreviousNonSpaceChar(source, open_index - 1))))
            return "";

        string type_name = source.Substring(open_index + 1, close_index - open_index - 1).Trim();
        // The bracketed text counts as a type when it is a built-in type name or starts with an
        // upper-case letter, and is an identifier once dots and "[]" are removed. "(double)" and
        // "(String[])" pass; "(x + 1)" and "(n)" do not.
        if (type_name.Length == 0 || !(TypeAnalyzer.GetBuiltInType(type_name) != BuiltInType.None || char.IsUpper(type_name[0])) ||
            !Identifiers.IsIdentifier(type_name.Replace(".", "").Replace("[]", "")))
            return "";

        cast_index = open_index;
        return type_name;
    }

    /// <summary>
    /// True when the operand's inferred type name is int, long, short or byte.
    /// </summary>
    private static bool IsIntegralOperand(string operand)
    {
        string type_name = TypeAnalyzer.InferTypeName(operand.Trim());
        return type_name == "int" || type_name == "long" || type_name == "short" || type_name == "byte";
    }

    /// <summary>
    /// Java library exceptions become the Python exceptions that stand for them where they are
    /// created ("throw new IllegalArgumentException(m)" raises ValueError(m)), and a caught
    /// exception's getMessage() becomes str(e).
    /// </summary>
    private static void TranslateExceptions(ref string source)
    {
        int index = -1;
        // Every "new" keyword is examined, and the name after it, with any dots, is read character
        // by character.
        while ((index = CodeText.IndexOfWord(source, Keywords.New, index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            int name_index = index + Keywords.New.Length;
            // Spaces between the keyword and the name are skipped.
            while (name_index < source.Length && source[name_index] == ' ')
                name_index++;
            int name_end = name_index;
            while (name_end < source.Length && (Identifiers.IsIdentifierCharacter(source[name_end]) || source[name_end] == '.'))
                name_end++;

            string java_name = source.Substring(name_index, name_end - name_index);
            string python_name = JavaTypes.ToPythonExceptionName(java_name);
            // The name is replaced only when ToPythonExceptionName gives a different name and the
            // program does not define a class of that name itself, so a user's own exception class
            // keeps its name.
            if (python_name != java_name && !MemberRegistry.Instance.IsDefinedClass(java_name))
                source = StringHelper.ReplaceAt(source, name_index, java_name.Length, python_name);
        }

        index = -1;
        while ((index = CodeText.IndexOfOutsideLiterals(source, ".getMessage()", index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            // getMessage() is rewritten only where the qualifier's inferred type name ends in
            // Exception or Error, or is Throwable. e.getMessage() becomes str(e).
            string id = Qualifiers.GetQualifier(source, index + 1);
            string type_name = id.Length > 0 ? TypeAnalyzer.InferTypeName(id) : "";
            if (type_name.EndsWith("Exception") || type_name.EndsWith("Error") || type_name == "Throwable")
            {
                int id_index = StringHelper.LastIndexOfOrdinal(source, id, index);
                source = StringHelper.ReplaceAt(source, id_index, index + ".getMessage()".Length - id_index, "str(" + id + ")");
            }
        }
    }

    /// <summary>
    /// String.join(sep, a, b, ...) becomes sep.join([a, b, ...]); with one iterable argument,
    /// sep.join(items).
    /// </summary>
    private static void TranslateStringJoin(ref string source)
    {
        int index = -1;
        while ((index = CodeText.IndexOfWord(source, "String.join(", index + 1, true)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            int open_index = source.IndexOf('(', index);
            int close_index = Brackets.FindClosingBracket(source, open_index);
            // An unbalanced call ends the method; fewer than two arguments leaves the call.
            if (close_index == -1)
                return;

            List<string> arguments = CodeText.SplitOutsideBrackets(Brackets.GetContents(source, open_index, close_index), ',', false);
            if (arguments.Count < 2)
                continue;

            string separator = arguments[0].Trim();
            // A non-literal separator is put in brackets so ".join" applies to the whole
            // expression: String.join(a + b, xs) gives (a + b).join(xs).
            if (!TypeAnalyzer.IsStringLiteral(separator))
                separator = "(" + separator + ")";

            List<string> items = arguments.GetRange(1, arguments.Count - 1).ConvertAll(a => a.Trim());
            // A single item that is not a String is taken as an iterable and passed as it is.
            // Otherwise the items, even a single String, go into a list: String.join(", ", a, b)
            // gives ", ".join([a, b]).
            string joined = items.Count == 1 && TypeAnalyzer.GetBuiltInType(TypeAnalyzer.InferTypeName(items[0])) != BuiltInType.String
                ? items[0] : "[" + string.Join(", ", items) + "]";
            source = StringHelper.ReplaceAt(source, index, close_index + 1 - index, separator + ".join(" + joined + ")");
        }
    }

    /// <summary>
    /// The members of a converted enum are Python Enum members numbered from 0, so ordinal()
    /// becomes .value (only enums have ordinal() in Java), and name() on a value of a user enum
    /// becomes .name.
    /// </summary>
    private static void TranslateEnumMethods(ref string source)
    {
        int index = -1;
        while ((index = CodeText.IndexOfOutsideLiterals(source, ".ordinal()", index + 1, true)) > -1)
        {
            // ordinal() is rewritten for any qualifier with no symbol table entry for the call.
            // name() also needs the inferred type to be a registered enum.
            string id = Qualifiers.GetQualifier(source, index + 1);
            if (id.Length > 0 && SymbolTables.Current.Find(id + ".ordinal()", true) == null)
                source = StringHelper.ReplaceAt(source, index, ".ordinal()".Length, ".value");
        }

        index = -1;
        while ((index = CodeText.IndexOfOutsideLiterals(source, ".name()", index + 1, true)) > -1)
        {
            string id = Qualifiers.GetQualifier(source, index + 1);
            if (id.Length > 0 && MemberRegistry.Instance.IsEnumType(TypeAnalyzer.InferTypeName(id)) &&
                SymbolTables.Current.Find(id + ".name()", true) == null)
                source = StringHelper.ReplaceAt(source, index, ".name()".Length, ".name");
        }
    }

    /// <summary>
    /// A StringBuilder (or StringBuffer) becomes a Python str: creating one gives "" (or the
    /// initial text), an append statement, also a chain of appends, becomes "sb += str(x)", and
    /// the other common members become string operations. Python strings cannot change, so the
    /// changing members are only rewritten as whole statements, which assign the new text back.
    /// </summary>
    private static void TranslateStringBuilders(ref string source)
    {
        foreach (string builder in new[] { "java.lang.StringBuilder(", "java.lang.StringBuffer(", "StringBuilder(", "StringBuffer(" })
        {
            int index = -1;
            while ((index = CodeText.IndexOfWord(source, Keywords.New + " " + builder, index + 1, true)) > -1)
            {
                int open_index = source.IndexOf('(', index);
                int close_index = Brackets.FindClosingBracket(source, open_index);
                // An unbalanced constructor ends the whole method.
                if (close_index == -1)
                    return;

                string argument = Brackets.GetContents(source, open_index, close_index).Trim();
                string type_name = TypeAnalyzer.InferTypeName(argument);
                // An empty argument or an integral one (Java's initial capacity) gives the empty
                // string. A String argument is kept, and any other is wrapped in str().
                string initial = argument.Length == 0 || IsIntegralOperand(argument) ? "\"\"" :
                    TypeAnalyzer.GetBuiltInType(type_name) == BuiltInType.String ? argument : "str(" + argument + ")";
                source = StringHelper.ReplaceAt(source, index, close_index + 1 - index, initial);
            }
        }

        if (source.IndexOf('.') == -1)
            return;

        // The statement is taken as a whole: its indent is kept, and a trailing ';' is set aside
        // and put back after the rewrite.
        string indent = CodeText.GetIndent(source);
        string statement = source.Trim();
        bool has_semicolon = statement.EndsWith(';');
        if (has_semicolon)
            statement = statement.Substring(0, statement.Length - 1).TrimEnd();

        int dot_index = statement.IndexOf('.');
        string target = dot_index > 0 ? statement.Substring(0, dot_index) : "";
        // The receiver is the text before the first '.', and it must be a plain name whose
        // inferred type is a StringBuilder or StringBuffer.
        if (target.Length > 0 && Identifiers.IsIdentifier(target) && IsStringBuilder(target))
        {
            string rest = statement.Substring(dot_index);
            List<string> appended = new List<string>();
            // Each ".append(" in the chain is peeled off in turn, with String and char arguments
            // added as they are and others inside str(). Example: sb.append(x).append("!"); with
            // int x becomes sb += str(x) + "!";.
            while (rest.StartsWith(".append(", System.StringComparison.Ordinal))
            {
                // FindClosingBracket receives the index of the '(' in rest, which is
                // ".append".Length because rest starts at the dot.
                int close_index = Brackets.FindClosingBracket(rest, ".append".Length);
                if (close_index == -1)
                    break;
                string argument = rest.Substring(".append(".Length, close_index - ".append(".Length).Trim();
                appended.Add(TypeAnalyzer.GetBuiltInType(TypeAnalyzer.InferTypeName(argument)) == BuiltInType.String ||
                    TypeAnalyzer.GetBuiltInType(TypeAnalyzer.InferTypeName(argument)) == BuiltInType.Char ? argument : "str(" + argument + ")");
                rest = rest.Substring(close_index + 1).TrimStart();
            }

            string replacement = null;
            // A rewrite is chosen only when the whole statement was consumed: a chain of appends
            // with nothing after it, or exactly one of reverse(), setLength(0), deleteCharAt(i) or
            // insert(i, x).
            if (appended.Count > 0 && rest.Length == 0)
                replacement = target + " += " + string.Join(" + ", appended);
            else if (appended.Count == 0 && rest == ".reverse()")
                replacement = target + " = " + target + "[::-1]";
            else if (appended.Count == 0 && rest == ".setLength(0)")
                replacement = target + " = \"\"";
            else if (appended.Count == 0 && rest.StartsWith(".deleteCharAt(", System.StringComparison.Ordinal) && rest.EndsWith(')'))
            {
                string position = rest.Substring(".deleteCharAt(".Length, rest.Length - ".deleteCharAt(".Length - 1).Trim();
                // deleteCharAt(i) cuts around position i: sb.deleteCharAt(2) becomes sb = sb[:2] +
                // sb[2 + 1:].
                replacement = target + " = " + target + "[:" + position + "] + " + target + "[" + position + " + 1:]";
            }
            else if (appended.Count == 0 && rest.StartsWith(".insert(", System.StringComparison.Ordinal) && rest.EndsWith(')'))
            {
                List<string> arguments = CodeText.SplitOutsideBrackets(rest.Substring(".insert(".Length, rest.Length - ".insert(".Length - 1), ',', false);
                if (arguments.Count == 2)
                {
                    string position = arguments[0].Trim();
                    string text = arguments[1].Trim();
                    BuiltInType text_type = TypeAnalyzer.GetBuiltInType(TypeAnalyzer.InferTypeName(text));
                    if (text_type != BuiltInType.String && text_type != BuiltInType.Char)
                        text = "str(" + text + ")";
                    // insert(i, x) splices the text in at i: sb.insert(0, n) with int n becomes sb
                    // = sb[:0] + str(n) + sb[0:].
                    replacement = target + " = " + target + "[:" + position + "] + " + text + " + " + target + "[" + position + ":]";
                }
            }

            if (replacement != null)
            {
                // The rewritten statement replaces the whole text, with the original indent.
                source = indent + replacement + (has_semicolon ? ";" : "");
                return;
            }
        }

        // Reading members inside expressions.
        foreach (string member in new[] { ".length()", ".reverse()", ".charAt(", ".indexOf(" })
        {
            // Inside expressions, only reading members on a qualifier typed as a builder are
            // rewritten. length() gives len(sb), reverse() the reversed slice, indexOf gives find,
            // and charAt(i) gives sb[i].
            int index = -1;
            while ((index = CodeText.IndexOfOutsideLiterals(source, member, index + 1, true)) > -1)
            {
                string id = Qualifiers.GetQualifier(source, index + 1);
                if (id.Length == 0 || !IsStringBuilder(id))
                    continue;

                int id_index = StringHelper.LastIndexOfOrdinal(source, id, index);
                if (member == ".length()")
                    source = StringHelper.ReplaceAt(source, id_index, index + member.Length - id_index, "len(" + id + ")");
                else if (member == ".reverse()")
                    source = StringHelper.ReplaceAt(source, index, member.Length, "[::-1]");
                else if (member == ".indexOf(")
                    source = StringHelper.ReplaceAt(source, index, member.Length, ".find(");
                else
                {
                    // index + member.Length - 1 is the '(' of ".charAt(", and its argument text
                    // becomes the index.
                    int close_index = Brackets.FindClosingBracket(source, index + member.Length - 1);
                    if (close_index > -1)
                        source = StringHelper.ReplaceAt(source, index, close_index + 1 - index,
                            "[" + source.Substring(index + member.Length, close_index - index - member.Length).Trim() + "]");
                }
            }
        }
    }

    /// <summary>
    /// True when the inferred type name is StringBuilder or StringBuffer, short or
    /// java.lang-qualified.
    /// </summary>
    private static bool IsStringBuilder(string expression)
    {
        string type_name = TypeAnalyzer.InferTypeName(expression);
        return type_name == "StringBuilder" || type_name == "StringBuffer" ||
               type_name == "java.lang.StringBuilder" || type_name == "java.lang.StringBuffer";
    }

    /// <summary>
    /// A Java char is a number in arithmetic but a one-character str in Python. In a chain of
    /// "+" and "-" that adds numbers (not strings), each char operand becomes ord(c), so
    /// c - '0' becomes ord(c) - ord('0'); and c++, c--, c += n on a char variable become
    /// c = chr(ord(c) + n).
    /// </summary>
    private static void TranslateCharArithmetic(ref string source)
    {
        // First, the whole statement is checked for a char increment, decrement or compound
        // assignment.
        string indent = CodeText.GetIndent(source);
        string statement = source.Trim().TrimEnd(';').Trim();
        string variable = null, change = null;
        if (statement.EndsWith("++") || statement.EndsWith("--"))
        {
            // c++ and c-- give the variable c and the change " + 1" or " - 1"; the prefix forms
            // are read the same way below.
            variable = statement.Substring(0, statement.Length - 2).Trim();
            change = statement.EndsWith("++") ? " + 1" : " - 1";
        }
        else if (statement.StartsWith("++") || statement.StartsWith("--"))
        {
            variable = statement.Substring(2).Trim();
            change = statement.StartsWith("++") ? " + 1" : " - 1";
        }
        else
        {
            // For "c += n", the first "= " is found, and the character before it must be '+' or
            // '-'. change then holds that operator and the amount, as " + n".
            int assign_index = statement.IndexOf("= ");
            if (assign_index > 1 && (statement[assign_index - 1] == '+' || statement[assign_index - 1] == '-'))
            {
                variable = statement.Substring(0, assign_index - 1).Trim();
                string amount = statement.Substring(assign_index + 1).Trim();
                // The value may already have been made a char (chr(2)) for the char variable.
                if (amount.StartsWith("chr(") && Brackets.FindClosingBracket(amount, 3) == amount.Length - 1)
                    amount = amount.Substring(4, amount.Length - 5);
                change = " " + statement[assign_index - 1] + " " + amount;
            }
        }
        // change.Substring(3) skips the leading space, operator and space to get the amount, whose
        // inferred type must be numeric. Example: "c += 2;" with char c becomes "c = chr(ord(c) +
        // 2);".
        if (variable != null && Identifiers.IsIdentifier(variable) &&
            TypeAnalyzer.GetBuiltInType(TypeAnalyzer.InferTypeName(variable)) == BuiltInType.Char &&
            TypeAnalyzer.IsNumeric(TypeAnalyzer.GetBuiltInType(TypeAnalyzer.InferTypeName(change.Substring(3)))))
        {
            source = indent + variable + " = chr(ord(" + variable + ")" + change + ")" + (source.TrimEnd().EndsWith(';') ? ";" : "");
            return;
        }

        // Otherwise the text is scanned for additive chains, starting at each operator
        // NextAdditiveOperator finds.
        int index = -1;
        while ((index = NextAdditiveOperator(source, index + 1)) > -1)
        {
            if (AppCore.IsAborted)
                return;

            string left = CodeParser.GetPrecedingOperand(source, index, ExpressionBoundary.Multiplicative);
            int left_index = index - left.Length + (left.Length - left.TrimStart().Length);
            char before = left_index > 0 ? CodeText.PreviousNonSpaceChar(source, left_index - 1) : '\0';
            // A left operand preceded by '+' or '-' is inside a chain already handled from its
            // first operator, so it is skipped.
            if ((before == '+' || before == '-') && left.Trim().Length > 0)
                continue; // not the start of the chain; the chain was handled from its start

            // The operands of the chain, each with its start index.
            List<int> starts = new List<int> { left_index };
            List<string> operands = new List<string> { left.Trim() };
            int operator_index = index;
            // The chain is collected by following each operand with the next additive operator, as
            // long as only whitespace lies between them.
            while (operator_index > -1)
            {
                string right = CodeParser.GetFollowingOperand(source, operator_index, ExpressionBoundary.Multiplicative);
                if (right.Trim().Length == 0)
                    break;
                int right_index = operator_index + 1 + (right.Length - right.TrimStart().Length);
                starts.Add(right_index);
                operands.Add(right.Trim());
                int after = right_index + right.Trim().Length;
                int next = NextAdditiveOperator(source, after);
                operator_index = next > -1 && source.Substring(after, next - after).Trim().Length == 0 ? next : -1;
            }

            // Left to right: a String operand makes the rest concatenation.
            HashSet<int> wrapped = new HashSet<int>();
            // Types are combined left to right. While both the running sum and the next operand
            // are numbers or chars, each char operand is marked for ord() and the sum becomes Int,
            // and the first other operand stops the marking. Example: c - '0' marks both operands,
            // while "x" + c marks none.
            BuiltInType sum_type = TypeAnalyzer.GetBuiltInType(TypeAnalyzer.InferTypeName(operands[0]));
            for (int i = 1; i < operands.Count; i++)
            {
                BuiltInType operand_type = TypeAnalyzer.GetBuiltInType(TypeAnalyzer.InferTypeName(operands[i]));
                bool sum_is_number = sum_type == BuiltInType.Char || TypeAnalyzer.IsNumeric(sum_type);
                bool operand_is_number = operand_type == BuiltInType.Char || TypeAnalyzer.IsNumeric(operand_type);
                if (!sum_is_number || !operand_is_number)
                    break;
                if (sum_type == BuiltInType.Char && i == 1)
                    wrapped.Add(0);
                if (operand_type == BuiltInType.Char)
                    wrapped.Add(i);
                sum_type = BuiltInType.Int;
            }

            // Replacements go from the last operand back to the first, so the start indexes
            // collected earlier stay valid.
            for (int i = operands.Count - 1; i >= 0; i--)
            {
                if (wrapped.Contains(i))
                    source = StringHelper.ReplaceAt(source, starts[i], operands[i].Length, "ord(" + operands[i] + ")");
            }
            // The scan goes on after the chain ("ord(" adds 4 characters per wrapped operand).
            index = System.Math.Max(index, starts[starts.Count - 1] + 4 * wrapped.Count);
        }
    }

    /// <summary>
    /// The index of the next binary "+" or "-" at or after start, outside literals; -1 if none.
    /// </summary>
    private static int NextAdditiveOperator(string source, int start)
    {
        for (int i = start; i < source.Length; i++)
        {
            char c = source[i];
            // Characters inside string or char literals are skipped by jumping to the literal's
            // end. An unclosed literal ends the scan with -1.
            if (c == '"' || c == '\'')
            {
                int end = CodeText.FindStringLiteralEnd(source, i);
                if (end == -1)
                    return -1;
                i = end;
                continue;
            }
            if (c != '+' && c != '-')
                continue;
            char next = i + 1 < source.Length ? source[i + 1] : '\0';
            char previous = i > 0 ? source[i - 1] : '\0';
            if (next == c || next == '=' || next == '>' || previous == c)
                continue; // ++, --, +=, -=, ->
            // A '+' or '-' at the start, or after an operator, an opening bracket, a separator or
            // the return keyword, is a sign, as in "x = -y" or "f(-1)".
            char before = i > 0 ? CodeText.PreviousNonSpaceChar(source, i - 1) : '\0';
            if (before == '\0' || "=(,?:+-*/%<>!&|^[{".IndexOf(before) > -1 || (i >= Keywords.Return.Length && source.Substring(0, i).TrimEnd().EndsWith(Keywords.Return)))
                continue; // a sign
            return i;
        }
        return -1;
    }

    /// <summary>
    /// A map entry is a (key, value) tuple in Python (from dict.items()), so getKey() and
    /// getValue() on a Map.Entry become [0] and [1].
    /// </summary>
    private static void TranslateEntryMethods(ref string source)
    {
        foreach (string member in new[] { ".getKey()", ".getValue()" })
        {
            int index = -1;
            while ((index = CodeText.IndexOfOutsideLiterals(source, member, index + 1, true)) > -1)
            {
                string id = Qualifiers.GetQualifier(source, index + 1);
                // Only a qualifier whose type's simple name is Entry, that is not an array and has
                // no symbol table entry for the call, is rewritten: e.getKey() becomes e[0].
                if (id.Length == 0 || !TypeAnalyzer.SplitTypeName(id, out string type_name, out _, out string array_brackets, false, false) ||
                    array_brackets.Length > 0 || TypeAnalyzer.GetSimpleName(type_name, 0) != "Entry" ||
                    SymbolTables.Current.Find(id + member, true) != null)
                    continue;

                source = StringHelper.ReplaceAt(source, index, member.Length, member == ".getKey()" ? "[0]" : "[1]");
            }
        }
    }

    /// <summary>
    /// A sort with a comparator: list.sort(cmp), Collections.sort(list, cmp) and
    /// Arrays.sort(array, cmp) become list.sort(key=functools.cmp_to_key(cmp)); a reverse-order
    /// comparator becomes reverse=True, and a null or natural-order one a plain sort().
    /// </summary>
    private static void TranslateComparatorSorts(ref string source, ImportTracker imports)
    {
        foreach (string call in new[] { "java.util.Collections.sort(", "Collections.sort(", "java.util.Arrays.sort(", "Arrays.sort(" })
        {
            int index = -1;
            while ((index = CodeText.IndexOfWord(source, call, index + 1, true)) > -1)
            {
                // A match right after '.' is part of a longer qualified name, such as
                // "Collections.sort(" inside "java.util.Collections.sort(". The qualified form is
                // handled by its own entry in the list.
                if (index > 0 && CodeText.PreviousNonSpaceChar(source, index - 1) == '.')
                    continue;
                // open_index is the '(' that ends the pattern.
                int open_index = index + call.Length - 1;
                int close_index = Brackets.FindClosingBracket(source, open_index);
                if (close_index == -1)
                    return;

                List<string> arguments = CodeText.SplitOutsideBrackets(Brackets.GetContents(source, open_index, close_index), ',', false);
                // Only the two-argument form is rewritten here: Collections.sort(list, cmp)
                // becomes list.sort(...) with the arguments from SortArguments.
                if (arguments.Count != 2)
                    continue;

                source = StringHelper.ReplaceAt(source, index, close_index + 1 - index,
                    arguments[0].Trim() + ".sort(" + SortArguments(arguments[1].Trim(), imports) + ")");
            }
        }

        int sort_index = -1;
        // Then list.sort(cmp) with one argument gets its argument converted. Arguments that
        // already start with key= or reverse= are left as they are.
        while ((sort_index = CodeText.IndexOfOutsideLiterals(source, ".sort(", sort_index + 1, true)) > -1)
        {
            int open_index = sort_index + ".sort".Length;
            int close_index = Brackets.FindClosingBracket(source, open_index);
            if (close_index == -1)
                return;

            string argument = Brackets.GetContents(source, open_index, close_index).Trim();
            if (argument.Length == 0 || argument.StartsWith("key=") || argument.StartsWith("reverse=") ||
                CodeText.SplitOutsideBrackets(argument, ',', false).Count != 1)
                continue;

            string id = Qualifiers.GetQualifier(source, sort_index + 1);
            if (id.Length == 0 || !TypeAnalyzer.SplitTypeName(id, out string type_name, out _, out string array_brackets, false, false) ||
                array_brackets.Length > 0 || SymbolTables.Current.Find(id + ".sort", false) != null)
                continue;
            // The receiver's type must be List, ArrayList, LinkedList or Vector by simple name,
            // and not an array.
            string simple_name = TypeAnalyzer.GetSimpleName(type_name, 0);
            if (simple_name != "List" && simple_name != "ArrayList" && simple_name != "LinkedList" && simple_name != "Vector")
                continue;

            source = StringHelper.ReplaceAt(source, open_index + 1, close_index - open_index - 1, SortArguments(argument, imports));
        }
    }

    /// <summary>
    /// Maps a Java comparator to Python sort arguments. null, None and naturalOrder() give none,
    /// the two reverse-order forms give reverse=True, and any other comparator is wrapped with
    /// functools.cmp_to_key, recording the functools import. Spaces are removed before matching, so
    /// "Comparator.naturalOrder ()" matches too.
    /// </summary>
    private static string SortArguments(string comparator, ImportTracker imports)
    {
        switch (comparator.Replace(" ", ""))
        {
            case "null":
            case "None":
            case "Comparator.naturalOrder()":
                return "";
            case "Comparator.reverseOrder()":
            case "Collections.reverseOrder()":
                return "reverse=True";
        }
        imports.AddFunctoolsImport();
        return "key=functools.cmp_to_key(" + comparator + ")";
    }
}
