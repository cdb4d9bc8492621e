/*
 * Turns key:value command-line tokens into a method name, string arguments, a cache file path and
 * an environment, choosing the field by the token's first letter in any case. The constructor does
 * all the work. Callers must check Parsed first, because it stays false when no usable method
 * token appears or the environment value fails to parse.
 */
using System;
using System.Collections.Generic;
using static AGS.CommonLib.AGSEnvironment;

namespace AGSRunner
{
    class ArgsParser
    {
        public string Method { get; set; }
        public object[] Args { get; set; }
        public string CacheFilePath { get; set; }
        public AGS.CommonLib.AGSEnvironment Environment { get; set; }
        internal bool Parsed { get; set; }

        internal ArgsParser(IEnumerable<string> args)
        {
            var parsedArgs = new List<string>();
            foreach (var arg in args)
            {
                // An empty token has no first character and is ignored like any unknown token.
                if (string.IsNullOrEmpty(arg))
                    continue;
                // Only the first character matters, so "m:Run" and "method:Run" both set the
                // method, and tokens starting with other letters are skipped.
                switch (arg.ToLower()[0])
                {
                    case 'm':
                        string method = SplitArg(arg);
                        // A method token with no colon or a blank value ends parsing, leaving
                        // Parsed false, while a later valid one overwrites an earlier one.
                        if (CheckMethodName(method))
                            continue;
                        else
                            return;

                    case 'a':
                        parsedArgs.Add(SplitArg(arg));
                        continue;

                    case 'c':
                        CacheFilePath = SplitArg(arg);
                        continue;

                    case 'e':
                        // Matching ignores case, and an unparseable value ends parsing with Parsed
                        // false.
                        if (Enum.TryParse(SplitArg(arg), true, out AGS.CommonLib.AGSEnvironment environment))
                        {
                            Environment = environment;
                            continue;
                        }
                        else
                        {
                            Parsed = false;
                            return;
                        }

                    default:
                        continue;
                }
            }

            if (Method == null) return;

            parsedArgs.RemoveAll(string.IsNullOrWhiteSpace);
            Args = parsedArgs.ToArray();
            Parsed = true;
        }

        private bool CheckMethodName(string methodName)
        {
            if (string.IsNullOrWhiteSpace(methodName))
            {
                return false;
            }
            else
            {
                Method = methodName;
                return true;
            }
        }

        private static string SplitArg(string s)
        {
            // Splits only at the first colon, so "a:x:y" gives "x:y", while a token without a
            // colon gives null, which the constructor later drops from Args.
            return s.Contains(":") ? s.Split(new char[] { ':' }, 2)[1] : null;
        }
    }
}
