/*
 * Turns a list of key/operator/value filters into predicates and tests a metadata list against all
 * of them, so an item is included only when every filter passes. A key missing from the metadata
 * is tested with null. A null value fails every operator except Equal against a null filter value
 * and NotEqual against a non-null one.
 */
using Quanedex.ApplicationManagement.Ipc;
using System;
using System.Collections.Generic;

namespace Quanedex.ApplicationManagement.Verctl
{
    public class MetadataFilter
    {
        private delegate bool FilterFunc(string value);

        /// <summary>
        /// Pairs a metadata key with the predicate applied to that key's value.
        /// </summary>
        private struct Filter
        {
            public readonly string Key;
            public readonly FilterFunc Func;

            public Filter(string key, FilterFunc func)
            {
                Key = key;
                Func = func;
            }
        }

        private readonly List<Filter> _filters = new List<Filter>();

        public MetadataFilter(List<ValueFilterType> filters)
        {
            if (filters != null)
            {
                foreach (var filter in filters)
                {
                    switch (filter.Operator)
                    {
                        case ValueFilterOperatorType.Equal:
                            // Ordinal string equality. Each lambda captures its own filter,
                            // because foreach declares a fresh variable on every iteration.
                            _filters.Add(new Filter(filter.Key, val => val == filter.Value));
                            break;
                        case ValueFilterOperatorType.NotEqual:
                            _filters.Add(new Filter(filter.Key, val => val != filter.Value));
                            break;
                        case ValueFilterOperatorType.GreaterThan:
                            // Numeric operators parse both sides with decimal.TryParse in the
                            // current culture, so "10" > "9" passes even though "10" sorts first
                            // as text. A value such as "abc" fails both GreaterThan and
                            // LessThanOrEqual.
                            _filters.Add(new Filter(filter.Key, val => DecimalCompare(val, filter.Value, (x, y) => x > y)));
                            break;
                        case ValueFilterOperatorType.GreaterThanOrEqual:
                            _filters.Add(new Filter(filter.Key, val => DecimalCompare(val, filter.Value, (x, y) => x >= y)));
                            break;
                        case ValueFilterOperatorType.LessThan:
                            _filters.Add(new Filter(filter.Key, val => DecimalCompare(val, filter.Value, (x, y) => x < y)));
                            break;
                        case ValueFilterOperatorType.LessThanOrEqual:
                            _filters.Add(new Filter(filter.Key, val => DecimalCompare(val, filter.Value, (x, y) => x <= y)));
                            break;
                        case ValueFilterOperatorType.Contains:
                            // Substring test, ordinal and case-sensitive; it is false when either
                            // side is null.
                            _filters.Add(new Filter(filter.Key, val => val != null && filter.Value != null && val.Contains(filter.Value)));
                            break;
                        default:
                            // An unknown operator fails when the filter is constructed, not when
                            // it is applied.
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }
        }

        public bool Includes(List<MetadataType> metadata)
        {
            // With no filters everything is included, even null metadata.
            if (_filters.Count == 0)
                return true;

            var dict = new Dictionary<string, string>();
            if (metadata != null)
            {
                // If a key appears more than once, the last value wins.
                foreach (var m in metadata)
                    dict[m.Key] = m.Value;
            }

            foreach (var filter in _filters)
            {
                if (!dict.TryGetValue(filter.Key, out string val))
                    val = null;
                // Evaluation stops at the first failing filter.
                if (!filter.Func(val))
                    return false;
            }

            return true;
        }

        private static bool DecimalCompare(string val1, string val2, Func<decimal, decimal, bool> comparer)
        {
            if (val1 == null || val2 == null || !decimal.TryParse(val1, out var x) || !decimal.TryParse(val2, out var y))
                return false;
            return comparer(x, y);
        }
    }
}
