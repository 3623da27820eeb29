// Stand-in of the XiaoYao (MEmu) emulator's console memuc.exe and of its adb.exe, for running the
// program and its tests without an emulator. It is a plain stand-in of a device, not an emulator:
// it keeps the device's state as files in state/ beside it, answers only the commands the client
// sends, and holds no WeChat of its own. Screens are files in state/screens/ that tests write;
// text typed through the ADB keyboard is kept in state/typed.txt.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Emulator
{
    internal static class Program
    {
        private const string Launcher = "com.android.launcher3/com.android.launcher3.Launcher";
        private const string ContactsPackage = "com.android.providers.contacts";

        private static readonly string State = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "state");

        private static int Main(string[] args)
        {
            Directory.CreateDirectory(Path.Combine(State, "sdcard"));
            Console.OutputEncoding = new UTF8Encoding(false);
            string tool = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location).ToLowerInvariant();
            File.AppendAllText(StateFile("commands.log"), tool + " " + string.Join(" ", args) + "\n");
            try
            {
                return tool == "memuc" ? Memuc(args) : Adb(args.ToList());
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("error: " + e.Message);
                return 1;
            }
        }

        private static int Memuc(string[] args)
        {
            switch (args[0])
            {
                case "start":
                    File.WriteAllText(StateFile("running"), "");
                    WriteLines("focus.txt", new[] { Launcher });
                    break;
                case "stop":
                    File.Delete(StateFile("running"));
                    break;
                case "getconfigex":
                    Console.WriteLine("Value: " + Config()[args[3]]);
                    return 0;
                case "setconfigex":
                    var config = Config();
                    config[args[3]] = args[4];
                    WriteLines("config.txt", config.Select(t => t.Key + "=" + t.Value));
                    break;
                default:
                    return Fail("unknown command " + args[0]);
            }
            Console.WriteLine("SUCCESS: " + args[0] + " finished.");
            return 0;
        }

        private static int Adb(List<string> args)
        {
            if (args[0] == "-s")
            {
                args.RemoveRange(0, 2);
            }
            bool running = File.Exists(StateFile("running"));
            switch (args[0])
            {
                case "kill-server":
                case "start-server":
                    return 0;
                case "connect":
                    if (!running)
                    {
                        return Fail("cannot connect to " + args[1]);
                    }
                    Console.WriteLine("connected to " + args[1]);
                    return 0;
            }
            if (!running)
            {
                return Fail("error: device offline");
            }
            switch (args[0])
            {
                case "install":
                    return Install(args.Last());
                case "push":
                    string target = DevicePath(args[2]);
                    if (args[2].EndsWith("/"))
                    {
                        target = Path.Combine(target, Path.GetFileName(args[1]));
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(args[1], target, true);
                    return 0;
                case "pull":
                    File.Copy(DevicePath(args[1]), args[2], true);
                    return 0;
                case "shell":
                    return Shell(Split(string.Join(" ", args.Skip(1))));
            }
            return Fail("unknown command " + args[0]);
        }

        private static int Install(string apk)
        {
            string package = null;
            try
            {
                using (var zip = ZipFile.OpenRead(apk))
                using (var manifest = zip.GetEntry("AndroidManifest.xml").Open())
                {
                    package = (string)XDocument.Load(manifest).Root.Attribute("package");
                }
            }
            catch (Exception)
            {
            }
            if (string.IsNullOrEmpty(package))
            {
                return Fail("Failure [INSTALL_PARSE_FAILED_NOT_APK]");
            }
            var packages = Packages();
            if (!packages.Contains(package))
            {
                packages.Add(package);
                WriteLines("packages.txt", packages);
            }
            Console.WriteLine("Success");
            return 0;
        }

        private static int Shell(List<string> w)
        {
            var focus = ReadLines("focus.txt");
            switch (w[0] + " " + (w.Count > 1 ? w[1] : ""))
            {
                case "dumpsys window":
                    Console.WriteLine("  mCurrentFocus=Window{1 u0 " + focus.Last() + "}");
                    return 0;
                case "screencap -p":
                    var config = Config();
                    using (var bitmap = new Bitmap(int.Parse(config["resolution_width"]), int.Parse(config["resolution_height"])))
                    {
                        using (var g = Graphics.FromImage(bitmap))
                        {
                            g.Clear(Color.White);
                        }
                        Directory.CreateDirectory(Path.GetDirectoryName(DevicePath(w[2])));
                        bitmap.Save(DevicePath(w[2]), ImageFormat.Png);
                    }
                    return 0;
                case "pm list":
                    Packages().ForEach(t => Console.WriteLine("package:" + t));
                    return 0;
                case "pm clear":
                    if (w[2] == ContactsPackage)
                    {
                        File.Delete(StateFile("contacts.txt"));
                    }
                    Console.WriteLine("Success");
                    return 0;
                case "am start":
                    return w[2] == "-n" ? StartActivity(w[3], focus) : ImportVCard(w[w.IndexOf("-d") + 1]);
                case "am force-stop":
                    WriteLines("focus.txt", focus.Where(t => !t.StartsWith(w[2] + "/")).DefaultIfEmpty(Launcher));
                    return 0;
                case "am broadcast":
                    if (w.Contains("ADB_INPUT_TEXT"))
                    {
                        File.AppendAllText(StateFile("typed.txt"), w[w.IndexOf("msg") + 1] + "\n");
                    }
                    Console.WriteLine("Broadcast completed: result=0");
                    return 0;
                case "input tap":
                    Tap(int.Parse(w[2]), int.Parse(w[3]), focus);
                    return 0;
                case "input keyevent":
                    if (w[2] == "4" && focus.Count > 1)
                    {
                        WriteLines("focus.txt", focus.Take(focus.Count - 1));
                    }
                    return 0;
                case "uiautomator dump":
                    string screen = ScreenFile(ScreenName(focus.Last()));
                    File.WriteAllText(DevicePath(w.Count > 2 ? w[2] : "/sdcard/window_dump.xml"),
                        File.Exists(screen) ? File.ReadAllText(screen) : "<?xml version='1.0' encoding='UTF-8'?><hierarchy rotation=\"0\" />");
                    Console.WriteLine("UI hierchary dumped to: /sdcard/window_dump.xml");
                    return 0;
            }
            switch (w[0])
            {
                case "input":
                case "ime":
                    return 0;
                case "ls":
                    string path = DevicePath(w.Last());
                    if (Directory.Exists(path))
                    {
                        Directory.GetFileSystemEntries(path).ToList().ForEach(t => Console.WriteLine(Path.GetFileName(t)));
                        return 0;
                    }
                    return File.Exists(path) ? 0 : Fail("ls: " + w.Last() + ": No such file or directory");
                case "rm":
                    string removed = DevicePath(w.Last());
                    if (Directory.Exists(removed))
                    {
                        Directory.Delete(removed, true);
                    }
                    else if (File.Exists(removed))
                    {
                        File.Delete(removed);
                    }
                    else
                    {
                        return Fail("rm: " + w.Last() + ": No such file or directory");
                    }
                    return 0;
                case "mkdir":
                    Directory.CreateDirectory(DevicePath(w.Last()));
                    return 0;
            }
            return Fail("/system/bin/sh: " + w[0] + ": not found");
        }

        /// <summary>
        /// am start -n package/activity: focuses the activity when its package is installed.
        /// </summary>
        private static int StartActivity(string component, List<string> focus)
        {
            string package = component.Split('/')[0];
            string activity = component.Split('/')[1];
            if (!Packages().Contains(package))
            {
                return Fail("Error: Activity class {" + component + "} does not exist.");
            }
            focus.Add(package + "/" + (activity.StartsWith(".") ? package + activity : activity));
            WriteLines("focus.txt", focus);
            Console.WriteLine("Starting: Intent { cmp=" + component + " }");
            return 0;
        }

        /// <summary>
        /// The contacts importer: adds every TEL line of the vCard to the contacts.
        /// </summary>
        private static int ImportVCard(string uri)
        {
            var numbers = File.ReadAllLines(DevicePath(uri.Replace("file://", "")))
                .Where(t => t.StartsWith("TEL")).Select(t => t.Substring(t.IndexOf(':') + 1).Trim());
            File.AppendAllLines(StateFile("contacts.txt"), numbers);
            return 0;
        }

        /// <summary>
        /// A tap on a node of the current screen whose text names another screen file moves there.
        /// </summary>
        private static void Tap(int x, int y, List<string> focus)
        {
            string screen = ScreenFile(ScreenName(focus.Last()));
            if (!File.Exists(screen))
            {
                return;
            }
            foreach (var node in XDocument.Load(screen).Descendants("node").Reverse())
            {
                var b = Regex.Matches((string)node.Attribute("bounds") ?? "", @"\d+").Cast<Match>().Select(m => int.Parse(m.Value)).ToArray();
                string text = (string)node.Attribute("text");
                if (b.Length == 4 && x >= b[0] && x <= b[2] && y >= b[1] && y <= b[3]
                    && !string.IsNullOrEmpty(text) && File.Exists(ScreenFile(text)))
                {
                    focus.Add(text);
                    WriteLines("focus.txt", focus);
                    return;
                }
            }
        }

        /// <summary>
        /// Splits a shell command line as the device's shell does: quotes and backslashes.
        /// </summary>
        private static List<string> Split(string line)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            bool inWord = false;
            char quote = '\0';
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (quote != '\0')
                {
                    if (c == quote)
                    {
                        quote = '\0';
                    }
                    else
                    {
                        word.Append(quote == '"' && c == '\\' && i + 1 < line.Length ? line[++i] : c);
                    }
                }
                else if (c == '\'' || c == '"')
                {
                    quote = c;
                    inWord = true;
                }
                else if (c == '\\' && i + 1 < line.Length)
                {
                    word.Append(line[++i]);
                    inWord = true;
                }
                else if (char.IsWhiteSpace(c))
                {
                    if (inWord)
                    {
                        words.Add(word.ToString());
                        word.Clear();
                        inWord = false;
                    }
                }
                else
                {
                    word.Append(c);
                    inWord = true;
                }
            }
            if (inWord)
            {
                words.Add(word.ToString());
            }
            return words;
        }

        private static string ScreenName(string focus)
        {
            return focus.Substring(focus.IndexOf('/') + 1);
        }

        private static string ScreenFile(string name)
        {
            return Path.Combine(State, "screens", name + ".xml");
        }

        private static string DevicePath(string path)
        {
            string relative = path.StartsWith("/sdcard") ? path.Substring("/sdcard".Length).TrimStart('/') : path.TrimStart('/');
            return Path.Combine(State, "sdcard", relative);
        }

        private static Dictionary<string, string> Config()
        {
            var config = new Dictionary<string, string> { { "resolution_width", "1280" }, { "resolution_height", "720" }, { "vbox_dpi", "240" } };
            foreach (var line in ReadLines("config.txt"))
            {
                config[line.Split('=')[0]] = line.Substring(line.IndexOf('=') + 1);
            }
            return config;
        }

        private static List<string> Packages()
        {
            return ReadLines("packages.txt").DefaultIfEmpty("com.android.launcher3").Union(new[] { ContactsPackage }).ToList();
        }

        private static string StateFile(string name)
        {
            return Path.Combine(State, name);
        }

        private static List<string> ReadLines(string name)
        {
            return File.Exists(StateFile(name)) ? File.ReadAllLines(StateFile(name)).ToList() : new List<string>();
        }

        private static void WriteLines(string name, IEnumerable<string> lines)
        {
            File.WriteAllLines(StateFile(name), lines);
        }

        private static int Fail(string message)
        {
            Console.WriteLine(message);
            return 1;
        }
    }
}
