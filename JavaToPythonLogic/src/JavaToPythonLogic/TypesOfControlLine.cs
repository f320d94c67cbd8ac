/*
 * Names eleven kinds of control line; None, at 0, is the unset default.
 */
namespace JavaToPythonLogic
{
    internal enum TypesOfControlLine
    {
        None,
        OpeningBrace,
        ClosingBrace,
        Else,
        Return,
        Continue,
        Try,
        Finally,
        Do,
        Throw,
        Break
    }
}
