/*
 * Checks whether a dotted member path such as "Order.Customer.Name" can be bound, and what type it
 * ends in, without evaluating anything. TryGetMemberType splits the path with ExpressionParser. It
 * binds the first part as a root, searching registered types, named sources, added objects and the
 * batch's object sources in that order. Each later part is then bound as a member of the previous
 * part's type through ObjectAccessor. Members of an ITokenResolver are checked against its listed
 * token names and typed as string. Add, AddType and both Remove overloads change the candidate
 * roots used by later lookups.
 */
using WelmeLio.Core.Text.Scripting.Interfaces;
using WelmeLio.Core.Text.Scripting.Parser;
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Scripting.Resolver
{
    public class TokenUsageValidator
    {
        /// <summary>
        /// Never null after construction; it also resolves string parameters while paths are
        /// parsed.
        /// </summary>
        private readonly TokenResolverBatch _sources;
        /// <summary>
        /// Root names mapped straight to a type, looked up with the dictionary's default
        /// case-sensitive comparison.
        /// </summary>
        private readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
        /// <summary>
        /// Added objects, searched from the end so the most recently added one wins.
        /// </summary>
        private readonly List<Object> _objects = new List<Object>();
        /// <summary>
        /// An accessor is fetched from this collection by type on every member check.
        /// </summary>
        private readonly ObjectAccessorCollection _objectAccessors = new ObjectAccessorCollection();

        public TokenUsageValidator(TokenResolverBatch sources)
        {
            _sources = sources ?? new TokenResolverBatch();
        }

        public void Add(Object source)
        {
            if (source == null)
                return;
            // Removing first means that adding an object again moves it to the end, giving it
            // priority, instead of storing it twice.
            Remove(source);
            _objects.Add(source);
        }

        public void AddType(String name, Type type)
        {
            if (String.IsNullOrEmpty(name) || type == null)
                return;
            // A later call with the same name replaces the earlier type.
            _types[name] = type;
        }

        public void Remove(Object source)
        {
            // The index advances only when nothing was removed, so every entry equal to source is
            // removed, including consecutive ones.
            for (int intIndex = 0; source != null && intIndex < _objects.Count; )
                if (Object.Equals(_objects[intIndex], source))
                    _objects.RemoveAt(intIndex);
                else
                    intIndex++;
        }

        public void Remove(String name)
        {
            if (String.IsNullOrEmpty(name))
                return;
            // Only the type registry is affected; added objects are removed through the object
            // overload.
            _types.Remove(name);
        }

        public bool CanResolve(String name)
        {
            Type memberType;
            return TryGetMemberType(name, out memberType);
        }

        public bool TryGetMemberType(String name, out Type type)
        {
            Object current = null;
            Type currentType = null;
            bool blnStarted = false;
            type = null;
            if (String.IsNullOrEmpty(name))
                return false;

            // For example, "Items[2]" parses into "Items" and then "get_Item" with parameter "2",
            // so an indexer is checked as a get_Item member.
            ExpressionParser parser = new ExpressionParser(_sources);
            foreach (ExpressionParser.Expression expression in parser.ProcessExpression(name))
            {
                Object currentNext;
                Type currentTypeNext;
                // Only the first part is bound as a root; each later part must be a member of the
                // type produced by the part before it.
                if (!blnStarted)
                {
                    if (!TryBindRoot(expression, out currentNext, out currentTypeNext))
                        return false;
                    blnStarted = true;
                }
                else if (!TryBindMember(current, currentType, expression, out currentNext, out currentTypeNext))
                    return false;
                // Only a value bound from a named source is carried forward; member steps leave
                // next null, so later steps bind by type alone.
                current = currentNext;
                currentType = currentTypeNext;
            }
            // A path from which the parser yields no parts is not resolvable.
            if (!blnStarted)
                return false;
            type = currentType;
            return true;
        }

        private bool TryBindRoot(ExpressionParser.Expression expression, out Object current, out Type currentType)
        {
            current = null;
            currentType = null;
            if (expression == null || String.IsNullOrEmpty(expression.MemberName))
                return false;
            // A registered type wins over any source with the same name, and it binds with no
            // value.
            if (_types.TryGetValue(expression.MemberName, out Type type))
            {
                currentType = type;
                return true;
            }
            // A named source with a null value fails here, but the search still falls through to
            // added objects and batch objects.
            if (TryBindNamed(_sources, expression, out current, out currentType))
                return true;
            if (TryBindObjects(_objects, expression, out currentType))
                return true;
            return TryBindBatchObjects(_sources, expression, out current, out currentType);
        }

        /// <summary>
        /// Used for nested batches, which are checked for named and object sources but not for this
        /// validator's types or added objects.
        /// </summary>
        private bool TryBindBatchRoot(TokenResolverBatch batch, ExpressionParser.Expression expression, out Object current, out Type currentType)
        {
            current = null;
            currentType = null;
            if (batch == null)
                return false;
            if (TryBindNamed(batch, expression, out current, out currentType))
                return true;
            return TryBindBatchObjects(batch, expression, out current, out currentType);
        }

        private static bool TryBindNamed(TokenResolverBatch batch, ExpressionParser.Expression expression, out Object current, out Type currentType)
        {
            current = null;
            currentType = null;
            if (batch == null)
                return false;
            // Keys are compared case-sensitively, and the first matching key decides, even when
            // its value is null.
            foreach (KeyValuePair<string, object> namedSource in batch.NamedSources())
            {
                if (String.Equals(namedSource.Key, expression.MemberName, StringComparison.Ordinal))
                {
                    if (namedSource.Value == null)
                        return false;
                    current = namedSource.Value;
                    currentType = namedSource.Value.GetType();
                    return true;
                }
            }
            return false;
        }

        private bool TryBindObjects(List<Object> sources, ExpressionParser.Expression expression, out Type currentType)
        {
            currentType = null;
            if (sources == null)
                return false;
            for (int intIndex = sources.Count - 1; intIndex >= 0; intIndex--)
            {
                Object source = sources[intIndex];
                if (source != null && TryBindObject(source.GetType(), expression, out currentType))
                    return true;
            }
            return false;
        }

        private bool TryBindBatchObjects(TokenResolverBatch batch, ExpressionParser.Expression expression, out Object current, out Type currentType)
        {
            current = null;
            currentType = null;
            if (batch == null)
                return false;
            foreach (object source in batch.ObjectSources())
            {
                // A nested batch is recursed into before the ITokenResolver test, so it is never
                // checked as a resolver itself.
                TokenResolverBatch child = source as TokenResolverBatch;
                ITokenResolver resolver = source as ITokenResolver;
                if (source == null)
                    continue;
                if (child != null)
                {
                    if (TryBindBatchRoot(child, expression, out current, out currentType))
                        return true;
                    continue;
                }
                if (resolver != null)
                {
                    // A resolver that does not list the name is skipped, and the search continues;
                    // one that does list it binds the root as string.
                    if (!OwnsToken(resolver, expression.MemberName))
                        continue;
                    currentType = typeof(string);
                    return true;
                }
                // Any other object binds when its type has a member matching the expression.
                if (TryBindObject(source.GetType(), expression, out currentType))
                    return true;
            }
            return false;
        }

        private bool TryBindMember(Object current, Type currentType, ExpressionParser.Expression expression, out Object next, out Type nextType)
        {
            next = null;
            nextType = null;
            if (expression == null || String.IsNullOrEmpty(expression.MemberName))
                return false;
            // A resolver's members are only its token names, and each of them is typed as string.
            ITokenResolver resolver = current as ITokenResolver;
            if (resolver != null)
            {
                if (!OwnsToken(resolver, expression.MemberName))
                    return false;
                nextType = typeof(string);
                return true;
            }
            if (currentType == null)
                return false;
            return TryBindObject(currentType, expression, out nextType);
        }

        private bool TryBindObject(Type type, ExpressionParser.Expression expression, out Type nextType)
        {
            nextType = null;
            if (type == null)
                return false;
            ObjectAccessor accessor = _objectAccessors[type];
            if (!accessor.HasMember(expression))
                return false;
            nextType = accessor.MemberType(expression);
            // A member that exists but reports no type counts as unresolvable.
            return nextType != null;
        }

        private static bool OwnsToken(ITokenResolver resolver, string name)
        {
            if (resolver == null || String.IsNullOrEmpty(name))
                return false;
            // Each name from ListTokenNames(null) is compared ignoring case, unlike the ordinal
            // match on named-source keys.
            foreach (string tokenName in resolver.ListTokenNames(null))
                if (String.Equals(tokenName, name, StringComparison.OrdinalIgnoreCase))
                    return true;
            return false;
        }
    }
}
