/*
 * Builds the test environment. A static constructor points the XDG user folders at a per-run
 * temporary directory. Helpers write a Firefox profile with places.sqlite or a Chrome Bookmarks
 * file there, and LocalServer answers HTTP requests on the loopback address. Test parallelization
 * is turned off, because every test shares the same Root folder and the same environment
 * variables.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Common.Interop;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VALMEBEX.Client.Tests
{
    /// <summary>
    /// Points the user's folders (XDG_CONFIG_HOME, XDG_DATA_HOME under Mono) at a temporary one
    /// and builds there the browser data that the tests read.
    /// </summary>
    internal static class Sandbox
    {
        /// <summary>
        /// One folder per test run, made unique by a GUID; all tests in the run share it.
        /// </summary>
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "client-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Builds a places.sqlite holding the tables the storage reads. Root 1 is the parent of
        /// folders 2 to 5, and moz_bookmarks_roots maps the root names to those ids. Type 2 marks
        /// folders.
        /// </summary>
        private static readonly string[] PlacesSchema =
        {
            "CREATE TABLE moz_places (id INTEGER PRIMARY KEY, url LONGVARCHAR)",
            "CREATE TABLE moz_bookmarks (id INTEGER PRIMARY KEY, type INTEGER, fk INTEGER, parent INTEGER, position INTEGER, title LONGVARCHAR, guid TEXT)",
            "CREATE TABLE moz_bookmarks_roots (root_name VARCHAR(16) UNIQUE, folder_id INTEGER)",
            "INSERT INTO moz_bookmarks (id, type, parent, position, title, guid) VALUES (1, 2, 0, 0, '', 'root'), (2, 2, 1, 0, 'Menu', 'menu'), (3, 2, 1, 1, 'Toolbar', 'toolbar'), (4, 2, 1, 2, 'Tags', 'tags'), (5, 2, 1, 3, 'Other', 'unfiled')",
            "INSERT INTO moz_bookmarks_roots (root_name, folder_id) VALUES ('places', 1), ('menu', 2), ('toolbar', 3), ('tags', 4), ('unfiled', 5)"
        };

        /// <summary>
        /// Static field initializers run before this body, so Root is already set. Because the
        /// variables are set before any other Sandbox member is used, Prepare only has to be called
        /// to make sure this has run.
        /// </summary>
        static Sandbox()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
        }

        /// <summary>
        /// Call before the program's code reads a user folder or its settings.
        /// </summary>
        public static void Prepare()
        {
        }

        /// <summary>
        /// Makes a Firefox install whose default profile's places.sqlite holds the standard roots
        /// and the given rows; returns the database's path.
        /// </summary>
        public static string CreateFirefoxProfile(params string[][] rows)
        {
            var firefox = Path.Combine(Root, "config", "Mozilla", "Firefox");
            // Deleting the whole install keeps rows from an earlier test out of the new database.
            if (Directory.Exists(firefox)) Directory.Delete(firefox, true);
            var profile = Directory.CreateDirectory(Path.Combine(firefox, "Profiles", "test.default")).FullName;
            // Only Profiles/test.default is ever created. The other profile and the install
            // section point at a folder that does not exist, so the tests' rows can only be found
            // through Profile1, the entry marked Default=1.
            File.WriteAllText(Path.Combine(firefox, "profiles.ini"),
                "[General]\nStartWithLastProfile=1\n\n[Profile0]\nName=other\nIsRelative=1\nPath=Profiles/other\n\n"
                + "[Profile1]\nName=default\nIsRelative=1\nPath=Profiles/test.default\nDefault=1\n\n[Install4F96D1932A9F858E]\nDefault=Profiles/other\n");
            var places = Path.Combine(profile, "places.sqlite");
            // The schema runs before the rows so that the parents 1 to 5 exist. Each row
            // contributes one or two statements.
            foreach (var sql in PlacesSchema.Concat(rows.SelectMany(row => row)))
            {
                Query(places, sql);
            }
            return places;
        }

        public static string[] FirefoxFolder(int id, int parent, int position, string title)
        {
            // Folders get no fk and no moz_places row. The guid "guid{id}" is what tests compare
            // against.
            return new[] { $"INSERT INTO moz_bookmarks (id, type, parent, position, title, guid) VALUES ({id}, 2, {parent}, {position}, '{title}', 'guid{id}')" };
        }

        public static string[] FirefoxBookmark(int id, int parent, int position, string title, string url)
        {
            // The same id is used for the moz_places row and for fk, which is how the bookmark row
            // is tied to its address.
            return new[]
            {
                $"INSERT INTO moz_places (id, url) VALUES ({id}, '{url}')",
                $"INSERT INTO moz_bookmarks (id, type, fk, parent, position, title, guid) VALUES ({id}, 1, {id}, {parent}, {position}, '{title}', 'guid{id}')"
            };
        }

        /// <summary>
        /// Runs one statement on a new connection that is disposed at once. Schema, rows and checks
        /// therefore each open the file anew.
        /// </summary>
        public static DataTable Query(string database, string sql)
        {
            DataTable table = null;
            new SqLiteInvoker().Invoke(library =>
            {
                using (var wrapper = new SqLiteWrapper(database, library))
                {
                    table = wrapper.ExecuteQuery(sql);
                }
            });
            // Read after Invoke returns, so this relies on the callback having run by then. For a
            // statement that returns no rows, the result is whatever ExecuteQuery gives.
            return table;
        }

        /// <summary>
        /// Writes Chrome's Default profile Bookmarks file; single quotes stand for JSON's double ones.
        /// </summary>
        public static string WriteChromeBookmarks(string json)
        {
            // Placed under the data folder that the static constructor assigns to XDG_DATA_HOME.
            var folder = Directory.CreateDirectory(Path.Combine(Root, "data", "Google", "Chrome", "User Data", "Default")).FullName;
            var file = Path.Combine(folder, "Bookmarks");
            // Every single quote is swapped, so a value in the JSON cannot itself contain an
            // apostrophe.
            File.WriteAllText(file, json.Replace('\'', '"'));
            return file;
        }
    }

    /// <summary>
    /// A web server on 127.0.0.1: /missing answers 404, /moved 301, anything else 200.
    /// </summary>
    internal sealed class LocalServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public LocalServer()
        {
            // Port 0 makes the system pick a free port. The probe is stopped so that HttpListener
            // can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Prefix = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(Prefix);
            listener.Start();
            // A background thread, so a server that is never disposed does not keep the test
            // process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Prefix { get; private set; }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // GetContext blocks until a request arrives. Once Dispose closes the listener
                    // it throws, and the thread ends through the return below.
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                var path = context.Request.Url.AbsolutePath;
                // /missing gives 404, /moved gives 301 and every other path gives 200, such as
                // "ok" and "fine".
                context.Response.StatusCode = path == "/missing" ? 404 : path == "/moved" ? 301 : 200;
                // Points the redirect at a path that answers 200.
                if (path == "/moved") context.Response.RedirectLocation = Prefix + "ok";
                // Sends the status with an empty body and frees the connection for the next
                // request.
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
