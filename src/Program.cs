/*
 * Starts the game as a separate Java process from a Windows Forms entry point. Main runs fixed
 * steps in order: it finds the work directory, makes sure the game jar exists there, builds a
 * class path relative to that directory, picks a javaw executable, then quotes the user's
 * arguments and launches. The jar and library entries are relative paths, so they only resolve
 * because the process starts in the work directory. Any exception from any step ends in one error
 * dialog instead of a crash.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;

internal static class Program {
    private const string EmbeddedJarName = "Client_LangLaLau.jar";
    private const string MainClassName = "com.weltevel.langlalau.DesktopLauncher";

    [STAThread]
    private static void Main(string[] args) {
        try {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string workDir = ResolveWorkDirectory(baseDir);
            string jarPath = EnsureJarAvailable(workDir);
            string classPath = BuildClassPath(workDir, jarPath);
            string javaExe = FindJavaw(workDir);
            string javaArgs = BuildForwardedArgs(args);
            string cmdLine = "-Dfile.encoding=UTF-8 -Xms256m -Xmx1024m -cp \"" + classPath + "\" " + MainClassName + javaArgs;

            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = javaExe;
            psi.Arguments = cmdLine;
            psi.WorkingDirectory = workDir;
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            // The launcher does not wait for the game, so Main returns right after starting it.
            Process.Start(psi);
        } catch (Exception ex) {
            MessageBox.Show("Loi khoi dong Lang La PC:\n" + ex.Message, "Lang La PC - Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private static string ResolveWorkDirectory(string baseDir) {
        string full = Path.GetFullPath(baseDir);
        if (Directory.Exists(Path.Combine(full, "resource"))) {
            return full;
        }
        // BaseDirectory ends with a separator, and without trimming it GetParent would return the
        // same folder instead of its parent.
        DirectoryInfo parent = Directory.GetParent(full.TrimEnd(new [] { '\\', '/' }));
        if (parent != null && Directory.Exists(Path.Combine(parent.FullName, "resource"))) {
            return parent.FullName;
        }
        // When neither folder has a resource subfolder, the base directory is used anyway.
        return full;
    }

    /// <summary>
    /// A jar already on disk wins, checked first in the work directory and then in dist. The
    /// embedded resource is written out only when both are missing.
    /// </summary>
    private static string EnsureJarAvailable(string workDir) {
        string jarFile = Path.Combine(workDir, EmbeddedJarName);
        if (File.Exists(jarFile)) {
            return EmbeddedJarName;
        }
        string jarInDist = Path.Combine(workDir, "dist", EmbeddedJarName);
        if (File.Exists(jarInDist)) {
            return "dist/" + EmbeddedJarName;
        }
        Assembly asm = Assembly.GetExecutingAssembly();
        using (Stream input = asm.GetManifestResourceStream(EmbeddedJarName))
        {
            if (input == null) {
                throw new FileNotFoundException("Khong tim thay " + EmbeddedJarName);
            }
            using (FileStream fs = new FileStream(jarFile, FileMode.Create, FileAccess.Write, FileShare.None)) {
                input.CopyTo(fs);
            }
        }
        return EmbeddedJarName;
    }

    private static string BuildClassPath(string workDir, string jarRel) {
        List<string> parts = new List<string>();
        parts.Add(jarRel);
        if (File.Exists(Path.Combine(workDir, "lib", "gdx.jar"))) {
            parts.Add("lib/gdx.jar");
            parts.Add("lib/*");
        }
        if (Directory.Exists(Path.Combine(workDir, "dist", "lib"))) {
            parts.Add("dist/lib/*");
        }
        return string.Join(";", parts.ToArray());
    }

    private static string FindJavaw(string workDir) {
        string bundled = Path.Combine(workDir, "jre", "bin", "javaw.exe");
        if (File.Exists(bundled)) {
            return bundled;
        }
        string javaHome = Environment.GetEnvironmentVariable("JAVA_HOME");
        if (!string.IsNullOrEmpty(javaHome)) {
            string j = Path.Combine(javaHome, "bin", "javaw.exe");
            if (File.Exists(j)) {
                return j;
            }
        }
        // With only the bare name, the executable is found through the PATH search when the
        // process starts.
        return "javaw.exe";
    }

    private static string BuildForwardedArgs(string[] args) {
        if (args == null || args.Length == 0) {
            return string.Empty;
        }
        List<string> parts = new List<string>();
        foreach (string arg in args) {
            // Backslashes before a quote are doubled and the quote is escaped, so a"b becomes
            // "a\"b".
            string escaped = Regex.Replace(arg, @"(\\*)""", @"$1$1\""");
            // Trailing backslashes are doubled so they can't escape the closing quote, so C:\dir\
            // becomes "C:\dir\\".
            escaped = Regex.Replace(escaped, @"(\\+)$", "$1$1");
            parts.Add("\"" + escaped + "\"");
        }
        // The leading space separates these arguments from the main class name that comes before
        // them.
        return " " + string.Join(" ", parts.ToArray());
    }
}
