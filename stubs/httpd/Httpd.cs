// Stand-in for Apache 2.2 with the PHP shop (Apache2.2/bin/httpd.exe). It reads Listen and
// DocumentRoot from its own ../conf/httpd.conf, serves the shop's pages from the document root and
// answers the requests that the manager and the transfer send, as the shop does, from the shop's
// own files: the version and admin account in includes/defs.php, the data (the stand-in for the
// shop's MySQL database) in data/shop.sql. The build makes it a native executable (mkbundle).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Httpd
{
    static class Program
    {
        /// <summary>Lines of the data file that one sqlimport request imports.</summary>
        const int ImportLines = 10;

        static string shopDir;

        static void Main()
        {
            string binDir = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            int port = 80;
            // Only Listen and DocumentRoot are taken from the config; other directives are
            // ignored, where Apache applies them.
            foreach (string line in File.ReadAllLines(Path.Combine(binDir, "..", "conf", "httpd.conf")))
            {
                string[] parts = line.Trim().Split(new[] { ' ' }, 2);
                if (parts[0] == "Listen")
                    port = int.Parse(parts[1].Trim());
                if (parts[0] == "DocumentRoot")
                    shopDir = parts[1].Trim().Trim('"');
            }

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://*:" + port + "/");
            listener.Start();
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Answer(context);
                }
                catch (Exception ex)
                {
                    context.Response.StatusCode = 500;
                    Write(context, ex.Message);
                }
                context.Response.Close();
            }
        }

        static void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            if (path == "/" && context.Request.Url.Query == "?get_version")
            {
                Write(context, "<html><body>Shop v" + Defines()["SHOP_VERSION"] + "</body></html>");
                return;
            }
            if (path == "/admin/modules/db_backup/extern.php")
            {
                Write(context, Extern(context.Request.QueryString));
                return;
            }

            string file = Path.Combine(shopDir, path.Trim('/'));
            if (Directory.Exists(file))
                file = Path.Combine(file, "index.html");
            if (!File.Exists(file) || !Path.GetFullPath(file).StartsWith(Path.GetFullPath(shopDir)))
            {
                context.Response.StatusCode = 404;
                Write(context, "Not Found");
                return;
            }
            Write(context, File.ReadAllText(file));
        }

        /// <summary>The acts of admin/modules/db_backup/extern.php, each behind the admin check.</summary>
        static string Extern(System.Collections.Specialized.NameValueCollection query)
        {
            Dictionary<string, string> defines = Defines();
            if (query["email"] != defines["ADMIN_EMAIL"] || query["password"] != defines["ADMIN_PWD"])
                return "Access denied";

            string dataFile = Path.Combine(shopDir, "data", "shop.sql");
            string act = query["act"];
            switch (act)
            {
                case "backup":
                    string name = "backup_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".zip";
                    using (ZipArchive zip = ZipFile.Open(Path.Combine(shopDir, "backups", name), ZipArchiveMode.Create))
                    {
                        zip.CreateEntryFromFile(dataFile, "shop.sql");
                    }
                    return "OK:" + name;

                case "check_admin":
                    return "OK:!!" + shopDir + "!!";

                case "check_backup_dir":
                case "check_tmp_dir":
                case "check_images_dir":
                case "check_uploads_dir":
                    string dir = Path.Combine(shopDir, act == "check_backup_dir" ? "backups" : act.Split('_')[1]);
                    try
                    {
                        string probe = Path.Combine(dir, Path.GetRandomFileName());
                        File.WriteAllText(probe, "");
                        File.Delete(probe);
                        return "!!OK!!";
                    }
                    catch
                    {
                        return "!!NOT WRITABLE!!";
                    }

                case "restore":
                    string sqlName = null;
                    using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(shopDir, "backups", Path.GetFileName(query["filename"]))))
                    {
                        foreach (ZipArchiveEntry entry in zip.Entries)
                        {
                            entry.ExtractToFile(Path.Combine(shopDir, "tmp", entry.Name), true);
                            sqlName = sqlName ?? entry.Name;
                        }
                    }
                    return "OK:!!" + sqlName + "!!";

                case "sqlimport":
                    // Imports the next lines from begin_pos; the first part replaces the old data.
                    byte[] sql = File.ReadAllBytes(Path.Combine(shopDir, "tmp", Path.GetFileName(query["filename"])));
                    int begin = int.Parse(query["begin_pos"]);
                    int end = begin;
                    for (int lines = 0; lines < ImportLines && end < sql.Length; end++)
                    {
                        if (sql[end] == '\n')
                            lines++;
                    }
                    using (FileStream data = new FileStream(dataFile, begin == 0 ? FileMode.Create : FileMode.Append))
                    {
                        data.Write(sql, begin, end - begin);
                    }
                    return "OK:" + (end >= sql.Length ? 100 : end * 100 / sql.Length) + ":" + end;
            }
            return "Unknown act";
        }

        /// <summary>The define('NAME', 'value') lines of the shop's includes/defs.php.</summary>
        static Dictionary<string, string> Defines()
        {
            Dictionary<string, string> defines = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(File.ReadAllText(Path.Combine(shopDir, "includes", "defs.php")), @"define\('(\w+)',\s*'([^']*)'\)"))
                defines[m.Groups[1].Value] = m.Groups[2].Value;
            return defines;
        }

        static void Write(HttpListenerContext context, string text)
        {
            byte[] body = Encoding.UTF8.GetBytes(text);
            // Every answer, static files included, goes out as text/html, where Apache sets the
            // type per file.
            context.Response.ContentType = "text/html; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
