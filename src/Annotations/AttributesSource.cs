using System;

namespace ProgramRelayFBD.Annotations {
	/// <summary>
	/// Indicates that the value of the marked element could be <c>null</c> sometimes,
	/// so the check for <c>null</c> is necessary before its usage.
	/// </summary>
	[AttributeUsage (
		AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Delegate,
		AllowMultiple = false)]
	public sealed class CanBeNullAttribute : Attribute { }

	/// <summary>
	/// Indicates that the value of the marked element could never be <c>null</c>.
	/// </summary>
	[AttributeUsage (
		AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Delegate,
		AllowMultiple = false)]
	public sealed class NotNullAttribute : Attribute { }

	/// <summary>
	/// Indicates that the marked parameter is a message template where placeholders are to be replaced by the following arguments
	/// in the order in which they appear.
	/// </summary>
	/// <example>
	/// <code>
	/// [StringFormatMethod("message")]
	/// void ShowError(string message, params object[] args) { /* do something */ }
	///
	/// void Foo() {
	///   ShowError("Failed: {0}"); // Warning: Non-existing argument in format string
	/// }
	/// </code>
	/// </example>
	[AttributeUsage (
		AttributeTargets.Constructor | AttributeTargets.Method,
		AllowMultiple = false)]
	public sealed class StringFormatMethodAttribute : Attribute {
		/// <summary>
		/// Specifies which parameter of an annotated method should be treated as format-string.
		/// </summary>
		public StringFormatMethodAttribute (string formatParameterName) { FormatParameterName = formatParameterName; }

		/// <summary>
		/// Holds the parameter name as written in the attribute, so renaming the annotated method's
		/// format parameter without updating this string silently breaks the link.
		/// </summary>
		public string FormatParameterName { get; private set; }
	}

	/// <summary>
	/// Invoker parameter of the attributed method.
	/// </summary>
	/// <example><code>
	/// [PublicAPI]
	/// public static void NotifyChanged(object owner, [InvokerParameterName] string propertyName);
	///
	/// private string _name;
	///
	/// public string Name {
	///     get { return _name; }
	///     set { _name = value; NotifyChanged(this, nameof(Name)); }
	/// }
	/// </code></example>
	[AttributeUsage (AttributeTargets.Parameter, AllowMultiple = false)]
	public sealed class InvokerParameterNameAttribute : Attribute { }

	/// <summary>
	/// It's expected that attributed method will peform PropertyChanged invocation on passed object-sender.<br />
	/// That allows Resharper to take into account side-effects of the attributed method in when performing other checks.
	/// </summary>
	/// <example><code>
	/// [NotifyPropertyChangedInvocator]
	/// void NotifyPropertyChange(string propertyName) { /* not provided */ }
	/// 
	/// [NotifyPropertyChangedInvocator("propertyName")]
	/// void AnotherNotifyPropertyChange(string propertyName) { /* not provided */ }
	/// </code></example>
	[AttributeUsage (AttributeTargets.Method, AllowMultiple = false)]
	public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute {
		/// <summary>
		/// Chains to the string constructor with null, so a parameterless use leaves ParameterName
		/// null rather than empty; readers of the attribute must treat null as "no parameter
		/// named".
		/// </summary>
		public NotifyPropertyChangedInvocatorAttribute ()
			: this (null)
		{ }

		public NotifyPropertyChangedInvocatorAttribute (string parameterName) { ParameterName = parameterName; }

		/// <summary>
		/// Null when the parameterless constructor was used.
		/// </summary>
		public string ParameterName { get; private set; }
	}

