// Stand-in for the Google Apps Script web app behind App.AppInfo.GAS_URL. It keeps each
// spreadsheet as a folder FOLDER/<ssid>/ and each sheet as <sheet>.tsv, one row a line:
//   GET  /exec?ssid=S&sheet=N   the sheet's rows (404 and a message when there is none)
//   POST /exec  ssid, sheet, data (form fields)   appends data as a row
//   GET  /exec                   the spreadsheets it holds, one a line
// Usage: dotnet run --project stubs/Gas -- FOLDER PORT   (listens on 127.0.0.1 only)
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

public static class GasServer
{
    public static void Main(string[] args)
    {
        Start(args[0], int.Parse(args[1]));
        Console.WriteLine("GAS stand-in on http://127.0.0.1:" + args[1] + "/exec, data in " + Path.GetFullPath(args[0]));
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>Starts serving in the background; the listener stops the server.</summary>
    public static HttpListener Start(string folder, int port)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                try { Answer(folder, context); }
                catch (Exception e)
                {
                    context.Response.StatusCode = 400;
                    context.Response.Close(System.Text.Encoding.UTF8.GetBytes(e.Message), false);
                }
            }
        }) { IsBackground = true }.Start();
        return listener;
    }

    static void Answer(string folder, HttpListenerContext context)
    {
        var request = context.Request;
        var fields = request.HttpMethod == "POST"
            ? HttpUtility.ParseQueryString(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd())
            : request.QueryString;
        string ssid = fields["ssid"], sheet = fields["sheet"], answer;
        int status = 200;
        if (request.HttpMethod == "POST")
        {
            string path = SheetPath(folder, ssid, sheet);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.AppendAllText(path, fields["data"] + "\n", new UTF8Encoding(false));
            answer = "OK";
        }
        else if (ssid == null)
        {
            answer = Directory.Exists(folder) ? string.Join("\n", Directory.GetDirectories(folder).Select(Path.GetFileName).OrderBy(n => n)) : "";
        }
        else if (File.Exists(SheetPath(folder, ssid, sheet ?? "")))
        {
            answer = File.ReadAllText(SheetPath(folder, ssid, sheet), Encoding.UTF8);
        }
        else
        {
            status = 404;
            answer = "No sheet " + sheet + " in " + ssid;
        }
        byte[] body = Encoding.UTF8.GetBytes(answer);
        context.Response.StatusCode = status;
        context.Response.ContentType = "text/plain; charset=utf-8";
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }

    static string SheetPath(string folder, string ssid, string sheet)
    {
        return Path.Combine(folder, Path.GetFileName(ssid), Path.GetFileName(sheet) + ".tsv");
    }
}
