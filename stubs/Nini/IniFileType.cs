// Stand-in for Nini.Ini.IniFileType (Nini INI library, not served). Only the Windows style is
// implemented: "[section]", "key=value" (the whole rest of the line is the value), ';' comments.
namespace Nini.Ini
{
    public enum IniFileType
    {
        WindowsStyle,
    }
}
