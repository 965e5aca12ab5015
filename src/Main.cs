/*
 * Switches the current user's Windows proxy on or off from the command line. Main parses flags
 * into locals, validates them, then writes ProxyEnable and ProxyServer under the user's Internet
 * Settings registry key. Only after a successful write does it optionally call
 * InternetSettings.Refresh so WinINet picks up the new values. Every error path prints a message
 * and returns before any refresh.
 */
using System;
using Microsoft.Win32;
using System.Runtime.InteropServices;

class Program
{
    static void Main(string[] args)
    {
        // With no arguments, or --help anywhere in the list, help is shown and the program waits
        // for Enter, never touching the registry.
        if (args.Length == 0 || Array.Exists(args, a => a == "--help"))
        {
            PrintHelp();
            Console.ReadLine();
            return;
        }
        string proxy = null;
        bool start = false;
        bool stop = false;
        bool refresh = false;

        // -------------------------
        // Arg parsing
        // -------------------------
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--proxy":
                    // A trailing --proxy with no value is skipped, leaving proxy null so --start
                    // later fails; a repeated --proxy keeps the last value.
                    if (i + 1 < args.Length)
                        proxy = args[++i];
                    break;

                case "--start":
                    start = true;
                    break;

                case "--stop":
                    stop = true;
                    break;

                case "--refresh":
                    refresh = true;
                    break;
                
                case "--help":
                    PrintHelp();
                    return;

                // Any unrecognised token aborts the run before the registry is opened.
                default:
                    Console.WriteLine("Unknown argument: " + args[i]);
                    PrintHelp();
                    return;
            }
        }

        // -------------------------
        // Validation
        // -------------------------
        if (start && stop)
        {
            Console.WriteLine("Error: --start and --stop cannot be used together.");
            return;
        }

        // -------------------------
        // Registry write
        // -------------------------
        using var key = Registry.CurrentUser.OpenSubKey(
            @"Software\Microsoft\Windows\CurrentVersion\Internet Settings",
            true);

        // OpenSubKey returns null if the key is absent; the using declaration disposes the key
        // when Main returns.
        if (key == null)
        {
            Console.WriteLine("Registry key not found.");
            return;
        }

        if (start)
        {
            if (string.IsNullOrWhiteSpace(proxy))
            {
                Console.WriteLine("Error: missing --proxy <ip:port>");
                return;
            }

            key.SetValue("ProxyEnable", 1, RegistryValueKind.DWord);
            key.SetValue("ProxyServer", proxy, RegistryValueKind.String);

            Console.WriteLine("Proxy enabled: " + proxy);
        }
        else if (stop)
        {
            // Only the enable flag is cleared; the stored ProxyServer string is left as it was.
            key.SetValue("ProxyEnable", 0, RegistryValueKind.DWord);
            Console.WriteLine("Proxy disabled.");
        }
        else
        {
            // Reached when only --refresh or --proxy is given.
            Console.WriteLine("Error: use --start or --stop");
            PrintHelp();
            return;
        }

        // -------------------------
        // Optional refresh (for instant effect)
        // -------------------------
        if (refresh)
        {
            InternetSettings.Refresh();
            Console.WriteLine("Settings refreshed.");
        }
    }

    static void PrintHelp()
    {
        Console.WriteLine("\r\nmrhyde.exe - Windows Proxy Controller written by sample-author\r\n\r\nUSAGE:\r\n  mrhyde.exe --start --proxy <ip:port> [--refresh]\r\n  mrhyde.exe --stop [--refresh]\r\n  mrhyde.exe --help\r\n\r\nOPTIONS:\r\n  --start        Enable system proxy\r\n  --stop         Disable system proxy\r\n  --proxy        Proxy server (required with --start)\r\n  --refresh      Refresh Windows network settings immediately\r\n  --help         Show this help message\r\n\r\nPress ENTER to exit...\r\n\r\nhint: https://spys.one/en/free-proxy-list/\r\n");
    }
}


internal static class InternetSettings
{
    [DllImport("wininet.dll", SetLastError = true)]
    static extern bool InternetSetOption(IntPtr hInternet, int dwOption, IntPtr lpBuffer, int dwBufferLength);

    const int INTERNET_OPTION_SETTINGS_CHANGED = 39;
    const int INTERNET_OPTION_REFRESH = 37;

    /// <summary>
    /// Both calls pass a null handle; settings-changed goes first, then refresh, and their results
    /// are ignored.
    /// </summary>
    public static void Refresh()
    {
        InternetSetOption(IntPtr.Zero, INTERNET_OPTION_SETTINGS_CHANGED, IntPtr.Zero, 0);
        InternetSetOption(IntPtr.Zero, INTERNET_OPTION_REFRESH, IntPtr.Zero, 0);
    }
}
