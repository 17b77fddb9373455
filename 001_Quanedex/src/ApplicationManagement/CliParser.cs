/*
 * Parses command-line tokens into a map from key to a list of values, with the empty key holding
 * positional values. "--name" and "/name" start a named key, "-abc" starts one key per character,
 * and the next unprefixed token becomes the pending key's value. A key followed by no value is
 * stored with a null entry, which marks it as a flag. A lone "--" turns off prefix parsing, so all
 * later tokens are positional. The query methods drop the null flag entries.
 */
using System.Collections.Generic;
using System.Linq;

namespace Quanedex.ApplicationManagement
{
    public class CliParser
    {
        private readonly Dictionary<string, List<string>> _args = new();

        public CliParser(IEnumerable<string> argv)
        {
            var queue = new Queue<string>(argv);

            string lastKey = string.Empty;
            bool prefixedArgs = true;

            while (queue.Count > 0)
            {
                string cur = queue.Dequeue();

                // Empty tokens are ignored entirely, not even kept as positional values.
                if (cur.Length == 0) continue;

                if (prefixedArgs && cur[0] == '-')
                {
                    // A lone "-" is a value: it goes to the pending key, or becomes positional if
                    // none is pending.
                    if (cur.Length == 1)
                    {
                        AddArg(lastKey, cur);
                        lastKey = string.Empty;
                        continue;
                    }

                    if (cur[1] == '-')
                    {
                        if (cur.Length == 2)
                        {
                            // "--" flushes a pending key as a flag before prefix parsing stops.
                            if (lastKey != string.Empty) AddArg(lastKey, null);
                            prefixedArgs = false;
                            lastKey = string.Empty;
                            continue;
                        }

                        // Starting a new key turns the previous pending key into a flag.
                        if (lastKey != string.Empty) AddArg(lastKey, null);

                        lastKey = cur.Substring(2);
                    }
                    else
                    {
                        // Each character becomes a key, and only the last one can take the
                        // following value: "-abc x" gives flags a and b and c=x.
                        string chars = cur.Substring(1);
                        foreach (char c in chars)
                        {
                            if (lastKey != string.Empty) AddArg(lastKey, null);
                            lastKey = c.ToString();
                        }
                    }
                }
                else if (prefixedArgs && cur[0] == '/')
                {
                    if (lastKey != string.Empty) AddArg(lastKey, null);

                    lastKey = cur.Substring(1);
                }
                else
                {
                    // The key is cleared after receiving one value, so "--x a b" gives x=a and a
                    // positional b.
                    AddArg(lastKey, cur);
                    lastKey = string.Empty;
                }
            }

            // A key left pending at the end becomes a flag.
            if (lastKey != string.Empty) AddArg(lastKey, null);
        }

        /// <summary>
        /// True for any key seen, with or without a value.
        /// </summary>
        public bool HasFlag(string flag) => _args.ContainsKey(flag);

        public IEnumerable<string> GetValues(string key) =>
            !_args.TryGetValue(key, out var value) ? Enumerable.Empty<string>() : value.Where(x => x != null);

        /// <summary>
        /// The last value wins for repeated keys: "--n 1 --n 2" yields "2".
        /// </summary>
        public string GetOptionalValue(string key) => GetValues(key).LastOrDefault();

        public int? GetOptionalIntValue(string key)
        {
            string optionalValue = GetOptionalValue(key);
            // Null both when the key has no value and when the text is not a valid int.
            return !string.IsNullOrEmpty(optionalValue) && int.TryParse(optionalValue, out int intValue) ? intValue : null;
        }

        public string GetValue(string key, string defaultValue) => GetOptionalValue(key) ?? defaultValue;

        public IEnumerable<string> GetPositionalValues() => GetValues(string.Empty);

        private void AddArg(string key, string value)
        {
            if (!_args.TryGetValue(key, out var list))
            {
                list = new();

                _args.Add(key, list);
            }

            list.Add(value);
        }

        public override string ToString() => string.Join(", ", EnumerateStringValues());

        private IEnumerable<string> EnumerateStringValues()
        {
            foreach (string value in GetPositionalValues())
                yield return value;

            foreach (var pair in _args)
            {
                // Positional values are emitted first and skipped here so they are not repeated.
                // Flags print as "key=true".
                if (pair.Key == string.Empty) continue;

                foreach (string value in pair.Value)
                    yield return pair.Key + "=" + (value ?? "true");
            }
        }
    }
}