	/// <summary>
	/// Describes dependency between method input and output.
	/// </summary>
	/// <syntax>
	/// Function definition table syntax:
	/// 
	/// FDT      ::= FDTRow [;FDTRow]*
	/// FDTRow   ::= Input =&gt; Output | Output &lt;= Input
	/// Input    ::= ParameterName: Value [, Input]*
	/// Output   ::= [ParameterName: Value]* {halt|stop|void|nothing|Value}
	/// Value    ::= true | false | null | notnull | canbenull
	/// 
	/// If method has single input parameter, it's name could be omitted. <br />
	/// Using <code>halt</code> (or <code>void</code>/<code>nothing</code>, which is the same) for method output means that the methos doesn't return normally. <br />
	/// <code>canbenull</code> annotation is only applicable for output parameters.<br />
	/// You can use multiple [ContractAnnotation] for each FDT row, or use single attribute with rows separated by semicolon. <br />
	/// </syntax>
	[AttributeUsage (AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContractAnnotationAttribute : Attribute {
		/// <summary>
		/// Chains to the two-argument constructor with forceFullStates false, so an annotation
		/// given only a contract string always reports ForceFullStates as false.
		/// </summary>
		public ContractAnnotationAttribute ([NotNull] string contract)
			: this (contract, false)
		{ }

		/// <summary>
		/// The contract string is stored exactly as given, with no parsing or validation here; a
		/// malformed row in the function definition table is only discovered by whatever tool reads
		/// the attribute.
		/// </summary>
		public ContractAnnotationAttribute ([NotNull] string contract, bool forceFullStates) {
			Contract       = contract;
			ForceFullStates = forceFullStates;
		}

		/// <summary>
		/// Rows may be joined by semicolons in one attribute or split across several, since
		/// AllowMultiple is true.
		/// </summary>
		public string Contract { get; private set; }

		public bool ForceFullStates { get; private set; }
	}

	/// <summary>
	/// Indicates that marked element should be localized or should not be.
	/// </summary>
	[AttributeUsage (AttributeTargets.All, AllowMultiple = false)]
	public sealed class LocalizationRequiredAttribute : Attribute {
		/// <summary>
		/// A bare [LocalizationRequired] means localization is required, because this chains with
		/// true.
		/// </summary>
		public LocalizationRequiredAttribute () : this (true) { }

		/// <summary>
		/// Passing false marks the element as explicitly not needing localization, which differs
		/// from leaving the attribute off.
		/// </summary>
		public LocalizationRequiredAttribute (bool required) { Required = required; }

		public bool Required { get; private set; }
	}

	/// <summary>
	/// Indicates that the value of the marked type (or its derivatives)
	/// cannot be compared using '==' or '!=' operators and <c>Equals()</c>
	/// should be used instead. However, using '==' or '!=' for comparison
	/// with <c>null</c> is always permitted.
	/// </summary>
	/// <example><code>
	/// [CannotApplyEqualityOperator]
	/// class NoEquality { }
	/// 
	/// class UsesNoEquality {
	///     void Test() {
	///         var ca1 = new NoEquality();
	///         var ca2 = new NoEquality();
	///         if (ca1 != null) { // OK
	///             bool condition = ca1 == ca2; // Warning
	///         }
	///     }
	/// }
	/// </code></example>
	[AttributeUsage (
		AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface,
		AllowMultiple = false)]
	public sealed class CannotApplyEqualityOperatorAttribute : Attribute { }

	/// <summary>
	/// When applied to target attribute, specifies a requirement for any type marked
	/// with the target attribute to implement or inherit specific type or types.
	/// </summary>
	/// <example><code>
	/// [BaseTypeRequired(typeof(IComponent))] // Specify requirement
	/// public class ComponentAttribute : Attribute { }
	/// 
	/// [Component] // ComponentAttribute requires implementing IComponent interface
	/// public class MyComponent : IComponent { }
	/// </code></example>
	[AttributeUsage (AttributeTargets.Class, AllowMultiple = true)]
	[BaseTypeRequired (typeof (Attribute))]
	public sealed class BaseTypeRequiredAttribute : Attribute {
		/// <summary>
		/// The type is stored without a null check even though the parameter is annotated NotNull,
		/// so the BaseType NotNull promise holds only if callers keep to it.
		/// </summary>
		public BaseTypeRequiredAttribute ([NotNull] Type baseType) { BaseType = baseType; }

		[NotNull]
		public Type BaseType { get; private set; }
	}

	/// <summary>
	/// Indicates that the marked symbol is used implicitly (e.g. via reflection, in external library),
	/// so this symbol will not be marked as unused (as well as by other usage inspections).
	/// </summary>
	[AttributeUsage (AttributeTargets.All, AllowMultiple = false)]
	public sealed class UsedImplicitlyAttribute : Attribute {
		/// <summary>
		/// Uses the Default member of both flag enums, so a bare [UsedImplicitly] and one given
		/// both Default values describe the same kind of use.
		/// </summary>
		public UsedImplicitlyAttribute ()
			: this (ImplicitUseKindFlags.Default, ImplicitUseTargetFlags.Default)
		{ }

		/// <summary>
		/// Only the kind of use is chosen by the caller; the target flags fall back to their
		/// Default member.
		/// </summary>
		public UsedImplicitlyAttribute (ImplicitUseKindFlags useKindFlags)
			: this (useKindFlags, ImplicitUseTargetFlags.Default)
		{ }

		/// <summary>
		/// Only the target flags are chosen by the caller; the kind of use falls back to its
		/// Default member.
		/// </summary>
		public UsedImplicitlyAttribute (ImplicitUseTargetFlags targetFlags)
			: this (ImplicitUseKindFlags.Default, targetFlags)
		{ }

		/// <summary>
		/// All three shorter constructors funnel into this one, so it is the only place both flag
		/// properties are assigned.
		/// </summary>
		public UsedImplicitlyAttribute (ImplicitUseKindFlags useKindFlags, ImplicitUseTargetFlags targetFlags) {
			UseKindFlags   = useKindFlags;
			TargetFlags     = targetFlags;
		}

		/// <summary>
		/// Set once in the constructor; the private setter keeps it fixed after the attribute is
		/// built.
		/// </summary>
		public ImplicitUseKindFlags UseKindFlags { get; private set; }

		/// <summary>Gets value indicating what is meant to be used</summary>
		public ImplicitUseTargetFlags TargetFlags { get; private set; }
	}
}
