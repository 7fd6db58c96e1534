/*
 * Applies command-line arguments of the form name=value to engine variables, but only to variables
 * that already exist under the OVERRIDABLE_ prefix.
 */
using System;
using System.Security;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    internal class OverridableVariableService
    {
        private const string OVERRIDABLE_VARIABLE_PREFIX = "OVERRIDABLE_";
        private const char NAME_VALUE_SPLITTER = '=';

        private readonly BurnContext _context;

        internal OverridableVariableService(BurnContext context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }

        internal void SetVariableValues(string[] commandLineArgs)
        {
            // Created per call on the same context, so its writes land in the same engine.
            BurnVariableService variableManager = new BurnVariableService(_context);

            foreach (string argument in commandLineArgs)
            {
                // Split the command-line parameter into name value pairs.
                string[] nameValue = argument.Split(new [] {NAME_VALUE_SPLITTER}, 2);

                // Splitting into at most two parts keeps any later '=' in the value: "path=a=b"
                // gives name "path" and value "a=b". Arguments without '=' are skipped.
                if (nameValue.Length == 2)
                {
                    // Upper-casing the argument's name means "installdir" and "INSTALLDIR" both
                    // target OVERRIDABLE_INSTALLDIR.
                    string name = OVERRIDABLE_VARIABLE_PREFIX + nameValue[0].ToUpper();
                    object value = nameValue[1];

                    // Unknown names are ignored, and the object overload converts the text to the
                    // existing variable's type.
                    if (variableManager.Exists(name))
                    {
                        variableManager.SetValue(name, value);
                    }
                }
            }
        }
    }
}
