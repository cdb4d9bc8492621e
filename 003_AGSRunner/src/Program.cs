/*
 * Parses the command line, builds an AGSManager for the chosen environment and calls one of its
 * methods by name through reflection, passing every argument as a string. The method's IntPtr
 * result becomes the process exit code, and any failure gives -1.
 */
using System;
using System.Collections.Generic;
using AGS.Core.AGS;
using AGS.Core.Common;

namespace AGSRunner
{
    class Program
    {
        #region Main method
        internal static int Main(string[] args)
        {
            var parsedArgs = new ArgsParser(args);

            if (!parsedArgs.Parsed)
                return -1;

            var manager = new AGSManager(new AgsConfiguration(parsedArgs.Environment));

            // The cache path is prepended, so it becomes the target method's first string
            // parameter.
            if (!string.IsNullOrWhiteSpace(parsedArgs.CacheFilePath))
                parsedArgs.Args = AddCacheFileToArgs(parsedArgs);
            return Exit(InvokeMethod(manager, parsedArgs.Method, parsedArgs.Args));
        }
        #endregion

        #region Methods

        public static IntPtr InvokeMethod(AGSManager manager, string methodName, object[] args)
        {
            try
            {
                var argTypes = new Type[args.Length];
                for (var i = 0; i < args.Length; i++)
                    argTypes[i] = typeof(string);
                // The lookup needs a public method taking exactly as many strings as there are
                // args. A missing method, a null result, a non-IntPtr result or a thrown exception
                // all give -1.
                var result = (manager.GetType().GetMethod(methodName, argTypes))?.Invoke(manager, args);
                if (result == null)
                    return new IntPtr(-1);
                return (IntPtr)result;
            }
            catch (Exception)
            {
                return new IntPtr(-1);
            }
        }

        private static object[] AddCacheFileToArgs(ArgsParser parsedArgs)
        {
            var newArgs = new List<object> { parsedArgs.CacheFilePath };
            newArgs.AddRange(parsedArgs.Args);
            return newArgs.ToArray();
        }

        private static int Exit(IntPtr result)
        {
            // Ends the process with the result as exit code, and ToInt32 throws in a 64-bit
            // process if the value exceeds the Int32 range.
            Environment.Exit(result.ToInt32());
            return result.ToInt32();
        }

        #endregion
    }
}
