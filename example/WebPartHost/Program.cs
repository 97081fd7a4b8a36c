// The example host: it does SharePoint's page part for CustomPropertyWebPart and no more.
using System;
using System.IO;
using System.Net;
using System.Security.Principal;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using Microsoft.SharePoint.WebPartPages;
using MyWebParts;

namespace WebPartHost
{
	public static class Program
	{
		/// <summary>
		/// Requests under this prefix get the file of the same name from the folder of the web
		/// part's assembly. The prefix has to match the "/wpresources/" plus assembly name that the
		/// _WPR_ token yields, since the page's builder links use that.
		/// </summary>
		const string ResourcePath = "/wpresources/CustomPropertyWebPart/";

		public static void Main(string[] args)
		{
			// Listens on the port given as the first argument, else on 8080.
			string port = args.Length > 0 ? args[0] : "8080";
			var listener = new HttpListener();
			listener.Prefixes.Add("http://localhost:" + port + "/");
			listener.Start();
			Console.WriteLine("Serving the web part at http://localhost:" + port + "/");
			// Requests are handled one at a time on this thread, and the loop never ends.
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				HttpListenerRequest request = context.Request;
				var body = new MemoryStream();
				// The body is read whole because Request hands it to ASP.NET as already fully
				// preloaded.
				request.InputStream.CopyTo(body);
				int status;
				string answer = Serve(request.HttpMethod, request.Url.AbsolutePath, request.ContentType, body.ToArray(),
					Environment.UserName, out status);
				byte[] bytes = Encoding.UTF8.GetBytes(answer);
				context.Response.StatusCode = status;
				context.Response.ContentType = "text/html; charset=utf-8";
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
		}

		// Answers one request: a class resource of the web part, else the page. What throws answers 500.
		public static string Serve(string method, string path, string contentType, byte[] body, string user, out int status)
		{
			status = 200;
			try
			{
				// Only the last path segment is used, so a GET of .../colorbuilder.htm reads
				// colorbuilder.htm beside the assembly. A missing file throws and so answers 500.
				if (path.StartsWith(ResourcePath))
					return File.ReadAllText(Path.Combine(Path.GetDirectoryName(new Uri(typeof(CustomPropertyWebPart).Assembly.CodeBase).LocalPath),
						Path.GetFileName(path)));
				var output = new StringWriter();
				var context = new HttpContext(new Request(method, path, contentType, body, output));
				context.User = new GenericPrincipal(new GenericIdentity(user), new string[0]);
				new HostPage().ProcessRequest(context);
				// Flushing pushes the buffered response into output before it is read.
				context.Response.Flush();
				return output.ToString();
			}
			catch (Exception e)
			{
				status = 500;
				return HttpUtility.HtmlEncode(e.GetBaseException().Message);
			}
		}

		class HostPage : Page
		{
			public HostPage()
			{
				var part = new CustomPropertyWebPart { ID = "CustomPropertyWebPart1" };
				Controls.Add(part);
				// The pane gets its part here, before the page's init, because ToolPane.OnInit
				// asks that part for its tool parts.
				Controls.Add(new ToolPane { SelectedWebPart = part });
			}
		}

		class Request : SimpleWorkerRequest
		{
			readonly string method, contentType;
			readonly byte[] body;

			public Request(string method, string path, string contentType, byte[] body, TextWriter output)
				: base("/", AppDomain.CurrentDomain.BaseDirectory, path.TrimStart('/'), "", output)
			{
				this.method = method;
				this.contentType = contentType;
				this.body = body;
			}

			public override string GetHttpVerbName() { return method; }

			public override string GetKnownRequestHeader(int index)
			{
				// Content type and length let ASP.NET parse a posted form from the preloaded body.
				if (index == HeaderContentType) return contentType;
				if (index == HeaderContentLength) return body.Length.ToString();
				return base.GetKnownRequestHeader(index);
			}

			public override byte[] GetPreloadedEntityBody() { return body; }

			public override bool IsEntireEntityBodyIsPreloaded() { return true; }
		}
	}
}
