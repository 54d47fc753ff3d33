/*
 * Immutable bundle of what TypeLookup knows when it asks an ITypeResolver to choose a type.
 */
using System;

namespace WelmeLio.Core.Text.SerialObject.Shared.Model
{
    public class TypeResolveArgs
    {
        private readonly string _name;
        private readonly Type _expected;
        private readonly bool _ambiguous;
        private readonly Type[] _candidates;

        public TypeResolveArgs(string name, Type expected, bool ambiguous, Type[] candidates)
        {
            // A null name or candidate list becomes an empty string or empty array, so a resolver
            // can read Name and Candidates without null checks.
            _name = name ?? string.Empty;
            _expected = expected;
            _ambiguous = ambiguous;
            _candidates = candidates ?? new Type[0];
        }

        public string Name { get { return _name; } }
        public Type Expected { get { return _expected; } }
        public bool Ambiguous { get { return _ambiguous; } }
        public Type[] Candidates { get { return _candidates; } }
    }
}
