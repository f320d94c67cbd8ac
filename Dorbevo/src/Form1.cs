/// <summary>
/// Declares integer-backed enums for dialog outcomes, sample topics, code panes, option lists and
/// debug result locations, plus an interface exposing a read-only dialog outcome.
/// </summary>
internal enum DialogOutcome : int {
	OK = 0,
	Cancel = 1
}

public enum Sample : int {
	AnonymousInnerClasses = 0,
	Arrays = 1,
	Collections = 2,
	Enums = 3,
	ExceptionHandling = 4,
	Inheritance = 5,
	Loops = 6,
	Strings = 7,
	Switch = 8,
	/// <summary>
	/// EOF follows the last sample, so its value 9 equals the number of samples listed before it.
	/// </summary>
	EOF = 9
}

internal enum CodePane : int {
	OriginalCode = 0,
	ConvertedCode = 1
}

internal interface IDialogOutcomeSource {
	DialogOutcome DialogOutcome {
		get;
	}
}

internal enum OptionList : int {
	BypassTypes = 0,
	CPlusToCSharpStructTargets = 1,
	DotNetSourceAssumedNamespaces = 2,
	DotNetSourceIgnoredAssemblies = 3
}
namespace Dorbevo {
	internal enum DebugResultLocation : int {
		SampleLocation = 0,
		TestLocation = 1,
		FileLocation = 2
	}
}
