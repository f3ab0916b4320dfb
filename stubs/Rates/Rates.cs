// Stand-in for the rates service api.rates.example: answers /currency/?exchange=FROM|TO&count=N with
// N × rate(TO) / rate(FROM), from the rates table in rates.txt (units of each currency to 1 US dollar).
// It listens on every host name, so that requests sent through a proxy setting at 127.0.0.1:PORT reach it.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public static class Rates
{
    public static void Main(string[] args)
    {
        Start(args.Length > 0 ? int.Parse(args[0]) : 5080);
        Thread.Sleep(Timeout.Infinite);
    }

    public static void Start(int port)
    {
        var words = File.ReadLines(Path.Combine(AppContext.BaseDirectory, "rates.txt")).Where(line => !line.StartsWith("#"))
            .SelectMany(line => line.Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToList();
        var rates = Enumerable.Range(0, words.Count / 2).ToDictionary(i => words[2 * i], i => decimal.Parse(words[2 * i + 1], CultureInfo.InvariantCulture));
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://*:{port}/");
        listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                var context = await listener.GetContextAsync();
                var query = context.Request.QueryString;
                var exchange = (query["exchange"] ?? "").Split('|');
                string answer;
                context.Response.StatusCode = 400;
                if (context.Request.Url.AbsolutePath != "/currency/")
                    (context.Response.StatusCode, answer) = (404, "no such path");
                else if (exchange.Length != 2 || !rates.ContainsKey(exchange[0]) || !rates.ContainsKey(exchange[1]))
                    answer = "exchange must be FROM|TO, two known currency codes";
                else if (!decimal.TryParse(query["count"], NumberStyles.Float, CultureInfo.InvariantCulture, out var count))
                    answer = "count must be a number";
                else
                    (context.Response.StatusCode, answer) = (200, (count * rates[exchange[1]] / rates[exchange[0]]).ToString("0.####", CultureInfo.InvariantCulture));
                var body = Encoding.UTF8.GetBytes(answer);
                context.Response.OutputStream.Write(body);
                context.Response.Close();
            }
        });
    }
}
