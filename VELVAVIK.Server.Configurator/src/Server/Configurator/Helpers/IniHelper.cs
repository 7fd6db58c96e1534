namespace VELVAVIK.Server.Configurator.Helpers;

using System.Runtime.InteropServices;

public static class IniHelper
{
    private const int MAX_VALUE_LENGTH = 32767;

    /// <summary>
    /// Reads a value from a Windows INI file the way Windows does, so quotes around it are removed
    /// and ANSI and Unicode files are both read. A missing file, section or key gives "".
    /// </summary>
    public static string GetValue(string iniFilePath, string section, string key)
    {
        char[] buffer = new char[MAX_VALUE_LENGTH];
        uint length = GetPrivateProfileString(section, key, string.Empty, buffer, (uint)buffer.Length, iniFilePath);
        return new string(buffer, 0, (int)length);
    }

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
    private static extern uint GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault,
        [Out] char[] lpReturnedString, uint nSize, string lpFileName);
}
