/// <summary>
/// One rule "a call of method Name with ArgumentCount arguments on a variable of this type becomes
/// Template". In the template {0} stands for the variable's text and {1}, {2}... for the call's
/// arguments, e.g. ("contains", 1, "{1} in {0}").
/// </summary>
internal sealed class MethodConversion
{
    public string Name { get; }
    public int ArgumentCount { get; }
    public string Template { get; }

    public MethodConversion(string name, int argumentCount, string template)
    {
        Name = name;
        ArgumentCount = argumentCount;
        Template = template;
    }
}
