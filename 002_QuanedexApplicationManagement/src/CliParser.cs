/*
 * Parses a command line into a map from option names to lists of values, where the empty key
 * collects positional arguments. A key given as -x, --name or /name waits in nextKey until the
 * next plain argument becomes its value. If another key replaces it first, the waiting key is
 * stored with a null value to mark a bare flag. Example: -ab x /v gives a=[null], b=[x], v=[null].
 * A lone -- stops option parsing, so later arguments count as plain values.
 */
using System.Collections.Generic;
using System.Linq;

namespace Quanedex.ApplicationManagement
{
    public class CliParser
    {
        /// <summary>
        /// Each key maps to every value given for it, in order; null entries record an occurrence
        /// without a value, which HasFlag sees but GetValues skips.
        /// </summary>
        private readonly Dictionary<string, List<string>> _args = new Dictionary<string, List<string>>();

        public CliParser(IEnumerable<string> argv)
        {
            var queue = new Queue<string>(argv);

            var nextKey = string.Empty;

            // Becomes false after a bare --; from then on, words starting with - or / are stored
            // as values.
            bool continueAsSwitch = true;

            while (queue.Count > 0)
            {
                string arg = queue.Dequeue();

                // Empty arguments are dropped without clearing a waiting key.
                if (arg.Length == 0)
                    continue;

                if (continueAsSwitch && arg[0] == '-')
                {
                    // Schalter
                    if (arg.Length == 1)
                    {
                        // A single dash is treated as a value, not a switch, and goes to the
                        // waiting key or to the positional list.
                        AddArg(nextKey, arg);
                        nextKey = string.Empty;
                        continue;
                    }

                    if (arg[1] == '-')
                    {
                        // Ende der Schalter
                        if (arg.Length == 2)
                        {
                            // A key still waiting is stored as a flag, as at the end.
                            if (nextKey != string.Empty)
                            {
                                AddArg(nextKey, null);
                            }

                            continueAsSwitch = false;
                            nextKey = string.Empty;
                            continue;
                        }

                        if (nextKey != string.Empty)
                        {
                            AddArg(nextKey, null);
                        }

                        nextKey = arg.Substring(2);
                        continue;
                    }
                    else
                    {
                        // Schalterreihe / Kurzargument
                        foreach (var shortArg in arg.Substring(1))
                        {
                            // Each letter of a cluster becomes its own key; all but the last are
                            // stored as bare flags, and the last may take the following value.
                            if (nextKey != string.Empty)
                            {
                                AddArg(nextKey, null);
                            }

                            nextKey = shortArg.ToString();
                        }
                        continue;
                    }
                }
                else if (continueAsSwitch && arg[0] == '/')
                {
                    if (nextKey != string.Empty)
                    {
                        AddArg(nextKey, null);
                    }
                    nextKey = arg.Substring(1);
                    continue;
                }

                // Ohne Schlüssel
                AddArg(nextKey, arg);
                nextKey = string.Empty;
            }

            // A key still waiting at the end has no value and is stored as a flag.
            if (nextKey != string.Empty)
            {
                AddArg(nextKey, null);
            }
        }

        public bool HasFlag(string flag)
        {
            return _args.ContainsKey(flag);
        }

        public IEnumerable<string> GetValues(string key)
        {
            return _args.TryGetValue(key, out var values)
                ? values.Where(x => x != null)
                : Enumerable.Empty<string>();
        }

        public string GetOptionalValue(string key)
        {
            // When a key is given more than once, the last value wins.
            return GetValues(key).LastOrDefault();
        }

        public int? GetOptionalIntValue(string key)
        {
            var value = GetOptionalValue(key);
            // Returns null both when the key is absent and when its value does not parse as an
            // int, for example --count abc.
            return string.IsNullOrEmpty(value) || !int.TryParse(value, out var result) ? (int?)null : result;
        }

        public string GetValue(string key, string defaultValue)
        {
            return GetOptionalValue(key) ?? defaultValue;
        }

        public IEnumerable<string> GetPositionalValues()
        {
            return GetValues(string.Empty);
        }

        private void AddArg(string key, string value)
        {
            if (!_args.TryGetValue(key, out var valueList))
            {
                valueList = new List<string>();
                _args.Add(key, valueList);
            }

            valueList.Add(value);
        }

        public override string ToString()
        {
            return string.Join(", ", EnumerateStringValues());
        }

        private IEnumerable<string> EnumerateStringValues()
        {
            foreach (var arg in GetPositionalValues())
            {
                yield return arg;
            }

            foreach (var kvp in _args)
            {
                // Positionale Argumente schon ausgegeben.
                if (kvp.Key == string.Empty)
                    continue;

                foreach (var value in kvp.Value)
                {
                    // Bare flags print as key=true; positional values were already printed first,
                    // without a key.
                    yield return kvp.Key + "=" + (value ?? "true");
                }
            }
        }
    }
}
