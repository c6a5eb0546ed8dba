using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;

namespace ValsaVex.Tests
{
    /// <summary>
    /// Where the e-mails of the run land: the SMTP stand-in (stubs/SmtpCatcher) started once on a free
    /// loopback port, its messages in $VALSAVEX_MAIL_DIR (or a temp folder); mailSettings.config beside
    /// the test assembly's config names the port, as start.sh does for the site (Mono's SmtpClient
    /// ignores a pickup folder). Mono's RefreshSection does not read a changed configSource file again,
    /// so the settings are loaded through a fresh client configuration system.
    /// </summary>
    public static class Mail
    {
        private static readonly object gate = new object();
        private static string dir;

        public static string Dir
        {
            get { EnsureStarted(); return dir; }
        }

        public static void EnsureStarted()
        {
            lock (gate)
            {
                if (dir != null) return;
                string folder = Environment.GetEnvironmentVariable("VALSAVEX_MAIL_DIR");
                if (string.IsNullOrEmpty(folder)) folder = Path.Combine(Path.GetTempPath(), "tests-mail-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);

                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();

                string script = Path.Combine(Database.RepoRoot, "stubs", "SmtpCatcher", "smtp_catcher.py");
                var process = Process.Start(new ProcessStartInfo("python3", string.Format("\"{0}\" {1} \"{2}\"", script, port, folder))
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true
                });
                AppDomain.CurrentDomain.DomainUnload += (s, e) => { try { process.Kill(); } catch { } };
                AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { process.Kill(); } catch { } };
                process.StandardOutput.ReadLine(); // the start line: listening

                string config = Path.Combine(Path.GetDirectoryName(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile), "mailSettings.config");
                File.WriteAllText(config, string.Format("<smtp deliveryMethod=\"Network\"><network host=\"127.0.0.1\" port=\"{0}\" /></smtp>", port));
                var field = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
                var client = typeof(ConfigurationManager).Assembly.GetType("System.Configuration.ClientConfigurationSystem");
                if (field != null && client != null) field.SetValue(null, Activator.CreateInstance(client, true));
                ConfigurationManager.RefreshSection("system.net/mailSettings/smtp");
                dir = folder;
            }
        }

        /// <summary>The texts of the messages sent to the address so far, oldest first.</summary>
        public static string[] To(string address)
        {
            return Directory.GetFiles(Dir, "*.eml").OrderBy(f => f, StringComparer.Ordinal)
                .Select(File.ReadAllText)
                .Where(text => text.Split('\n')[0].IndexOf(address, StringComparison.OrdinalIgnoreCase) >= 0)
                .ToArray();
        }
    }
}
