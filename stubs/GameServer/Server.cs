// Stand-in for the game's PHP server: the same routes, form fields and ';'-joined plain-text replies, state in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace GameServer
{
    public static class Server
    {
        public static string BaseUrl = Environment.GetEnvironmentVariable("GAME_SERVER") is string s && s != "" ? s : "http://127.0.0.1:8089";

        class Account { public int id; public string username, password, pseudo; }

        static readonly object m_lock = new object();
        static readonly List<Account> m_accounts = new List<Account>();
        static readonly Dictionary<string, Dictionary<string, double>> m_boards = new Dictionary<string, Dictionary<string, double>>();
        static HttpListener m_listener;

        static void Main()
        {
            Start(BaseUrl);
            Console.WriteLine("GameServer listening on " + BaseUrl);
            Thread.Sleep(Timeout.Infinite);
        }

        public static void Start(string baseUrl)
        {
            Stop();
            BaseUrl = baseUrl;
            var listener = new HttpListener();
            listener.Prefixes.Add(baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/");
            listener.Start();
            m_listener = listener;
            new Thread(() => Loop(listener)) { IsBackground = true, Name = "GameServer" }.Start();
        }

        public static void Stop()
        {
            var listener = m_listener;
            m_listener = null;
            if (listener != null) listener.Close();
        }

        public static void Reset()
        {
            lock (m_lock) { m_accounts.Clear(); m_boards.Clear(); }
        }

        static void Loop(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }

        static void Serve(HttpListenerContext ctx)
        {
            try
            {
                string body;
                using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                var form = ParseForm(body);
                string reply = Route(ctx.Request.Url.AbsolutePath, form);
                var res = ctx.Response;
                if (reply == null) { res.StatusCode = 404; reply = "Not found"; }
                else if (ctx.Request.HttpMethod != "POST") { res.StatusCode = 405; reply = "POST only"; }
                byte[] bytes = Encoding.UTF8.GetBytes(reply);
                res.ContentType = "text/plain; charset=utf-8";
                res.ContentLength64 = bytes.Length;
                res.OutputStream.Write(bytes, 0, bytes.Length);
                res.Close();
            }
            catch (Exception) { try { ctx.Response.Abort(); } catch (Exception) { } }
        }

        static Dictionary<string, string> ParseForm(string body)
        {
            var form = new Dictionary<string, string>();
            foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                form[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return form;
        }

        static string F(double t) => t.ToString(CultureInfo.InvariantCulture);

        static string Route(string path, Dictionary<string, string> form)
        {
            string Get(string k) => form.TryGetValue(k, out string v) ? v.Trim() : "";
            lock (m_lock)
            {
                switch (path)
                {
                    case "/php/register.php": return Register(Get("username"), Get("password"), Get("userpseudo"));
                    case "/php/login.php": return Login(Get("username"), Get("password"));
                    case "/php/SetLeaderboard.php": return SetTime(Get("leaderboard_key"), Get("player_time"), Get("player_pseudo"));
                    case "/php/GetTopUserLeaderboard.php": return Top(Get("leaderboard_key"), Get("display_type"), Get("max_players_displayed"));
                    case "/php/GetUserLoggedInLeaderboard.php": return Place(Get("leaderboard_key"), Get("player_pseudo"));
                    case "/php/GetPlayerPositions.php":
                        return Get("leaderboard_key") == "" ? "0;Missing field leaderboard_key" : "0;No player positions for " + Get("leaderboard_key");
                    default: return null;
                }
            }
        }

        static Account Find(Func<Account, string> field, string value) =>
            m_accounts.FirstOrDefault(a => string.Equals(field(a), value, StringComparison.OrdinalIgnoreCase));

        static string Register(string user, string password, string pseudo)
        {
            if (user == "" || password == "" || pseudo == "") return "0;Fill in every field";
            if (Find(a => a.username, user) != null) return "0;Username already taken";
            if (Find(a => a.pseudo, pseudo) != null) return "0;Pseudo already taken";
            m_accounts.Add(new Account { id = m_accounts.Count + 1, username = user, password = password, pseudo = pseudo });
            return "1;Account created";
        }

        static string Login(string user, string password)
        {
            if (user == "" || password == "") return "0;Fill in every field";
            var a = Find(x => x.username, user);
            if (a == null) return "0;Unknown username";
            if (a.password != password) return "0;Wrong password";
            return "1;Logged in;" + a.id + ";" + a.username + ";" + a.pseudo;
        }

        static string SetTime(string key, string time, string pseudo)
        {
            if (key == "") return "0;Missing field;leaderboard_key";
            if (pseudo == "") return "0;Missing field;player_pseudo";
            if (time == "") return "0;Missing field;player_time";
            if (!double.TryParse(time, NumberStyles.Float, CultureInfo.InvariantCulture, out double t) || !double.IsFinite(t) || t < 0)
                return "0;Bad time;" + time;
            if (!m_boards.TryGetValue(key, out var board)) m_boards[key] = board = new Dictionary<string, double>();
            if (!board.TryGetValue(pseudo, out double best) || t < best) board[pseudo] = t;
            return "1";
        }

        static List<KeyValuePair<string, double>> Sorted(Dictionary<string, double> board) =>
            board.OrderBy(e => e.Value).ThenBy(e => e.Key, StringComparer.Ordinal).ToList();

        static string Top(string key, string type, string max)
        {
            if (key == "") return "0;Missing field;leaderboard_key";
            if (type != "ASC" && type != "DESC") return "0;Bad display type;" + type;
            if (!int.TryParse(max, NumberStyles.Integer, CultureInfo.InvariantCulture, out int n) || n < 1)
                return "0;Bad max players;" + max;
            if (!m_boards.TryGetValue(key, out var board) || board.Count == 0) return "0;No entries;" + key;
            var list = Sorted(board);
            if (type == "DESC") list.Reverse();
            return "15;" + string.Join(";", list.Take(n).Select(e => e.Key + ";" + F(e.Value)));
        }

        static string Place(string key, string pseudo)
        {
            if (key == "" || pseudo == "") return "0;Missing field";
            if (!m_boards.TryGetValue(key, out var board) || !board.TryGetValue(pseudo, out double best))
                return "0;No time for " + pseudo + " in " + key;
            int rank = Sorted(board).FindIndex(e => e.Key == pseudo) + 1;
            return "15;" + pseudo + ";" + F(best) + ";" + rank;
        }
    }
}
