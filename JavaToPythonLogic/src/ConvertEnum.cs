/*
 * Turns a Java enum into a Python class deriving from Enum. ConvertHeader rewrites the header line
 * and pushes an EnumBlock state, and ConvertMembers handles the following lines, emitting one
 * "NAME = value" line per constant. Enums the member registry marks as special are reported as
 * ComplexEnum and their block is commented out instead. The instance keeps state across lines
 * (whether the constant list has ended and the last value used), which Reset restores for a new
 * enum.
 */
using JavaToPythonLogic;
using System.Collections.Generic;
using System.Text;

internal sealed class ConvertEnum
{
    /// <summary>
    /// _membersEnded becomes true at the ';' that closes the constant list. After that, lines
    /// holding no declaration are left unhandled.
    /// </summary>
    bool _membersEnded, _isComplex;

    public ConvertEnum Clone => (ConvertEnum)MemberwiseClone();

    public void Reset()
    {
        _isComplex = false;
        _membersEnded = false;
        // Starting at "-1" makes the first constant without a value get 0.
        _lastValue = "-1";
    }

    public void ConvertHeader(ref string line, ConversionContext context, ref DeclarationType declarationType, List<string> lines, int lineIndex, out bool isComplex)
    {
        isComplex = false;
        string enumName = TypeNames.GetEnumName(line);
        string enclosingClassName = JavaClassTracker.Instance.ClassName;
        string qualifiedName;

        // The complexity lookup uses the qualified name, while the Python class is given the bare
        // name.
        if (enclosingClassName.Length > 0)
            qualifiedName = enclosingClassName + "." + enumName;
        else
            qualifiedName = enumName;

        _isComplex = MemberRegistry.Instance.IsSpecialClass(qualifiedName);
        if (_isComplex)
        {
            ConversionMessages.AddMessage(MessageKind.ComplexEnum);
            Unconverted.CommentOutBlock(ref line, lines, lineIndex);
            isComplex = true;
            return;
        }

        line = CodeText.ReplaceCode(line, Keywords.Enum + " ", "", false, true);
        MethodConversionHelper.RemoveModifiers(ref line);

        line = CodeText.GetIndent(line) + Keywords.Class + " " + enumName + "(Enum):";
        context.BlockStack.Push(new ConvState(BlockType.EnumBlock));
        declarationType = DeclarationType.ClassHeader;

        // Only the bare enum name is checked for a reserved word; when it is one, the name in the
        // new class line is replaced.
        if (ReservedWords.TryGetReplacement(enumName, out string replacement))
            line = CodeText.ReplaceCode(line, enumName, replacement, false, true);
    }

    string _lastValue = "-1";

    public void ConvertMembers(ref string line, ConversionContext context, List<string> lines, int lineIndex, StringBuilder converted, ref string comment, out bool handled, out bool continueLoop)
    {
        handled = false;
        continueLoop = false;

        if (context.IsInMethodBody)
            return;

        if (!string.IsNullOrWhiteSpace(line) && line.Trim() != "{" && line.Trim() != "}")
        {
            if (!_membersEnded)
            {
                // Before the list ends, a line with a '{' or a lambda arrow is not a constant line
                // and is left unhandled. If that line also ends with ';', the constant list is
                // taken as finished.
                if (CodeText.IndexOfOutsideLiterals(line, '{', 0) > -1 || CodeText.IndexOfOutsideLiterals(line, "->", 0, true) > -1)
                {
                    if (line.EndsWith(';'))
                    {
                        _membersEnded = true;
                    }

                    return;
                }
            }

            MemberParser.ParseMembers(ref line, lines, lineIndex, out List<string> members, out bool isBraceLine, out DeclarationType memberType,
                 _membersEnded);

            if (isBraceLine)
            {
                continueLoop = true;
                return;
            }
            else if (memberType == DeclarationType.NoDeclaration && _membersEnded)
            {
                return;
            }
            else if (memberType == DeclarationType.RecordHeader)
            {
                ConversionMessages.AddMessage(MessageKind.RecordsNotConverted);
                Unconverted.CommentOutBlock(ref line, lines, lineIndex);
                continueLoop = true;
                return;
            }

            string indent = CodeText.GetIndent(line);

            for (int i = 0; i < members.Count; i++)
            {
                if (members[i].EndsWith(';'))
                {
                    _membersEnded = true;
                }

                string member = members[i].Trim().TrimEnd(new char[] { ';', ' ' });
                if (member.Length == 0)
                    continue;

                if (StringHelper.StartsWithOrdinal(member, "@@"))
                {
                    MethodConversionHelper.ExtractAnnotations(ref member, out string _, out _, out _);
                }

                string name = Identifiers.GetIdentifier(member, 0);

                // For "A, B(5), C" the output is A = 0, B = 5, C = 6. A non-integer argument, as
                // in B("x"), is copied as the value but leaves _lastValue alone, so the next
                // implicit constant continues from the earlier number.
                if (member.EndsWith(')')) // Then it is an Enum with a constant initializer.
                {
                    int openParen = Brackets.FindOpeningBracket(member, member.Length - 1);
                    if (openParen > -1)
                    {
                        string argument = Brackets.GetContents(member, openParen, member.Length - 1);

                        if (int.TryParse(argument, out int value))
                            _lastValue = value.ToString();

                        member = name + " = " + argument;
                    }
                }
                else
                {
                    int equalPos = member.IndexOf('=');
                    if (equalPos == -1) // If no constant value is given, the previous value plus 1 is used.
                    {
                        string nextValue = Expressions.IncrementValue(_lastValue);
                        member = name + " = " + nextValue;
                        _lastValue = nextValue;
                    }
                    else
                        _lastValue = member.Substring(equalPos + 1).Trim();
                }

                converted.Append("\r\n" + indent + member);
            }

            // The line's trailing comment follows the last member emitted from it.
            if (comment.Length > 0)
            {
                converted.Append(" " + CommentHelper.Marker + comment);
                comment = "";
            }

            handled = true;
        }
    }
}
