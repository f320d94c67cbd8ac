/// <summary>Constants for generated code.</summary>
internal static class Indentation
{
    /// <summary>One indentation step, used for inserted Java-stage lines and for the Python output.</summary>
    public const string Unit = "    ";

    /// <summary>Name of the generated method that sets up the fields shared by all constructors.</summary>
    public const string InstanceInitializerName = "_instance_initializer";

    /// <summary>Name of the temporary boolean that holds an instanceof test with a pattern variable.</summary>
    public const string InstanceOfBackupVariable = "_is_instance_backup";
}
