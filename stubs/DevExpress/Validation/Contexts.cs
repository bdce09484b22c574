// Stand-in for the vendor's validation (DevExpress.Persistent.Validation): the contexts a rule is
// checked in, result types and comparison kinds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Persistent.Validation
{
    /// <summary>The names of the built-in contexts.</summary>
    public static class DefaultContexts
    {
        public const string Save = "Save";
        public const string Delete = "Delete";
    }

    public enum ValidationResultType { Error, Warning }

    public enum ValueComparisonType { NotEquals, GreaterThan, GreaterThanOrEqual }

    public enum ValidationState { Valid, Invalid, Skipped }

    /// <summary>The name of a validation context ("Save", "Delete" or a custom one).</summary>
    public sealed class ContextIdentifier : IEquatable<ContextIdentifier>
    {
        public static readonly ContextIdentifier Save = new ContextIdentifier(DefaultContexts.Save);
        public static readonly ContextIdentifier Delete = new ContextIdentifier(DefaultContexts.Delete);

        public ContextIdentifier(string id) { Id = id ?? string.Empty; }
        public string Id { get; }

        public static implicit operator ContextIdentifier(string id) => new ContextIdentifier(id);
        public static implicit operator string(ContextIdentifier context) => context?.Id;

        public bool Equals(ContextIdentifier other) => other != null && string.Equals(Id, other.Id, StringComparison.OrdinalIgnoreCase);
        public override bool Equals(object obj) => Equals(obj as ContextIdentifier);
        public override int GetHashCode() => Id.ToUpperInvariant().GetHashCode();
        public override string ToString() => Id;

        /// <summary>Splits a context list as rules hold it ("Save;Delete").</summary>
        internal static IEnumerable<ContextIdentifier> Split(string contextIDs) =>
            (contextIDs ?? string.Empty).Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(id => new ContextIdentifier(id.Trim()));
    }
}
