/*
 * Registers file associations under HKEY_CLASSES_ROOT and then starts the Java application
 * cynotec.jar, which must sit in the same folder as this executable. The extensions .con, .cons,
 * .cynotec and .xml are mapped to the ProgID Cynotec_file only when their keys do not exist yet.
 * The ProgID's open command, however, is written on every run. Most registration steps catch and
 * print their own errors so that the launch still happens. The outer catch retries the launch, and
 * the window is held open with ReadLine only when the jar is missing or the retry fails.
 */
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using Microsoft.Win32;

/// <summary>
/// Registers file associations under HKEY_CLASSES_ROOT on every run, then starts cynotec.jar with
/// javaw.exe, passing at most one file path.
/// </summary>
class CynotecLauncher
{
    [STAThread]
    private static void Main(string[] args)
    {
        // Paths are built from the executable's own folder, not the working directory, so a
        // double-clicked file opened from another folder still finds the jar.
        string curDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        FileInfo fi = new FileInfo(Path.Combine(curDir, "cynotec.jar"));
        try
        {
            if (fi.Exists)
            {
                RegistryKey rk,rk2;
                try
                {
                    // An existing extension key is left untouched, so an association the user
                    // already has is never overwritten. Only missing keys get the ProgID and the
                    // icon.
                    rk = Registry.ClassesRoot.OpenSubKey(".con", true);
                    if (rk == null)
                    {
                        rk = Registry.ClassesRoot.CreateSubKey(".con");
                        // The default value points the extension at the ProgID "Cynotec_file",
                        // whose shell\open\command is written further below.
                        rk.SetValue(null, "Cynotec_file");
                        rk = rk.CreateSubKey("DefaultIcon");
                        // The DefaultIcon value takes the form "path,index". For curDir C:\Tools
                        // this becomes C:\Tools\Cynotec.exe,0, which is the first icon resource of
                        // the executable.
                        rk.SetValue("", Path.Combine(curDir, "Cynotec.exe,0"));
                    }
                }
                catch(Exception ex)
                {
                    Console.WriteLine(ex.Message+" __ con");
                }
                try
                {
                    rk = Registry.ClassesRoot.OpenSubKey(".cons", true);
                    if (rk == null)
                    {
                        rk = Registry.ClassesRoot.CreateSubKey(".cons");
                        rk.SetValue(null, "Cynotec_file");
                        rk = rk.CreateSubKey("DefaultIcon");
                        rk.SetValue("", Path.Combine(curDir, "Cynotec.exe,0"));
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message+" __ cons");
                }
                try
                {
                    rk = Registry.ClassesRoot.OpenSubKey(".cynotec", true);
                    if (rk == null)
                    {
                        rk = Registry.ClassesRoot.CreateSubKey(".cynotec");
                        rk.SetValue(null, "Cynotec_file");
                        rk = rk.CreateSubKey("DefaultIcon");
                        rk.SetValue("", Path.Combine(curDir, "Cynotec.exe,0"));
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message + " __ xml");
                }
                // This block has no try of its own, so an exception here goes to the outer catch.
                // That skips the OpenWithList and Cynotec_file steps but still starts the jar.
                rk = Registry.ClassesRoot.OpenSubKey(".xml", true);
                if (rk == null)
                {
                    rk = Registry.ClassesRoot.CreateSubKey(".xml");
                    rk.SetValue(null, "Cynotec_file");
                    rk = rk.CreateSubKey("DefaultIcon");
                    rk.SetValue("", Path.Combine(curDir, "Cynotec.exe,0"));
                }
                try
                {
                    // rk is either the existing .xml key or, when .xml was just created, its new
                    // DefaultIcon subkey. An entry is added only if OpenWithList already exists
                    // under that key.
                    rk = rk.OpenSubKey("OpenWithList", true);
                    if (rk != null)
                    {
                        rk.CreateSubKey("Cynotec.exe");
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message + " __ OWL");
                }
                try
                {
                    // Whether the ProgID is new or existing, the command value ends up rewritten,
                    // so moving the executable updates the path on the next run.
                    rk2 = Registry.ClassesRoot.OpenSubKey("Cynotec_file", true);
                    if (rk2 == null)
                    {
                        rk2 = Registry.ClassesRoot.CreateSubKey("Cynotec_file");
                        rk2 = rk2.CreateSubKey("shell");
                        rk2 = rk2.CreateSubKey("open");
                        rk2 = rk2.CreateSubKey("command");
                        // For curDir C:\Tools the value is "C:\Tools\Cynotec.exe" "%1". The shell
                        // substitutes the opened file for %1, and that file arrives as the single
                        // argument below.
                        rk2.SetValue(null, "\"" + Path.Combine(curDir, "Cynotec.exe") + "\" \"%1\"");
                    }
                    else
                    {
                        RegistryKey sub = rk2.OpenSubKey("shell", true);
                        if (sub == null)
                        {
                            sub = rk2.CreateSubKey("shell");
                        }
                        rk2 = sub;
                        sub = rk2.OpenSubKey("open", true);
                        if (sub == null)
                        {
                            sub = rk2.CreateSubKey("open");
                        }
                        rk2 = sub;
                        sub = rk2.OpenSubKey("command", true);
                        if (sub == null)
                        {
                            sub = rk2.CreateSubKey("command");
                        }
                        rk2 = sub;
                        rk2.SetValue(null, "\"" + Path.Combine(curDir, "Cynotec.exe") + "\" \"%1\"");
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message + " __ Cynotec_File");
                }

                string arg = "";
                // Only exactly one argument is forwarded. With zero arguments, or with two or
                // more, the jar starts without a file.
                if (args.Length == 1)
                {
                    arg = args[0];
                }
                
                if (arg.Length > 0)
                {
                    string tx = "";
                    // Since this branch needs exactly one argument, the loop prints a single line,
                    // for example "0: C:\data\a.con".
                    for (int i = 0; i < args.Length; i++)
                    {
                        tx = tx + i + ": " + args[i] + "\n";
                    }
                    Console.WriteLine(tx);
                    // Embedded double quotes are backslash-escaped before the path is quoted, so
                    // a"b is passed as "a\"b".
                    Process.Start("javaw.exe", "-jar \"" + Path.Combine(curDir, "cynotec.jar") + "\" \"" + arg.Replace("\"", "\\\"") + "\"");
                }
                else
                {
                    Process.Start("javaw.exe", "-jar \"" + Path.Combine(curDir, "cynotec.jar") + "\"");
                    Console.WriteLine("javaw.exe -jar \"" + Path.Combine(curDir, "cynotec.jar") + "\"");
                }
            }
            else
            {
                // The messages show the expected jar path, say that the executable must be in the
                // jar's folder, and wait for Enter so the console does not close immediately.
                Console.WriteLine("Verzeichnis:");
                Console.WriteLine(fi.FullName);
                Console.WriteLine("Die Cynotec.exe muss im Ausführungsverzeichnis der Cynotec.jar liegen!");
                Console.WriteLine("Drücken Sie die Eingabetaste um das Fenster zu schliessen");
                Console.ReadLine();
            }
        }
        catch (Exception ex)
        {
            // This is reached when .xml registration throws, or when a launch inside the try
            // throws. In both cases the launch below is attempted again with the same argument
            // rules.
            Console.WriteLine(ex.Message);
            try
            {
                string arg = "";
                if (args.Length == 1)
                {
                    arg = args[0];
                }

                if (arg.Length > 0)
                {
                    string tx = "";
                    for (int i = 0; i < args.Length; i++)
                    {
                        tx = tx + i + ": " + args[i] + "\n";
                    }
                    Console.WriteLine(tx);
                    Process.Start("javaw.exe", "-jar \"" + Path.Combine(curDir, "cynotec.jar") + "\" \"" + arg.Replace("\"", "\\\"") + "\"");
                }
                else
                {
                    Process.Start("javaw.exe", "-jar \"" + Path.Combine(curDir, "cynotec.jar") + "\"");
                }
            }
            catch (Exception ex2)
            {
                // When the second launch attempt also fails, the error is shown and the window
                // waits for Enter.
                Console.WriteLine(ex2.Message);
                Console.WriteLine("Die Cynotec.exe muss im Ausführungsverzeichnis der Cynotec.jar liegen!");
                Console.WriteLine("Drücken Sie die Eingabetaste um das Fenster zu schliessen");
                Console.ReadLine();
            }
        }
    }
}
