// Stand-in for the online leaderboard web service that HighScores calls: one board, written through
// the private code and read through the public code, for the requests the game makes and no others.
//   <private>/add/<name>/<score>[/<seconds>[/<text>]]  keeps one entry per name with its best score
//   <private>/delete/<name>                            removes the entry
//   <public>/pipe/<n>/                                 the best n entries
//   <public>/pipe-get/<name>                           the one entry
// Each entry is a line "name|score|seconds|text|date|index", best score first, index the 0-based rank.
// Usage: Leaderboard PORT PRIVATE_CODE PUBLIC_CODE (requests come in proxy form through http_proxy).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

public class LeaderboardService
{
    class Entry
    {
        public string name, text, date;
        public int score, seconds;
    }

    readonly string privateCode, publicCode;
    readonly List<Entry> entries = new List<Entry>();
    readonly HttpListener listener = new HttpListener();
    Thread thread;

    public LeaderboardService(int port, string privateCode, string publicCode)
    {
        this.privateCode = privateCode;
        this.publicCode = publicCode;
        listener.Prefixes.Add("http://*:" + port + "/");
    }

    public static void Main(string[] args)
    {
        if (args.Length != 3)
        {
            Console.Error.WriteLine("usage: Leaderboard PORT PRIVATE_CODE PUBLIC_CODE");
            Environment.Exit(2);
        }
        var service = new LeaderboardService(int.Parse(args[0]), args[1], args[2]);
        service.Start();
        Console.WriteLine("Leaderboard listening on port " + args[0]);
        service.thread.Join();
    }

    public void Start()
    {
        listener.Start();
        thread = new Thread(Serve) { IsBackground = true };
        thread.Start();
    }

    public void Stop()
    {
        listener.Stop();
        listener.Close();
    }

    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            int status = 200;
            string answer;
            lock (entries)
            {
                answer = Answer(context.Request.Url.AbsolutePath, ref status);
            }
            byte[] body = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }

    /// <summary>Answers a path of the form /lb/CODE/VERB/ARGS.</summary>
    string Answer(string path, ref int status)
    {
        string[] parts = path.Split('/').Select(Uri.UnescapeDataString).ToArray();
        int at = Array.IndexOf(parts, "lb");
        if (at < 0 || parts.Length < at + 3)
        {
            status = 404;
            return "Not found";
        }
        string code = parts[at + 1], verb = parts[at + 2];
        string[] args = parts.Skip(at + 3).ToArray();
        if (code == privateCode && verb == "add" && args.Length >= 2 && int.TryParse(args[1], out int score))
        {
            Add(args[0], score, args.Length > 2 && int.TryParse(args[2], out int seconds) ? seconds : 0, args.Length > 3 ? args[3] : string.Empty);
            return "OK";
        }
        if (code == privateCode && verb == "delete" && args.Length >= 1)
        {
            entries.RemoveAll(e => e.name == args[0]);
            return "OK";
        }
        if (code == publicCode && verb == "pipe" && args.Length >= 1 && int.TryParse(args[0], out int count))
        {
            return string.Concat(Ranked().Take(count).Select(Line));
        }
        if (code == publicCode && verb == "pipe-get" && args.Length >= 1)
        {
            return string.Concat(Ranked().Where(r => r.Item1.name == args[0]).Select(Line));
        }
        status = 404;
        return "Not found";
    }

    void Add(string name, int score, int seconds, string text)
    {
        Entry entry = entries.FirstOrDefault(e => e.name == name);
        if (entry != null && entry.score >= score)
        {
            return;
        }
        if (entry == null)
        {
            entry = new Entry { name = name };
            entries.Add(entry);
        }
        entry.score = score;
        entry.seconds = seconds;
        entry.text = text;
        entry.date = DateTime.Now.ToString("M/d/yyyy h:mm:ss tt", CultureInfo.InvariantCulture);
    }

    IEnumerable<Tuple<Entry, int>> Ranked() =>
        entries.OrderByDescending(e => e.score).Select((e, i) => Tuple.Create(e, i));

    static string Line(Tuple<Entry, int> r) =>
        string.Join("|", r.Item1.name, r.Item1.score, r.Item1.seconds, r.Item1.text, r.Item1.date, r.Item2) + "\n";
}
