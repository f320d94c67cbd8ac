using System.Collections.Generic;

/// <summary>
/// Brace tracker for one SourceInfoPass scan: one counter of open braces per open type. With no
/// type open (snippet braces outside any type) the depth reads -1, so no type's end is seen.
/// </summary>
internal sealed class TypeBraceTracker
{
    readonly Stack<int> _openBraces = new();

    /// <summary>
    /// At a class or interface header.
    /// </summary>
    public void EnterType()
    {
        _openBraces.Push(0);
    }

    /// <summary>
    /// Pops the counter of the type that just closed.
    /// </summary>
    public void ExitType()
    {
        if (_openBraces.Count > 0)
            _openBraces.Pop();
    }

    /// <summary>
    /// On an opening brace inside the current type.
    /// </summary>
    public void OpenBrace()
    {
        if (_openBraces.Count > 0)
            _openBraces.Push(_openBraces.Pop() + 1);
    }

    /// <summary>
    /// On a closing brace inside the current type.
    /// </summary>
    public void CloseBrace()
    {
        if (_openBraces.Count > 0)
            _openBraces.Push(_openBraces.Pop() - 1);
    }

    /// <summary>
    /// The open braces of the innermost type; 0 once its closing brace is reached.
    /// </summary>
    public int Depth
    {
        get { return _openBraces.Count > 0 ? _openBraces.Peek() : -1; }
    }
}
