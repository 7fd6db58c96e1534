/*
 * Reads and writes installer engine variables by name, routing each call to one of four typed
 * collections (string, secure string, numeric, version) on the engine reached through the shared
 * context. The collection a name already lives in decides its type. The untyped get and set
 * therefore first probe with GetVariableType, then dispatch or convert to match. A name found in
 * none of the collections is treated as absent.
 */
using System;
using System.Security;
using VELVAVIK.Setup.Bootstrapper.Core;

namespace VELVAVIK.Setup.Bootstrapper.Burn
{
    public class BurnVariableService
    {
        /// <summary>
        /// Shared with subclasses; every read and write goes through this context's engine.
        /// </summary>
        protected readonly BurnContext _context;

        internal BurnVariableService(BurnContext context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }

        public object GetValue(BurnBuiltInVariable builtInVariable)
        {
            // The enum member's name is used verbatim as the variable name.
            return GetValue(builtInVariable.ToString());
        }

        public object GetValue(string name)
        {
            // A null type means the name is in none of the four collections, so the method falls
            // through to return null without indexing any collection.
            Type variableType = GetVariableType(name);

            if (variableType == typeof(string))
            {
                return _context.BA.Engine.StringVariables[name];
            }

            if (variableType == typeof(SecureString))
            {
                return _context.BA.Engine.SecureStringVariables[name];
            }

            if (variableType == typeof(long))
            {
                return _context.BA.Engine.NumericVariables[name];
            }

            if (variableType == typeof(Version))
            {
                return _context.BA.Engine.VersionVariables[name];
            }

            return null;
        }

        public void SetValue(string name, string value)
        {
            _context.BA.Engine.StringVariables[name] = value;
        }

        public void SetValue(string name, SecureString value)
        {
            _context.BA.Engine.SecureStringVariables[name] = value;
        }

        public void SetValue(string name, long value)
        {
            _context.BA.Engine.NumericVariables[name] = value;
        }

        public void SetValue(string name, SetupVersion value)
        {
            // Only the wrapped Version is stored, since the engine's version collection holds
            // plain Version values.
            _context.BA.Engine.VersionVariables[name] = value.Version;
        }

        /// <summary>
        /// Converts the value to the type the existing variable already has; if the name is in no
        /// collection nothing is written, so this overload never creates a new variable.
        /// </summary>
        public void SetValue(string name, object value)
        {
            Type variableType = GetVariableType(name);

            if (variableType == typeof(string))
            {
                SetValue(name, value.ToString());
            }
            else if (variableType == typeof(SecureString))
            {
                SetValue(name, value.ToString().ToSecureString());
            }
            else if (variableType == typeof(long))
            {
                // For example, a value of "42" becomes the number 42 through Convert.ToInt64.
                SetValue(name, Convert.ToInt64(value));
            }
            else if (variableType == typeof(Version))
            {
                // The value is parsed from its text form, so "1.2.3" stores version 1.2.3.
                _context.BA.Engine.VersionVariables[name] = new Version(value.ToString());
            }
        }

        public Type GetVariableType(string name)
        {
            // Collections are checked in a fixed order, so if a name sat in several of them, the
            // earliest match here would decide its type for both get and set.
            if (_context.BA.Engine.StringVariables.Contains(name))
            {
                return typeof(string);
            }

            if (_context.BA.Engine.SecureStringVariables.Contains(name))
            {
                return typeof(SecureString);
            }

            if (_context.BA.Engine.NumericVariables.Contains(name))
            {
                return typeof(long);
            }

            if (_context.BA.Engine.VersionVariables.Contains(name))
            {
                return typeof(Version);
            }

            return null;
        }

        public bool Exists(string name)
        {
            return GetVariableType(name) != null;
        }
    }
}
