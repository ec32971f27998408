// Plays the OLE client that hosts xMercator: Example.exe MAINDIR LOGIN USERBASE DOSSIER, then one call a line of
// standard input, the method's name and its arguments separated by ';' (xDesign;A1;F).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using MercatorOle.net;

/// <summary>
/// Drives an xMercator session from the console. It opens the session with the four command-line
/// arguments, then calls one public method for each line read until standard input ends, and closes
/// the session with Terminate.
/// </summary>
static class Example
{
    static void Main(string[] args)
    {
        var mercator = new xMercator();
        // Prints Initialize's result, followed by LastError in parentheses when one is set.
        Console.WriteLine("Initialize: " + mercator.Initialize(args[0], args[1], args[2], args[3]) + (mercator.LastError == null ? "" : " (" + mercator.LastError + ")"));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] parts = line.Split(';');
            // The method is chosen by its name and its parameter count alone. "xEuro;" splits into
            // two parts, so it looks for a one-parameter xEuro whose argument is the empty string.
            // When two overloads share a name and a count, the first one reflection returns wins.
            MethodInfo method = typeof(xMercator).GetMethods().FirstOrDefault(m => m.Name == parts[0] && m.GetParameters().Length == parts.Length - 1);
            // LastError is saved before the call, so the check after the call prints an error only
            // if this call set or changed it.
            string lastError = mercator.LastError;
            try
            {
                if (method == null)
                    throw new MissingMethodException("No method " + parts[0] + " with " + (parts.Length - 1) + " arguments.");
                // Parameters typed object get the raw text. Every other parameter is converted
                // with the invariant culture, so "12.5" reads as a double whatever the machine's
                // culture. A failed conversion is reported by the catch below.
                object[] values = method.GetParameters().Select((p, i) => p.ParameterType == typeof(object) ? parts[i + 1]
                    : Convert.ChangeType(parts[i + 1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
                object result = method.Invoke(mercator, values);
                Console.WriteLine(line + " => " + Convert.ToString(result ?? "(null)", CultureInfo.InvariantCulture));
            }
            catch (Exception ex)
            {
                // Invoke wraps an exception thrown by the called method in an outer exception, so
                // the inner message is shown when there is one.
                Console.WriteLine(line + " => error: " + (ex.InnerException ?? ex).Message);
            }
            if (mercator.LastError != null && mercator.LastError != lastError)
                Console.WriteLine("   LastError: " + mercator.LastError);
        }
        mercator.Terminate();
    }
}
